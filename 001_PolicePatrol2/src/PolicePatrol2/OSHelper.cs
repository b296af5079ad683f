/*
 * Tells whether the game is running on Android, by Unity's reported runtime platform.
 */
using UnityEngine;

namespace PolicePatrol2
{
    public static class OSHelper
    {
        public static bool IsAndroidDevice
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }
    }
}
