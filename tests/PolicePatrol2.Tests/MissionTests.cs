/*
 * Walks first-chapter levels from the map through the garage into play, checking the info panel,
 * the result screen and what is saved. The helpers split that route: OpenLevelInfo stops at a
 * level's info, StartLevel carries on into the running level, and WinLevel hits the level's target
 * and waits for the result. After StartLevel, the timer reads 2 s short of the level's limit,
 * because its 7 s wait includes the drive out of the garage. Restart is used to show that coins,
 * XP, stars and gems were stored.
 */
using Xunit;

namespace PolicePatrol2.Tests
{
    public class MissionTests : GameTest
    {
        const string Win = "MissionState/txt: ﺪﺷ ﻡﺎﺠﻧﺍ ﺖﯾﺭﻮﻣﺎﻣ", Lose = "MissionState/txt: ﺩﺭﻮﺧ ﺖﺴﮑﺷ ﺖﯾﺭﻮﻣﺎﻣ";

        /// <summary>Map, the first chapter's button, the level's row and its info.</summary>
        string OpenLevelInfo(int row)
        {
            return Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[" + row + "]/btn", "screen");
        }

        /// <summary>From the level info, through the garage's play button into the level.</summary>
        string StartLevel()
        {
            return Play("click Map/nextFooterBtn", "click Garage/playBtn", "wait 7", "screen");
        }

        /// <summary>
        /// 500 damage to the object named targetPrefab is what wins these levels. The 10 s wait
        /// lets the result screen appear.
        /// </summary>
        string WinLevel()
        {
            return Play("call targetPrefab Health.ApplyDamage 500", "wait 10", "screen");
        }

        [Fact]
        public void ALevelPickedOnTheMapStartsThroughTheGarageAndItsWinPaysCoinsXpAndALevelUp()
        {
            string info = OpenLevelInfo(0);
            // The panel shows the level's reward and its gold, silver and bronze times.
            Assert.Contains("Map/titleTxt: ۱ ﻪﻠﺣﺮﻣ", info);
            Assert.Contains("Map/rewardPanel/rewardTxt: 500", info);
            Assert.Contains("Map/Records/GoldTime: 1:12", info);
            Assert.Contains("Map/Records/SilverTime: 1:36", info);
            Assert.Contains("Map/Records/BoronzTime: 2:00", info);
            // A 2:00 limit, less the 2 s past the drive out, reads 1:58.
            Assert.Contains("HUD/timerTxt: 1:58", StartLevel());

            // A quick win pays the full 500 coins and 100 XP, which raises the player to level 2.
            string result = WinLevel();
            Assert.Contains(Win, result);
            Assert.Contains("MissionState/root/earnedCoinPanel/earnedCoinTxt: +500", result);
            Assert.Contains("MissionState/root/earndXPPanel/earndXPTxt: +100", result);
            Assert.Contains("MissionState/root/levelTxt: 2", result);
            Restart();
            // 50000 plus the 500 reward, still there after Restart.
            Assert.Contains("Canvas/coinTxt: 50500", Play("screen"));
        }

        [Fact]
        public void ALateWinPaysItsBronzeXpExactly()
        {
            OpenLevelInfo(0);
            StartLevel();
            // Won about 102 s in, past the 1:36 silver time but inside the 2:00 bronze one. So 33
            // XP is paid instead of 100, and 33 is what is saved.
            string result = Play("wait 100", "call targetPrefab Health.ApplyDamage 500", "wait 10", "screen");
            Assert.Contains("MissionState/root/earndXPPanel/earndXPTxt: +33", result);
            Assert.Contains("MissionState/root/xpTxt: 33", result);
            Restart();
            Assert.Equal(33, DatabaseManager.Instance.CurrencyData.XP);
        }

        [Fact]
        public void ALevelWithNoTimeLimitIsWonAndRatedOnItsHealth()
        {
            // A time of 0 on the Level1 prefab removes the limit. The win is then rated on health,
            // giving 3 stars for a car that took no damage.
            UnityEngine.Resources.Load<UnityEngine.GameObject>("Levels/Level1").GetComponent<Core.Managers.LevelManager>().GeneralProperty.TimeData.time = 0;
            OpenLevelInfo(0);
            StartLevel();
            Assert.Contains(Win, WinLevel());
            Assert.Equal(3, DatabaseManager.Instance.ChapterData.ChaptersData[0].levels[0].stars);
        }

        [Fact]
        public void ALockedChapterAndALockedLevelRefuseToOpen()
        {
            // Chapter 1 is locked at the start: a pop-up names level 3, and no level list opens.
            string chapter = Play("press MainPageController.GoToMap", "press MapPageController.OpenChapterData 1", "screen");
            Assert.Contains("PopUp/messageTxt: ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ ﺎﻤﺷ یﺮﺘﻧﺎﻠﮐ ﻦﯾﺍ نﺩﺮﮐ زﺎﺑ یﺍﺮﺑ \n3\n", chapter);
            Assert.DoesNotContain("Map/parent/prefabItem(Clone)/titleTxt: ۴", chapter);

            // Row 2 of chapter 0 is locked, so its info never opens.
            string level = Play("press MapPageController.OpenChapterData 0", "click Map/parent/prefabItem(Clone)[2]/btn", "screen");
            Assert.Contains("PopUp/messageTxt: ﺖﺳﺍ ﻞﻔﻗ ﻪﻠﺣﺮﻣ ﻦﯾﺍ", level);
            Assert.DoesNotContain("Map/titleTxt", level);
        }

        [Fact]
        public void OnASecondMapVisitAChapterButtonOpensItOnceSoTwoBacksLeaveTheMap()
        {
            // Leave and revisit the map, tap the chapter button once, then press Escape twice.
            // This must end on the main menu, with the map closed.
            string screen = Play("press MainPageController.GoToMap", "key Escape", "press MainPageController.GoToMap", "click Map/itemsAnimator",
                "key Escape", "key Escape", "screen");
            Assert.Contains("[MainMenu page]", screen);
            Assert.DoesNotContain("[Map page]", screen);
        }

        [Fact]
        public void RunningOutOfTimeLosesTheLevelWithoutReward()
        {
            OpenLevelInfo(0);
            StartLevel();
            // 125 s more runs past the 1:58 left, so the level is lost and the coins stay at
            // 50000.
            string result = Play("wait 125", "screen");
            Assert.Contains(Lose, result);
            Assert.DoesNotContain("earnedCoinTxt", result);
            Assert.Contains("Canvas/coinTxt: 50000", result);
        }

        [Fact]
        public void DeathOffersAPaidContinueAndLosesWhenItsTimerRunsOut()
        {
            OpenLevelInfo(0);
            StartLevel();
            // Death offers a continue costing 1 gem. If it is not taken within 12 s, the level is
            // lost.
            Assert.Contains("HUD/animator/gemTxt: 1", Play("call PlayerCar Health.ApplyDamage 1000", "wait 1", "screen"));
            Assert.Contains(Lose, Play("wait 12", "screen"));
        }

        [Fact]
        public void ALevelDialogShowsAndCanBeSkippedOnceSeen()
        {
            OpenLevelInfo(0);
            // On the first visit, the dialog's skip button is not shown.
            Assert.Contains("Dialog/Bubble/messageTxt: ﺪﯿﻨﮐ ﻒﻗﻮﺘﻣ ﺍﺭ ﻥﻮﻨﻈﻣ ﯼﻭﺭﺩﻮﺧ", StartLevel());
            Assert.Contains("Dialog/skipButton is not shown", Play("click Dialog/skipButton"));

            WinLevel();
            // After a win, the restarted level shows its dialog again, and now the skip closes it.
            string retry = Play("press MissionStatePageController.ApplyRestart", "wait 2", "screen");
            Assert.Contains("[HUD page]", retry);
            Assert.Contains("[Dialog page]", retry);
            Assert.DoesNotContain("[Dialog page]", Play("click Dialog/skipButton", "screen"));

            // A dialogue with no lines shows nothing and leaves the panel free for the next one.
            UI.DialogManager.Instance.Show(new UI.DialogManager.MessageDataClass { Messages = new UI.DialogManager.MessageDataClass.MessageClass[0] });
            Assert.DoesNotContain("[Dialog page]", Play("wait 1", "screen"));
        }

        [Fact]
        public void ChapterProgressPaysItsGemStepOnce()
        {
            OpenLevelInfo(0);
            StartLevel();
            WinLevel();
            // The win brings the chapter to its first gem step: 50 gems become 55.
            Assert.Contains("Canvas/gemTxt: 55", Play("press MissionStatePageController.ApplyMainMenu", "press MainPageController.GoToMap",
                "press MapPageController.OpenChapterData 0", "screen"));
            Restart();
            // After Restart, opening the map again leaves the gems at 55, so the step was not paid
            // a second time.
            Assert.Contains("Canvas/gemTxt: 55", Play("press MainPageController.GoToMap", "press MapPageController.OpenChapterData 0", "screen"));
        }

        [Fact]
        public void AnIncompleteListAfterACompletedChapterShowsItsPointerAndItsOwnBarColour()
        {
            // Three levels with 3 stars each finish chapter 0's list.
            foreach (int done in new[] { 0, 1, 2 })
                DatabaseManager.Instance.ChapterData.ChaptersData[0].levels[done].Done(3, Core.Managers.AnalyticsManager.ResourceID.Test);
            foreach (string open in new[] { "OpenChapterData 1", "OpenQuizGame 0" })
            {
                // Each pass visits the finished chapter first, then opens the list under test.
                Play("press MainPageController.GoToMap", "press MapPageController.OpenChapterData 0", "key Escape", "press MapPageController." + open);
                Assert.True(Host.Commands.Find("Map/chapterProgressPointer").activeSelf, open);
                // The progress bar must not be plain blue for the incomplete list.
                Assert.NotEqual(UnityEngine.Color.blue, Host.Commands.Find("Map/chapterProgressBar").GetComponent<UnityEngine.UI.Image>().color);
                Play("key Escape", "key Escape");
            }
        }

        [Fact]
        public void NextMissionOpensTheNextOpenLevelsInfoOnTheMap()
        {
            OpenLevelInfo(0);
            StartLevel();
            WinLevel();
            // Next mission goes back to the map, showing level 2's info.
            string next = Play("press MissionStatePageController.ApplyNextMission", "wait 2", "screen");
            Assert.Contains("[Map page]", next);
            Assert.Contains("Map/titleTxt: ۲ ﻪﻠﺣﺮﻣ", next);
            // Level 2's limit is 3:00, so it shows 2:58 after the start.
            Assert.Contains("HUD/timerTxt: 2:58", Play("click Map/nextFooterBtn", "click Garage/playBtn", "wait 7", "screen"));
        }
    }
}
