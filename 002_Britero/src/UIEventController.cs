using UnityEngine;

/// <summary>
/// Receives the animation events of a scene root or an animated button. "in" and "out" end the
/// scene's entry and exit animations; any other clip, such as the one an object plays by itself
/// when it becomes active, raises AnimEndEvent; so does "Normal", which puts a button back to the
/// clip it plays by itself (StartScene resets its enter button so after a failure). "anim_end" only
/// settles a state and raises nothing, so a handler that triggers it never loops.
/// </summary>
public class UIEventController : MonoBehaviour
{
    public delegate void AnimEndHandler();

    public Britero.Scene Scene { get; set; }

    public event AnimEndHandler AnimEndEvent;

    private void OnAnimEnd(string clipName)
    {
        switch (clipName)
        {
            case "in":
                Scene.DidIn();
                break;
            case "out":
                Scene.DidOut();
                break;
            case "anim_end":
                break;
            default:
                if (AnimEndEvent != null)
                {
                    AnimEndEvent();
                }
                break;
        }
    }
}
