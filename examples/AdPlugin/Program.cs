// Example of the ad plug-in (002_selvolix): does the host's part and no more. It hands AdPlugin.initializeAd a callback
// that prints each event as it arrives, caches and shows a popup, caches and shows a video to its result, shows a banner,
// running the engine's frames until the Fenvedor stand-ins answer; then shows a video with none cached through the
// game's own adCallback, which logs the failure.
using System;
using selvolix;
using UnityEngine;

namespace PolicePatrol2.Examples
{
    public static class Program
    {
        /// <summary>The caller's callback: prints each event with the engine time it arrived at.</summary>
        class Printer : AdPlugin.AdCallback
        {
            public string last;
            void Print(string name, object arg = null)
            {
                last = name;
                System.Console.WriteLine(Time.unscaledTime.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "s " + name + (arg == null ? "" : " " + arg));
            }
            public void onPopupReady() { Print("onPopupReady"); }
            public void onPopupShow() { Print("onPopupShow"); }
            public void onPopupFail(string desc) { Print("onPopupFail", desc); }
            public void onPopupRequest() { Print("onPopupRequest"); }
            public void onPopupClose() { Print("onPopupClose"); }
            public void onPopupClick() { Print("onPopupClick"); }
            public void onVideoReady() { Print("onVideoReady"); }
            public void onVideoFail(string desc) { Print("onVideoFail", desc); }
            public void onVideoRequest() { Print("onVideoRequest"); }
            public void onVideoStart() { Print("onVideoStart"); }
            public void onVideoClick() { Print("onVideoClick"); }
            public void onVideoResult(bool state) { Print("onVideoResult", state); }
            public void onBannerReady() { Print("onBannerReady"); }
            public void onBannerFail(string desc) { Print("onBannerFail", desc); }
            public void onBannerRequest() { Print("onBannerRequest"); }
            public void onBannerShow() { Print("onBannerShow"); }
            public void onBannerClick() { Print("onBannerClick"); }
        }

        static readonly Printer printer = new Printer();

        /// <summary>Runs frames until the named event arrives (at most 30 s of engine time).</summary>
        static void Until(string name)
        {
            float end = Time.unscaledTime + 30f;
            while (printer.last != name && Time.unscaledTime < end) Engine.Step();
        }

        public static int Main(string[] args)
        {
            Application.logToConsole = true;
            var plugin = new AdPlugin();
            plugin.initializeAd(printer);
            plugin.cachePopup();
            Until("onPopupReady");
            plugin.showPopup();
            Until("onPopupClose");
            plugin.cacheVideo("video");
            Until("onVideoReady");
            System.Console.WriteLine("isReadyVideo: " + plugin.isReadyVideo());
            plugin.showVideo("video");
            Until("onVideoResult");
            plugin.createBanner("banner");
            Until("onBannerShow");

            System.Console.WriteLine("showVideo with none cached, through the game's adCallback (it logs only a failure):");
            plugin.initializeAd((AdPlugin.AdCallback)Activator.CreateInstance(typeof(AdPlugin).Assembly.GetType("adCallback")));
            plugin.showVideo("video");
            Engine.Run(0.5f);
            return 0;
        }
    }
}
