// Stand-in for the Java classes com.unity3d.player.UnityPlayer and android.app.Activity that the ad network's Unity
// plug-in (and the game's rate-us) reaches through the Android bridge (no JVM here): the game's one activity, whose UI
// thread is the next frame.
using System;
using UnityEngine;

namespace FenvedorJava
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();
    }

    public class Activity
    {
        /// <summary>Opens another app (here: logs the intent).</summary>
        public void startActivity(AndroidOS.Intent intent)
        {
            Debug.Log("startActivity " + intent);
        }

        /// <summary>Runs the runnable on the UI thread, here during the next frame; what it throws is logged.</summary>
        public void runOnUiThread(AndroidJavaRunnable action)
        {
            Engine.RunOnMainThread(() =>
            {
                try { action(); }
                catch (Exception ex) { Debug.LogException(ex); }
            });
        }
    }
}
