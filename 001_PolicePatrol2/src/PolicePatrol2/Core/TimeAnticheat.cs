using System;
using UnityEngine;

namespace PolicePatrol2.Core
{
    /// <summary>
    /// The clock for repairs and waiting times. The device clock is read once, on the first call; after
    /// that the time moves only with the real time the game has been running, so changing the device
    /// clock while playing does not shorten a wait.
    /// </summary>
    public class TimeAnticheat : MonoBehaviourSingltonPersistantFull<TimeAnticheat>
    {
        private bool started;
        private DateTime startTime;
        private float startRealtime;

        public DateTime Now()
        {
            if (!started)
            {
                started = true;
                startTime = DateTime.Now;
                startRealtime = Time.realtimeSinceStartup;
            }
            return startTime.AddSeconds(Time.realtimeSinceStartup - startRealtime);
        }
    }
}
