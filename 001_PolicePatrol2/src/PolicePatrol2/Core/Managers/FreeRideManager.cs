using System.Collections;
using PolicePatrol2.Core.Pool;
using PolicePatrol2.UI;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// Runs a free ride in the city, one of DatabaseManager.FreerideData.Games (a prefab carrying
    /// this manager). The player drives freely: coins, gems and XP picked up go to the run's caches,
    /// paid when the run ends, and the shootable target nearest the player is DynamicTarget. In
    /// Mission mode suspects are offered one at a time (see MissionClass). The run ends with Lose:
    /// the player leaves (exit) or the car is wrecked.
    /// </summary>
    public class FreeRideManager : MonoBehaviourSinglton<FreeRideManager>
    {
        public enum FreerideMode
        {
            Standard,
            Mission
        }

        private static int gameIndex = -1;

        /// <summary>
        /// Opens that free ride game; with no index the last one again, which is how a replay works
        /// (nothing happens when none was ever opened).
        /// </summary>
        public static void OpenLevelNow(int index = -1)
        {
            if (index >= 0)
            {
                gameIndex = index;
            }
            if (gameIndex < 0)
            {
                return;
            }

            UIHelper.Instance.ClearBack();
            if (Instance)
            {
                Instance.ClearLevel();
            }

            GameObject temp = Instantiate(DatabaseManager.Instance.FreerideData.Games[gameIndex].GetLevel);
            temp.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            temp.SetActive(true);
        }

        /// <summary>
        /// A run's suspects: one at a time, missionDelay seconds after the last, a suspect car is put
        /// at a spawn point and offered in the info popup. The mission starts when the player fires
        /// or comes within the suspect's seen zone; stopping the car completes it and pays its reward
        /// into the run, and a suspect that gets beyond its escape zone is lost.
        /// </summary>
        [System.Serializable]
        public class MissionClass
        {
            [SerializeField]
            private GameObject[] suspectPrefabs;

            [SerializeField]
            private Transform[] spawnPoints;

            [SerializeField]
            private PopUpInfoController.OptionClass offerPopUp;

            /// <summary>
            /// The radio message that confirms an accepted mission.
            /// </summary>
            [SerializeField]
            private DialogManager.MessageDataClass acceptMessage;

            [SerializeField]
            private string completeMessage;

            [SerializeField]
            private string escapeMessage;

            [SerializeField]
            private float missionDelay = 10;

            [SerializeField]
            private int rewardCoin = 100;

            [SerializeField]
            private int rewardXp = 50;

            public bool started { get; private set; }

            /// <summary>
            /// The suspect offered or chased now; none between missions.
            /// </summary>
            public EnemyAIController enemyAI { get; private set; }

            public EnemyCarController enemyController { get; private set; }

            [HideInInspector]
            public int recievedCount;

            [HideInInspector]
            public int completeCount;

            [HideInInspector]
            public int earnedCoin;

            [HideInInspector]
            public int earnedXp;

            private Health suspect;
            private float nextOffer;
            private Transform parent;

            public void Init(Transform parent)
            {
                this.parent = parent;
                nextOffer = Time.time + missionDelay;
            }

            public void Update()
            {
                if (started)
                {
                    if (!suspect || suspect.dead)
                    {
                        End(true);
                    }
                    else if (enemyAI.zones.isOutofZone)
                    {
                        End(false);
                    }
                    return;
                }

                if (!suspect)
                {
                    if (Time.time >= nextOffer && suspectPrefabs.Length > 0 && spawnPoints.Length > 0)
                    {
                        Offer();
                    }
                    return;
                }

                if (Vector3.Distance(suspect.transform.position, VehicleCarPlayerManager.Instance.transform.position) < enemyAI.zones.seenZone)
                {
                    StartMission();
                    AcceptMissionPopUp();
                }
            }

            public void StartMission()
            {
                started = true;
                recievedCount++;
                enemyAI.TurnLocatorOn(true);
                VehicleControlHUDController.Instance.ColleagueButtonShow(true);
            }

            /// <summary>
            /// What accepting the offer does: the radio confirms the mission.
            /// </summary>
            public void AcceptMissionPopUp()
            {
                if (acceptMessage.Messages.Length > 0)
                {
                    DialogManager.Instance.Show(acceptMessage);
                }
            }

            private void Offer()
            {
                Transform point = spawnPoints[Random.Range(0, spawnPoints.Length)];
                GameObject car = Instantiate(suspectPrefabs[Random.Range(0, suspectPrefabs.Length)], point.position, point.rotation, parent);
                suspect = car.GetComponent<Health>();
                enemyAI = car.GetComponent<EnemyAIController>();
                enemyController = car.GetComponent<EnemyCarController>();
                enemyAI.pathFindingType = LevelManager.PathFindingType.Dynamic;
                PopUpInfoController.Instance.Show(offerPopUp);
            }

            private void End(bool complete)
            {
                started = false;
                if (complete)
                {
                    completeCount++;
                    earnedCoin += rewardCoin;
                    earnedXp += rewardXp;
                    VehicleControlHUDController.Instance.ShowInfoMessage(completeMessage, 3, true);
                }
                else
                {
                    Destroy(suspect.gameObject);
                    VehicleControlHUDController.Instance.ShowInfoMessage(escapeMessage, 3, true);
                }
                suspect = null;
                enemyAI = null;
                enemyController = null;
                // Colleagues follow the suspect, so they leave with it.
                ColleagueManager.Instance.DestroyColleague();
                nextOffer = Time.time + missionDelay;
            }
        }

        [SerializeField]
        private Transform startPlayerPoint;

        [SerializeField]
        private string startPlayerRoadpack;

        [SerializeField]
        private FreerideMode freerideMode;

        [SerializeField]
        private DatabaseManager.WeatherEnum[] weather;

        [Range(0, 100)]
        [SerializeField]
        private float trafficDensityPercent;

        [SerializeField]
        private bool allowUsingGun = true;

        public MissionClass mission;

        /// <summary>
        /// The shootable target nearest the player, set by the triggers around it.
        /// </summary>
        [HideInInspector]
        public Health DynamicTarget;

        private int coinCache;
        private int gemCache;
        private int xpCache;
        private bool started;
        private bool ended;
        private float initCarLightIntensity;

        public FreerideMode GetFreerideMode
        {
            get { return freerideMode; }
        }

        /// <summary>
        /// Takes the Instance slot at once, as the run it replaces is destroyed only at the end of
        /// the frame.
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        private IEnumerator Start()
        {
            VehicleCarPlayerManager player = VehicleCarPlayerManager.Instance;
            // Stored so ClearLevel can restore the headlight after the run.
            initCarLightIntensity = player.controller.carLights.FrontRealLight.GetComponent<Light>().intensity;

            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(true);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.Mission).SetActiveWithoutOption(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.TimeTrial).SetActiveWithoutOption(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.FreeRide).SetActiveWithoutOption(true);

            VehicleCameraController.Instance.StartGame();
            player.controller.AllowCameraDirector(false);

            UIManager.ChangePage = PagesEnum.HUD;
            VehicleControlHUDController.Instance.SirenShowHUD(true);
            VehicleControlHUDController.Instance.NitroShowHUD(true);
            VehicleControlHUDController.Instance.ColleagueButtonShow(false);
            VehicleControlHUDController.Instance.AirColleagueButtonShow(false);

            player.GetComponent<PoolPackActivator>().ResetOccupied(startPlayerRoadpack);
            TSTrafficSpawnerSimple.Instance.densityPercent = trafficDensityPercent;
            player.SetPoint(startPlayerPoint ? startPlayerPoint : PoolPackActivator.Instance.occupied.startPoint);
            player.SetAllowUsingGun(allowUsingGun);
            if (weather.Length > 0)
            {
                GameManager.Instance.SetDynamicWeather(weather[Random.Range(0, weather.Length)], SceneRootManager.SceneRootEnum.InGame, null, true);
            }

            player.On();
            player.CharacterArashState(false);
            player.CharacterFarhadState(allowUsingGun);

            yield return new WaitForEndOfFrame();

            TimeManager.ResumeGame();
            TSTrafficSpawnerSimple.Instance.InitializeTraffic();
            if (trafficDensityPercent != 0)
            {
                TSTrafficSpawnerSimple.Instance.densityPercent = trafficDensityPercent;
            }

            mission.Init(transform);
            started = true;
        }

        private void Update()
        {
            if (!started || ended)
            {
                return;
            }
            if (VehicleCarPlayerManager.Instance.health.dead)
            {
                Lose(false);
                return;
            }
            if (freerideMode == FreerideMode.Mission)
            {
                mission.Update();
            }
        }

        public void AddCoinCache(int value)
        {
            coinCache += value;
        }

        public void AddGemCache(int value)
        {
            gemCache += value;
        }

        public void AddXpCache(int value)
        {
            xpCache += value;
        }

        /// <summary>
        /// Ends the run (once): pays the caches and the missions' rewards, saves, and shows the
        /// result page. exit tells a run the player left from one that failed.
        /// </summary>
        public void Lose(bool exit)
        {
            if (ended)
            {
                return;
            }
            ended = true;

            int coin = coinCache + mission.earnedCoin;
            int xp = xpCache + mission.earnedXp;
            if (coin > 0)
            {
                DatabaseManager.Instance.CurrencyData.AddCoin(coin, AnalyticsManager.ResourceItems.LevelReward, AnalyticsManager.ResourceID.Test);
            }
            if (gemCache > 0)
            {
                DatabaseManager.Instance.CurrencyData.AddGem(gemCache, AnalyticsManager.ResourceItems.LevelReward, AnalyticsManager.ResourceID.Test);
            }
            // The result page takes the XP back and counts it up again on its bar.
            DatabaseManager.Instance.CurrencyData.AddXP(xp, false);
            DatabaseManager.Instance.Save();

            DialogManager.Instance.Hide();
            MissionStatePageController.Instance.Set(new MissionStatePageController.StateClass
            {
                showAdviceMessage = false,
                degree = 0,
                xpEarned = xp,
                rewardCoin = coin,
                recievedMission = mission.recievedCount,
                compeleteMission = mission.completeCount,
                freeRideXpWithoutMission = xpCache,
                freeRideCoinWithoutMission = coinCache,
                exitFreeRide = exit,
                freeRide = true,
                gamePlayType = MissionStatePageController.GamePlayTypeEnum.FreeRide
            });

            UIManager.ChangePage = PagesEnum.MissionState;
            UIHelper.Instance.ClearBack();
            ClearLevel();
        }

        private void ClearLevel()
        {
            started = false;
            VehicleCarPlayerManager player = VehicleCarPlayerManager.Instance;
            player.Off();
            DatabaseManager.Instance.VehiclesData.vehicleNow.SaveHealth();
            TSTrafficSpawnerSimple.Instance.DespawnAll();

            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.InGame).SetActive(false);
            SceneRootManager.GetInstance(SceneRootManager.SceneRootEnum.FreeRide).SetActive(false);
            player.controller.carLights.FrontRealLight.GetComponent<Light>().intensity = initCarLightIntensity;

            ColleagueManager.Instance.DestroyColleague();
            // Destroy takes effect at the end of the frame, so the cleanup below still runs.
            Destroy(gameObject);

            PoolPackActivator.DeactivateAllPacks();
            Tween.StopAllTween();
            GameManager.Instance.ResetWeather(SceneRootManager.SceneRootEnum.Garage, CameraGarageController.Cam);
        }
    }
}
