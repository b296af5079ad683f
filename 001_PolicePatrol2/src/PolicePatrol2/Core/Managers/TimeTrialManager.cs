/*
 * Runs one time-trial race, from choosing the level through to the results page. The static
 * OpenLevelNow records the chosen level in levelIndex and levelNow, gates it on the update lock
 * and on the current car, clears any running level and instantiates the level prefab. A
 * TimeTrialManager's Start coroutine then prepares the scene roots, HUD, player, traffic and
 * dialogue. It builds UpdateActions from timer, time-out and death checks, plays an optional intro
 * cinematic and a countdown, and finally sets levelStart. Update runs those actions each frame
 * until Win or Lose fills MissionStatePageController, switches the page and destroys the level
 * through ClearLevel. levelNow and levelIndex are static and outlive each level instance.
 */
using UnityEngine;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using PolicePatrol2.Core.Server;
using PolicePatrol2.Core.Pool;

namespace PolicePatrol2.Core.Managers
{
    public class TimeTrialManager : MonoBehaviourSinglton<TimeTrialManager>
    {
        [SerializeField] Transform startPlayerPoint = default;
        [SerializeField] string startPlayerRoadpack = default;

        #region  Static  Methods
        static int levelIndex = 0;
        public static DatabaseManager.TimeTrialClass.GameClass levelNow = null;
        /// <summary>
        /// levelIndex is kept for the analytics calls in Lose and WinProcess. An index outside
        /// TimeTrialData.Games throws before any level opens.
        /// </summary>
        public static void OpenLevelNow(int levelIndex)
        {
            TimeTrialManager.levelIndex = levelIndex;
            AnalyticsManager.Instance.ProgressTimeTrialStart(levelIndex.ToString());
            OpenLevelNow(DatabaseManager.Instance.TimeTrialData.Games[levelIndex]);
        }
        /// <summary>
        /// Passing null replays the last level. If no level was ever chosen, it returns without
        /// doing anything.
        /// </summary>
        public static void OpenLevelNow(DatabaseManager.TimeTrialClass.GameClass newLevel = null)
        {
            if (newLevel != null) levelNow = newLevel;
            if (levelNow == null) return;

            UIHelper.Instance.ClearBack();

            // A locked time-trial dataset sends the player to the main menu with an update message
            // instead of starting a level.
            if (DatabaseManager.Instance.TimeTrialData.updateLock)
            {
                UIManager.ChangePage = PagesEnum.MainMenu;
                ForceUpdatePageController.Instance.ShowNormalUpdateMessage();
                return;
            }

            // A car that may not play this level gets the main menu and a wait popup. Any running
            // level is cleared fully, including its scene roots.
            if (levelNow != null && !levelNow.AllowPlayCurrentCar)
            {
                UIManager.ChangePage = PagesEnum.MainMenu;
                UIHelper.Instance.ShowPopUpWaitForNextTurn();
                if (TimeTrialManager.Instance) TimeTrialManager.Instance.ClearLevel();
                return;
            }

            // playAgain keeps the InGame and TimeTrial roots active and the car light as it is,
            // but the old manager object is still destroyed.
            if (Instance) Instance.ClearLevel(true);

            GameObject temp = Instantiate(levelNow.GetLevel);
            temp.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            temp.SetActive(true);
        }
        #endregion 

        #region  General  Property
        /// <summary>
        /// Upper time bound used in WinProcess to turn a finish time into a leaderboard score where
        /// faster runs score higher.
        /// </summary>
        public const float MAX_TIME = 2000f;


        [HideInInspector] public Health DynamicTarget;
        /// <summary>
        /// Front light intensity captured in Start and restored by ClearLevel when the player
        /// leaves time trials.
        /// </summary>
        float initCarLightIntensity;
        [System.Serializable]
        public class GeneralPropertyClass
        {
            [Separator("State")] [HideInInspector] public TimeTrialManager ParentClass;
            /// <summary>
            /// Gold and silver thresholds used by LevelState; each requires both its time and its
            /// health percent.
            /// </summary>
            [Range(0, 100)] public int goldTimePercent = 40;
            [Range(0, 100)] public int goldHealthPrecent = 80;
            [Range(0, 100)] public int silverTimePercent = 20;
            [Range(0, 100)] public int silverHealthPrecent = 50;
            /// <summary>
            /// GetWeather picks one entry at random, so the array needs at least one entry.
            /// </summary>
            [SerializeField] DatabaseManager.WeatherEnum[] weather;
            /// <summary>
            /// Applied before traffic spawns and applied again after InitializeTraffic only when it
            /// is non-zero.
            /// </summary>
            [Range(0, 100)][SerializeField] public float trafficDensityPercent = 0;
            public bool allowUsingGun;
            public TimeDataClass TimeData;

            public float outOfArenaTime = 10f;
            /// <summary>
            /// A negative value makes SetPlayerSpeed leave the car's speed unchanged.
            /// </summary>
            public float defaultPlayerSpeed = -1f;

            /// <summary>
            /// Vehicle health at level start, set in Set(), which is the baseline for
            /// HealthPercent.
            /// </summary>
            [HideInInspector] public float healthStartValue;

            /// <summary>
            /// Played in sequence; each delayStart is counted from the moment the previous message
            /// was shown.
            /// </summary>
            [SerializeField] BisimDataClass[] DialogueTalks;

            public GameObject forceCinematicIntro, forceCinematicEndSuccess, forceCinematicEndFail;
            public Transform endCutscenePoint;
            public bool ClearLevelOnCutscene;

            /// <summary>
            /// A time of 0 or less means no timer runs. With timeBase set, running past the time
            /// loses the level.
            /// </summary>
            [System.Serializable]
            public class TimeDataClass
            {
                public bool timeBase;
                public float time;
                [HideInInspector] public float timer;
                public bool exist { get { return time > 0; } }
                public bool TimeBase { get { return exist && timeBase; } }
                public bool timeEnded { get; private set; }
                public float RemainingTime { get { return (time - timer); } }
                public float RemainingTimeExact { get { return (time - timer); } }
                /// <summary>
                /// Example: time 60 and timer 15 give (45 / 60) * 100 = 75.
                /// </summary>
                public float RemainingTimePercent { get { return ((time - timer) / time) * 100; } }

                public float PlayedTime { get { return timer; } }

                public void Update()
                {
                    timer += Time.deltaTime;
                    // timeEnded can only become true on time-based levels; otherwise the timer
                    // just counts up.
                    timeEnded = (time < timer && timeBase);
                    if (timeBase) VehicleControlHUDController.Instance.SetTime(timer);
                }

                public void Reset()
                {
                    timer = 0;
                    timeEnded = false;
                }
            }

            [System.Serializable]
            public class BisimDataClass
            {
                public float delayStart;
                public DialogManager.MessageDataClass msg;
            }

            /// <summary>
            /// Example: start health 200 and current 150 give 1 - 50/200 = 0.75, so 75. The clamp
            /// turns healing above the start into 100 and overkill into 0.
            /// </summary>
            public int HealthPercent { get { return (int)(Mathf.Clamp(1 - ((healthStartValue - SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.health.currentHealth) / healthStartValue), 0, 1) * 100f); } }

            /// <summary>
            /// Runs on the manager's own coroutine, so it stops if the level object is destroyed.
            /// Messages with an empty KEY get the level object's name plus their index.
            /// </summary>
            System.Collections.IEnumerator BisimDuration()
            {
                for (int i = 0; i < DialogueTalks.Length; i++)
                {
                    yield return new WaitForSeconds(DialogueTalks[i].delayStart);
                    if (DialogueTalks[i].msg.KEY == string.Empty) DialogueTalks[i].msg.KEY = ParentClass.gameObject.name + i;
                    DialogManager.Instance.Show(DialogueTalks[i].msg);
                }
            }

            public void Set()
            {
                // Set runs in Start before the intro cinematic and the countdown, so dialogue
                // delays count down during them.
                if (DialogueTalks.Length > 0) MonoBehaviourSinglton<TimeTrialManager>.Instance.StartCoroutine(BisimDuration());

                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.SetAllowUsingGun(allowUsingGun);
                healthStartValue = DatabaseManager.Instance.VehiclesData.vehicleNow.curHealth;
            }
            /// <summary>
            /// Example with the default thresholds: 30% time left and 90% health miss gold time
            /// (40) but pass silver (20 and 50), giving 2. Failing silver gives 1.
            /// </summary>
            public int LevelState { get { return (TimeData.RemainingTimePercent >= goldTimePercent && HealthPercent >= goldHealthPrecent) ? 3 : ((TimeData.RemainingTimePercent >= silverTimePercent && HealthPercent >= silverHealthPrecent) ? 2 : 1); } }

            public void SetPlayerSpeed()
            {
                if (defaultPlayerSpeed >= 0) SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.SetSpeed(defaultPlayerSpeed);
            }


            /// <summary>
            /// Must run before BisimDuration, which reads ParentClass; Start calls it first.
            /// </summary>
            public void init(TimeTrialManager parent)
            {
                ParentClass = parent;
            }

            public DatabaseManager.WeatherEnum GetWeather()
            {
                return weather[UnityEngine.Random.Range(0, weather.Length)];
            }
            public void SetWheather()
            {
                GameManager.Instance.SetDynamicWeather(GetWeather(), SceneRootManager.SceneRootEnum.InGame);
            }

        }
        public GeneralPropertyClass GeneralProperty;
        #endregion

        UnityEngine.Events.UnityAction UpdateActions;
        bool levelStart = false;
        /// <summary>
        /// The steps below run in order across several frames; Update does nothing until levelStart
        /// is set at the end.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            GeneralProperty.init(this);

            ShowSirenButton(false);
            ShowNitroButton(false);

            // The light intensity is read only if the player manager exists.
            if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance)
            {
              initCarLightIntensity =  SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity;
            }

            // Only the InGame and TimeTrial roots are left active; the FreeRide and Mission roots
            // are switched off.
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(true);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.FreeRide).SetActiveWithoutOption(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.Mission).SetActiveWithoutOption(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.TimeTrial).SetActiveWithoutOption(true);

            VehicleCameraController.Instance.StartGame();

            UIManager.ChangePage = PagesEnum.HUD;
            VehicleControlHUDController.Instance.ColleagueButtonShow(false);
            VehicleControlHUDController.Instance.AirColleagueButtonShow(false);

            // The road pack is reset before the fallback start point is read from
            // PoolPackActivator's occupied pack.
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.GetComponent<PoolPackActivator>().ResetOccupied(startPlayerRoadpack);

            TSTrafficSpawnerSimple.Instance.densityPercent = GeneralProperty.trafficDensityPercent;
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.SetPoint(startPlayerPoint ? startPlayerPoint : PoolPackActivator.Instance.occupied.startPoint);

            // The handlers are registered in this order, so each frame the timer advances before
            // the time-out check reads timeEnded.
            UpdateActions = null;
            // Only levels with a time above zero count time.
            if (GeneralProperty.TimeData.exist) UpdateActions += GeneralProperty.TimeData.Update;

            if (GeneralProperty.TimeData.TimeBase)
                UpdateActions += () =>
            {
                if (GeneralProperty.TimeData.timeEnded)
                    Lose();
            };

            // Death loses the level on every time-trial level, timed or not.
            UpdateActions += () =>
            {
                if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.health.dead)
                    Lose();
            };

            GeneralProperty.Set();

            if (GeneralProperty.forceCinematicIntro)
            {
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.InitVisualVehicle();
                // The source is deactivated before cloning so the clone starts inactive until Init
                // runs.
                GeneralProperty.forceCinematicIntro.SetActive(false);
                CinematicController temp = Instantiate(GeneralProperty.forceCinematicIntro).GetComponent<CinematicController>();
                temp.Init(startPlayerPoint ? startPlayerPoint : PoolPackActivator.Instance.occupied.startPoint);
                // Unity's null check on a destroyed object ends this loop once the cinematic
                // removes itself.
                while (temp)
                {
                    yield return null;
                }
            }

            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.On();
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.CharacterArashState(false);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.CharacterFarhadState(GeneralProperty.allowUsingGun);

            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.AllowCameraDirector(false);
            // The car is switched on, then one frame passes before control is taken away for the
            // countdown.
            yield return new WaitForEndOfFrame();

            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.allowControl = false;

            AudioManager.Instance.SFX.pist.Countdown.PlayOneShot();
            // The HUD shows "GO" after 4.1 seconds, while control comes back after 3 seconds.
            VehicleControlHUDController.Instance.OutOfArenaData.Active(4.1f, null, false, null, "GO");
            GeneralProperty.SetWheather();

            yield return new WaitForSeconds(3f);
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.allowControl = true;
            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.TimeTrial);

            TimeManager.ResumeGame();
            TSTrafficSpawnerSimple.Instance.InitializeTraffic();
            // Density is applied again after initialisation, but only when it is non-zero, so a
            // zero setting keeps the spawner's own value.
            if (GeneralProperty.trafficDensityPercent != 0) TSTrafficSpawnerSimple.Instance.densityPercent = GeneralProperty.trafficDensityPercent;

            VehicleControlHUDController.Instance.ArrowManager.Deactive();
            levelStart = true;
            // levelStart opens Update, so timing and lose checks begin only after the countdown.
            levelNow.Played();
        }

        public void Update()
        {
            // Update does nothing before the countdown ends and after Win clears levelStart.
            if (!levelStart) return;

            if (UpdateActions != null) UpdateActions();
            // Under 20% time left on a time-based level, the HUD countdown is re-armed every frame
            // with Lose as its end callback.
            if (TimeTrialManager.Instance.GeneralProperty.TimeData.TimeBase && TimeTrialManager.Instance.GeneralProperty.TimeData.RemainingTimePercent < 20)
            {
                VehicleControlHUDController.Instance.OutOfArenaData.Active(TimeTrialManager.Instance.GeneralProperty.TimeData.RemainingTime, TimeTrialManager.Instance.Lose, false, "( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ", "ﺪﺷ مﺎﻤﺗ ﺖﻗﻭ");
                VehicleControlHUDController.Instance.ClearTime();
            }
        }

        public void ClearLevel(bool playAgain = false)
        {
            SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.Off();
            // Vehicle health is saved whether the level is left or replayed.
            DatabaseManager.Instance.VehiclesData.vehicleNow.SaveHealth();

            if (!playAgain)
            {
                SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(false);
                SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.TimeTrial).SetActive(false);
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity;
            }

            // Unity defers Destroy to the end of the frame, so the cleanup below still runs.
            if (gameObject) Destroy(gameObject);

            PoolPackActivator.DeactivateAllPacks();
            Tween.StopAllTween();

            // Weather is reset to the garage setup even when the level is being replayed.
            GameManager.Instance.ResetWeather(SceneRootManager.SceneRootEnum.Garage, CameraGarageController.Cam);
        }

        void PreNextPage()
        {
            UIManager.ChangePage = PagesEnum.MissionState;
            UIHelper.Instance.ClearBack();
            // Clearing the actions stops further lose or timer calls during the frame before the
            // object is destroyed.
            UpdateActions = null;
            ClearLevel();
        }



        public void Lose()
        {
            // A loss saves the database and reports degree 0 and no coins. driftTime is a random
            // int from 5 to 9.
            DatabaseManager.Instance.Save();

            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass
            {
                showAdviceMessage = false,
                degree = 0,
                xpEarned = 0,
                endLevelTime = 0,
                driftTime = Random.Range(5, 10),
                rewardCoin = 0,
                efficentTime = (int)GeneralProperty.TimeData.time,
                healthPercent = GeneralProperty.HealthPercent,
                goldHealthPrecent = GeneralProperty.goldHealthPrecent,
                goldTimePercent = GeneralProperty.goldTimePercent,
                silverHealthPrecent = GeneralProperty.silverHealthPrecent,
                silverTimePercent = GeneralProperty.silverTimePercent,
                freeRide = false,
                gamePlayType = MissionStatePageController.GamePlayTypeEnum.Pist
            });
            AnalyticsManager.Instance.ProgressTimeTrialFail(levelIndex.ToString());
            PreNextPage();
        }

        public void Win()
        {
            // Runs once; clearing levelStart also stops the timer and lose checks during the end
            // sequence, and the HUD countdown they armed is cancelled.
            if (!levelStart) return;
            levelStart = false;
            VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
            StartCoroutine(WinProcess());
        }

        public System.Collections.IEnumerator WinProcess()
        {
            // The time is truncated to two decimals: 45.678 becomes floor(4567.8) / 100 = 45.67.
            float time = Mathf.Floor(GeneralProperty.TimeData.timer * 100) / 100;
            // Only when AddRecord returns true is the local leaderboard entry replaced and a score
            // sent.
            if (levelNow.AddRecord(time, GeneralProperty.LevelState))
            {
                // Searches the leaderboard of the last game in Games and removes the first entry
                // whose vehicleId matches the current vehicle key.
                for (int i = 0; i < DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length - 1].leaderboardRecords.Count; i++)
                    if (DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length - 1].leaderboardRecords[i].vehicleId == DatabaseManager.Instance.VehiclesData.vehicleNow.GetKEY)
                    {
                        DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length - 1].leaderboardRecords.RemoveAt(i);
                        break;
                    }

                // Example: 45.67 s gives (2000 - 45.67) * 100, about 195433 after int truncation.
                // The server reply is ignored.
                ServerManager.Instance.CommandSendTimeTrialLeaderboardScore((int)((MAX_TIME - time) * 100), DatabaseManager.Instance.VehiclesData.vehicleNow.GetKEY, levelNow.pistNumer, (x) => { });
            }

            if (GeneralProperty.forceCinematicEndSuccess)
            {
                GeneralProperty.forceCinematicEndSuccess.SetActive(false);
                CinematicController temp = Instantiate(GeneralProperty.forceCinematicEndSuccess).GetComponent<CinematicController>();
                // Traffic near the player is removed before the end cinematic starts at
                // endCutscenePoint, or at the player's AI cutscene point if none is set.
                TSTrafficSpawnerSimple.Instance.DespawnCutsceneClose(SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.transform);
                temp.Init(GeneralProperty.endCutscenePoint ? GeneralProperty.endCutscenePoint : SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.GetAICutScenePoint());
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carSetting.CallNitroEndUsing();

                // Hides every direct child of the level object while the cinematic plays.
                if (GeneralProperty.ClearLevelOnCutscene)
                    for (int i = 0; i < transform.childCount; i++)
                        transform.GetChild(i).gameObject.SetActive(false);

                while (temp)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // LevelState and PlayedTime are read after the cinematic. The timer is frozen by then
            // because levelStart is false. maxSpeed and takeCoverCount are random ints in 80 to
            // 119 and 12 to 19.
            DatabaseManager.Instance.TimeTrialData.Save();
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass
            {
                showAdviceMessage = false,
                degree = GeneralProperty.LevelState,
                xpEarned = 0,
                maxSpeed = Random.Range(80, 120),
                takeCoverCount = Random.Range(12, 20),
                endLevelTime = GeneralProperty.TimeData.PlayedTime,
                driftTime = Random.Range(5, 10),
                rewardCoin = levelNow.EarnedCoin(GeneralProperty.LevelState),
                efficentTime = (int)GeneralProperty.TimeData.time,
                healthPercent = GeneralProperty.HealthPercent,
                goldHealthPrecent = GeneralProperty.goldHealthPrecent,
                goldTimePercent = GeneralProperty.goldTimePercent,
                silverHealthPrecent = GeneralProperty.silverHealthPrecent,
                silverTimePercent = GeneralProperty.silverTimePercent,
                missionType = MissionType.TimeTrial,
                freeRide = false,
                gamePlayType = MissionStatePageController.GamePlayTypeEnum.Pist
            });
            AnalyticsManager.Instance.ProgressTimeTrialComplete(levelIndex.ToString());
            PreNextPage();
        }

        #region  Siren
        /// <summary>
        /// Start hides both the siren and nitro buttons before the HUD page opens.
        /// </summary>
        public void ShowSirenButton(bool value)
        {
            VehicleControlHUDController.Instance.SirenShowHUD(value);
        }
        public void ShowNitroButton(bool value)
        {
            VehicleControlHUDController.Instance.NitroShowHUD(value);
        }
        #endregion 
    }

}
