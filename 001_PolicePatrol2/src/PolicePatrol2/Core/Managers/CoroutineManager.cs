using System;
using System.Collections;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// Runs delayed actions for objects that may be hidden or gone by the time they fire.
    /// </summary>
    public class CoroutineManager : MonoBehaviourSinglton<CoroutineManager>
    {
        /// <summary>
        /// Calls action after delay seconds. The delay is game time unless unscaledTime is set.
        /// </summary>
        public void CallAction(Action action, float delay, bool unscaledTime = false)
        {
            StartCoroutine(CallAfter(action, delay, unscaledTime));
        }

        private IEnumerator CallAfter(Action action, float delay, bool unscaledTime)
        {
            if (unscaledTime)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }
            action();
        }
    }
}
