using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// Clock text for timers, records and counters. Negative times show as zero.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// Two-digit minutes and seconds, with hours in front when there are any: 75 gives "01:15",
        /// 3725 gives "1:02:05".
        /// </summary>
        public static string GetTimeStyle(int seconds)
        {
            seconds = Mathf.Max(0, seconds);
            int hours = seconds / 3600;
            string clock = GetZeroValue(seconds / 60 % 60) + ":" + GetZeroValue(seconds % 60);
            return hours > 0 ? hours + ":" + clock : clock;
        }

        /// <summary>
        /// Two-digit minutes, seconds and hundredths: 75.5 gives "01:15.50".
        /// </summary>
        public static string GetTimeStyleMiliSec(float seconds)
        {
            seconds = Mathf.Max(0f, seconds);
            return GetZeroValue((int)seconds / 60) + ":" + GetZeroValue((int)seconds % 60) + "." + Hundredths(seconds);
        }

        /// <summary>
        /// Seconds alone under a minute, else minutes and two-digit seconds: 45 gives "45", 75
        /// gives "1:15". zeroSeconds pads seconds alone to two digits ("05"); miliSec adds the
        /// hundredths (".50").
        /// </summary>
        public static string GetTimeStyleWithoutZeroMinutes(float seconds, bool zeroSeconds = false, bool miliSec = false)
        {
            seconds = Mathf.Max(0f, seconds);
            int minutes = (int)seconds / 60;
            int secs = (int)seconds % 60;
            string clock;
            if (minutes > 0)
            {
                clock = minutes + ":" + GetZeroValue(secs);
            }
            else
            {
                clock = zeroSeconds ? GetZeroValue(secs) : secs.ToString();
            }
            return miliSec ? clock + "." + Hundredths(seconds) : clock;
        }

        /// <summary>
        /// At least two digits: 5 gives "05", 120 gives "120".
        /// </summary>
        public static string GetZeroValue(int value)
        {
            return value.ToString("00");
        }

        /// <summary>
        /// Truncated, with a float's own error forgiven: 2000 - 1989.04 (10.95996 as a float) gives "96".
        /// </summary>
        private static string Hundredths(float seconds)
        {
            return GetZeroValue(Mathf.Min(99, (int)((seconds - Mathf.Floor(seconds)) * 100f + 0.01f)));
        }
    }
}
