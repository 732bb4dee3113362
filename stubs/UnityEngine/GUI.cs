// Stand-in for the Unity engine's immediate-mode GUI types. Nothing is drawn on this machine, so
// the frame loop calls no OnGUI and GUI.Label draws nothing.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
