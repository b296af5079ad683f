// Stand-in for the TapsellPlus ad SDK (namespace TapsellPlusSDK; not on this machine): a rewarded video or native
// banner request fills after 1 s, a shown video plays to its end after its length and reports open, reward and
// close, on the ad clock of the FenvedorJava stand-in (engine's unscaled time). Errors come as the SDK's native
// JSON {"zoneId","message"}: this library cannot see the game's own copy of TapsellPlusSDK.TapsellError, which is
// read from that JSON. An empty zone id is refused as an unknown zone.
using System;
using System.Collections.Generic;
using FenvedorJava;
using Newtonsoft.Json;
using UnityEngine;

namespace TapsellPlusSDK
{
    public static class TapsellPlus
    {
        const float FillDelay = 1f;
        const float VideoLength = 15f;

        /// <summary>Filled video ads by zone id, waiting to be shown.</summary>
        static readonly HashSet<string> readyVideos = new HashSet<string>();

        public static void requestRewardedVideo(string zoneId, Action<string> onRequestResponse, Action<string> onRequestError)
        {
            if (UnknownZone(zoneId, onRequestError)) return;
            AdClock.After(FillDelay, () =>
            {
                readyVideos.Add(zoneId);
                onRequestResponse(zoneId);
            });
        }

        public static void showAd(string zoneId, Action<string> onOpenAd, Action<string> onCloseAd, Action<string> onReward, Action<string> onShowError)
        {
            if (!readyVideos.Remove(zoneId))
            {
                AdClock.After(0f, () => onShowError(Error(zoneId, "no ad is ready for this zone")));
                return;
            }
            AdClock.After(0f, () => onOpenAd(zoneId));
            AdClock.After(VideoLength, () =>
            {
                onReward(zoneId);
                onCloseAd(zoneId);
            });
        }

        public static void requestNativeBanner(string zoneId, Action<TapsellPlusNativeBannerAd> onRequestResponse, Action<string> onRequestError)
        {
            if (UnknownZone(zoneId, onRequestError)) return;
            AdClock.After(FillDelay, () => onRequestResponse(new TapsellPlusNativeBannerAd
            {
                zoneId = zoneId,
                adId = Guid.NewGuid().ToString("N"),
                title = "TapsellPlus native ad",
                description = "A stand-in native banner ad.",
                callToActionText = "Open",
                landscapeBannerImage = new Texture2D(640, 360)
            }));
        }

        /// <summary>Reports a click on a native banner; the SDK opens the ad's page.</summary>
        public static void nativeBannerAdClicked(string zoneId, string adId)
        {
            Debug.Log("TapsellPlus: native banner " + adId + " of zone " + zoneId + " clicked");
            Application.OpenURL("https://tapsell.example/ad/" + adId);
        }

        static bool UnknownZone(string zoneId, Action<string> onError)
        {
            if (!string.IsNullOrEmpty(zoneId)) return false;
            AdClock.After(0f, () => onError(Error(zoneId, "unknown zone id")));
            return true;
        }

        static string Error(string zoneId, string message)
        {
            return JsonConvert.SerializeObject(new { zoneId, message });
        }
    }

    /// <summary>A filled native banner ad.</summary>
    public class TapsellPlusNativeBannerAd
    {
        public string zoneId;
        public string adId;
        public string title;
        public string description;
        public string callToActionText;
        public Texture2D landscapeBannerImage;

        public void clicked()
        {
            TapsellPlus.nativeBannerAdClicked(zoneId, adId);
        }
    }
}
