/*
 * Checks the shop's purchases, rewarded videos, wheel of fortune, cheat-code page and native ads,
 * and the ad plug-in's callback order. A purchase only pays when the billing store was told to pay
 * the next one first, so each paid click is preceded by PayNextPurchase. Most tests run timed Play
 * scripts and match screen text; the trailing "\n" after a number keeps, say, "50000" from
 * matching inside "500000". Random.InitState fixes the wheel spin and the menu video reward so
 * they repeat from run to run. The Recorder class captures the plug-in's events in order so the
 * whole sequence can be compared at once.
 */
using System;
using System.Collections.Generic;
using PolicePatrol2.UI;
using selvolix;
using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    public class ShopTests : GameTest
    {
        public ShopTests()
        {
            // xUnit makes a new instance for every test, so each test starts with an empty billing
            // store and no pending payment.
            Billing.Store.Clear();
        }

        [Fact]
        public void UnpaidPurchaseGrantsNothingAndPaidOneGrantsAndSaves()
        {
            // Without a paid purchase the click grants nothing and coins stay at the starting
            // 50000.
            Play("press MainPageController.GoToShop", "click Shop/Items0/btn", "wait 1");
            Assert.Contains("Canvas/coinTxt: 50000\n", Play("screen"));

            Billing.Store.PayNextPurchase();
            string shown = Play("click Shop/Items0/btn", "wait 1", "screen");
            // The paid pack adds 400000 to the 50000, giving 450000, and the restart checks that
            // the total was saved.
            Assert.Contains("Canvas/coinTxt: 450000\n", shown);
            Assert.Contains("PopUp/messageTxt: ﺪﺷ ﻪﻓﺎﺿﺍ ﺖﺑﺎﺴﺣ ﻪﺑ ﻪﮑﺳ 400000", shown);

            Restart();
            Assert.Contains("Canvas/coinTxt: 450000\n", Play("screen"));
        }

        [Fact]
        public void BoughtGemsCanBeBoughtAgainAfterLeavingTheShopWhileASpecialPackStaysOwned()
        {
            Play("press MainPageController.GoToShop");
            // Every click is paid first, so any grant missing from the final totals was refused by
            // the game, not by billing.
            foreach (string item in new[] { "Items2", "Items2", "Items7", "Items7" })
            {
                Billing.Store.PayNextPurchase();
                Play("click Shop/" + item + "/btn", "wait 1");
            }

            // Leaving and reopening the shop is what allows the gem pack to be bought again.
            Play("click Canvas/backBtn", "press MainPageController.GoToShop");
            foreach (string item in new[] { "Items2", "Items7" })
            {
                Billing.Store.PayNextPurchase();
                Play("click Shop/" + item + "/btn", "wait 1");
            }
            Restart();
            string shown = Play("screen");
            Assert.Contains("Canvas/gemTxt: 300\n", shown);
            Assert.Contains("Canvas/coinTxt: 250000\n", shown);
        }

        [Fact]
        public void PaidRemoveAdsStopsTheShopsNativeAd()
        {
            string shop = Play("press MainPageController.GoToShop", "wait 4", "screen");
            Assert.Contains("NativeAdPopUp/root/title", shop);
            // Items8 shows 12,000 with a 0 offer percent before it is bought.
            Assert.Contains("Shop/Items8/oldPriceTxt: 12,000\n  Shop/Items8/offerPercent: 0\n", shop);
            Billing.Store.PayNextPurchase();
            // The ad is closed first so the purchase button can be clicked.
            Play("click NativeAdPopUp/root/closeBtn", "click Shop/Items8/btn", "wait 1", "click Canvas/backBtn");
            Assert.DoesNotContain("NativeAdPopUp/root/title", Play("press MainPageController.GoToShop", "wait 4", "screen"));
        }

        [Fact]
        public void VideoForGemCountsDownAndGrantsAtZero()
        {
            // Sets the counter to 2 so one video leaves 1 and the second grants.
            DatabaseManager.Instance.ProfileData.SetVideoShownForGem(2);
            // The 17-second wait covers the whole video before the screen is read.
            string shown = Play("press MainPageController.GoToShop", "click Shop/Items4/btn", "wait 17", "screen");
            Assert.Contains("PopUp/messageTxt: ﺱﺎﻤﻟﺍ ﻩﺰﯾﺎﺟ ﺎﺗ ﺮﮕﯾﺩ ﯼﻮﯾﺪﯾﻭ 1", shown);
            // After the first video the counter shows 1 and gems stay at 50.
            Assert.Contains("Canvas/gemTxt: 50\n", shown);

            // After the second video gems rise from 50 to 51 and the counter resets to 5.
            shown = Play("wait 120", "click Shop/Items4/btn", "wait 17", "screen");
            Assert.Contains("Canvas/gemTxt: 51\n", shown);
            Assert.Contains("Shop/Items4/remainigVideoCountTxt: 5", shown);
        }

        [Fact]
        public void VideoForCoinGrantsAndStartsItsCoolDownThatDeniesTheNextVideo()
        {
            string shown = Play("press MainPageController.GoToShop", "click Shop/Items5/btn", "wait 17", "screen");
            // One coin video adds 3500 to 50000, giving 53500, and the cool-down timer text
            // starts.
            Assert.Contains("Canvas/coinTxt: 53500\n", shown);
            Assert.Contains("Shop/VideoTimer/rewardWatchVideoTxt: 01:5", shown);

            // A second video during the cool-down leaves coins at 53500.
            Assert.Contains("Canvas/coinTxt: 53500\n", Play("click Shop/Items5/btn", "wait 17", "screen"));
        }

        [Fact]
        public void WheelOfFortuneGivesTheDaysFreeTurnThenATurnPerWatchedVideo()
        {
            // Seeding the random generator makes the free spin land the same way each run.
            UnityEngine.Random.InitState(1);
            string shown = Play("press MainPageController.GoToShop", "click Shop/Items6/btn", "click WheelOfFortune/spinBtn", "screen");
            Assert.Contains("[WheelOfFortune popup]", shown);
            Assert.DoesNotContain("Canvas/gemTxt: 50\n", shown);
            // The free spin's result is read from the screen instead of being hard-coded.
            int gems = GemsShown(shown);

            // A second spin changes nothing until its video has played; after 16 more seconds the
            // gems differ.
            Assert.Contains("Canvas/gemTxt: " + gems + "\n", Play("click WheelOfFortune/spinBtn", "wait 1", "screen"));
            Assert.DoesNotContain("Canvas/gemTxt: " + gems + "\n", Play("wait 16", "screen"));
        }

        [Fact]
        public void CheatCodePageOpensFromTheShopAndBackClosesIt()
        {
            Assert.Contains("[CheatCode page]", Play("press MainPageController.GoToShop", "press ShopPageController.ShowCheatCode", "screen"));
            string shown = Play("click Canvas/backBtn", "screen");
            Assert.DoesNotContain("[CheatCode page]", shown);
            Assert.Contains("[Shop page]", shown);
        }

        [Fact]
        public void MenuVideoRewardPopupGrantsTheAmountItShows()
        {
            // The seed is set before the restart so the menu reward popup appears and its amount
            // repeats.
            UnityEngine.Random.InitState(2);
            Restart();
            string shown = Play("press MainPageController.GoToGarage", "wait 2", "screen");
            Assert.Contains("[VideoRewardPopup popup]", shown);
            // Reads the number after "+" up to the end of that line.
            int reward = int.Parse(shown.Split("VideoRewardPopup/valueText: +")[1].Split('\n')[0]);

            // After the video, coins are the starting 50000 plus exactly the shown reward.
            Assert.Contains("Canvas/coinTxt: " + (50000 + reward) + "\n", Play("wait 16", "screen"));
        }

        [Fact]
        public void MenuVideoRewardPopupLeftBeforeItAppearsPlaysNoVideo()
        {
            UnityEngine.Random.InitState(2);
            Restart();
            // Escape before the popup appears leaves the garage, and 18 seconds later no popup has
            // shown and no coins were added.
            string shown = Play("press MainPageController.GoToGarage", "key Escape", "wait 18", "screen");
            Assert.DoesNotContain("[VideoRewardPopup popup]", shown);
            Assert.Contains("Canvas/coinTxt: 50000\n", shown);
        }

        [Fact]
        public void WithoutADeemaAdTheMissionResultAndTheShopShowTapsellPlusNativeAd()
        {
            // Makes the first ad network return no ad once, so the page falls back to the other
            // network's native ad.
            Deema.DeemaAds.NoFillNext();
            // Opens the mission result page directly with a zero degree result rather than playing
            // a mission.
            UIManager.ChangePage = PagesEnum.MissionState;
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass { degree = 0 });
            Assert.Contains("MissionState/root/adTitle: TapsellPlus native ad", Play("wait 3", "press MissionStatePageController.ApplyNext", "screen"));

            Deema.DeemaAds.NoFillNext();
            Assert.Contains("NativeAdPopUp/root/title: TapsellPlus native ad", Play("press MainPageController.GoToShop", "wait 5", "screen"));
        }

        [Fact]
        public void MissionResultShowsTheDeemaNativeAdOnNextAndTheNextStepHidesIt()
        {
            UIManager.ChangePage = PagesEnum.MissionState;
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass { degree = 0 });
            // The ad is not shown on the result page itself, only after the next button.
            Assert.DoesNotContain("MissionState/root/adTitle", Play("wait 2", "screen"));
            Assert.Contains("MissionState/root/adTitle: Deema native ad", Play("press MissionStatePageController.ApplyNext", "screen"));
            Assert.DoesNotContain("MissionState/root/adTitle", Play("wait 6", "press MissionStatePageController.ApplyNext", "screen"));
        }

        [Fact]
        public void AdTestButtonWritesTheVideoResultThenTheCoolDown()
        {
            // The first press starts a video, the second after it ends hits the cool-down.
            Assert.Contains("AdsManagerTEST/logError: Wait For Play Video", Play("click AdsManagerTEST/playAds", "screen"));
            Assert.Contains("AdsManagerTEST/logError: Video Rewarded", Play("wait 17", "screen"));
            Assert.Contains("AdsManagerTEST/logError: Next video in 1", Play("click AdsManagerTEST/playAds", "screen"));
        }

        /// <summary>The plug-in's caller: records the events in their order.</summary>
        class Recorder : AdPlugin.AdCallback
        {
            public readonly List<string> events = new List<string>();
            /// <summary>
            /// Each callback appends its own name, plus the description or result where there is
            /// one.
            /// </summary>
            public void onPopupReady() { events.Add("popupReady"); }
            public void onPopupShow() { events.Add("popupShow"); }
            public void onPopupFail(string desc) { events.Add("popupFail " + desc); }
            public void onPopupRequest() { events.Add("popupRequest"); }
            public void onPopupClose() { events.Add("popupClose"); }
            public void onPopupClick() { events.Add("popupClick"); }
            public void onVideoReady() { events.Add("videoReady"); }
            public void onVideoFail(string desc) { events.Add("videoFail " + desc); }
            public void onVideoRequest() { events.Add("videoRequest"); }
            public void onVideoStart() { events.Add("videoStart"); }
            public void onVideoClick() { events.Add("videoClick"); }
            /// <summary>
            /// A bool formats as "True" or "False", which is why the expected list holds
            /// "videoResult True".
            /// </summary>
            public void onVideoResult(bool state) { events.Add("videoResult " + state); }
            public void onBannerReady() { events.Add("bannerReady"); }
            public void onBannerFail(string desc) { events.Add("bannerFail " + desc); }
            public void onBannerRequest() { events.Add("bannerRequest"); }
            public void onBannerShow() { events.Add("bannerShow"); }
            public void onBannerClick() { events.Add("bannerClick"); }
        }

        [Fact]
        public void AdPluginCachesAndShowsAPopupPlaysAVideoToItsResultAndShowsABanner()
        {
            var recorder = new Recorder();
            var plugin = new AdPlugin();
            // The recorder is registered before any request so every event is captured.
            plugin.initializeAd(recorder);
            plugin.cachePopup();
            // Each wait gives the plug-in time to load or play before the next call; the video
            // needs 16 seconds to reach its result.
            Play("wait 1.5");
            plugin.showPopup();
            Play("wait 6");
            plugin.cacheVideo("video");
            Play("wait 1.5");
            Assert.True(plugin.isReadyVideo());
            plugin.showVideo("video");
            Play("wait 16");
            plugin.createBanner("banner");
            Play("wait 1.5");
            Assert.Equal(new[] { "popupRequest", "popupReady", "popupShow", "popupClose", "videoRequest", "videoReady",
                "videoStart", "videoResult True", "bannerRequest", "bannerReady", "bannerShow" }, recorder.events);
        }

        [Fact]
        public void GamesAdCallbackLogsAVideoThatFails()
        {
            var logged = new List<string>();
            Application.LogCallback log = (message, trace, type) => logged.Add(message);
            Application.logMessageReceived += log;
            var plugin = new AdPlugin();
            // Creates the game's own callback type, found by name in the game assembly, with its
            // parameterless constructor.
            plugin.initializeAd((AdPlugin.AdCallback)Activator.CreateInstance(Host.GameScene.GameAssembly.GetType("adCallback")));
            // Showing a video that was never cached makes the plug-in report a failure.
            plugin.showVideo("video");
            Play("wait 0.5");
            // The handler is removed before asserting so later log messages are not collected.
            Application.logMessageReceived -= log;
            Assert.Contains("no ad", logged);
        }

        /// <summary>
        /// Takes the gem count after the first "Canvas/gemTxt: " up to the line end; if the label
        /// is missing, the [1] index throws.
        /// </summary>
        static int GemsShown(string shown)
        {
            return int.Parse(shown.Split("Canvas/gemTxt: ")[1].Split('\n')[0]);
        }
    }
}
