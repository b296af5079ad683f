// Stand-in for UnityEngine.Animator (Unity is not on this machine): nothing animates; it records its parameters and the last state played and trigger set, for the host and tests to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2,
    }

    public struct AnimatorStateInfo
    {
        readonly float lengthValue;

        internal AnimatorStateInfo(float length) { lengthValue = length; }

        public float length { get { return lengthValue; } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public AnimatorUpdateMode updateMode;

        /// <summary>Stand-in only: the state last started with Play ("" before any).</summary>
        public string lastState { get; private set; } = "";

        /// <summary>Stand-in only: the trigger last set with SetTrigger ("" before any).</summary>
        public string lastTrigger { get; private set; } = "";

        /// <summary>Stand-in only: the length in seconds that GetCurrentAnimatorStateInfo reports for any state
        /// (1 by default, as an empty state lasts in Unity).</summary>
        public float stateLength = 1f;

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { lastState = stateName ?? ""; }

        public void StopPlayback() { }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            lastTrigger = name;
        }

        public void ResetTrigger(string name) { parameters[name] = false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateLength);
        }
    }
}
