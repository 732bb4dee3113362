// Stand-in only (Unity has no such class): the scene and the frame loop that Unity's player runs.
// The host (example/, the tests) calls RunFrame once a frame. Per frame: Start for behaviours not
// started yet, Update, coroutines, LateUpdate, then the end of the frame: WaitForEndOfFrame
// coroutines, animation clips that end (OnAnimEnd), deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions that scripts threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Set by Application.Quit; the host ends its loop (a test may clear it).</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>The scene's root objects, in order.</summary>
        public static IReadOnlyList<GameObject> RootObjects { get { return s_roots; } }

        internal static void AddRoot(GameObject go) { if (!s_roots.Contains(go)) s_roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return s_roots.IndexOf(go); }
        internal static IEnumerable<GameObject> Roots() { return s_roots.ToArray(); }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject root in s_roots.ToArray())
                foreach (GameObject go in root.SelfAndDescendants()) yield return go;
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void RunFrame(float dt)
        {
            // Unlike Unity's player loop, no FixedUpdate, physics or rendering step runs within a
            // frame.
            Time.Advance(dt);
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour mb in live)
            {
                if (mb.m_started || !mb.isActiveAndEnabled) continue;
                mb.m_started = true;
                Invoke(mb, "Start", null, false);
            }
            foreach (MonoBehaviour mb in live)
                if (mb.m_started && mb.isActiveAndEnabled) Invoke(mb, "Update", null, false);
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co)) Step(co);
            foreach (MonoBehaviour mb in live)
                if (mb.m_started && mb.isActiveAndEnabled) Invoke(mb, "LateUpdate", null, false);
            EndOfFrame();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in AllSceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed) list.Add(mb);
            return list;
        }

        static void EndOfFrame()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && co.m_waitFor is WaitForEndOfFrame) Step(co);
            foreach (GameObject go in AllSceneObjects().ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    string ended = (c as ClipPlayer)?.EndClip();
                    if (ended != null) go.SendMessage("OnAnimEnd", ended, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (var pair in s_destroys.ToArray())
            {
                if (pair.Value > Time.time) continue;
                s_destroys.Remove(pair);
                DestroyNow(pair.Key);
            }
            Input.EndFrame();
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_waitFor;
            if (co.m_startFrame >= Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.m_resumeAt;
            if (w is WaitForEndOfFrame) return false;
            if (w is Coroutine other) return other.m_done;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Runs a coroutine up to its next yield.</summary>
        internal static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); more = false; co.m_stack.Clear(); }
                if (co.m_done) return;
                if (!more)
                {
                    if (co.m_stack.Count > 0) co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_waitFor = y;
                co.m_startFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.m_resumeAt = Time.time + ws.m_seconds;
                if (!s_coroutines.Contains(co)) s_coroutines.Add(co);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
            co.m_owner.m_coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_coroutines) { co.m_done = true; s_coroutines.Remove(co); }
            mb.m_coroutines.Clear();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                RemoveRoot(go);
                foreach (GameObject g in go.SelfAndDescendants().ToArray())
                {
                    foreach (Component c in g.m_components.ToArray()) DestroyComponent(c);
                    g.m_destroyed = true;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.m_awoken && b is MonoBehaviour mb) { Invoke(mb, "OnDestroy", null, false); StopCoroutines(mb); }
            }
            c.m_destroyed = true;
        }

        /// <summary>Awake and OnEnable, or OnDisable, for every object under go whose active state
        /// in the hierarchy changed.</summary>
        internal static void PropagateActive(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now != go.m_wasActive)
            {
                go.m_wasActive = now;
                foreach (Component c in go.m_components.ToArray())
                    if (c is Behaviour b && !b.m_destroyed) { if (now) Enable(b); else Disable(b); }
            }
            foreach (Transform child in go.transform.m_children.ToArray()) PropagateActive(child.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b); else Disable(b);
        }

        static void Enable(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                if (b is MonoBehaviour mb) Invoke(mb, "Awake", null, false);
            }
            if (!b.enabled || b.m_onEnabled || !b.gameObject.activeInHierarchy || b.m_destroyed) return;
            b.m_onEnabled = true;
            b.OnEngineEnable();
            if (b is MonoBehaviour m) Invoke(m, "OnEnable", null, false);
        }

        static void Disable(Behaviour b)
        {
            if (!b.m_onEnabled) return;
            b.m_onEnabled = false;
            b.OnEngineDisable();
            if (b is MonoBehaviour mb)
            {
                Invoke(mb, "OnDisable", null, false);
                if (!b.gameObject.activeInHierarchy || b.m_destroyed) StopCoroutines(mb);
            }
        }

        /// <summary>Sends a message to every active behaviour (OnApplicationPause, ...).</summary>
        public static void SendToAll(string methodName, object value)
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) Invoke(mb, methodName, value, true);
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a script's message method by name; false when it has none.</summary>
        internal static bool Invoke(MonoBehaviour mb, string name, object value, bool withValue)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withValue ? value : null);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }
    }
}
