// Stand-in for UnityEngine.Events (Unity is not on this machine): UnityAction delegates and UnityEvent with real
// runtime listeners; Invoke calls a snapshot of them in order and skips those whose target object is destroyed.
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

        protected void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (call != null) calls.RemoveAll(c => c.Equals(call));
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
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>()) call(arg0);
        }
    }
}
