// Stand-in for the ad network's Java SDK class com.fenvedor.Fenvedor (no JVM here): requests fill after a short
// delay, a shown popup closes after its length, a shown video plays to its end after its length (engine time,
// unscaled as a native ad's clock is), and each step is reported through the registered fenvedorCallback proxy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenvedorJava
{
    [JavaClass("com.fenvedor.Fenvedor")]
    public static class Fenvedor
    {
        const float FillDelay = 1f;
        const float PopupLength = 5f;
        const float VideoLength = 15f;
        const string NotInitialized = "not initialized";

        internal static AndroidJavaProxy listener;
        static Activity initActivity;
        static bool popupReady, videoReady;

        public static void init(Activity activity)
        {
            initActivity = activity;
            AdClock.Ensure();
        }

        public static void cachePopup(Activity activity) { cachePopup(activity, ""); }

        public static void cachePopup(Activity activity, string zone)
        {
            if (Failed(nameof(fenvedorCallback.onPopupFail))) return;
            Report(0f, nameof(fenvedorCallback.onPopupRequest));
            AdClock.After(FillDelay, () =>
            {
                popupReady = true;
                Tell(nameof(fenvedorCallback.onPopupReady));
            });
        }

        public static void cacheAdmobPopup(Activity activity) { cachePopup(activity); }

        public static void showPopup(Activity activity)
        {
            if (Failed(nameof(fenvedorCallback.onPopupFail))) return;
            if (!popupReady)
            {
                Report(0f, nameof(fenvedorCallback.onPopupFail), "no ad");
                return;
            }
            popupReady = false;
            Report(0f, nameof(fenvedorCallback.onPopupShow));
            Report(PopupLength, nameof(fenvedorCallback.onPopupClose));
        }

        public static void showAdmobPopup(Activity activity) { showPopup(activity); }

        public static void cacheVideo(Activity activity) { cacheVideo(activity, ""); }

        public static void cacheVideo(Activity activity, string zone)
        {
            if (Failed(nameof(fenvedorCallback.onVideoFail))) return;
            Report(0f, nameof(fenvedorCallback.onVideoRequest));
            AdClock.After(FillDelay, () =>
            {
                videoReady = true;
                Tell(nameof(fenvedorCallback.onVideoReady));
            });
        }

        public static bool isReadyVideo(Activity activity) { return videoReady; }

        internal static void showVideo(Activity activity, string zone)
        {
            if (Failed(nameof(fenvedorCallback.onVideoFail))) return;
            if (!videoReady)
            {
                Report(0f, nameof(fenvedorCallback.onVideoFail), "no ad");
                return;
            }
            videoReady = false;
            Report(0f, nameof(fenvedorCallback.onVideoStart));
            Report(VideoLength, nameof(fenvedorCallback.onVideoResult), true);
        }

        internal static void showBanner(Activity activity, string zone)
        {
            if (Failed(nameof(fenvedorCallback.onBannerFail))) return;
            Report(0f, nameof(fenvedorCallback.onBannerRequest));
            Report(FillDelay, nameof(fenvedorCallback.onBannerReady));
            Report(FillDelay, nameof(fenvedorCallback.onBannerShow));
        }

        /// <summary>Before init the SDK answers every request with its fail event.</summary>
        static bool Failed(string failEvent)
        {
            if (initActivity != null) return false;
            Report(0f, failEvent, NotInitialized);
            return true;
        }

        static void Report(float delay, string method, params object[] args) { AdClock.After(delay, () => Tell(method, args)); }

        /// <summary>Calls the registered proxy; with none registered the event goes nowhere.</summary>
        static void Tell(string method, params object[] args)
        {
            if (listener != null) listener.Invoke(method, args);
        }

        /// <summary>The app process ends with the scene (Engine.Reset): the SDK's state goes with it.</summary>
        internal static void Clear()
        {
            listener = null;
            initActivity = null;
            popupReady = videoReady = false;
            FenvedorUtil.activity = null;
        }
    }

    /// <summary>The SDK's timer: a hidden scene object that runs due events each frame on the engine's unscaled clock.</summary>
    sealed class AdClock : MonoBehaviour
    {
        static AdClock running;
        readonly List<Tuple<float, Action>> pending = new List<Tuple<float, Action>>();

        internal static void Ensure()
        {
            if (running != null) return;
            var go = new GameObject("Fenvedor ad SDK (stand-in)");
            DontDestroyOnLoad(go);
            running = go.AddComponent<AdClock>();
        }

        internal static void After(float seconds, Action action)
        {
            Ensure();
            running.pending.Add(Tuple.Create(Time.unscaledTime + seconds, action));
        }

        void Update()
        {
            foreach (var due in pending.Where(p => p.Item1 <= Time.unscaledTime).OrderBy(p => p.Item1).ToList())
            {
                pending.Remove(due);
                try { due.Item2(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        void OnDestroy() { Fenvedor.Clear(); }
    }
}
