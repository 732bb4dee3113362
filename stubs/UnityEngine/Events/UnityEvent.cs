// Stand-in for the Unity engine's UnityEngine.Events: actions and events with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Listeners are called in the order added; one that throws is reported and the
    /// rest still run, as in Unity.</summary>
    public abstract class UnityEventBase
    {
        protected static void Call(Action call)
        {
            // An exception goes to FrameLoop.Report, which keeps it in FrameLoop.Errors as well as
            // logging it; Unity only logs it.
            try { call(); }
            catch (Exception e) { FrameLoop.Report(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }
        public int GetListenerCount() { return m_calls.Count; }
        public void Invoke() { foreach (UnityAction call in m_calls.ToArray()) Call(() => call()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }
        public int GetListenerCount() { return m_calls.Count; }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in m_calls.ToArray()) Call(() => call(arg0)); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in m_calls.ToArray()) Call(() => call(arg0, arg1)); }
    }
}
