// Stand-in for UnityEngine.Events (Unity is not on this machine): UnityAction delegates and UnityEvent with real
// runtime listeners; Invoke calls a snapshot of them in order and skips those whose target object is destroyed.
// Listeners wired in the inspector (persistent calls: a target object and its public method's name) are serialized
// with the event and called first; UnityEditor.Events.UnityEventTools adds them, as the inspector does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a copy made by Instantiate starts without them, as in Unity.
        readonly List<Delegate> calls = new List<Delegate>();

        // Serialized, so a copy made by Instantiate calls the copies of the targets inside the copied hierarchy.
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        /// <summary>The inspector-wired calls of a method without arguments, in order; a destroyed target is skipped.</summary>
        protected void InvokePersistent()
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                var method = call.m_Target.GetType().GetMethod(call.m_MethodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, Type.EmptyTypes, null);
                if (method != null) method.Invoke(call.m_Target, null);
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        public void RemoveAllListeners() { calls.Clear(); }

        /// <summary>The listeners to call now: added or removed during an Invoke, they count from the next one.</summary>
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (var call in calls.ToArray())
            {
                // Unity skips a call whose target is a destroyed object.
                if (call.Target is Object target && target == null) continue;
                yield return (T)call;
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in Calls<UnityAction>()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>()) call(arg0);
        }
    }

    [Serializable]
    class PersistentCall
    {
        [SerializeField] public Object m_Target;
        [SerializeField] public string m_MethodName;
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>What the inspector does when a listener is wired to an event.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }
    }
}
