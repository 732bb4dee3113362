// Stand-in for the Unity engine's Animator and Animation: one clip plays at a time. Becoming
// active starts the default clip; SetTrigger/Play start the named clip, replacing the one playing.
// A clip ends at the end of the frame after it started; the frame loop then sends OnAnimEnd with
// the clip's name to the object's components, as the real clips' animation events do.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_time;
        public bool IsName(string name) { return m_name != null && m_name == name; }
        public int nameHash { get { return Animator.StringToHash(m_name ?? ""); } }
        public int fullPathHash { get { return nameHash; } }
        public int shortNameHash { get { return nameHash; } }
        public float normalizedTime { get { return m_time; } }
        public float length { get { return 1f; } }
    }

    /// <summary>The clip state that Animator and Animation share.</summary>
    public abstract class ClipPlayer : Behaviour
    {
        public const string DefaultClip = "default";
        internal string m_clip;
        internal int m_clipFrame;

        internal void StartClip(string name, bool atEnd = false)
        {
            m_clip = name;
            m_clipFrame = atEnd ? Time.frameCount - 1 : Time.frameCount;
        }

        internal override void OnEngineEnable() { StartClip(DefaultClip); }
        internal override void OnEngineDisable() { m_clip = null; }

        /// <summary>Ends the clip when its time is up; returns its name then.</summary>
        internal string EndClip()
        {
            if (m_clip == null || !enabled || m_clipFrame >= Time.frameCount) return null;
            string ended = m_clip;
            m_clip = null;
            return ended;
        }
    }

    public class Animator : ClipPlayer
    {
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 23;
                foreach (char c in name) h = h * 31 + c;
                return h;
            }
        }

        public void SetTrigger(string name) { StartClip(name); }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { StartClip(stateName, normalizedTime >= 1f); }

        /// <summary>The clip whose name hashes to stateNameHash (the one playing, or the default).</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            string name = m_clip != null && StringToHash(m_clip) == stateNameHash ? m_clip : DefaultClip;
            StartClip(name, normalizedTime >= 1f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_clip, m_time = m_clip == null ? 1f : 0f };
        }
    }

    public class Animation : ClipPlayer
    {
        public bool isPlaying { get { return m_clip != null; } }
        public bool IsPlaying(string name) { return m_clip == name; }
        public bool Play() { StartClip(DefaultClip); return true; }
        public bool Play(string animation) { StartClip(animation); return true; }
        public void Stop() { m_clip = null; }
    }
}
