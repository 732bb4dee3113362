// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour, with coroutines: written
// from the game's calls; the frame loop (FrameLoop) runs their messages as Unity documents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order = 0) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public Camera camera { get { return m_gameObject.camera; } }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        internal void SetNameOnly(string value) { base.name = value; }

        public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) { m_gameObject.BroadcastMessage(methodName, value, options); }

        /// <summary>Instantiate copies what Unity serializes: public fields and [SerializeField]
        /// ones, with references into the copied tree pointed at their copies. Events keep the
        /// copy's own, empty listener list.</summary>
        internal void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.Name == "m_gameObject") continue;
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue; // runtime listeners are not copied
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(this, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                FrameLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy && !m_destroyed; } }

        internal bool m_awoken, m_started, m_onEnabled;

        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour m_owner;
        internal object m_waitFor;      // what the coroutine waits on: null (next frame), a time, an object
        internal float m_resumeAt;
        internal int m_startFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            FrameLoop.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = FrameLoop.FindMethod(GetType(), methodName, value);
            if (m == null) return null;
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.m_done = true;
            m_coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_coroutines.ToArray())
                if (co.m_stack.Count > 0 && co.m_stack.ToArray()[co.m_stack.Count - 1] == routine) StopCoroutine(co);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines) co.m_done = true;
            m_coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time, -1f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartCoroutine(InvokeLater(methodName, time, repeatRate));
        }

        public void CancelInvoke()
        {
            foreach (Coroutine co in m_coroutines.ToArray())
                if (co.m_stack.ToArray()[co.m_stack.Count - 1] is InvokeRoutine) StopCoroutine(co);
        }

        class InvokeRoutine : IEnumerator
        {
            readonly MonoBehaviour m_owner; readonly string m_method; readonly float m_repeat;
            float m_wait; bool m_first = true;
            public InvokeRoutine(MonoBehaviour owner, string method, float time, float repeat) { m_owner = owner; m_method = method; m_wait = time; m_repeat = repeat; }
            public object Current { get; private set; }
            public bool MoveNext()
            {
                if (!m_first)
                {
                    FrameLoop.Invoke(m_owner, m_method, null, false);
                    if (m_repeat <= 0f) return false;
                    m_wait = m_repeat;
                }
                m_first = false;
                Current = new WaitForSeconds(m_wait);
                return true;
            }
            public void Reset() { }
        }

        IEnumerator InvokeLater(string methodName, float time, float repeat) { return new InvokeRoutine(this, methodName, time, repeat); }

        public static void print(object message) { Debug.Log(message); }
    }
}
