// Stand-in for the Unity engine's assets: Resources.Load gives a blank placeholder prefab named
// after the last part of the path for a GameObject, blank art for sprites, clips and textures, and
// reads TextAsset from Resources/<path>.<ext> beside the running program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// The operation reports itself complete at once (isDone true, progress 1), where Unity
        /// reports actual loading progress.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (s_loaded.TryGetValue(key, out Object cached)) return cached;
            Object asset = Make(path, type);
            if (asset != null) s_loaded[key] = asset;
            return asset;
        }

        static Object Make(string path, Type type)
        {
            string last = path.Substring(path.LastIndexOf('/') + 1);
            // A GameObject request always yields a blank placeholder named after the last path
            // part, even where no asset exists, where Unity returns null for a missing asset.
            if (type == typeof(GameObject) || type == typeof(Object))
                return new GameObject(last, true, true, true);
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
                if (!Directory.Exists(dir)) return null;
                string file = Directory.GetFiles(dir, last + ".*").OrderBy(f => f).FirstOrDefault();
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = last };
            }
            // Other asset types yield a blank, unread instance regardless of path, where Unity
            // returns null when nothing is found.
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var blank = (Object)Activator.CreateInstance(type);
                blank.name = last;
                return blank;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
    }

    public class Texture : Object
    {
        public int width { get { return 1; } }
        public int height { get { return 1; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { }
        /// <summary>
        /// Reports success for any non-null bytes and decodes nothing, so the texture stays 1 by 1,
        /// unlike Unity, which decodes the image and resizes.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D();
        public Rect rect { get { return new Rect(0, 0, 1, 1); } }
    }

    public class Material : Object { }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    /// <summary>No sound on this machine: plays nothing, keeps its state.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop or Pause, where in Unity it goes
        /// false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Plain mapping: world units are screen pixels.</summary>
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        /// <summary>
        /// Returns the point unchanged, with no camera projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }
}
