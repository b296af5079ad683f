/*
 * Runs one mission level: static loaders pick a level entry from DatabaseManager chapter data,
 * record chapterIndex, levelIndex and LevelNow, and instantiate its prefab, whose LevelManager
 * then sets up player, traffic, HUD and scene roots in the Start coroutine. Start builds
 * UpdateActions, a delegate chain of timer, target, pursuit, escape and death checks that Update
 * runs once levelStart is true. Nested serializable classes hold those checks and the level
 * settings, and reach back to the level through the static Instance. Win and Lose save the result,
 * fill the mission-state page and report analytics, then PreNextPage stops the checks and
 * ClearLevel tears the level down.
 */
using Newtonsoft.Json;
using PolicePatrol2.Core.Pool;
using PolicePatrol2.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// Start assigns the static instance and ClearLevel destroys this object. After a level ends,
    /// Unity's overloaded bool test therefore makes Instance false until the next level's Start
    /// runs, and the loaders' if (Instance) guards then skip ClearLevel.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start rather than at instantiation, so between Instantiate and the new
        /// object's Start, Instance still refers to the previous, possibly destroyed, level.
        /// </summary>
        protected static LevelManager m_instance;
        public static LevelManager Instance => m_instance;

        #region Set Shortcut Level
        /// <summary>
        /// When set, replaces the occupied pack's start point both for placing the player and for
        /// starting the intro cinematic.
        /// </summary>
        [SerializeField] private Transform startPlayerPoint;
        /// <summary>
        /// Name handed to PoolPackActivator.ResetOccupied in Start; the pack it selects supplies
        /// PoolPackActivator.Instance.occupied.startPoint when startPlayerPoint is empty.
        /// </summary>
        [SerializeField] private string startPlayerRoadpack;

        /// <summary>
        /// Static so they survive the destruction of the level object between levels; both must be
        /// valid indexes into ChaptersData and its levels array by the time a level's Start runs.
        /// </summary>
        public static int chapterIndex;
        public static int levelIndex;
        /// <summary>
        /// Level entry that OpenLevelNow() reopens when called without an argument, and whose Fail
        /// or Done records the result.
        /// </summary>
        public static DatabaseManager.ChapterClass.LevelDataClass LevelNow;
        /// <summary>
        /// Every loader sets chapterIndex and levelIndex with the level it picks. Start, Lose and
        /// WinProcess read those two for analytics.
        /// </summary>
        public static void OpenLevelNow(int chapterIndex, int levelIndex)
        {
            LevelManager.chapterIndex = chapterIndex;
            LevelManager.levelIndex = levelIndex;
            // Making the chosen chapter the last chapter also steers the first pass of
            // SetNextLevel toward it.
            DatabaseManager.Instance.ChapterData.LastChapter = chapterIndex;

            OpenLevelNow(DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].levels[levelIndex]);
        }
        /// <summary>
        /// Passing null reopens the current LevelNow, which retries the same level; if LevelNow is
        /// also null the method returns before anything is cleared.
        /// </summary>
        public static void OpenLevelNow(DatabaseManager.ChapterClass.LevelDataClass newLevel = null)
        {
            if (newLevel != null)
            {
                LevelNow = newLevel;
            }
            if (LevelNow==null) {return;}
            //Kill Previous
            if (Instance) { Instance.ClearLevel(); }

            //Show Instance
            UIHelper.Instance.ClearBack();
            // GetLevel supplies the prefab; the copy's own LevelManager.Start carries out the
            // level setup.
            GameObject temp= Instantiate(LevelNow.GetLevel); 
            temp.transform.position = Vector3.zero; 
            // Activating the copy lets its Start coroutine run, since Unity does not call Start on
            // an inactive object.
            temp.SetActive(true);
        }
        /// <summary>
        /// Chooses the next level without instantiating it, in three passes: the first level that
        /// is neither done nor locked in LastChapter, then the first such level scanning all
        /// chapters in order, then a random unlocked level, which may already be done.
        /// OpenLevelNow() with no argument can then open the chosen LevelNow.
        /// </summary>
        public static void SetNextLevel()
        {
            //Kill Previous
            if (Instance) { Instance.ClearLevel(); }
            //Check First Uncomplete
            for (int i = 0; i < DatabaseManager.Instance.ChapterData.ChaptersData[DatabaseManager.Instance.ChapterData.LastChapter].levels.Length; i++)
            {
                // Example: LastChapter 2 whose levels are done, done, open, locked picks index 2
                // and leaves LastChapter at 2.
                if (!DatabaseManager.Instance.ChapterData.ChaptersData[DatabaseManager.Instance.ChapterData.LastChapter].levels[i].done &&
                    !DatabaseManager.Instance.ChapterData.ChaptersData[DatabaseManager.Instance.ChapterData.LastChapter].levels[i].Lock)
                {
                    LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[DatabaseManager.Instance.ChapterData.LastChapter].levels[i];
                    chapterIndex = DatabaseManager.Instance.ChapterData.LastChapter; levelIndex = i;
                    return;
                }
            }
            for (int i = 0; i < DatabaseManager.Instance.ChapterData.ChaptersData.Length; i++)
            {
                for (int j = 0; j < DatabaseManager.Instance.ChapterData.ChaptersData[i].levels.Length; j++)
                {
                    if (!DatabaseManager.Instance.ChapterData.ChaptersData[i].levels[j].done && 
                        !DatabaseManager.Instance.ChapterData.ChaptersData[i].levels[j].Lock)
                    {
                        LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[i].levels[j];
                        // Moving LastChapter to the chapter found makes later calls begin their
                        // first pass there.
                        DatabaseManager.Instance.ChapterData.LastChapter = i;
                        chapterIndex = i; levelIndex = j;
                        return;
                    }
                }
            }
            //Get Random
            int randomChapter = Random.Range(0, DatabaseManager.Instance.ChapterData.ChaptersData.Length);
            // Random.Range with int arguments excludes the upper bound, so both draws stay inside
            // their arrays.
            int randomLevel = Random.Range(0, DatabaseManager.Instance.ChapterData.ChaptersData[randomChapter].levels.Length);
            LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[randomChapter].levels[randomLevel];
            DatabaseManager.Instance.ChapterData.LastChapter = randomChapter;
            // Redraws both indexes until the pick is not locked; LastChapter follows each draw so
            // it matches the final pick.
            while (DatabaseManager.Instance.ChapterData.ChaptersData[randomChapter].levels[randomLevel].Lock)
            {
                randomChapter = Random.Range(0, DatabaseManager.Instance.ChapterData.ChaptersData.Length);
                randomLevel = Random.Range(0, DatabaseManager.Instance.ChapterData.ChaptersData[randomChapter].levels.Length);
                LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[randomChapter].levels[randomLevel];
                DatabaseManager.Instance.ChapterData.LastChapter = randomChapter;
            }
            chapterIndex = randomChapter; levelIndex = randomLevel;
        }
        /// <summary>
        /// Unlike SetNextLevel this clears, chooses and instantiates in one call, and it chooses
        /// through each chapter's ExistLevel and GetRemainingLevel rather than the done and Lock
        /// flags.
        /// </summary>
        public static void OpenNextLevel()
        {
            //Kill Previous
            if (Instance) { Instance.ClearLevel(); }

            UIHelper.Instance.ClearBack();
            
            LevelNow = null;
            // The loop does not break, so when several chapters report a remaining level the
            // highest-index one is kept.
            for (int i = 0; i < DatabaseManager.Instance.ChapterData.ChaptersData.Length; i++)
            {
                if (DatabaseManager.Instance.ChapterData.ChaptersData[i].ExistLevel)
                {
                    LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[i].GetRemainingLevel;
                    chapterIndex = i;
                }
            }

            // Reached when no chapter has a remaining level.
            if (LevelNow == null) { chapterIndex = Random.Range(0, DatabaseManager.Instance.ChapterData.ChaptersData.Length); LevelNow = DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].GetRandomLevel; }
            // Recovered by reference search in the chosen chapter's levels array, since
            // GetRemainingLevel and GetRandomLevel hand back an entry rather than an index.
            levelIndex = System.Array.IndexOf(DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].levels, LevelNow);

            //Show Instance
            GameObject temp = Instantiate(LevelNow.GetLevel);
            temp.transform.position = Vector3.zero;
            temp.SetActive(true);
        }

        #endregion

        /// <summary>
        /// Read from the front light in Start and written back in ClearLevel, so a light intensity
        /// changed during the level does not carry over.
        /// </summary>
        private float initCarLightIntensity;
        private VehicleCarPlayerManager player;
        /// <summary>
        /// Cached player transform; the nested classes read it through Instance for their distance
        /// checks.
        /// </summary>
        private Transform playerTransform;

        #region Level Data
        /// <summary>
        /// TargetData, PursuitData and EscapeData each add their own checks to UpdateActions in
        /// UpdatedSetting; the pursuit and target branches are mutually exclusive there, chosen by
        /// isPursuit.
        /// </summary>
        public TargetDataClass TargetData;
        public PursuitDataClass PursuitData;
        [SerializeField] private EscapeDataClass EscapeData;
        public GeneralPropertyClass GeneralProperty;
        /// <summary>
        /// Rebuilt from null by UpdatedSetting and set to null by PreNextPage; Update invokes it
        /// without a null check, so levelStart has to be false whenever it is null.
        /// </summary>
        UnityAction UpdateActions;
        #endregion
        /// <summary>
        /// Set only at the end of Start, after any intro cinematic, and cleared by WinProcess and
        /// PreNextPage; Update does nothing while it is false.
        /// </summary>
        [HideInInspector] public bool levelStart = false;

        private bool accessColleague;
        /// <summary>
        /// Runs as a coroutine so it can wait for the intro cinematic. Instance is assigned first
        /// because GeneralProperty.Set, TargetData.Init and PursuitData.Init read
        /// LevelManager.Instance, and levelStart is set last so goal checks begin only once the
        /// player is placed and traffic is running.
        /// </summary>
        private IEnumerator Start()
        {
            m_instance = this;
            player = VehicleCarPlayerManager.Instance;
            playerTransform = player.transform;

            // A pursuit level hides the siren button, which through ShowSirenButton also forces
            // the siren off.
            ShowSirenButton(!PursuitData.isPursuit);
            ShowNitroButton(true);

            // Gives GeneralProperty its owner, whose object name BisimDuration uses to fill in
            // missing dialogue keys.
            GeneralProperty.init(this);
            initCarLightIntensity = player.controller.carLights.FrontRealLight.GetComponent<Light>().intensity;

            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(true);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.Mission).SetActiveWithoutOption(true);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.FreeRide).SetActiveWithoutOption(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.TimeTrial).SetActiveWithoutOption(false);

            VehicleCameraController.Instance.StartGame();
            player.controller.AllowCameraDirector(false);

            // Reads the static indexes the loader stored; they must point to this level for the
            // reported names to match.
            AnalyticsManager.Instance.ProgressLevelsStart(DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].name, DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].levels[levelIndex].name);

            UIManager.ChangePage = PagesEnum.HUD;
            VehicleControlHUDController.Instance.ColleagueButtonShow(false);
            VehicleControlHUDController.Instance.AirColleagueButtonShow(false);
            VehicleControlHUDController.Instance.pursuitData.SetActive(false,50,150);

            #region Init Player and Charcater
            // Has to precede the placement below, because the fallback start point comes from the
            // pack this call selects.
            player.GetComponent<PoolPackActivator>().ResetOccupied(startPlayerRoadpack);
            #endregion

            //Init Traffic
            TSTrafficSpawnerSimple.Instance.densityPercent = GeneralProperty.trafficDensityPercent;

            //Start Pos Player
            player.SetPoint(startPlayerPoint ? startPlayerPoint : PoolPackActivator.Instance.occupied.startPoint);
            //Update
            UpdatedSetting();
            // An escape's target is placed once, before its goal check first runs.
            if (EscapeData.Exist) { EscapeData.Init(); }
            // Set starts the dialogue coroutine, music, analytics ID, gun permission and weather,
            // and captures healthStartValue, the baseline that HealthPercent and ClearLevel
            // compare against.
            GeneralProperty.Set();
            //Cutscene
            if (GeneralProperty.forceCinematicIntro)
            {
                player.InitVisualVehicle();
                // Deactivating the template makes the copy start inactive, so its components get
                // no Awake or OnEnable before Init hands it the start point.
                GeneralProperty.forceCinematicIntro.SetActive(false);
                var temp = Instantiate(GeneralProperty.forceCinematicIntro).GetComponent<CinematicController>();
                temp.Init(startPlayerPoint? startPlayerPoint : PoolPackActivator.Instance.occupied.startPoint);
                // Polls once per frame until the cinematic object has been destroyed; Unity's bool
                // test reports a destroyed object as false.
                while (temp)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            //init Player
            player.On();
            player.CharacterArashState(false);
            player.CharacterFarhadState(GeneralProperty.allowUsingGun);

            yield return new WaitForEndOfFrame();
            // Applied a frame after player.On, and only when defaultPlayerSpeed is 0 or more.
            GeneralProperty.SetPlayerSpeed();

            TimeManager.ResumeGame();

            TSTrafficSpawnerSimple.Instance.InitializeTraffic();
            // A non-zero level density is written again after InitializeTraffic; with 0 the
            // spawner keeps whatever density InitializeTraffic leaves.
            if (GeneralProperty.trafficDensityPercent!=0)
            {
                TSTrafficSpawnerSimple.Instance.densityPercent = GeneralProperty.trafficDensityPercent;
            }
            levelStart = true;
            accessColleague = false;
        }

        /// <summary>
        /// Rebuilds the per-frame check chain from the current flags and starts the chosen goal.
        /// Start calls it once; PursuitDataClass.Update calls it again after clearing isPursuit,
        /// which switches the chain to target checks and spawns TargetData's enemies. Clearing the
        /// delegate first keeps handlers from being added twice.
        /// </summary>
        private void UpdatedSetting()
        {
            //Reset
            UpdateActions = null;

            // The timer is added before the checks that read it, so each frame's checks see that
            // frame's timer.
            if (GeneralProperty.TimeData.Exist)
            {
                UpdateActions += GeneralProperty.TimeData.Update;
            }
            // Only time-based levels lose when time runs out; other levels keep running past the
            // deadline.
            if (GeneralProperty.TimeData.TimeBase)
            {
                UpdateActions += () => { if (GeneralProperty.TimeData.timeEnded) { Lose(); } };
            }
            // Without a time limit to lose on, passing the deadline instead speeds up the target
            // enemies; SpeedUpAfterDeadline does this once.
            if (!GeneralProperty.TimeData.TimeBase && !PursuitData.isPursuit)
            {
                UpdateActions += () => {if (GeneralProperty.TimeData.passDeadline) { TargetData.SpeedUpAfterDeadline(); }};
            }

            //Pursuit
            if (PursuitData.isPursuit)
            {
                UpdateActions+=()=>PursuitData.Update();
            }
            else if (TargetData.Targets.Length!=0)
            {
                // TargetData.Update returns true only on its every-tenth-frame pass, so a win is
                // noticed some frames after the last target dies.
                UpdateActions += () => {if (TargetData.Update()) { Win(); } }; 
            }

            //Escape
            if (EscapeData.Exist)
            {
                // Escape adds its own win check, independent of the pursuit or target branch
                // above.
                UpdateActions += () => { if (EscapeData.EndMission) { Win(); } };
            }

            //End
            UpdateActions += () => 
            {
                // Disabling the component stops Update, so this handler does not fire again while
                // the continue panel waits.
                if (player.health.dead) 
                {
                    this.enabled = false;
                    // A continue is offered when the level has no timer or enough time remains:
                    // with time 120 and timer 117, RemainingTimePercent is 2, below the default 5,
                    // so the level is lost at once.
                    if (!GeneralProperty.TimeData.Exist || (GeneralProperty.TimeData.Exist && GeneralProperty.TimeData.AllowContinue))
                    {
                        TimeManager.PauseGame();
                        // The first callback returns true after a paid repair, re-enabling the
                        // component and resuming time; it returns false and shows the gem pop-up
                        // when the vehicle lacks the gems. Lose is the decline action.
                        VehicleControlHUDController.Instance.ShowContinuePanel(() =>
                        {
                            if (DatabaseManager.Instance.VehiclesData.vehicleNow.HaveGemForRepairNow)
                            {
                                this.enabled = true;
                                DatabaseManager.Instance.VehiclesData.vehicleNow.ApplyRepairNow(false); 
                                player.health.ResetHealth(); 
                                // Re-basing healthStartValue on the vehicle's current health
                                // resets the baseline that HealthPercent and ClearLevel compare
                                // against.
                                GeneralProperty.healthStartValue = DatabaseManager.Instance.VehiclesData.vehicleNow.curHealth; 
                                TimeManager.ResumeGame(); 
                                return true; 
                            }
                            else
                            {
                                UIHelper.Instance.ShowPopUpNeededGemCurrency();
                                return false;
                            }
                        }, Lose, DatabaseManager.Instance.VehiclesData.vehicleNow.GemToRepairNow);
                    }
                    else
                    {
                        Lose();
                    }
                } 
            };
            //Start
            if (PursuitData.isPursuit)
            {
                // Goals start only after the chain exists; their first check runs on a later
                // Update once levelStart is true.
                PursuitData.Init();
            }
            else if (TargetData.Targets.Length != 0)
            {
                TargetData.Init();
            }
        }

        public void Update()
        {
            if (!levelStart) { return; }
            // UpdatedSetting always adds the death handler, so the chain is non-null while
            // levelStart is true.
            UpdateActions();
        }

        /// <summary>
        /// Tears the level down: switches the player off, caps and saves vehicle health, removes
        /// traffic, enemies and packs, and restores HUD, lights, weather and audio before
        /// destroying this object. Loaders call it on the old Instance before instantiating a new
        /// level, and PreNextPage calls it after a result.
        /// </summary>
        public void ClearLevel()
        {
            //Disable Car
            player.Off();

            // Health gained during the level is taken back before saving: with start 80 and
            // current 95 the call passes -15, so 80 is saved; lower health is saved as it is.
            if (GeneralProperty.healthStartValue < player.health.currentHealth)
            {
                player.IncreaseHealth(GeneralProperty.healthStartValue - player.health.currentHealth);
            }

            TSTrafficSpawnerSimple.Instance.DespawnAll();

            DatabaseManager.Instance.VehiclesData.vehicleNow.SaveHealth();

            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(false);
            player.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity;

            VehicleControlHUDController.Instance.ColleagueButtonShow(false);
            VehicleControlHUDController.Instance.AirColleagueButtonShow(false);

            AudioManager.Instance.SFX.Quiz.timer.Stop(false);
            DialogManager.Instance.Hide();

            // Enemies spawned by the goals are not children of this object, so they are destroyed
            // explicitly here.
            TargetData.KillAll();
            PursuitData.KillAll();
            if (EscapeData.Target) { Destroy(EscapeData.Target.gameObject); }
            // Unity defers Destroy to the end of the frame, so the calls below still run;
            // afterwards Instance tests false.
            Destroy(gameObject);

            PoolPackActivator.DeactivateAllPacks();
            VehicleControlHUDController.Instance.ChangeStateAim(false);
            Tween.StopAllTween();
            GameManager.Instance.ResetWeather(SceneRootManager.SceneRootEnum.Garage,CameraGarageController.Cam);
            VehicleControlHUDController.Instance.pursuitData.SetActive(false, 50, 150);
            ColleagueManager.Instance.DestroyColleague();
        }

        /// <summary>
        /// Switches the UI to the mission-state page and ends the level; Lose and WinProcess call
        /// it last, after filling the page from live level state.
        /// </summary>
        private void PreNextPage()
        {
            UIManager.ChangePage = PagesEnum.MissionState;
            UIHelper.Instance.ClearBack();

            // Goal checks are dropped before the level is torn down; a loss from outside them (a fail
            // zone) stops Update too, as a win does.
            levelStart = false;
            UpdateActions = null;
            ClearLevel();
        }
        //EVENTS
        public void Lose()
        {
            // The failure is recorded on the level entry and saved before anything else.
            LevelNow.Fail();
            DatabaseManager.Instance.Save();

            UIManager.ChangePage = PagesEnum.MainMenu;
            DialogManager.Instance.Hide();

            // Degree, XP and coins are zero on a loss. maxSpeed, takeCoverCount and driftTime are
            // drawn at random rather than measured; with int arguments Random.Range(80,120) yields
            // 80 to 119. pursuitSeenCount -1 marks a non-pursuit level, and the time fields are 0
            // in a pursuit.
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass
            {
                degree = 0,
                xpEarned = 0,
                maxSpeed = Random.Range(80,120),
                takeCoverCount = Random.Range(12,20),
                endLevelTime = !PursuitData.isPursuit?GeneralProperty.TimeData.PlayedTime:0,
                driftTime = Random.Range(5, 10),
                rewardCoin = 0,
                efficentTime = !PursuitData.isPursuit?(int)GeneralProperty.TimeData.time:0,
                pursuitSeenCount = PursuitData.isPursuit? PursuitData.alarmCount : -1,
                healthPercent = GeneralProperty.HealthPercent,
                goldHealthPrecent = GeneralProperty.goldHealthPrecent,
                goldTimePercent = GeneralProperty.goldTimePercent,
                silverHealthPrecent = GeneralProperty.silverHealthPrecent,
                silverTimePercent = GeneralProperty.silverTimePercent,
                freeRide = false,
                gamePlayType = MissionStatePageController.GamePlayTypeEnum.Level,

            });
            AnalyticsManager.Instance.ProgressLevelsFail(DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].name, DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].levels[levelIndex].name);

            DialogManager.Instance.Hide();

            // Called last, after every read of live state above.
            PreNextPage();
        }
        /// <summary>
        /// Several goal checks can raise Win. WinProcess clears levelStart before its first yield,
        /// so no further checks run during the end cutscene, and cancels the HUD countdown they
        /// armed.
        /// </summary>
        public void Win()
        {
            DialogManager.Instance.Hide();
            StartCoroutine(WinProcess());
        }
        private IEnumerator WinProcess()
        {
            levelStart = false;
            VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
            //Cutscene
            if (GeneralProperty.forceCinematicEndSuccess)
            {
                GeneralProperty.forceCinematicEndSuccess.SetActive(false);
                var temp = Instantiate(GeneralProperty.forceCinematicEndSuccess).GetComponent<CinematicController>();
                // Traffic close to the player is removed before the cutscene starts at the level's
                // end point or, without one, at a point the player object supplies.
                TSTrafficSpawnerSimple.Instance.DespawnCutsceneClose(playerTransform);
                temp.Init(GeneralProperty.endCutscenePoint ? GeneralProperty.endCutscenePoint : player.GetAICutScenePoint());
                player.controller.carSetting.CallNitroEndUsing();
                //clear level
                if (GeneralProperty.ClearLevelOnCutscene)
                {
                    // ClearLevelOnCutscene hides the level object's children; they are destroyed
                    // along with it later in ClearLevel.
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
                // Target enemies stay visible unless ClearTargetsOnCutscene, which defaults to
                // true, hides them; destroyed ones are skipped.
                for (int i = 0; i < TargetData.Targets.Length; i++)
                {
                    if (TargetData.Targets[i].Target)
                    {
                        TargetData.Targets[i].Target.gameObject.SetActive(!GeneralProperty.ClearTargetsOnCutscene);
                    }
                }
                while (temp)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            // LevelState is read here, after the cutscene. Because TimeData.Update runs inside
            // UpdateActions and levelStart is already false, the timer stopped at the moment of
            // winning. Done returns the earned XP and coins used below.
            DatabaseManager.ChapterClass.LevelDataClass.LevelState reward = LevelNow.Done(GeneralProperty.LevelState,GeneralProperty.AnalyticsID);

            DatabaseManager.Instance.Save();

            //View
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass
            {
                degree = GeneralProperty.LevelState,
                xpEarned = reward.earnedXP,
                maxSpeed = UnityEngine.Random.Range(80, 120),
                takeCoverCount = UnityEngine.Random.Range(12, 20),
                endLevelTime = !PursuitData.isPursuit ? GeneralProperty.TimeData.PlayedTime : 0,
                driftTime = UnityEngine.Random.Range(5, 10),
                rewardCoin = reward.earnedCoin,
                efficentTime = !PursuitData.isPursuit ? (int)GeneralProperty.TimeData.time : 0,
                healthPercent = GeneralProperty.HealthPercent,
                pursuitSeenCount = PursuitData.isPursuit ? PursuitData.alarmCount : -1,
                goldHealthPrecent = GeneralProperty.goldHealthPrecent,
                goldTimePercent = GeneralProperty.goldTimePercent,
                goldPursuitMaxSeen = GeneralProperty.goldPursuitMaxSeen,
                silverHealthPrecent = GeneralProperty.silverHealthPrecent,
                silverTimePercent = GeneralProperty.silverTimePercent,
                silverPursuitMaxSeen = GeneralProperty.silverPursuitMaxSeen,
                firstDone = LevelNow.FirstDone(),
                missionType=GeneralProperty.missionType,
                freeRide = false,
                gamePlayType = MissionStatePageController.GamePlayTypeEnum.Level,

            });
            // GetMissionType maps the mission type to a station ID for the XP report;
            // GeneralProperty.AnalyticsID, passed to Done above, is set separately in Set.
            AnalyticsManager.Instance.ResourceXpSource(reward.earnedXP, AnalyticsManager.ResourceItems.LevelReward, GetMissionType(GeneralProperty.missionType));
            AnalyticsManager.Instance.ProgressLevelsComplete(DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].name, DatabaseManager.Instance.ChapterData.ChaptersData[chapterIndex].levels[levelIndex].name,GeneralProperty.LevelState);


            PreNextPage();
        }
        /// <summary>
        /// Unlike the intro and success cinematics nothing waits for this one and levelStart stays
        /// true, so goal checks keep running while it plays.
        /// </summary>
        private void RunMiddleCutscene()
        {
            //Cutscene
            GeneralProperty.forceCinematicMiddle.SetActive(false);
            var temp = Instantiate(GeneralProperty.forceCinematicMiddle).GetComponent<CinematicController>();
            TSTrafficSpawnerSimple.Instance.DespawnCutsceneClose(playerTransform);
            temp.Init(GeneralProperty.middleCutscenePoint ? GeneralProperty.middleCutscenePoint : player.GetAICutScenePoint());
            player.controller.carSetting.CallNitroEndUsing();
        }
        AnalyticsManager.ResourceID GetMissionType(MissionType missionType)
        {
            // Mission types without a case here, such as the license types, are reported under
            // ResourceID.Test.
            switch (missionType)
            {
                case MissionType.A:
                    return AnalyticsManager.ResourceID.Station_A;
                case MissionType.B:
                    return AnalyticsManager.ResourceID.Station_B;
                case MissionType.C:
                    return AnalyticsManager.ResourceID.Station_C;
                case MissionType.D:
                    return AnalyticsManager.ResourceID.Station_D;
                case MissionType.E:
                    return AnalyticsManager.ResourceID.Station_E;
                case MissionType.F:
                    return AnalyticsManager.ResourceID.Station_F;
                case MissionType.G:
                    return AnalyticsManager.ResourceID.Station_G;
                default:
                    return AnalyticsManager.ResourceID.Test;
            }
        }

        // Hud
        public void OpenGPS()
        {
            VehicleControlHUDController.Instance.GPS.ShowFullScreen();
        }
        public void TurnOnSiren()
        {
            VehicleControlHUDController.Instance.AlarmChangeState(true);
        }
        public void TurnOffSiren()
        {
            VehicleControlHUDController.Instance.AlarmChangeState(false);
        }

        /// <summary>
        /// Hiding the button also switches the siren off; showing it leaves the siren state alone.
        /// </summary>
        public void ShowSirenButton(bool value)
        {
            VehicleControlHUDController.Instance.SirenShowHUD(value);
            if (!value)
            {
                TurnOffSiren();
            }
        }

        public void ShowNitroButton(bool value)
        {
            VehicleControlHUDController.Instance.NitroShowHUD(value);
        }

        /// <summary>
        /// Shows both colleague buttons on the first call in a level; later calls do nothing until
        /// Start resets accessColleague.
        /// </summary>
        public void allowColleague()
        {
            if (!accessColleague)
            {
                VehicleControlHUDController.Instance.ColleagueButtonShow(true);
                VehicleControlHUDController.Instance.AirColleagueButtonShow(true);
                accessColleague = true;
            }
        }

        #region Extra Class
        /// <summary>
        /// Goal where the player must finish a set of spawned targets, either in array order or in
        /// any order with the arrow on the nearest one; it also drives the out-of-range countdown
        /// and the chase audio for the current target.
        /// </summary>
        [System.Serializable]
        public class TargetDataClass
        {
            /// <summary>
            /// One spawned target: prefab, spawn pose and optional fixed path, plus the overrides
            /// in enemyConfig that are applied when it has AI.
            /// </summary>
            [System.Serializable]
            public class TargetClass
            {
                //REFERENCES
                public GameObject targetPrefab;
                public Transform spawnPoint;
                public EnemyPathController AgentPath;

                /// <summary>
                /// Read by the out-of-range check, which waits until this is above 0 or more than
                /// 60 seconds have been played; this class never raises it.
                /// </summary>
                [HideInInspector] public int SeenCount = 0;
                /// <summary>
                /// Health of the spawned copy; done becomes true once it is dead.
                /// </summary>
                public Health Target { get; private set; }
                [HideInInspector] public EnemyAIController enemyAI;
                [HideInInspector] public EnemyCarController carController;

                
                /// <summary>
                /// Overrides for the spawned enemy's AI and car: numeric fields take effect only
                /// when above 0, gears only when non-empty, and the sync flags copy values from the
                /// player's car instead.
                /// </summary>
                [System.Serializable]
                public class EnemyTargetClass
                {
                    public string name;
                    public bool allowGun;
                    [Space(5)]
                    [Range(0, 95)] public float bodyPower;
                    public bool syncPlayerPower;
                    public float maxSpeed;
                    public float maxTorque;
                    public float maxReverseSpeed;
                    public bool syncPlayerSpeed;
                    public EnemyCarController.GearInfo[] gears;
                    public float escapeZoneRadius;
                    [Range(0, 1)] public float escapeSpeedPercent;
                    public float seenZoneRadius;
                    [Range(0, 1)] public float seenSpeedPercent;
                    public float initSpeed;
                    public bool initStop;
                    public bool changeAIHandling = true;
                    [Range(0, 1)][Tooltip("0: Just Pass Traffic - 1: Traffics will Change Lane")] public float trafficPassEfficiency;
                    [Range(0, 1)][Tooltip("0: Reduce Speed - 1: Push Traffics Away")] public float maneuverEfficiency;
                    [Range(0, 1)][Tooltip("0: Reduce Speed - 1: Push Traffics Away")] public float wildnessEfficiency;
                    [Space(5)]
                    [Tooltip("Distance from enemy nearby that cause arrow be hidden")]
                    public float EnemyArrowDsitHidden;
                }
                public EnemyTargetClass enemyConfig;
                public DialogManager.MessageDataClass exclusiveMessage;

                /// <summary>
                /// Spawns the prefab at the spawn point's position, rotation and scale and
                /// configures its AI. With AgentPath the enemy follows that path (Static); without
                /// one but with an EnemyAIController it finds its own way (Dynamic); with neither,
                /// no override is applied.
                /// </summary>
                public void Init(int indexNumber = 0)
                {
                    Target = Object.Instantiate(targetPrefab, spawnPoint.position, spawnPoint.rotation).GetComponent<Health>();
                    Target.transform.localScale = spawnPoint.localScale;
                    // Resetting the name to the prefab name drops Unity's clone suffix, so the
                    // name comparisons in TargetDataClass.Init and PursuitDataClass.Init can match
                    // copies of the same prefab.
                    Target.name = targetPrefab.name;
                  
                    // The arrow's hide distance is left alone for a pursuit suspect; for other
                    // targets a positive EnemyArrowDsitHidden sets it, and otherwise it is reset.
                    if (!LevelManager.Instance.PursuitData.isPursuit)
                    {
                        if (enemyConfig.EnemyArrowDsitHidden > 0)
                        { VehicleControlHUDController.Instance.ArrowManager.distanceLimitShow = enemyConfig.EnemyArrowDsitHidden; }
                        else
                        { VehicleControlHUDController.Instance.ArrowManager.ResetArrowDistance(); }
                    }

                    //Modify
                    enemyAI = Target.GetComponent<EnemyAIController>();
                    carController = Target.GetComponent<EnemyCarController>();

                    if (AgentPath)
                    {
                        if (AgentPath)
                        {
                            enemyAI.SetAgentPath(AgentPath);
                        }

                        enemyAI.targetClassRef = this;
                        enemyAI.pathFindingType = PathFindingType.Static;
                        if (enemyConfig.bodyPower > 0) { Target.basePower = enemyConfig.bodyPower; }
                        // basePower is copied from the player when syncPlayerSpeed is set,
                        // overriding bodyPower from the line above.
                        if (enemyConfig.syncPlayerSpeed) { Target.basePower = LevelManager.Instance.player.health.basePower; }
                        if (enemyConfig.maxSpeed > 0) { carController.maxSpeed = enemyConfig.maxSpeed; }
                        if (enemyConfig.maxTorque > 0) { carController.maxTorque = enemyConfig.maxTorque; }
                        if (enemyConfig.maxReverseSpeed > 0) { carController.maxReverseSpeed = enemyConfig.maxReverseSpeed; }
                        // Applied after the single overrides, so syncing wins over maxSpeed,
                        // maxTorque and maxReverseSpeed; torque is the player's carPower times 20,
                        // so 30 gives 600.
                        if (enemyConfig.syncPlayerSpeed)
                        {
                            carController.maxSpeed = LevelManager.Instance.player.controller.carSetting.LimitForwardSpeed;
                            carController.maxTorque = LevelManager.Instance.player.controller.carSetting.carPower * 20;
                            carController.maxReverseSpeed = LevelManager.Instance.player.controller.carSetting.limitBackwardSpeed;
                        }

                        if (enemyConfig.gears.Length != 0) { carController.gears = enemyConfig.gears; }
                        if (enemyConfig.escapeZoneRadius > 0) { enemyAI.zones.escapeZone = enemyConfig.escapeZoneRadius; }
                        if (enemyConfig.escapeSpeedPercent > 0) { enemyAI.zones.escapeSpeedPercent = enemyConfig.escapeSpeedPercent; }
                        if (enemyConfig.seenZoneRadius > 0) { enemyAI.zones.seenZone = enemyConfig.seenZoneRadius; }
                        if (enemyConfig.seenSpeedPercent > 0) { enemyAI.zones.seenSpeedPercent = enemyConfig.seenSpeedPercent; }
                        if (enemyConfig.initSpeed > 0) { carController.defaultStartSpeed = enemyConfig.initSpeed; }
                        // initStop is copied unconditionally, unlike the numeric fields, so false
                        // here clears a prefab default of true.
                        carController.initStop = enemyConfig.initStop;
                        // changeAIHandling defaults to true, so the three efficiencies replace the
                        // AI's values unless it is switched off.
                        if (enemyConfig.changeAIHandling)
                        {
                            enemyAI.trafficPassEfficiency = enemyConfig.trafficPassEfficiency;
                            enemyAI.maneuverEfficiency = enemyConfig.maneuverEfficiency;
                            enemyAI.wildnessEfficiency = enemyConfig.wildnessEfficiency;
                        }
                    }
                    else if (enemyAI)
                    {
                        Target.GetComponent<EnemyAIController>().pathFindingType = PathFindingType.Dynamic;
                        enemyAI.targetClassRef = this;

                        if (enemyConfig.bodyPower > 0) { Target.basePower = enemyConfig.bodyPower; }
                        if (enemyConfig.syncPlayerSpeed) { Target.basePower = LevelManager.Instance.player.health.basePower; }
                        if (enemyConfig.maxSpeed > 0) { carController.maxSpeed = enemyConfig.maxSpeed; }
                        if (enemyConfig.maxTorque > 0) { carController.maxTorque = enemyConfig.maxTorque; }
                        if (enemyConfig.maxReverseSpeed > 0) { carController.maxReverseSpeed = enemyConfig.maxReverseSpeed; }
                        if (enemyConfig.syncPlayerSpeed)
                        {
                            carController.maxSpeed = LevelManager.Instance.player.controller.carSetting.LimitForwardSpeed;
                            carController.maxTorque = LevelManager.Instance.player.controller.carSetting.carPower * 20;
                            carController.maxReverseSpeed = LevelManager.Instance.player.controller.carSetting.limitBackwardSpeed;
                        }

                        if (enemyConfig.gears.Length != 0) { carController.gears = enemyConfig.gears; }
                        if (enemyConfig.escapeZoneRadius > 0) { enemyAI.zones.escapeZone = enemyConfig.escapeZoneRadius; }
                        if (enemyConfig.escapeSpeedPercent > 0) { enemyAI.zones.escapeSpeedPercent = enemyConfig.escapeSpeedPercent; }
                        if (enemyConfig.seenZoneRadius > 0) { enemyAI.zones.seenZone = enemyConfig.seenZoneRadius; }
                        if (enemyConfig.seenSpeedPercent > 0) { enemyAI.zones.seenSpeedPercent = enemyConfig.seenSpeedPercent; }
                        if (enemyConfig.initSpeed > 0) { carController.defaultStartSpeed = enemyConfig.initSpeed; }
                        carController.initStop = enemyConfig.initStop;
                        if (enemyConfig.changeAIHandling)
                        {
                            enemyAI.trafficPassEfficiency = enemyConfig.trafficPassEfficiency;
                            enemyAI.maneuverEfficiency = enemyConfig.maneuverEfficiency;
                            enemyAI.wildnessEfficiency = enemyConfig.wildnessEfficiency;
                        }
                    }
                }
               
                public bool done { get; private set; } = false;
                /// <summary>
                /// Marks the target done the first time a check finds it dead, then refreshes the
                /// arrow through UpdateCurrentTarget.
                /// </summary>
                public void CheckDone()
                {
                    if (!done)
                    {
                        if (Target.dead)
                        {
                            DoneCurrentTarget();
                        }
                    }
                }
                public void BackToSpawnPoint()
                {
                    Target.transform.SetPositionAndRotation(spawnPoint.position, spawnPoint.rotation);
                }
                /// <summary>
                /// Completes the target whether or not it died, then retargets the arrow
                /// immediately rather than at the next two-second refresh.
                /// </summary>
                public void DoneCurrentTarget()
                {
                    done = true;
                    LevelManager.Instance.TargetData.UpdateCurrentTarget();
                }

                /// <summary>
                /// Returns null once the spawned copy has been destroyed, using Unity's bool test.
                /// </summary>
                public GameObject GetObject()
                {
                    if (Target)
                    {
                        return Target.gameObject;
                    }
                    return null;
                }
            }

            //CONTENT
            public TargetClass[] Targets;
            [HideInInspector] public Health extraTarget;
            /// <summary>
            /// Counts entries whose done flag is false, for example 2 of 5 after three kills.
            /// </summary>
            public int GetTargetLeftCount
            {
                get
                {
                    int count = 0;
                    for (int i = 0; i < Targets.Length; i++)
                    {
                        count += Targets[i].done ? 0 : 1;
                    }
                    return count;
                }
            }
            /// <summary>
            /// Health of each unfinished target in array order, used by GetNearTargetHealth.
            /// </summary>
            public Health[] GetTargetLefts
            {
                get
                {
                    List<Health> targetsLeft = new List<Health>();
                    for (int i = 0; i < Targets.Length; i++)
                    {
                        if (!Targets[i].done)
                        {
                            targetsLeft.Add(Targets[i].Target);
                        }
                    }
                    return targetsLeft.ToArray();
                }
            }
            /// <summary>
            /// Nearest unfinished target to a position, or null when none is left.
            /// </summary>
            public Health GetNearTargetHealth(Vector3 position)
            {
                Health[] healths = LevelManager.Instance.TargetData.GetTargetLefts;
                if (extraTarget)
                {
                    Utility.ArrayHelper.AddItem(healths, extraTarget);
                }
                if (healths.Length == 0) { return null; }
                if (healths.Length == 1) { return healths[0]; }
                // A candidate replaces the current best only when strictly closer, so on equal
                // distances the earlier target is kept.
                int resultIndex = 0;
                for (int i = 1; i < healths.Length; i++)
                {
                    if (Vector3.Distance(position, healths[resultIndex].transform.position) > Vector3.Distance(position, healths[i].transform.position))
                    {
                        resultIndex = i;
                    }
                }
                return healths[resultIndex];
            }
            /// <summary>
            /// When true, targets are completed one at a time in array order and static targets
            /// further on stay hidden; when false they can be completed in any order and the arrow
            /// points at the nearest.
            /// </summary>
            public bool order;
            /// <summary>
            /// Range in seconds for the random gap between chase sound repeats.
            /// </summary>
            public Vector2 repeatAudioMinMax = new Vector2(5f, 10f);
            /// <summary>
            /// Time.time after which Update may call UpdateCurrentTarget again; each call pushes it
            /// 2 seconds ahead.
            /// </summary>
            private float timerUpdateTarget;
            /// <summary>
            /// Position in Targets for ordered completion; it reaches Targets.Length once all are
            /// done.
            /// </summary>
            private int indexNow = 0;
            /// <summary>
            /// Target that the arrow and the out-of-range check follow; UpdateCurrentTarget sets
            /// it.
            /// </summary>
            [HideInInspector] public int curTargetIndex = 0;
            /// <summary>
            /// First gap before a chase sound, replaced by a random value from repeatAudioMinMax
            /// after each play.
            /// </summary>
            private float repeatAudioTime = 3f;
            private float lastPlayedAudio;

            public Transform GetTargetTransform()
            {
                return Targets[curTargetIndex].GetObject().transform;
            }
            public EnemyAIController GetTargetEnemy()
            {
                return Targets[curTargetIndex].enemyAI;
            }

            /// <summary>
            /// Limits SpeedUpAfterDeadline to a single run per level.
            /// </summary>
            private bool SpeedUp;
            /// <summary>
            /// True when every present colleague, aerial and ground, is farther from the enemy than
            /// its escape zone; one colleague inside that zone keeps the player from counting as
            /// out of range.
            /// </summary>
            public bool CollegueOutOfEscapeZone(EnemyAIController enemy)
            {
                // Check only one time between whole Colleague (important for single and 10 enemy situation)
                if (ColleagueManager.isExistAirCollegue)
                {
                    if (!(Vector3.Distance(ColleagueManager.Instance.airCollegue.transform.position, enemy.transform.position) > enemy.zones.escapeZone))
                        return false;
                }
                if (ColleagueManager.isExistCollegue)
                {
                    // Only the first colleagueCounter entries of the colleague array are checked.
                    for (int i = 0; i < ColleagueManager.Instance.colleagueCounter; i++)
                    {
                        if (!(Vector3.Distance(ColleagueManager.Instance.Colleague[i].transform.position, enemy.transform.position) > enemy.zones.escapeZone))
                            return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Valid only while indexNow is below Targets.Length; Update checks that before using
            /// it.
            /// </summary>
            public TargetClass TargetOrderNow { get { return Targets[indexNow]; } }
            /// <summary>
            /// Spawns the targets in array order. When targets follow a pursuit, one whose name
            /// contains the pursuit suspect's name causes the suspect left at its destination to be
            /// hidden.
            /// </summary>
            public void Init()
            {
                for (int i = 0; i < Targets.Length; i++)
                {
                    Targets[i].Init(i);
                    if ((LevelManager.Instance.PursuitData.enemyTargets.Length>0)&&(Targets[i].Target.name.Contains(LevelManager.Instance.PursuitData.Target.name)))
                            LevelManager.Instance.PursuitData.Target.gameObject.SetActive(false);

                }
                // The arrow stays hidden until the first target refresh in Update.
                VehicleControlHUDController.Instance.ArrowManager.Deactive();
                // The chase sound gap is counted from initialisation.
                lastPlayedAudio = Time.time;
            }
            public void BackToSpawnPoints()
            {
                for (int i = 0; i < Targets.Length; i++)
                {
                    Targets[i].BackToSpawnPoint();
                }
            }
            /// <summary>
            /// Chooses curTargetIndex and points the HUD arrow at it. Nothing is changed while no
            /// target is left, which hides the arrow, or while played time is below the first
            /// dialogue entry's delayStart.
            /// </summary>
            public void UpdateCurrentTarget()
            {
                //Target Arrow
                if (GetTargetLeftCount == 0)
                {
                    //No target
                    VehicleControlHUDController.Instance.ArrowManager.Deactive();
                    return;
                }

                //With delay
                if (LevelManager.Instance.GeneralProperty.DialogueTalks.Length != 0 &&
                    LevelManager.Instance.GeneralProperty.TimeData.PlayedTime < LevelManager.Instance.GeneralProperty.DialogueTalks[0].delayStart)
                {
                    return;
                }

                //Near Target
                curTargetIndex = 0;
                if (Targets.Length != 0)
                {
                    if (!order)
                    {
                        // Large starting distance, so the first unfinished target within a million
                        // units replaces it.
                        float nearest = 1000000;
                        for (int i = 0; i < Targets.Length; i++)
                        {
                            if (!Targets[i].done)
                            {
                                if (Vector3.Distance(LevelManager.Instance.playerTransform.position, Targets[i].Target.transform.position) < nearest)
                                {
                                    nearest = Vector3.Distance(LevelManager.Instance.playerTransform.position, Targets[i].Target.transform.position);
                                    curTargetIndex = i;
                                }
                            }
                        }
                    }
                    //Has Target To Aim If Not Skiped
                    else
                    {
                        // Ordered mode: the first unfinished target becomes current. For
                        // unfinished targets without AI, spawn points up to the current index are
                        // shown and only the current target object is shown, so later static
                        // targets appear one by one.
                        bool first = true;
                        for (int i = 0; i < Targets.Length; i++)
                        {

                            if (!Targets[i].done & first)
                            {
                                curTargetIndex = i;
                                first = false;
                            }
                            if ((!Targets[i].done) && (!Targets[i].enemyAI))
                            {
                                Targets[i].spawnPoint.gameObject.SetActive(i <= curTargetIndex);
                                if (Targets[i].Target)
                                {
                                    Targets[i].Target.gameObject.SetActive(i == curTargetIndex);
                                }
                            }

                        }
                    }
                }
                // The count is shown only when more than one target is left: 3 left shows 3, while
                // 1 left passes 0.
                VehicleControlHUDController.Instance.ArrowManager.SetTarget(Targets[curTargetIndex].Target.transform);
                VehicleControlHUDController.Instance.ArrowManager.SetTargetCount(GetTargetLeftCount > 1 ? GetTargetLeftCount : 0);
            }
            public bool done { get; private set; }
            /// <summary>
            /// Runs its checks on every tenth frame and returns false on the others, so the
            /// caller's win check can see true only on those frames.
            /// </summary>
            public bool Update()
            {
                if (Time.frameCount % 10 == 0)
                {
                    #region Done Conditions
                    // Unordered: each target is checked, and the goal is done once none is
                    // unfinished.
                    if (!order)
                    {
                        bool result = true;
                        for (int i = 0; i < Targets.Length; i++)
                        {
                            Targets[i].CheckDone();
                            if (!Targets[i].done)
                            {
                                result = false;
                            }
                        }
                        done = result;
                    }
                    else
                    {
                        // Ordered: only the current target is checked and indexNow advances at
                        // most one step per check; done is set on the check after the last target
                        // finishes, ten frames later.
                        if (indexNow < Targets.Length)
                        {
                            TargetOrderNow.CheckDone();
                            if (TargetOrderNow.done)
                            {
                                indexNow++;
                            }
                        }
                        else
                        {
                            done = true;
                        }
                    }
                    #endregion

                    #region Out Condition

                    //Out Range Alert
                    if (LevelManager.Instance.GeneralProperty.TimeData.TimeBase && LevelManager.Instance.GeneralProperty.TimeData.RemainingTimePercent < 20)
                    {
                        // In the last 20 % of a time-based level, arms the HUD countdown with the
                        // remaining seconds and Lose on expiry. Example: time 100 and timer 85
                        // give 15 % and a 15-second countdown.
                        VehicleControlHUDController.Instance.OutOfArenaData.Active(LevelManager.Instance.GeneralProperty.TimeData.RemainingTime, () => { if (LevelManager.Instance) { LevelManager.Instance.Lose(); } }, false, "( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ", "ﺪﺷ مﺎﻤﺗ ﺖﻗﻭ");
                        VehicleControlHUDController.Instance.ClearTime();
                    }
                    //Lose By Out Arena TargetNow
                    else if (LevelManager.Instance.GeneralProperty.outOfArenaTime > 0 )
                    {
                        // The out-of-range rule starts once the current target has been seen or
                        // more than 60 seconds have been played.
                        if ((curTargetIndex > -1) && ((Targets[curTargetIndex].SeenCount > 0) || (LevelManager.Instance.GeneralProperty.TimeData.PlayedTime > 60)))
                        {
                            // Out of range means the target has an escape radius, is unfinished,
                            // is farther from the player than that radius, and has no colleague
                            // within its AI escape zone; then an outOfArenaTime countdown to Lose
                            // runs and the arrow is hidden.
                            if ((Targets[curTargetIndex].enemyConfig.escapeZoneRadius > 0) && (!Targets[curTargetIndex].done) && 
                                (Vector3.Distance(LevelManager.Instance.playerTransform.position, Targets[curTargetIndex].Target.transform.position) > Targets[curTargetIndex].enemyConfig.escapeZoneRadius) 
                                && CollegueOutOfEscapeZone(GetTargetEnemy()))
                            {
                                VehicleControlHUDController.Instance.OutOfArenaData.Active(LevelManager.Instance.GeneralProperty.outOfArenaTime, () => { if (LevelManager.Instance) { LevelManager.Instance.Lose(); } }, true, "( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ", "ﺪﺷ مﺎﻤﺗ ﺖﻗﻭ");
                                VehicleControlHUDController.Instance.ArrowManager.Deactive();
                            }
                            else
                            {
                                // Back in range, and in the branches below, the countdown is
                                // cancelled and the arrow shown again.
                                VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
                                VehicleControlHUDController.Instance.ArrowManager.Active();
                            }
                        }
                        else
                        {
                            VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
                            VehicleControlHUDController.Instance.ArrowManager.Active();
                        }
                    }
                    else
                    {
                        VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
                        VehicleControlHUDController.Instance.ArrowManager.Active();
                    }
                    #endregion

                    #region Target Update
                    if (  Time.time > timerUpdateTarget) 
                    { 
                        UpdateCurrentTarget(); 
                        timerUpdateTarget = Time.time + 2f; 
                    }                   
                    #endregion
                  
                    #region Chase Sound
                    // Chase audio follows Targets[0] only: it plays while that AI does not report
                    // being out of its seen zone and the random gap has passed; the clip depends
                    // on whether guns are allowed.
                    if ((Targets[0].enemyAI) && 
                        (!Targets[0].enemyAI.zones.isOutofSeenZone) && 
                        ((repeatAudioTime + lastPlayedAudio) < Time.time))
                    {
                            if (!LevelManager.Instance.GeneralProperty.allowUsingGun)
                            {
                                AudioManager.Instance.PlayOneShot(AudioManager.Instance.Mission.MissionTypeB);
                            }
                            else
                            {
                                AudioManager.Instance.PlayOneShot(AudioManager.Instance.Mission.MissionTypeC);

                            }
                        lastPlayedAudio = Time.time;
                        repeatAudioTime = Random.Range(repeatAudioMinMax.x, repeatAudioMinMax.y);
                    }
                    #endregion

                    return done;
                }

                return false;
            }

            /// <summary>
            /// Destroys the spawned targets that still exist; entries never spawned or already
            /// destroyed are skipped.
            /// </summary>
            public void KillAll()
            {
                if (Targets.Length == 0) { return; }
                for (int i = 0; i < Targets.Length; i++)
                {
                    if (Targets[i].Target)
                    {
                        Destroy(Targets[i].Target.gameObject);
                    }
                }
            }

            public void SpeedUpAfterDeadline()
            {
                if (SpeedUp) { return; }
                foreach (var item in Targets)
                {
                    if (item.Target.gameObject.GetComponent<EnemyAIController>())
                    {
                        item.Target.gameObject.GetComponent<EnemyAIController>().SpeedUpAfteDeadline();
                    }
                }
                SpeedUp = true;
            }
        }
        /// <summary>
        /// Pursuit goal: the suspect drives through enemyTargets in order while the player trails
        /// it between rangeDistance.x and maxDistanceFromPlayer. Getting too close raises a seen
        /// alarm and falling too far an escape alarm; each arms a countdown to Lose and adds to
        /// alarmCount, which the star rating uses. After the last destination the player must reach
        /// playerDestination in time, and then the level is won or handed over to TargetData.
        /// </summary>
        [System.Serializable]
        public class PursuitDataClass
        {
            private enum ZoneType { SeenZone, SafeZone, EscapeZone }
            /// <summary>
            /// Seconds the suspect waits at each destination before heading to the next.
            /// </summary>
            [SerializeField] private float delayBetweenTargets = 15f;
            /// <summary>
            /// Base arrival radius at a destination, scaled up with speed in EndPursuit.
            /// </summary>
            [SerializeField] private float targetAwarnessToDestination = 8;
            /// <summary>
            /// Radius within which the player counts as arrived at playerDestination.
            /// </summary>
            [SerializeField] private float tplayerAwarnessToDestination = 10;
            /// <summary>
            /// x is the distance under which the player is seen; y is the alarm-free follow range
            /// once the suspect has first come within it.
            /// </summary>
            [SerializeField] private Vector2 rangeDistance = new Vector2(20, 100);
            /// <summary>
            /// Closer than this, the level is lost at once.
            /// </summary>
            [SerializeField] private float minDistanceToLose = 5;
            /// <summary>
            /// Countdown seconds for the seen alarm, after the adjustment in Update.
            /// </summary>
            [SerializeField] private int seenTimer = 3;
            /// <summary>
            /// Countdown seconds for the escape alarm.
            /// </summary>
            [SerializeField] private int escapeTimer = 10;
            /// <summary>
            /// Seconds the player has to reach playerDestination after the last destination.
            /// </summary>
            [SerializeField] private int playerTimerToArrive = 40;
            /// <summary>
            /// Range for the random gap between zone voice clips.
            /// </summary>
            [SerializeField] private Vector2 repeatAudioTime = new Vector2(5, 10);
            /// <summary>
            /// Current gap in seconds; PlayingAudio divides it by a factor and redraws it after
            /// each play.
            /// </summary>
            float newAudioDelay = 10;

            /// <summary>
            /// Captions passed to the HUD countdown.
            /// </summary>
            private const string seenCaution = "ﻢﯾﺪﺷ ﻚﯾﺩﺰﻧ ﺶﻬﺑ ﯽﻠﯿﺧ";
            private const string escapeCaution = "( ﺭﺍﺮﻓ ﻝﺎﺣ ﺭﺩ) ﻩﺩﻭﺪﺤﻣ ﺯﺍ ﺝﺭﺎﺧ";
            private const string posLeaked = "ﺖﻓﺭ ﻮﻟ ﺖﯿﻌﻗﻮﻣ";
            private const string lostEnemy = "ﻢﯾﺩﺮﻛ ﺶﻤﮔ";
            private const string playerGoTarget = "ﻮﺗﺩﻮﺧ ﻥﻮﺳﺮﺑ ﺖﯿﻌﻗﻮﻣ ﻪﺑ ﻊﯾﺮﺳ";

            /// <summary>
            /// Selects the pursuit branch in UpdatedSetting; cleared on handover to TargetData,
            /// after which LevelState rates by time and health.
            /// </summary>
            public bool isPursuit;
            /// <summary>
            /// Destinations the suspect visits in order; Init reads the first entry, so at least
            /// one is required.
            /// </summary>
            public Transform[] enemyTargets;
            /// <summary>
            /// Transform of the spawned suspect, set by Init.
            /// </summary>
            public Transform Target { get; private set; }
            private int index;
            private Transform enemyDestination;
            /// <summary>
            /// Hidden until the suspect reaches its final destination, then shown as the player's
            /// goal.
            /// </summary>
            [SerializeField] private Transform playerDestination;
            /// <summary>
            /// Configured like a TargetData entry and spawned by Init; it is not part of
            /// TargetData.Targets.
            /// </summary>
            public LevelManager.TargetDataClass.TargetClass suspectEnemy;

            /// <summary>
            /// Stripped copies of TargetData's prefabs placed at their spawn points during the
            /// pursuit and hidden at handover.
            /// </summary>
            List<GameObject> escapeEnemies = new List<GameObject>();

            /// <summary>
            /// Used by LevelState and the mission-state page; for example one seen and two escape
            /// alarms give 3.
            /// </summary>
            [HideInInspector] public int alarmCount { get { return seenCount + escapeCount; } }
            /// <summary>
            /// maxDistanceFromPlayer starts at twice rangeDistance.y and drops to rangeDistance.y
            /// after first contact.
            /// </summary>
            private float distancePlayerFromEnemy, maxDistanceFromPlayer;
            /// <summary>
            /// checkFirstSeen records first contact; checkEnemyArrivedDestination marks that the
            /// end phase has begun.
            /// </summary>
            private bool checkFirstSeen, checkEnemyArrivedDestination;
            private int seenCount = 0
                        , escapeCount = 0;
            /// <summary>
            /// Arming flags: each alarm disarms itself and arms the other, and returning to the
            /// safe band re-arms both, so each excursion counts once.
            /// </summary>
            private bool checkSeenAlarm = false
                        , checkEscapeAlarm = false
                        , endTargets = false;
            float lastAudioPlayed = 0;
            AudioClip lastPlayedAudio, nowAudio;
            /// <summary>
            /// Handle of the running SwitchPursuitTargets coroutine, or null; Update starts a new
            /// one only when this is null.
            /// </summary>
            Coroutine endPursuitProccess;

            /// <summary>
            /// Distances to the current destination below which the suspect's locator or minimap
            /// item is switched off; 0 or less disables the check.
            /// </summary>
            [SerializeField] private int destroyLocatorDistance;
            [SerializeField] private int destroyGPSDistance;


            EnemyAIController enemyAI;
            EnemyCarController enemyController;
            /// <summary>
            /// The arrival radius grows with speed: currentSpeed / 25 clamped to 1..5, so with the
            /// default 8 a speed of 100 gives 32 and a speed of 10 gives 8.
            /// </summary>
            private bool EndPursuit { get { return Vector3.Distance(Target.transform.position, enemyDestination.position) < targetAwarnessToDestination * Mathf.Clamp(enemyController.currentSpeed / 25, 1, 5); } }
            private bool EndMission { get { return Vector3.Distance(LevelManager.Instance.playerTransform.position, playerDestination.position) < tplayerAwarnessToDestination; } }

            private bool checkLocatorDistance { get { return Vector3.Distance(Target.transform.position, enemyDestination.position) < destroyLocatorDistance; } }
            private bool checkGPSDistance { get { return Vector3.Distance(Target.transform.position, enemyDestination.position) < destroyGPSDistance; } }

            /// <summary>
            /// Spawns the suspect, resets counters and HUD, and places inert copies of the target
            /// prefabs. Must run after Instance is set, since TargetClass.Init and the loops here
            /// read it.
            /// </summary>
            public void Init()
            {
                // Spawned through TargetClass.Init; because isPursuit is true there, the arrow's
                // hide distance is left untouched.
                suspectEnemy.Init(0);
                Target = suspectEnemy.GetObject().transform;

                enemyAI = Target.GetComponent<EnemyAIController>();
                enemyController = Target.GetComponent<EnemyCarController>();

                playerDestination.gameObject.SetActive(false);

                VehicleControlHUDController.Instance.pursuitData.SetActive(true, rangeDistance.x, rangeDistance.y);
                VehicleControlHUDController.Instance.ColleagueButtonShow(false);
                VehicleControlHUDController.Instance.AirColleagueButtonShow(false);
                VehicleControlHUDController.Instance.ArrowManager.Deactive();
                VehicleControlHUDController.Instance.ClearTime();

                // With defaults, escape alarms trigger beyond 200 until the suspect first comes
                // within 100, and beyond 100 afterwards.
                maxDistanceFromPlayer = rangeDistance.y * 2;
                seenCount = 0; escapeCount = 0;
                // Only the seen alarm is armed at first; the escape alarm waits for first contact
                // or a seen alarm.
                checkSeenAlarm = true; checkEscapeAlarm = false;
                lastAudioPlayed = Time.time; lastPlayedAudio = null;
                index = 0;
                endTargets = false;
                enemyDestination = enemyTargets[index];

                if (LevelManager.Instance.TargetData.Targets.Length != 0)
                {
                    for (int i = 0; i < LevelManager.Instance.TargetData.Targets.Length; i++)
                    {
                        // Copies are parented to the level object, so Destroy(gameObject) in
                        // ClearLevel removes them with it.
                        var go=Instantiate(LevelManager.Instance.TargetData.Targets[i].targetPrefab, LevelManager.Instance.TargetData.Targets[i].spawnPoint.position, LevelManager.Instance.TargetData.Targets[i].spawnPoint.rotation, LevelManager.Instance.transform);
                        DestroyComponent(go);
                        escapeEnemies.Add(go);
                        // The copy matching the suspect's prefab name is hidden so it does not
                        // stand beside the moving suspect.
                        if (go.name.Contains(Target.name))
                        {
                            go.SetActive(false);
                        }
                    }
                }
                // Guns are switched off for the chase and the setting cached; the handover
                // restores it from cacheallowUsingGun.
                if (LevelManager.Instance.GeneralProperty.allowUsingGun)
                {
                    LevelManager.Instance.GeneralProperty.cacheallowUsingGun = true;
                    LevelManager.Instance.GeneralProperty.allowUsingGun = false;
                }

            }
            /// <summary>
            /// Turns a spawned enemy into an inert prop by removing its minimap item, car
            /// controller, health, pool activator, locator object, AI and rigidbody. Unity defers
            /// Destroy to the end of the frame, so the locator can still be read from the AI within
            /// the same call.
            /// </summary>
            void DestroyComponent(GameObject go)
            {
                Destroy(go.GetComponent<PolicePatrol2.UI.MiniMap.MiniMapItemController>());
                Destroy(go.GetComponent<EnemyCarController>());
                Destroy(go.GetComponent<Health>());
                Destroy(go.GetComponent<PoolPackActivator>());
                Destroy(go.GetComponent<EnemyAIController>().Locator);
                Destroy(go.GetComponent<EnemyAIController>());
                Destroy(go.GetComponent<Rigidbody>());
            }
            /// <summary>
            /// The arrival check runs every frame and starts no switch once the last destination
            /// was passed or while a switch is running; the distance and alarm logic runs every
            /// fifteenth frame.
            /// </summary>
            public void Update()
            {
                if ((EndPursuit) && (!endTargets) && (endPursuitProccess == null))
                {
                    endPursuitProccess = LevelManager.Instance.StartCoroutine(SwitchPursuitTargets());
                }

                if (Time.frameCount % 15 == 0)
                {
                    // Hide locator if distance is less than set value (for lag reducing)
                    if ((destroyLocatorDistance > 0) && (checkLocatorDistance))
                    {
                        enemyAI.Locator.SetActive(false);
                    }
                    // Disable GPS if distance is less than set value (for lag reducing)
                    if ((destroyGPSDistance > 0) && (checkGPSDistance))
                    {
                        enemyAI.GetComponent<PolicePatrol2.UI.MiniMap.MiniMapItemController>().enabled=false;
                    }

                    // End phase: the first pass shows the player's destination and stops the
                    // suspect; later passes wait for the player to arrive while the marker is
                    // active.
                    if ((endTargets) || (checkEnemyArrivedDestination))
                    {
                        if (!checkEnemyArrivedDestination)
                        {
                            playerDestination.gameObject.SetActive(true);
                            checkEnemyArrivedDestination = true;
                                enemyController.m_Rigidbody.velocity = Vector3.zero;
                        }
                        else if ((EndMission) && (playerDestination.gameObject.activeSelf))
                        {
                            // Hiding the marker lets this branch run only once. The suspect is
                            // stripped and snapped to its destination, the player's controller is
                            // reset and the player moved to playerDestination's pose.
                            playerDestination.gameObject.SetActive(false);

                            DestroyComponent (Target.gameObject);
                            Target.SetPositionAndRotation(enemyDestination.position, enemyDestination.rotation);
                            VehicleCarPlayerManager.Instance.controller.ResetController();
                            VehicleCarPlayerManager.Instance.transform.SetPositionAndRotation(playerDestination.position, playerDestination.rotation);
                            // With no target enemies the pursuit wins the level; otherwise the
                            // level continues as a target mission.
                            if (LevelManager.Instance.TargetData.Targets.Length == 0)
                            {
                                Win();
                            }
                            else
                            {
                                // Handover order matters: isPursuit is cleared before
                                // UpdatedSetting so that it builds the target branch and calls
                                // TargetData.Init, and the timer reset makes remaining-time stars
                                // count from the handover.
                                isPursuit = false;
                                for (int i = 0; i < escapeEnemies.Count; i++)
                                {
                                    escapeEnemies[i].SetActive(false);
                                }

                                LevelManager.Instance.GeneralProperty.TimeData.Reset();
                                VehicleControlHUDController.Instance.pursuitData.SetActive(false, 50, 150);
                                LevelManager.Instance.UpdatedSetting();

                                if (LevelManager.Instance.GeneralProperty.forceCinematicMiddle)
                                {
                                    LevelManager.Instance.RunMiddleCutscene();
                                }
                                if (LevelManager.Instance.GeneralProperty.allowUsingGun)
                                {
                                    AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.BMission);
                                }
                                else
                                {
                                    AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.CMission);

                                }
                                // Restores the gun permission saved in Init, both in the settings
                                // and on the player.
                                LevelManager.Instance.GeneralProperty.allowUsingGun = LevelManager.Instance.GeneralProperty.cacheallowUsingGun;
                                LevelManager.Instance.player.SetAllowUsingGun(LevelManager.Instance.GeneralProperty.cacheallowUsingGun);

                            }
                        }
                    }

                    distancePlayerFromEnemy = Vector3.Distance(LevelManager.Instance.playerTransform.position, Target.transform.position);

                    // First contact: once within rangeDistance.y the escape alarm arms and the
                    // follow range tightens to rangeDistance.y.
                    if (!checkFirstSeen && distancePlayerFromEnemy < rangeDistance.y)
                    {
                        checkFirstSeen = true;
                        checkEscapeAlarm = true;
                        maxDistanceFromPlayer = rangeDistance.y;
                    }

                    VehicleControlHUDController.Instance.pursuitData.UpdatePosition(distancePlayerFromEnemy);

                    // Seen alarm when the player is closer than rangeDistance.x.
                    if (checkSeenAlarm && distancePlayerFromEnemy < rangeDistance.x)
                    {
                        seenTimer--;
                        // With the default of 3 the decrement gives 2 and the clamp lifts it to 5,
                        // so this countdown is 5 seconds and stays 5 on later alarms.
                        seenTimer = Mathf.Clamp(seenTimer, 5, int.MaxValue);

                        VehicleControlHUDController.Instance.OutOfArenaData.
                            Active(seenTimer,
                            () => { if (LevelManager.Instance) Lose(); },
                            true,
                            seenCaution,
                            posLeaked);

                        VehicleControlHUDController.Instance.ClearTime();
                        seenCount++;
                        checkSeenAlarm = false;
                        checkEscapeAlarm = true;
                        PlayingAudio(ZoneType.SeenZone, 4, true);

                    }
                    else if (checkEscapeAlarm && distancePlayerFromEnemy > maxDistanceFromPlayer)
                    {
                        // Escape alarm beyond maxDistanceFromPlayer; it re-arms the seen alarm so
                        // the next approach counts again.
                        VehicleControlHUDController.Instance.OutOfArenaData.Active(escapeTimer,
                             () => { if (LevelManager.Instance) Lose(); },
                             true,
                             escapeCaution,
                             lostEnemy);

                        VehicleControlHUDController.Instance.ClearTime();
                        escapeCount++;
                        checkEscapeAlarm = false;
                        checkSeenAlarm = true;
                        PlayingAudio(ZoneType.EscapeZone, 3, true);

                    }
                    else if (distancePlayerFromEnemy < maxDistanceFromPlayer && distancePlayerFromEnemy > rangeDistance.x && !endTargets)
                    {
                        // Safe band between rangeDistance.x and maxDistanceFromPlayer: the
                        // countdown is cancelled and both alarms armed again; this stops once the
                        // last destination is passed.
                        VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
                        checkSeenAlarm = true; checkEscapeAlarm = true;
                        PlayingAudio(ZoneType.SafeZone);

                    }
                    // Repeats the zone clips at a shorter gap: a factor of 4 turns an 8-second gap
                    // into 2 seconds.
                    if (distancePlayerFromEnemy < rangeDistance.x) PlayingAudio(ZoneType.SeenZone, 4);
                    else if (distancePlayerFromEnemy > maxDistanceFromPlayer) PlayingAudio(ZoneType.EscapeZone, 3);

                    // Being too close ends the level at once, whatever countdown is running.
                    if (distancePlayerFromEnemy < minDistanceToLose)
                    {
                        Lose();
                    }
                }
            }

            /// <summary>
            /// Plays a zone voice clip when the current gap has passed since the last one, or at
            /// once when forced. Each case re-reads the zone's clip property up to 10 times while
            /// it returns the clip just played, so a property that varies its result avoids an
            /// immediate repeat.
            /// </summary>
            private void PlayingAudio(ZoneType type, int Factor = 1, bool forcePlay = false)
            {
                if (lastAudioPlayed + newAudioDelay / Factor < Time.time || forcePlay)
                {
                    float counter = 0;
                    switch (type)
                    {
                        case ZoneType.SeenZone:
                            nowAudio = AudioManager.Instance.Mission.missionTypeD.SeenZone;
                            while (counter < 10)
                            {
                                if (nowAudio != lastPlayedAudio) { break; }
                                else { nowAudio = AudioManager.Instance.Mission.missionTypeD.SeenZone; counter++; }
                            }
                            lastPlayedAudio = nowAudio;
                            break;
                        case ZoneType.SafeZone:
                            nowAudio = AudioManager.Instance.Mission.missionTypeD.SafeZone;
                            counter = 0;
                            while (counter < 10)
                            {
                                if (nowAudio != lastPlayedAudio) { break; }
                                else { nowAudio = AudioManager.Instance.Mission.missionTypeD.SafeZone; counter++; }
                            }
                            lastPlayedAudio = nowAudio;
                            break;
                        case ZoneType.EscapeZone:
                            nowAudio = AudioManager.Instance.Mission.missionTypeD.EscapeZone;
                            counter = 0;
                            while (counter < 10)
                            {
                                if (nowAudio != lastPlayedAudio) { break; }
                                else { nowAudio = AudioManager.Instance.Mission.missionTypeD.EscapeZone; counter++; }
                            }
                            lastPlayedAudio = nowAudio;
                            break;
                    }
                    AudioManager.Instance.PlayOneShot(nowAudio);
                    lastAudioPlayed = Time.time;
                    // The next gap is drawn after each play, within repeatAudioTime.
                    newAudioDelay = Random.Range(repeatAudioTime.x, repeatAudioTime.y);
                }

            }
            /// <summary>
            /// Hides the pursuit HUD before the level's Lose; the countdown callbacks and the
            /// proximity check go through here.
            /// </summary>
            private void Lose()
            {
                VehicleControlHUDController.Instance.pursuitData.SetActive(false, 50, 150);
                LevelManager.Instance.Lose();
            }
            private void Win()
            {
                LevelManager.Instance.Win();
            }
            /// <summary>
            /// Destroys the suspect if it still exists; the stripped copies go with the level
            /// object.
            /// </summary>
            public void KillAll()
            {
                if (Target)
                {
                    Destroy(Target.gameObject);
                }
            }

            /// <summary>
            /// Stops the suspect at a destination. Both controllers are disabled and index
            /// advanced; past the last destination endTargets is set and a playerTimerToArrive
            /// countdown to Lose is armed. For delayBetweenTargets seconds the speed eases toward 0
            /// and the suspect is drawn toward the reached destination; then, unless it was the
            /// last one, driving resumes toward enemyTargets[index].
            /// </summary>
            IEnumerator SwitchPursuitTargets()
            {
                var counter = 0f;
                float CurrentSpeed = enemyController.currentSpeed;

                // Stop Car
                enemyController.enabled=false;
                enemyAI.enabled = false;

                // Update Destination
                index++;

                // Check If Last Car 
                if (index > enemyTargets.Length - 1)
                {
                    endTargets = true;
                    VehicleControlHUDController.Instance.OutOfArenaData.Deactive();
                    VehicleControlHUDController.Instance.pursuitData.SetActive(false, 50, 150);
                    VehicleControlHUDController.Instance.OutOfArenaData
                        .Active(playerTimerToArrive,
                        () =>{ if (LevelManager.Instance) { Lose(); }},
                        true,
                        playerGoTarget,
                        "ﺪﺷ مﺎﻤﺗ ﺖﻗﻭ",
                        Color.green);

                    VehicleControlHUDController.Instance.ClearTime();
                }

                while (counter < delayBetweenTargets)
                {
                    // Each frame keeps 1 - deltaTime*10 of the speed, so at 60 frames per second
                    // about 83 % remains per frame.
                    CurrentSpeed = Mathf.Lerp(CurrentSpeed, 0, Time.deltaTime * 10f);
                    if (enemyController)
                    {
                        enemyController.SetSpeed(CurrentSpeed);
                    }

                    counter += Time.deltaTime;
                    // Moves a deltaTime/2 fraction of the remaining gap each frame, toward the
                    // destination just reached, since enemyDestination changes only after the
                    // wait.
                    Target.position = Vector3.Lerp(Target.position, enemyDestination.position, Time.deltaTime / 2f);
                    yield return null;
                }

                // After the last destination the controllers stay disabled, and the end phase in
                // Update takes over.
                if (!endTargets)
                {

                    enemyController.enabled = true;
                    enemyAI.enabled = true;
                    enemyDestination = enemyTargets[index];

                }

                // Clearing the handle lets Update start the next switch when the suspect reaches
                // its next destination.
                endPursuitProccess = null;
            }
        }

        /// <summary>
        /// Escape goal: a single enemy spawned at a spawn point; the level is won when it is dead,
        /// when the player gets farther than escapeDistance from it, or when the player comes
        /// within targetAwarnessToDestination of destination.
        /// </summary>
        [System.Serializable]
        public class EscapeDataClass
        {
            [SerializeField] private GameObject targetPrefab;
            [SerializeField] private Transform spawnPoint;
            [SerializeField] private Transform destination;
            [SerializeField] private float targetAwarnessToDestination = 8;
            /// <summary>
            /// 0 or less turns the distance rule off.
            /// </summary>
            [SerializeField] private float escapeDistance = 100;

            public Health Target { get; private set; }
            /// <summary>
            /// Called from Start when Exist is true; the copy has no parent, so ClearLevel destroys
            /// it explicitly.
            /// </summary>
            public void Init()
            {
                Target = Instantiate(targetPrefab).GetComponent<Health>();
                Target.transform.position = spawnPoint.position;
                Target.transform.rotation = spawnPoint.rotation;
            }
            /// <summary>
            /// Both a prefab and a destination must be assigned for the escape goal to be used.
            /// </summary>
            public bool Exist { get { return targetPrefab && destination; } }
            /// <summary>
            /// Conditions are tried in order; with escapeDistance 100, a player 120 from the enemy
            /// ends the mission even when far from the destination.
            /// </summary>
            public bool EndMission
            {
                get
                {
                    if (Target.dead)
                    {
                        return true;
                    }
                    if (escapeDistance > 0)
                    {
                        if (Vector3.Distance(LevelManager.Instance.playerTransform.position, Target.transform.position) > escapeDistance)
                        {
                            return true;
                        }
                    }
                    return Vector3.Distance(LevelManager.Instance.playerTransform.position, destination.position) < targetAwarnessToDestination;
                }
            }
        }
        /// <summary>
        /// Per-level settings: mission type, weather, traffic, timer, star thresholds, dialogue and
        /// cutscenes. Set applies them at level start, and the getters feed the mission-state page.
        /// </summary>
        [System.Serializable]
        public class GeneralPropertyClass
        {
            /// <summary>
            /// Owner set by init from Start; its object name seeds missing dialogue keys.
            /// </summary>
            [HideInInspector] public LevelManager ParentClass;
            [Tooltip("A=StaticTarget , B=Persuit , C=Gunshot Persuit , D=Hidden Chase , E=Escape")] public MissionType missionType;
            [SerializeField] private DatabaseManager.WeatherEnum weather;
            /// <summary>
            /// Written to the traffic spawner before traffic initialisation and, when non-zero,
            /// again after it.
            /// </summary>
            [Range(0, 100)][SerializeField] public float trafficDensityPercent;
            public bool allowUsingGun;
            /// <summary>
            /// Holds allowUsingGun while a pursuit switches guns off; restored at handover.
            /// </summary>
            [HideInInspector] public bool cacheallowUsingGun;
            public TimeDataClass TimeData;

            /// <summary>
            /// Chosen by Set from missionType and passed to LevelNow.Done on a win.
            /// </summary>
            [HideInInspector] public AnalyticsManager.ResourceID AnalyticsID;
            /// <summary>
            /// Vehicle health at level start or after a paid repair; baseline for HealthPercent and
            /// for the cap in ClearLevel.
            /// </summary>
            [HideInInspector] public float healthStartValue;
            /// <summary>
            /// Seconds of the out-of-range countdown for target missions; 0 or less turns that
            /// check off.
            /// </summary>
            public float outOfArenaTime = 10;

            /// <summary>
            /// Level timer, advanced through UpdateActions only while levelStart is true.
            /// </summary>
            [System.Serializable]
            public class TimeDataClass
            {
                /// <summary>
                /// With a time limit, true makes running out lose the level and shows the HUD
                /// clock; false only marks the deadline.
                /// </summary>
                public bool timeBase;
                /// <summary>
                /// Time limit in seconds; 0 or less means the level has no timer.
                /// </summary>
                public float time;

                /// <summary>
                /// Seconds played; Reset sets it back to 0.
                /// </summary>
                [HideInInspector] public float timer;
                /// <summary>
                /// Minimum remaining-time percent at which a dead player is offered a continue.
                /// </summary>
                [Range(0, 100)][SerializeField] private int RemainingTimePercentNeedToContinue = 5;

                public bool Exist => time > 0f;
                public bool TimeBase => Exist && timeBase;
                public bool timeEnded { get; private set; } = false;
                public bool passDeadline { get; private set; } = false;
                /// <summary>
                /// Truncated toward zero and negative once timer passes time; time 60 and timer
                /// 45.7 give 14.
                /// </summary>
                public int RemainingTime
                {
                    get
                    {
                        return (int)(time - timer);
                    }
                }
                /// <summary>
                /// Example: time 120 and timer 30 give 75; LevelState reads it only when Exist is
                /// true.
                /// </summary>
                public int RemainingTimePercent
                {
                    get
                    {
                        return (int)((time - timer) / time * 100f);
                    }
                }
                public int PlayedTime
                {
                    get
                    {
                        return (int)timer;
                    }
                }

                public bool AllowContinue { get { return RemainingTimePercent >= RemainingTimePercentNeedToContinue; } }


                /// <summary>
                /// Called each frame from UpdateActions; passDeadline turns true once timer exceeds
                /// time, and timeEnded additionally needs timeBase.
                /// </summary>
                public void Update()
                {
                    timer += Time.deltaTime;
                    passDeadline = time < timer;
                    timeEnded = time < timer && timeBase;
                    if (timeBase) { VehicleControlHUDController.Instance.SetTime(RemainingTime); }
                }
                /// <summary>
                /// Used at pursuit handover; passDeadline keeps its value.
                /// </summary>
                public void Reset()
                {
                    timer = 0;
                    timeEnded = false;
                }
            }

            /// <summary>
            /// Star thresholds read by LevelState and shown on the mission-state page.
            /// </summary>
            [SeparatorAttribute("State")]
            [Range(0, 100)] public int goldTimePercent = 40;
            [Range(0, 100)] public int goldHealthPrecent = 80;
            [Range(0, 10)] public int goldPursuitMaxSeen = 1;
            [Range(0, 100)] public int silverTimePercent = 20;
            [Range(0, 100)] public int silverHealthPrecent = 50;
            [Range(0, 10)] public int silverPursuitMaxSeen = 6;

            [Tooltip ("Deactivates all targets in cutscene")] public bool ClearTargetsOnCutscene = true;

            /// <summary>
            /// A defaultPlayerSpeed below 0 leaves the player's speed alone; 0 or more is applied
            /// by SetPlayerSpeed a frame after the player is switched on.
            /// </summary>
            [SeparatorAttribute("Initial Speeds")]
            public float defaultPlayerSpeed = -1;

            /// <summary>
            /// One dialogue entry shown by BisimDuration.
            /// </summary>
            [System.Serializable]
            public class BisimDataClass
            {
                /// <summary>
                /// Seconds after the previous entry, not after level start; the first entry's value
                /// also holds back the target arrow.
                /// </summary>
                public float delayStart;
                public DialogManager.MessageDataClass msg;
            }
            [SeparatorAttribute("Dialogue Talks")]
            public BisimDataClass[] DialogueTalks;

            /// <summary>
            /// Optional cinematic prefabs and anchor points; a missing anchor falls back to a point
            /// supplied by the player object.
            /// </summary>
            [SeparatorAttribute("Cutscene Settings")]
            public GameObject forceCinematicIntro;
            public GameObject forceCinematicMiddle;
            public GameObject forceCinematicEndSuccess;
            public GameObject forceCinematicEndFail;
            public Transform middleCutscenePoint;
            public Transform endCutscenePoint;
            [Tooltip("Destroy all assets and object from level remains in cutscene")] public bool ClearLevelOnCutscene;

            //HealthResult
            public int HealthPercent
            {
                get
                {
                    // Share of the start health still left, clamped to 0..100: start 200 and
                    // current 150 give 75, and health above the start gives 100.
                    return (int)(Mathf.Clamp(1 - ((healthStartValue - LevelManager.Instance.player.health.currentHealth) / healthStartValue), 0, 1) * 100);
                }
            }
            /// <summary>
            /// Shows the talks one after another; delays add up, so delays of 3 and 5 show them at
            /// 3 and 8 seconds. An empty KEY is filled with the level object's name followed by the
            /// index.
            /// </summary>
            private IEnumerator BisimDuration()
            {
                for (int i = 0; i < DialogueTalks.Length; i++)
                {
                    yield return new WaitForSeconds(DialogueTalks[i].delayStart);
                    if (DialogueTalks[i].msg.KEY == string.Empty) { DialogueTalks[i].msg.KEY = ParentClass.gameObject.name + i; }
                    DialogManager.Instance.Show(DialogueTalks[i].msg);
                }
            }
            /// <summary>
            /// Applies the settings at level start, after UpdatedSetting. Mission types without a
            /// case leave the music and AnalyticsID unchanged.
            /// </summary>
            public void Set()
            {
                if (DialogueTalks.Length != 0)
                {
                    LevelManager.Instance.StartCoroutine(BisimDuration());
                }


                //Audio
                switch (missionType)
                {
                    case MissionType.A:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.AMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_A;
                        break;
                    case MissionType.B:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.BMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_B;
                        break;
                    case MissionType.C:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.CMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_C;
                        break;
                    case MissionType.D:
                        UnityEngine.MonoBehaviour.print("error" + Time.time);
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.DMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_D;
                        break;
                    case MissionType.E:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.EMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_E;
                        break;
                    case MissionType.F:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.EMission);
                        AnalyticsID = AnalyticsManager.ResourceID.Station_F;
                        break;
                    case MissionType.Licenses_A:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.LicensesMission);
                        AnalyticsID = AnalyticsManager.ResourceID.License_A;
                        break;
                    case MissionType.Licenses_B:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.LicensesMission);
                        AnalyticsID = AnalyticsManager.ResourceID.License_B;
                        break;
                    case MissionType.Licenses_C:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.LicensesMission);
                        AnalyticsID = AnalyticsManager.ResourceID.License_C;
                        break;
                    case MissionType.Licenses_D:
                        AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.LicensesMission);
                        AnalyticsID = AnalyticsManager.ResourceID.License_D;
                        break;
                    default:
                        break;
                }

                //Set
                LevelManager.Instance.player.SetAllowUsingGun(allowUsingGun);
                SetWheather();

                //Health
                healthStartValue = DatabaseManager.Instance.VehiclesData.vehicleNow.curHealth;
            }

            #region Degree System
            /// <summary>
            /// Stars run from 1 to 3. A pursuit rates on alarm count and health. Other levels rate
            /// on remaining time and health: with defaults 40/80 and 20/50, 50 % time and 85 %
            /// health give 3, 30 % and 85 % give 2, and 10 % gives 1. With no time limit all the
            /// time counts as left.
            /// </summary>
            public int LevelState
            {
                get
                {
                    float time = TimeData.Exist ? TimeData.RemainingTimePercent : 100;
                    float health = HealthPercent;
                    if (LevelManager.Instance.PursuitData.isPursuit)
                    {
                        // With the defaults 1/80 and 6/50, 1 alarm at 90 % health gives 3 and 4
                        // alarms at 60 % give 2.
                        if (LevelManager.Instance.PursuitData.alarmCount <= goldPursuitMaxSeen && health >= goldHealthPrecent)
                        {
                            return 3;
                        }
                        else if (LevelManager.Instance.PursuitData.alarmCount <= silverPursuitMaxSeen && health >= silverHealthPrecent)
                        {
                            return 2;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (time >= goldTimePercent && health >= goldHealthPrecent)
                        {
                            return 3;
                        }
                        else if (time >= silverTimePercent && health >= silverHealthPrecent)
                        {
                            return 2;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }
            }
            #endregion

            public void SetPlayerSpeed()
            {
                if (defaultPlayerSpeed >= 0)
                    LevelManager.Instance.player.controller.SetSpeed(defaultPlayerSpeed);
            }
            public void init(LevelManager parent)
            {
                ParentClass = parent;
            }

            public DatabaseManager.WeatherEnum GetWeather()
            {
                return weather;
            }

            public void SetWheather()
            {
                GameManager.Instance.SetDynamicWeather(weather, SceneRootManager.SceneRootEnum.InGame, null, false);
            }

        }
        [System.Serializable]
        public struct EnemyPathFindingStruct
        {
            public Vector3 pos;
            public int index;
        }
        /// <summary>
        /// Static is assigned to targets given an AgentPath, Dynamic to those with AI but no path.
        /// </summary>
        public enum PathFindingType {Static=0,Dynamic=1}
        #endregion


    }
}
