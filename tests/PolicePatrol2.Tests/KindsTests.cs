/*
 * Starts levels and free rides of each mission kind and checks their outcome through the screen
 * text Play returns, through objects found in the scene and through saved data. Win and Lose are
 * the result headings. Enter is appended to a trigger object's path to fire its OnTriggerEnter
 * with the player car. The second-chapter levels and the ride missions first add 500 XP, with
 * which chapter 1, locked at the start, opens. Many steps rest on wait lengths, so these tests are
 * tied to the levels' own timings.
 */
using PolicePatrol2.Host;
using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>The mission kinds levels and rides carry: a pursuit, an escape, a level's triggers, a free-ride mission.</summary>
    public class KindsTests : GameTest
    {
        const string Win = "MissionState/txt: ﺪﺷ ﻡﺎﺠﻧﺍ ﺖﯾﺭﻮﻣﺎﻣ", Lose = "MissionState/txt: ﺩﺭﻮﺧ ﺖﺴﮑﺷ ﺖﯾﺭﻮﻣﺎﻣ";
        const string Enter = " TriggerController.OnTriggerEnter PlayerCar";

        static VehicleCarPlayerManager Player { get { return VehicleCarPlayerManager.Instance; } }

        /// <summary>A level of the second chapter (its row on the map), through the garage, the level running.</summary>
        string StartSecondChapterLevel(int row)
        {
            // The XP opens the second chapter, and row picks the level. The 6.5 s wait covers the
            // drive out of the garage plus a little play.
            DatabaseManager.Instance.CurrencyData.AddXP(500, true);
            return Play("press MainPageController.GoToMap", "press MapPageController.OpenChapterData 1", "click Map/parent/prefabItem(Clone)[" + row + "]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 6.5", "screen");
        }

        [Fact]
        public void APursuitWarnsTooCloseIsWonAtTheSpotItLeadsToAndLostWhenTheSuspectGetsAway()
        {
            string close = StartSecondChapterLevel(1);
            // Right after the start, the car is reported too close to the suspect, and the timer
            // shows 03.
            Assert.Contains("HUD/animator/cautionTxt: ﻢﯾﺪﺷ ﻚﯾﺩﺰﻧ ﺶﻬﺑ ﯽﻠﯿﺧ", close);
            Assert.Contains("HUD/animator/timerTxt: 03", close);
            // After 36 s more, the caution switches to sending the player to the spot.
            Assert.Contains("HUD/animator/cautionTxt: ﻮﺗﺩﻮﺧ ﻥﻮﺳﺮﺑ ﺖﯿﻌﻗﻮﻣ ﻪﺑ ﻊﯾﺮﺳ", Play("wait 36", "screen"));
            // Three seconds of gas and then three of coasting bring the car to the spot. That wins
            // the level, with one pursuit sighting counted.
            string won = Play("press VehicleControlHUDController.GasDown 1", "wait 3", "press VehicleControlHUDController.GasDown 0", "wait 3", "screen");
            Assert.Contains(Win, won);
            Assert.Contains("MissionState/pursuitSeenCountTxt: 1", won);

            // On the restarted level, reversing for 8 s takes the car out of range. Ten seconds
            // more lets the suspect escape, which loses the level with no XP shown.
            Assert.Contains("HUD/animator/cautionTxt: ( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ", Play("press MissionStatePageController.ApplyRestart", "wait 2",
                "press VehicleControlHUDController.BrakeDown -1", "wait 8", "screen"));
            string lost = Play("wait 10", "screen");
            Assert.Contains(Lose, lost);
            Assert.Contains("MissionState/pursuitSeenCountTxt: ﺩﺮﮐ ﺭﺍﺮﻓ ﻥﻮﻨﻈﻣ", lost);
            Assert.DoesNotContain("xpTxt", lost);
        }

        [Fact]
        public void AnEscapeIsWonAtItsDestinationItsChaserLeavesWithTheLevelAndWaitingLoses()
        {
            StartSecondChapterLevel(2);
            // The escape level has a chaser driven by EnemyAIController.
            Assert.NotNull(Object.FindObjectOfType<EnemyAIController>());
            // Twenty seconds at full gas reach the destination. The speed counter is gone, and the
            // chaser is removed along with the level.
            string won = Play("press VehicleControlHUDController.GasDown 1", "wait 20", "screen");
            Assert.Contains(Win, won);
            Assert.DoesNotContain("speedCounter", won);
            Assert.Null(Object.FindObjectOfType<EnemyAIController>());
            // Restarted and left standing for 245 s, the escape is lost.
            Assert.Contains(Lose, Play("press VehicleControlHUDController.GasDown 0", "press MissionStatePageController.ApplyRestart", "wait 245", "screen"));
        }

        [Fact]
        public void ALevelsTriggersPayUnlockRepairTalkFilmSlowStopAndFail()
        {
            // Opens the first level of chapter 0 and waits 7 s for it to be running.
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[0]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7");
            // The coin trigger adds 200 to the 50000 start, shown as 50200.
            string coins = Play("call Level1(Clone)/Coins" + Enter, "screen");
            Assert.Contains("HUD/animator/textShow: ﻪﮑﺳ + 200", coins);
            Assert.Contains("Canvas/coinTxt: 50200", coins);
            // The spoiler trigger unlocks a spoiler item, and the Restart at the end shows that
            // the unlock was saved.
            Assert.Contains("PopUpInfo/messageTxt: ﺪﺷ ﺯﺎﺑ ﺪﻨﻤﺳ ﯼﺍﺮﺑ 2 ﺢﻄﺳ ﺖﺸﭘ ﻪﻟﺎﺑ  ﯼﺎﻘﺗﺭﺍ", Play("call Level1(Clone)/Spoiler" + Enter, "screen"));

            // The 30 damage gives the health kit something to restore. The kit shows +25 % and
            // raises health above the hurt value.
            Play("call PlayerCar Health.ApplyDamage 30", "wait 1");
            float hurt = Player.health.currentHealth;
            Assert.Contains("HUD/animator/textShow: ﺮﯿﻤﻌﺗ + 25 % ", Play("call Level1(Clone)/HealthKit" + Enter, "screen"));
            Assert.True(Player.health.currentHealth > hurt);
            // The level's own dialog (at 1 s, for 4 s) is over before the radio's.

            string radio = Play("wait 3.5", "call Level1(Clone)/Radio" + Enter, "screen");
            // The radio's line replaces the pickup text and turns the siren on.
            Assert.Contains("Dialog/Bubble/messageTxt: ﺖﺳﺍ ﺰﻣﺮﻗ ﻍﺍﺮﭼ ﺮﺗﻮﻠﺟ ،ﻦﮐ ﻢﮐ ﺍﺭ ﺖﺘﻋﺮﺳ :ﺰﮐﺮﻣ", radio);
            Assert.DoesNotContain("textShow", radio);
            Assert.True(Player.SirenState);
            // Within half a second, the director trigger moves the camera to within 1 unit of (0,
            // 2, -5).
            Play("call Level1(Clone)/Director" + Enter, "wait 0.5");
            Assert.True(Vector3.Distance(new Vector3(0, 2, -5), VehicleCameraController.Instance.transform.position) < 1);
            // Slow motion sets the time scale to 0.25, and 2.5 s later it is back at 1.
            Play("call Level1(Clone)/Slowmotion" + Enter);
            Assert.Equal(0.25f, Time.timeScale);
            Play("wait 2.5");
            Assert.Equal(1f, Time.timeScale);

            // After 3 s of gas, the brake trigger brings the car below speed 1. The fail trigger
            // then loses the level.
            Play("press VehicleControlHUDController.GasDown 1", "wait 3", "call Level1(Clone)/Brake" + Enter);
            Assert.True(Player.controller.speed < 1);
            Assert.Contains(Lose, Play("call Level1(Clone)/Fail" + Enter, "wait 3", "screen"));
            Restart();
            Assert.False(DatabaseManager.Instance.VehiclesData.VehiclesSorted[0].SpoilerCustomize.Items[1]._lock);
        }

        [Fact]
        public void ASirenColourUnlockTriggerUnlocksTheColour()
        {
            // Item 1 of the first vehicle's siren colours, forced to locked before the level
            // starts.
            var colour = DatabaseManager.Instance.VehiclesData.VehiclesSorted[0].SirenColorCustomize.Items[1];
            colour._lock = true;
            // Sets itemType to 20 on the Spoiler trigger of the loaded Level1 prefab. The level
            // spawned from it is then expected to unlock this siren colour from that trigger.
            JsonUtility.FromJsonOverwrite("{\"itemType\": 20}", Resources.Load<GameObject>("Levels/Level1").transform.Find("Spoiler").GetComponent<TriggerController>());
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[0]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7", "call Level1(Clone)/Spoiler" + Enter);
            Assert.False(colour._lock);
        }

        [Fact]
        public void ARideInMissionModeOffersASuspectTheDriveTakesItAndStoppingItPaysTheRun()
        {
            // The XP opens the ride. itemsAnimator[6] and OpenFreeRideGame 1 pick the ride in
            // mission mode.
            DatabaseManager.Instance.CurrencyData.AddXP(500, true);
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator[6]", "press MapPageController.OpenFreeRideGame 1",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7");
            // Five seconds in, a pop-up announces a suspect car.
            Assert.Contains("PopUpInfo/messageTxt: ﻦﮐ ﺶﻟﺎﺒﻧﺩ ،ﻩﺪﺷ ﻩﺪﯾﺩ ﺮﻬﺷ ﺭﺩ ﻥﻮﻨﻈﻣ ﯼﻭﺭﺩﻮﺧ ﮏﯾ", Play("wait 5", "screen"));
            // Driving off accepts the mission and brings up the colleague button.
            Assert.Contains("Dialog/Bubble/messageTxt: ﻡﺩﺮﮐ ﻝﻮﺒﻗ ﺍﺭ ﺖﯾﺭﻮﻣﺎﻣ", Play("press VehicleControlHUDController.GasDown 1", "wait 3", "screen"));
            Assert.True(Commands.Find("HUD/ColleagueButton").activeSelf);
            // 500 damage to the spawned suspect stops it.
            Assert.Contains("HUD/animator/txt: ﺪﺷ ﻒﻗﻮﺘﻣ ﻥﻮﻨﻈﻣ", Play("call City2(Clone)/Suspect(Clone) Health.ApplyDamage 500", "wait 1", "screen"));

            // Leaving by the pause menu shows the run's tally: one mission received, one completed
            // and 100 coins.
            string result = Play("click HUD/pauseBtn", "click HUD/mainMenuBtn", "wait 1", "screen");
            Assert.Contains("MissionState/recievedMissionTxt: 1", result);
            Assert.Contains("MissionState/compeletMissionTxt: 1", result);
            Assert.Contains("MissionState/root/earnedCoinPanel/earnedCoinTxt: +100", result);
        }

        [Fact]
        public void QuickPlayOpensOnlyARideThePlayersLevelHasReached()
        {
            // With only 100 XP, each of ten quick-play taps must open City1.
            DatabaseManager.Instance.CurrencyData.AddXP(100, true);
            for (int i = 0; i < 10; i++)
            {
                Play("press MainPageController.GoToMap", "click Map/quickPlayBtn");
                Assert.Equal("City1(Clone)", Core.Managers.FreeRideManager.Instance.name);
            }
        }

        [Fact]
        public void ASuspectFarFromItsPathTakesItAgainFromTheNearestPointOn()
        {
            DatabaseManager.Instance.CurrencyData.AddXP(500, true);
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator[6]", "press MapPageController.OpenFreeRideGame 1",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 12");
            // The suspect, and the object its path finder steers toward. The target starts at z
            // 280.
            Transform suspect = Commands.Find("City2(Clone)/Suspect(Clone)").transform, target = Commands.Find("PathFinder Suspect(Clone)").transform;
            Assert.Equal(280f, target.position.z);
            // The lane's points are 20 apart; rebuilt at its point 60, the path goes on to the points within 50 of the car.
            suspect.position = new Vector3(0, 0, 55);
            // Half a second after the suspect is moved to z 55, its target has moved back from z
            // 280 to z 120.
            Play("wait 0.5");
            Assert.Equal(120f, target.position.z);
        }
    }
}
