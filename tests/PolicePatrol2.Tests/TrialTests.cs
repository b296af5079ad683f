using System;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>Job 23: the time trial of the main menu's panel and the map, against the server stand-in.</summary>
    public class TrialTests : GameTest, IClassFixture<GameServerFixture>
    {
        const string Finish = "call Pist2(Clone)/Finish TriggerController.OnTriggerEnter PlayerCar";

        static int Coin { get { return DatabaseManager.Instance.CurrencyData.Coin; } }

        public TrialTests(GameServerFixture server)
        {
            // The map's network probe goes to the server stand-in too.
            string rewrite = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            if (!rewrite.Contains("norlalia"))
                Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", rewrite + " https://www.norlalia.ir/=" + rewrite.Substring(rewrite.IndexOf('=') + 1).Split(' ')[0]);
        }

        void LogIn()
        {
            Play("press MainPageController.GoToProfile", "type RegisterLogin/usernameInput sara", "type RegisterLogin/passwordInput sara1234",
                "press LoginRegisterPageController.Login", "wait 1");
        }

        /// <summary>The main menu's time-trial button, the track's info, the garage's play button: the countdown.</summary>
        string StartTrial()
        {
            return Play("click MainMenu/btn", "wait 1", "click Map/nextFooterBtn", "click Garage/playBtn", "wait 6", "screen");
        }

        /// <summary>Drives for that long after the countdown and crosses the finish: the result page and the coins
        /// it paid (the game's ads may pay too, later); then back to the main menu.</summary>
        string FinishAfter(int seconds, out int paid)
        {
            Play("wait " + (3 + seconds));
            int coin = Coin;
            string result = Play(Finish, "wait 5", "screen");
            paid = Coin - coin;
            Play("press MissionStatePageController.ApplyMainMenu", "wait 1");
            return result;
        }

        [Fact]
        public void ATimeTrialCountsDownTimesTheRunPaysItsMedalAndItsRecordTopsTheLeaderboard()
        {
            UnityEngine.Random.InitState(1);
            LogIn();
            Assert.Contains("MainMenu/playCountLeftTxt: 3", Play("screen"));
            Assert.Contains("HUD/timerTxt: 03", StartTrial());
            string result = FinishAfter(10, out int paid);
            Assert.Contains("MissionState/endLevelTimeTxt: 10.96", result);
            Assert.Contains("MissionState/earnedCoinTxt: +1,500", result);
            Assert.Equal(1500, paid);

            string menu = Play("screen");
            Assert.Contains("MainMenu/bestMyReocrdTxt: 0:10.96", menu);
            Assert.Contains("MainMenu/bestRecordTxt: 0:10.96", menu);
            Assert.Contains("MainMenu/myRank: 1", menu);
            Assert.Contains("MainMenu/playCountLeftTxt: 2", menu);
        }
    }
}
