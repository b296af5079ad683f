/*
 * Runs the first levels and drives them through the HUD controller's methods, pressed by name, and
 * through button clicks. It then reads the car, camera and managers directly as well as the screen
 * text. StartLevel and StartThirdLevel are the entry points. StartThirdLevel marks levels 1 and 2
 * done so the third can open, and stops 0.3 s into its cutscene. Turn performs the hand-brake turn
 * the stunt test pays for. The waits are chosen to land inside reloads, cool-downs and pop-ups,
 * and the first level's timer counts down from 2:00.
 */
using PolicePatrol2.Host;
using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>In a started level: the HUD's controls reaching the car, pause menu, shooting, cutscene, continue, air support.</summary>
    public class PlayTests : GameTest
    {
        static VehicleCarPlayerManager Player { get { return VehicleCarPlayerManager.Instance; } }

        /// <summary>Map, the first level, the garage's play button (its 5 s drive out), the level running.</summary>
        string StartLevel()
        {
            return Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[0]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7", "screen");
        }

        [Fact]
        public void GasBrakeSteerAndHandBrakeReachTheCar()
        {
            StartLevel();
            // Three seconds of full gas reach 58, in second gear.
            string gas = Play("press VehicleControlHUDController.GasDown 1", "wait 3", "screen");
            Assert.Contains("HUD/_speedText: 58", gas);
            Assert.Contains("HUD/_gearText: 2", gas);

            float heading = Player.transform.eulerAngles.y;
            // Steering right raises the car's heading.
            Play("press VehicleControlHUDController.SteerPress 1", "wait 0.5");
            Assert.True(Player.transform.eulerAngles.y > heading);
            // The hand brake sets the touch brake flag, and the car loses speed over the next
            // second.
            Play("press VehicleControlHUDController.SteerRelease 1", "press VehicleControlHUDController.HandBrake", "wait 0.1");
            Assert.True(Player.carTouchParameterData.brake);
            float before = Player.controller.speed;
            Play("wait 1");
            Assert.True(Player.controller.speed < before);

            // With the hand brake released, gas off and 4 s of reverse, the gear shows R.
            Play("press VehicleControlHUDController.OnHandBrakeUp", "press VehicleControlHUDController.GasDown 0",
                "press VehicleControlHUDController.BrakeDown -1", "wait 4");
            Assert.Equal("R", Commands.Find("HUD/_gearText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void NitroFiresOnlyWhenChargedAndRefillsAfterItsCoolTime()
        {
            StartLevel();
            // The nitro starts charged and fires on the first tap.
            Play("click HUD/NitroGroup/nitroBtn", "wait 0.1");
            Assert.True(Player.controller.carSetting.nitroActiveState);
            // A tap 2.5 s later leaves the nitro inactive. After 4 s more, a tap activates it
            // again.
            Play("wait 2.5", "click HUD/NitroGroup/nitroBtn", "wait 0.1");
            Assert.False(Player.controller.carSetting.nitroActiveState);
            Play("wait 4", "click HUD/NitroGroup/nitroBtn", "wait 0.1");
            Assert.True(Player.controller.carSetting.nitroActiveState);
        }

        [Fact]
        public void SirenTogglesHornSoundsAndTheCameraChangesView()
        {
            StartLevel();
            // AlarmChangeState toggles the siren, along with its HUD effects.
            Play("press VehicleControlHUDController.AlarmChangeState");
            Assert.True(Player.SirenState);
            Assert.True(Commands.Find("HUD/SirenGroup/alarmEffects").activeSelf);
            Play("press VehicleControlHUDController.AlarmChangeState");
            Assert.False(Player.SirenState);

            Play("click HUD/hornBtn", "wait 0.2");
            // The horn plays its Show animation.
            Assert.Equal("Show", Commands.Find("HUD/hornAnimator").GetComponent<Animator>().lastState);

            // An FPS view as the last entry is passed over while this level allows guns.
            var views = VehicleCameraController.Instance.viewsPoint;
            var fps = views[1];
            fps.Name = "FPS";
            // Three views, the last one named FPS.
            VehicleCameraController.Instance.viewsPoint = new[] { views[0], views[1], fps };
            // Starting from view 0, ChangeCam goes to 1 and then wraps to 0, never reaching the
            // FPS entry.
            Assert.Equal(0, VehicleCameraController.Instance.GetCurrentViewIndex);
            Play("press VehicleControlHUDController.ChangeCam");
            Assert.Equal(1, VehicleCameraController.Instance.GetCurrentViewIndex);
            Play("press VehicleControlHUDController.ChangeCam");
            Assert.Equal(0, VehicleCameraController.Instance.GetCurrentViewIndex);

            // The aim frame grows with the selected gun's place in the list: the middle of three gives half again.
            DatabaseManager.Instance.GunsData.Guns[1].bought = true;
            // Marks gun 1 bought and calls Purchase for it. The next view change then sets the aim
            // frame's scale.
            DatabaseManager.Instance.GunsData.Purchase(1);
            Play("press VehicleControlHUDController.ChangeCam");
            Assert.Equal(1.5f, Commands.Find("HUD/aimImg").transform.localScale.x, 3);
        }

        [Fact]
        public void PauseStopsTheClockSettingsReturnToPauseResumeRestartAndExit()
        {
            StartLevel();
            // A radio line played through to its end leaves the pause free to open.
            UI.VehicleControlHUDController.Instance.BisimManager.Play(new UI.VehicleControlHUDController.BisimManagerClass.BisimReceiveClass
                { datas = new[] { new UI.VehicleControlHUDController.BisimManagerClass.BisimReceiveClass.DataClass { duration = 2 } } });
            // Paused 6 s after the drive out, the 2:00 clock reads 1:54, and it still reads that 3
            // s later.
            string paused = Play("wait 4", "click HUD/pauseBtn", "screen");
            Assert.Contains("HUD/timerTxt: 1:54", paused);
            Assert.Contains("HUD/timerTxt: 1:54", Play("wait 3", "screen"));
            // Settings opens from the pause menu, and control type 2 is Simple.
            string settings = Play("click HUD/settingBtn", "press VehicleControlHUDController.ChangeControllerInHUD 2", "screen");
            Assert.Contains("[Setting page]", settings);
            Assert.Equal(DatabaseManager.ProfileDataClass.ControlTypeEnum.Simple, DatabaseManager.Instance.ProfileData.ControlType);
            // Escape returns to the HUD with time still stopped. Only resume lets the clock run
            // again.
            Assert.Contains("[HUD page]", Play("key Escape", "wait 2", "screen"));
            Assert.Equal(0f, Time.timeScale);
            Assert.DoesNotContain("HUD/timerTxt: 1:54", Play("click HUD/resumeBtn", "wait 2", "screen"));
            Assert.Equal(1f, Time.timeScale);

            // The pause menu's restart resets the clock to 1:58, and its main menu button leaves
            // the HUD.
            Assert.Contains("HUD/timerTxt: 1:58", Play("click HUD/pauseBtn", "click HUD/restartBtn", "wait 2", "screen"));
            string menu = Play("click HUD/pauseBtn", "click HUD/mainMenuBtn", "wait 2", "screen");
            Assert.Contains("[MainMenu page]", menu);
            Assert.DoesNotContain("[HUD page]", menu);
        }

        [Fact]
        public void ShootingSpendsTheClipReloadsStopsTheSuspectAndTheNextLevelsTwoTargetsAreReachedByName()
        {
            var exceptions = new System.Collections.Generic.List<string>();
            // Records only exceptions logged while the level runs. The handler is removed before
            // the list is checked.
            Application.LogCallback record = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += record;
            StartLevel();
            Health enemy = Core.Managers.LevelManager.Instance.TargetData.GetNearTargetHealth(Player.transform.position);
            // Backs off to 20 m of the suspect (the gun's range is 20-40 m) and stops there.
            Play("press VehicleControlHUDController.BrakeDown -1", "wait 2.5", "press VehicleControlHUDController.BrakeDown 0",
                "press VehicleControlHUDController.HandBrake");
            // The clip shows 8 once the car is stopped and is empty 4.5 s later, by which time the
            // suspect's health is under 100.
            Assert.Contains("HUD/bulletCountTxt: 8", Play("wait 2.5", "screen"));
            Assert.Contains("HUD/bulletCountTxt: 0", Play("wait 4.5", "screen"));
            float hurt = enemy.currentHealth;
            Assert.True(hurt < 100);
            // The 3 s reload refills the clip without any hits. Two seconds later, one shot has
            // hit again.
            Assert.Contains("HUD/bulletCountTxt: 8", Play("wait 3", "screen"));
            Assert.Equal(hurt, enemy.currentHealth);
            Assert.Contains("HUD/bulletCountTxt: 7", Play("wait 2", "screen"));
            Assert.True(enemy.currentHealth < hurt);

            // A target is an enemy: the fire stops it (reload after reload), and its hits are not the player's.
            string won = Play("wait 60", "screen");
            Assert.Contains("MissionState/txt: ﺪﺷ ﻡﺎﺠﻧﺍ ﺖﯾﺭﻮﻣﺎﻣ", won);
            Application.logMessageReceived -= record;
            Assert.Empty(exceptions);

            // The next level's two targets, copies of one prefab at the root, are each reached by name[n]. A window
            // mount left turned is straightened when the car is brought out.
            Transform window = Commands.Find("PlayerCar/vehicleMesh/windowFRPoint").transform;
            // Turns the window mount 40 degrees, so that straightening it can be checked.
            window.localRotation = Quaternion.Euler(0, 0, 40);
            // Next mission, then through the garage into level 2.
            Play("press MissionStatePageController.ApplyNextMission", "wait 2", "click Map/nextFooterBtn", "click Garage/playBtn", "wait 7");
            Assert.Equal(0f, window.localEulerAngles.z, 3);
            // A target vehicle touched by a collider with no parent (the car's root one here) finds no Health to hurt.
            Commands.Find("targetPrefab").GetComponent<Health>().vehicleType = Health.VehicleType.Target;
            // OnTriggerEnter with the player car's root collider must log no error.
            Assert.DoesNotContain("error", Play("call targetPrefab Health.OnTriggerEnter PlayerCar"));
            // Damaging the first copy shows no player health counter. The level is won only once
            // the second copy, reached as targetPrefab[1], is hit as well.
            Assert.DoesNotContain("HUD/healthCounter", Play("call targetPrefab Health.ApplyDamage 100", "wait 1", "screen"));
            Assert.Contains("MissionState/txt: ﺪﺷ ﻡﺎﺠﻧﺍ ﺖﯾﺭﻮﻣﺎﻣ", Play("call targetPrefab[1] Health.ApplyDamage 100", "wait 10", "screen"));
        }

        /// <summary>Levels 1 and 2 done; the third level (an intro cutscene, a suspect car) from the map, 0.3 s into its
        /// cutscene.</summary>
        void StartThirdLevel()
        {
            // Levels 1 and 2 done with 3 stars, so row 2 opens.
            foreach (int done in new[] { 0, 1 })
                DatabaseManager.Instance.ChapterData.ChaptersData[0].levels[done].Done(3, Core.Managers.AnalyticsManager.ResourceID.Test);
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[2]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 5.3");
        }

        [Fact]
        public void ALevelsIntroCutscenePlaysWithTheClockStoppedAndItsSkipStartsTheLevel()
        {
            StartThirdLevel();
            // During the cutscene the time scale is 0 and the timer is hidden, still so 3 s later.
            Assert.NotNull(CinematicController.Instance);
            Assert.Equal(0f, Time.timeScale);
            Assert.DoesNotContain("HUD/timerTxt", Play("wait 3", "screen"));
            Assert.NotNull(CinematicController.Instance);
            // Skip removes the cinematic and restores time. Two seconds later, the timer reads
            // 2:2x.
            Play("click HUD/CinematicSkip/cinematicSkipBtn", "wait 0.1");
            Assert.Null(CinematicController.Instance);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("HUD/timerTxt: 2:2", Play("wait 2", "screen"));
        }

        [Fact]
        public void CallingAColleagueSpendsTheOwnedCarAndWithNoneLeftOpensTheColleagueShop()
        {
            StartThirdLevel();
            // Three seconds after the skip, the colleague button is showing.
            Play("click HUD/CinematicSkip/cinematicSkipBtn", "wait 3");
            Assert.True(Commands.Find("HUD/ColleagueButton").activeSelf);
            // The one owned colleague car is spent: one colleague arrives, the button hides and
            // the count drops to 0.
            string called = Play("press VehicleControlHUDController.Colleague", "screen");
            Assert.Contains("Dialog/Bubble/messageTxt: ﺖﺳﺍ ﻩﺍﺭ ﺭﺩ ﯽﮑﻤﮐ ﯼﻭﺮﯿﻧ", called);
            Assert.Single(Core.Managers.ColleagueManager.Instance.colleagueList);
            Assert.False(Commands.Find("HUD/ColleagueButton").activeSelf);
            Assert.Equal(0, DatabaseManager.Instance.Colleague.items[0].count);

            // With none left, the press opens the Colleague shop instead. It stops time and adds
            // no colleague, and Escape resumes play.
            string shop = Play("press VehicleControlHUDController.Colleague", "screen");
            Assert.Contains("[Colleague page]", shop);
            Assert.Single(Core.Managers.ColleagueManager.Instance.colleagueList);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("[HUD page]", Play("key Escape", "screen"));
            Assert.Equal(1f, Time.timeScale);
            Restart();
            // The spent car is still gone after Restart.
            Assert.Equal(0, DatabaseManager.Instance.Colleague.items[0].count);
        }

        [Fact]
        public void AirSupportSpendsAnOwnedHelicopterThatFliesAboveTheSuspect()
        {
            // Gives the player one helicopter before the level starts.
            DatabaseManager.Instance.Colleague.items[1].count = 1;
            StartThirdLevel();
            Play("click HUD/CinematicSkip/cinematicSkipBtn", "wait 3");
            // The air button is shown, with its Show animation.
            Assert.True(Commands.Find("HUD/airColleagueButton").activeSelf);
            Assert.Equal("Show", Commands.Find("HUD/airColleagueButton").GetComponent<Animator>().lastState);
            // Calling it spends the helicopter. The helicopter is active, at a height of about 5.
            string called = Play("press VehicleControlHUDController.AirColleague", "wait 2", "screen");
            Assert.False(Commands.Find("HUD/airColleagueButton").activeSelf);
            Assert.Contains("Dialog/Bubble/messageTxt: ﺖﺳﺍ ﻩﺍﺭ ﺭﺩ ﺲﯿﻠﭘ ﺩﺮﮕﻟﺎﺑ", called);
            Assert.Equal(0, DatabaseManager.Instance.Colleague.items[1].count);
            GameObject heli = Core.Managers.ColleagueManager.Instance.airCollegue;
            Assert.True(heli.activeInHierarchy);
            Assert.Equal(5f, heli.transform.position.y, 1);
            // With no helicopter left, the press opens the shop.
            Assert.Contains("[Colleague page]", Play("press VehicleControlHUDController.AirColleague", "screen"));
        }

        [Fact]
        public void AcceptingTheContinueAfterDeathPaysGemsAndTheCarDrivesOn()
        {
            StartLevel();
            // Accepting the continue takes 1 of the 50 gems and brings the car back to life.
            Play("call PlayerCar Health.ApplyDamage 1000", "wait 1", "click HUD/retryBtn", "wait 1");
            Assert.Equal(49, DatabaseManager.Instance.CurrencyData.Gem);
            Assert.False(Player.health.dead);
            // Fifteen seconds of gas reach 150, with no result screen, health counter or new
            // continue offer.
            string driving = Play("press VehicleControlHUDController.GasDown 1", "wait 15", "screen");
            Assert.Contains("HUD/_speedText: 150", driving);
            Assert.DoesNotContain("MissionState", driving);
            Assert.DoesNotContain("healthCounter", driving);
            Assert.DoesNotContain("gemTxt: 1\n", driving);

            // A retry tapped while the panel is still coming up stops its countdown too.
            string again = Play("call PlayerCar Health.ApplyDamage 1000", "wait 0.1", "click HUD/retryBtn", "wait 12", "screen");
            // The 12 s that lost the unanswered offer in MissionTests pass here, yet the car is
            // alive and no result shows.
            Assert.False(Player.health.dead);
            Assert.DoesNotContain("MissionState", again);
        }

        [Fact]
        public void ATurnStuntInALevelPaysItsXpPopupWithoutAFreeRide()
        {
            StartLevel();
            // The turn pays 20 XP, and its popup is showing 2 s later.
            Assert.Contains("HUD/HUDFXManager/xpAnimator/xpCounter: + 20  Xp", Turn("wait 2"));

            // With the HUD effects set off, the turn pays at once, without its popup.
            PlayerPrefs.SetInt("HudFX", -1);
            // After Restart, the same turn already shows +20 after 0.5 s.
            Restart();
            StartLevel();
            Assert.Contains("HUD/HUDFXManager/xpAnimator/xpCounter: + 20  Xp", Turn("wait 0.5"));
        }

        /// <summary>Speeds up, steers round on the hand brake, backs off, waits and shows the screen.</summary>
        string Turn(string wait)
        {
            return Play("press VehicleControlHUDController.GasDown 1", "wait 3", "press VehicleControlHUDController.SteerPress 1", "wait 1",
                "press VehicleControlHUDController.HandBrake", "wait 1", "press VehicleControlHUDController.OnHandBrakeUp",
                "press VehicleControlHUDController.GasDown 0", "press VehicleControlHUDController.BrakeDown -1", wait, "screen");
        }
    }
}
