// Part of the Unity engine stand-in: UnityEvent and UnityAction (runtime listeners, and the persistent ones a scene or prefab wires).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Wired in the scene or prefab (UnityEventTools): a method, with the argument the inspector gives it or the event's own.
        internal class PersistentCall { public Delegate call; public object[] args; }

        [NonSerialized] internal List<Delegate> m_calls = new List<Delegate>();
        // Instantiate copies the persistent calls, pointed at the clones.
        [NonSerialized] internal List<PersistentCall> m_persistent = new List<PersistentCall>();

        internal List<Delegate> Calls { get { return m_calls ?? (m_calls = new List<Delegate>()); } }
        internal void Add(Delegate d) { Calls.Add(d); }
        /// <summary>
        /// Only the last matching listener is removed here. Unity's RemoveListener drops every
        /// listener with the same target and method, so a listener added twice is gone after one
        /// call in Unity but still runs once more here.
        /// </summary>
        internal void Remove(Delegate d) { int i = Calls.LastIndexOf(d); if (i >= 0) Calls.RemoveAt(i); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public int GetPersistentEventCount() { return m_persistent == null ? 0 : m_persistent.Count; }

        // Persistent calls run first. Listeners added or removed while the event runs take effect from the next Invoke.
        internal Delegate[] Snapshot(params object[] eventArgs)
        {
            foreach (PersistentCall p in (m_persistent ?? new List<PersistentCall>()).ToArray())
            {
                try { p.call.DynamicInvoke(p.args ?? eventArgs); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return Calls.ToArray();
        }

        internal void CopyPersistent(UnityEventBase from, Func<Object, Object> remap)
        {
            m_persistent = new List<PersistentCall>();
            foreach (PersistentCall p in from.m_persistent ?? new List<PersistentCall>())
            {
                Object target = p.call.Target as Object;
                Delegate call = (object)target == null ? p.call : Delegate.CreateDelegate(p.call.GetType(), remap(target), p.call.Method);
                object[] args = p.args == null ? null : Array.ConvertAll(p.args, a => a is Object ? remap((Object)a) : a);
                m_persistent.Add(new PersistentCall { call = call, args = args });
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot(arg0)) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot(arg0, arg1)) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Snapshot(arg0, arg1, arg2)) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (Delegate d in Snapshot(arg0, arg1, arg2, arg3)) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { Add(unityEvent, call, null); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { Add(unityEvent, call, null); }
        public static void AddPersistentListener<T0, T1, T2>(UnityEvent<T0, T1, T2> unityEvent, UnityAction<T0, T1, T2> call) { Add(unityEvent, call, null); }
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { Add(unityEvent, call, new object[0]); }
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) { Add(unityEvent, call, new object[] { argument }); }
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) { Add(unityEvent, call, new object[] { argument }); }
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object { Add(unityEvent, call, new object[] { argument }); }

        static void Add(UnityEventBase unityEvent, Delegate call, object[] args)
        {
            unityEvent.m_persistent.Add(new UnityEventBase.PersistentCall { call = call, args = args });
        }
    }
}
