/*
 * Plays the time trial and the map's free rides and quizzes by sending scripted commands to the
 * running game through Play, then checks the text of the screen dumps and the coin balance. Each
 * time-trial test logs in, starts a run through the main menu, the map and the garage, and waits
 * out the countdown. It then fires the finish trigger directly and reads the result page before
 * returning to the main menu. Tests seed UnityEngine.Random first where exact times and payouts
 * are compared, so the expected values repeat from run to run.
 */
using System;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>Job 23: the time trial of the main menu's panel and the map, against the server stand-in.</summary>
    public class TrialTests : GameTest, IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// Calls the finish trigger's OnTriggerEnter with the player car, so a run ends at an exact
        /// moment without any driving.
        /// </summary>
        const string Finish = "call Pist2(Clone)/Finish TriggerController.OnTriggerEnter PlayerCar";

        /// <summary>
        /// Reads the live balance each time it is used; FinishAfter samples it on both sides of the
        /// finish to work out a payout.
        /// </summary>
        static int Coin { get { return DatabaseManager.Instance.CurrencyData.Coin; } }

        public TrialTests(GameServerFixture server)
        {
            // The map's network probe goes to the server stand-in too.
            string rewrite = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            // xUnit builds a new instance for each test, so the check stops the rule from being
            // appended again. The new rule reuses the first target of the existing variable: for
            // "a=b c=d", the text after the first '=' is "b c=d", and its first space-separated
            // part is "b".
            if (!rewrite.Contains("norlalia"))
                Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", rewrite + " https://www.norlalia.ir/=" + rewrite.Substring(rewrite.IndexOf('=') + 1).Split(' ')[0]);
        }

        void LogIn()
        {
            // The trailing wait gives the login reply time to arrive before the next command.
            Play("press MainPageController.GoToProfile", "type RegisterLogin/usernameInput sara", "type RegisterLogin/passwordInput sara1234",
                "press LoginRegisterPageController.Login", "wait 1");
        }

        /// <summary>The main menu's time-trial button, the track's info, the garage's play button: the countdown.</summary>
        string StartTrial()
        {
            // The six-second wait covers loading and part of the countdown, so the dump still
            // shows the timer.
            return Play("click MainMenu/btn", "wait 1", "click Map/nextFooterBtn", "click Garage/playBtn", "wait 6", "screen");
        }

        /// <summary>Drives for that long after the countdown and crosses the finish: the result page and the coins
        /// it paid (the game's ads may pay too, later); then back to the main menu.</summary>
        string FinishAfter(int seconds, out int paid)
        {
            // The extra three seconds cover what is left of the countdown. FinishAfter(10) waits
            // 13 seconds, and the test expects 10.96 on the result page, not exactly 10.
            Play("wait " + (3 + seconds));
            // Sampled just before the finish so that earlier changes to the balance are not
            // counted as this run's payment.
            int coin = Coin;
            string result = Play(Finish, "wait 5", "screen");
            paid = Coin - coin;
            // Leaves the result page so that the next StartTrial begins from the main menu.
            Play("press MissionStatePageController.ApplyMainMenu", "wait 1");
            return result;
        }

        [Fact]
        public void ATimeTrialCountsDownTimesTheRunPaysItsMedalAndItsRecordTopsTheLeaderboard()
        {
            // Fixes the engine's random draws so that the run times and payouts compared below
            // repeat.
            UnityEngine.Random.InitState(1);
            LogIn();
            // Three plays are left before the run and two after it.
            Assert.Contains("MainMenu/playCountLeftTxt: 3", Play("screen"));
            Assert.Contains("HUD/animator/timerTxt: 03", StartTrial());
            string result = FinishAfter(10, out int paid);
            Assert.Contains("MissionState/endLevelTimeTxt: 10.96", result);
            Assert.Contains("MissionState/root/earnedCoinPanel/earnedCoinTxt: +1,500", result);
            Assert.Equal(1500, paid);

            string menu = Play("screen");
            // Both the player's own best and the board's best take the first run's time, and the
            // player ranks first.
            Assert.Contains("MainMenu/bestMyReocrdTxt: 0:10.96", menu);
            Assert.Contains("MainMenu/bestRecordTxt: 0:10.96", menu);
            Assert.Contains("MainMenu/myRank: 1", menu);
            Assert.Contains("MainMenu/playCountLeftTxt: 2", menu);
        }
        [Fact]
        public void ASlowerRunKeepsTheRecordAndPaysALesserMedalAndTheLastPlayMakesTheCarWait()
        {
            UnityEngine.Random.InitState(1);
            LogIn();
            StartTrial();
            // A 30-second run pays 1500 and a 100-second run pays 500; the 30-second time stays
            // the record.
            FinishAfter(30, out int gold);
            Assert.Equal(1500, gold);
            StartTrial();
            Assert.Contains("MissionState/endLevelTimeTxt: 1:40.93", FinishAfter(100, out int bronze));
            Assert.Equal(500, bronze);
            // After 15 seconds the result page is gone from the dump, so the main menu is showing
            // again.
            string after = Play("wait 15", "screen");
            Assert.Contains("MainMenu/bestMyReocrdTxt: 0:30.96", after);
            Assert.DoesNotContain("MissionState", after);

            StartTrial();
            int coin = Coin;
            // The third run never reaches the finish, and after 125 seconds the level's time has
            // run out: a failure message shows and no coins are paid.
            Assert.Contains("MissionState/txt: ﺩﺭﻮﺧ ﺖﺴﮑﺷ ﺖﯾﺭﻮﻣﺎﻣ", Play("wait 125", "screen"));
            Assert.Equal(coin, Coin);
            Play("press MissionStatePageController.ApplyMainMenu", "wait 1");
            // After a restart the play count is 0 and a countdown to the next play shows; the
            // pattern accepts any minutes and seconds under ten minutes past one hour.
            Restart();
            string menu = Play("screen");
            Assert.Contains("MainMenu/playCountLeftTxt: 0", menu);
            Assert.Matches(@"MainMenu/timeToPlayPanel/timeToPlayTxt: 01:0\d:\d\d", menu); // the hour and the game time run since
            // With no plays left, the button opens a pop-up instead of the map.
            string refused = Play("click MainMenu/btn", "wait 1", "screen");
            Assert.Contains("PopUp/messageTxt: ﻦﮐ ﺮﺒﺻ ﺪﻌﺑ ﺖﺑﻮﻧ ﺎﺗ ،ﻩﺪﻧﺎﻤﻧ ﯼﺮﮕﯾﺩ ﯼﺯﺎﺑ ﻦﯿﺷﺎﻣ ﻦﯾﺍ ﺎﺑ", refused);
            Assert.DoesNotContain("Map/titleTxt", refused);
        }

        [Fact]
        public void ATrackWhoseTimeIsNoLimitIsNotLostWhenItsTimeRunsOut()
        {
            // Turns off the time limit on the loaded track prefab before the run starts, so
            // waiting 125 seconds does not end the level, while the finish still completes it.
            UnityEngine.Resources.Load<UnityEngine.GameObject>("TimeTrial/Pist2").GetComponent<Core.Managers.TimeTrialManager>().GeneralProperty.TimeData.timeBase = false;
            LogIn();
            StartTrial();
            Assert.DoesNotContain("MissionState", Play("wait 125", "screen"));
            Assert.Contains("MissionState/txt: ﺪﺷ ﻡﺎﺠﻧﺍ ﺖﯾﺭﻮﻣﺎﻣ", Play(Finish, "wait 1", "screen"));
        }

        [Fact]
        public void TheTrialWaitsForItsLevelAndSendsAPlayerWhoIsNotLoggedInToLogIn()
        {
            // With no player data there is no car name, and opening the trial from the map shows a
            // locked message with 3 on its own line.
            Assert.DoesNotContain("MainMenu/carName", Play("screen"));
            Assert.Contains("ﺖﮐﺮﺷ یﺍﺮﺑ \n3\n",
                Play("press MainPageController.GoToMap", "press MapPageController.OpenMiniGame_TimeTrial", "screen"));
            // The extra XP together with a restart passes the level lock; the player is still not
            // logged in, so the garage is replaced by the login page.
            DatabaseManager.Instance.CurrencyData.AddXP(250, true);
            Restart();
            string login = Play("click MainMenu/btn", "wait 1", "click Map/nextFooterBtn", "screen");
            Assert.Contains("[RegisterLogin page]", login);
            Assert.DoesNotContain("[Garage page]", login);
        }
    }

    /// <summary>Job 24 and the map's quick play: free rides and quizzes from the map.</summary>
    public class RideAndQuizTests : GameTest
    {
        /// <summary>
        /// Map items 6 and 4 open the free-ride and quiz lists.
        /// </summary>
        const string Ride = "click Map/itemsAnimator[6]", Quiz = "click Map/itemsAnimator[4]";

        [Fact]
        public void AFreeRidePointAndQuickPlayStartARideThatEndsOnItsResultPage()
        {
            // Without this XP, quick play stays hidden, as the next test shows.
            DatabaseManager.Instance.CurrencyData.AddXP(100, true);
            Assert.Contains("Map/titleTxt: ۱ ﯽﻧﺯ ﺖﺸﮔ", Play("press MainPageController.GoToMap", Ride, "screen"));
            Assert.Contains("[HUD page]", Play("click Map/nextFooterBtn", "click Garage/playBtn", "wait 7", "screen"));
            // The ride runs in a clone of City1.
            Assert.Equal("City1(Clone)", Core.Managers.FreeRideManager.Instance.name);
            string result = Play("click HUD/pauseBtn", "click HUD/mainMenuBtn", "wait 1", "screen");
            Assert.Contains("MissionState/recievedMissionTxt: 0", result);
            // Unity's bool conversion is false for a destroyed object, so this checks that leaving
            // the ride through the pause menu removes the ride's manager.
            Assert.False(Core.Managers.FreeRideManager.Instance);

            Assert.Contains("[HUD page]", Play("press MissionStatePageController.ApplyMainMenu", "press MainPageController.GoToMap", "click Map/quickPlayBtn", "wait 2", "screen"));
            Assert.True(Core.Managers.FreeRideManager.Instance);

            // A wrecked car's retry goes by the garage's repair and starts the ride again.
            string repair = Play("call PlayerCar Health.ApplyDamage 1000", "wait 2", "press MissionStatePageController.ApplyRestart", "screen");
            Assert.Contains("[Garage page]", repair);
            Assert.Contains("PopUp/messageTxt: ﺩﻮﺷ ﺮﯿﻤﻌﺗ ﺪﯾﺎﺑ ﻭﺭﺩﻮﺧ", repair);
            // Confirming the pop-up, repairing and pressing play starts a ride with a new manager.
            Assert.Contains("[HUD page]", Play("click PopUp/yesBtn", "press GarageMenuController.RepairNow", "click Garage/playBtn", "wait 7", "screen"));
            Assert.True(Core.Managers.FreeRideManager.Instance);
        }

        [Fact]
        public void QuickPlayAndAFreeRideWaitForTheirLevel()
        {
            // Play reports a hidden button as text instead of clicking it.
            Assert.Contains("Map/quickPlayBtn is not shown", Play("press MainPageController.GoToMap", "click Map/quickPlayBtn"));
            DatabaseManager.Instance.CurrencyData.AddXP(100, true);
            // Even after 100 XP, free ride 1 is still locked: its lock text shows 4 and no track
            // title.
            string locked = Play("press MainPageController.GoToMap", "press MapPageController.OpenFreeRideGame 1", "screen");
            Assert.Contains("\n4\n", locked);
            Assert.DoesNotContain("Map/titleTxt", locked);
        }

        [Fact]
        public void APassedQuizStepOpensTheNextAndAWrongAnswerFailsIt()
        {
            Play("press MainPageController.GoToMap", Quiz);
            // Step 1 is locked until step 0 is passed.
            Assert.Contains("PopUp/messageTxt: ﺖﺳﺍ ﻞﻔﻗ ﻪﻠﺣﺮﻣ ﻦﯾﺍ", Play("click Map/parent/prefabItem(Clone)[1]/btn", "screen"));
            Assert.Contains("Quiz/answerBtns: ﻒﻗﻮﺗ", Play("click PopUp/yesBtn", "click Map/parent/prefabItem(Clone)[0]/btn", "screen"));
            // Three answers with just over a second between them pass step 0.
            string passed = Play("click Quiz/answerBtns[0]", "wait 1.1", "click Quiz/answerBtns[1]", "wait 1.1", "click Quiz/answerBtns[2]", "wait 1.1", "screen");
            Assert.Contains("PopUp/messageTxt: ﺪﯾﺪﻧﺍﺭﺬﮔ ﺍﺭ ﻪﻠﺣﺮﻣ ﻦﯾﺍ !ﻦﯾﺮﻓﺁ", passed);

            Restart();
            // After the restart, step 1 opens because step 0 was passed.
            Play("press MainPageController.GoToMap", Quiz, "click Map/parent/prefabItem(Clone)[1]/btn");
            Assert.Contains("PopUp/messageTxt: ﺩﻮﺒﻧ ﺖﺳﺭﺩ ﺦﺳﺎﭘ", Play("click Quiz/answerBtns[1]", "screen"));
            // The failed answer leaves the saved quiz level at 1.
            Assert.Equal(1, DatabaseManager.Instance.QuizData.Games[0].levelNow);
        }
    }
}
