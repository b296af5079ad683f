// Stand-in for the Deema ad network's native-ad SDK (not on this machine): a request fills after 1 s, on the ad
// clock of the FenvedorJava stand-in (engine's unscaled time), with a native ad whose title, description and
// banner picture (a real blank PNG) the game shows; display and click are reported (logged).
using System;
using FenvedorJava;
using UnityEngine;

namespace Deema
{
    public static class DeemaAds
    {
        const float FillDelay = 1f;

        static bool noFillNext;

        /// <summary>Stand-in only, for a test's own call: the next request finds no ad.</summary>
        public static void NoFillNext()
        {
            noFillNext = true;
        }

        public static void RequestNativeAd(Action<NativeResponse> onResponse, Action<string> onError)
        {
            bool noFill = noFillNext;
            noFillNext = false;
            AdClock.After(FillDelay, () =>
            {
                if (noFill)
                {
                    onError("no ad");
                    return;
                }
                string id = Guid.NewGuid().ToString("N");
                onResponse(new NativeResponse(id, new NativeAssets
                {
                    titel = new NativeText { Text = "Deema native ad" },
                    description = new NativeText { Text = "A stand-in native ad." },
                    image = new NativeImage { Picture = new Texture2D(640, 360).EncodeToPNG() }
                }));
            });
        }
    }

    public class NativeResponse
    {
        readonly string id;

        public NativeAssets AssetsDM { get; private set; }

        internal NativeResponse(string id, NativeAssets assets)
        {
            this.id = id;
            AssetsDM = assets;
        }

        public string GetRedirectUrl()
        {
            return "https://deema.example/ad/" + id;
        }

        public void OnNativeAdDisplay()
        {
            Debug.Log("Deema: native ad " + id + " displayed");
        }

        public void OnNativeAdClick()
        {
            Debug.Log("Deema: native ad " + id + " clicked");
        }
    }

    public class NativeAssets
    {
        public NativeText titel;
        public NativeText description;
        public NativeImage image;
    }

    public class NativeText
    {
        public string Text;
    }

    public class NativeImage
    {
        /// <summary>The encoded picture (PNG).</summary>
        public byte[] Picture;
    }
}
