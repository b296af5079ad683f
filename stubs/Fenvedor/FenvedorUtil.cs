// Stand-in for the ad network's Java glue classes com.selvolix.unityplugin.FenvedorUtil, FenvedorActivity and the
// fenvedorCallback interface (no JVM here): they hand the game's proxy to the ad network and start video playback.
using System;
using UnityEngine;

namespace FenvedorJava
{
    /// <summary>The Java listener interface the game's AndroidJavaProxy implements; the ad network calls these by name.</summary>
    [JavaClass("com.selvolix.unityplugin.fenvedorCallback")]
    public interface fenvedorCallback
    {
        void onPopupReady();
        void onPopupShow();
        void onPopupFail(string desc);
        void onPopupRequest();
        void onPopupClose();
        void onPopupClick();
        void onVideoReady();
        void onVideoFail(string desc);
        void onVideoRequest();
        void onVideoStart();
        void onVideoClick();
        void onVideoResult(bool state);
        void onBannerReady();
        void onBannerFail(string desc);
        void onBannerRequest();
        void onBannerShow();
        void onBannerClick();
    }

    [JavaClass("com.selvolix.unityplugin.FenvedorUtil")]
    public class FenvedorUtil
    {
        internal static Activity activity;

        public static void setCallBackListener(AndroidJavaProxy callback, Activity activity)
        {
            FenvedorUtil.activity = activity;
            Fenvedor.listener = callback;
        }

        /// <summary>Starts the given activity class (as an Intent would, after this call returns); it plays the video.</summary>
        public static void gotoVideo(Activity activity, Type activityClass, string zone)
        {
            activity.runOnUiThread(() => ((FenvedorActivity)Activator.CreateInstance(activityClass)).onCreate(zone));
        }

        public static void showBanner(string zone, Activity activity) { Fenvedor.showBanner(activity, zone); }

        public void loadVideo() { Fenvedor.cacheVideo(activity); }
    }

    [JavaClass("com.selvolix.unityplugin.FenvedorActivity")]
    public class FenvedorActivity : Activity
    {
        internal void onCreate(string zone) { Fenvedor.showVideo(this, zone); }
    }
}
