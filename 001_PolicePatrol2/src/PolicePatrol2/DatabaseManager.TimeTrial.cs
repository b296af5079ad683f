using System;
using System.Collections.Generic;
using PolicePatrol2.Core;
using PolicePatrol2.Core.Managers;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// The time trial races. The main page shows the last game.
        /// </summary>
        [Serializable]
        public class TimeTrialClass : DBItem
        {
            /// <summary>
            /// A race track. Each car keeps its own best time and plays: playCountPerCar plays, and once
            /// they are used up the car waits waitMinutes, counted from waitStart, before it has them all
            /// again.
            /// </summary>
            [Serializable]
            public class GameClass
            {
                /// <summary>
                /// A car's best time on the server, as shown on the main page.
                /// </summary>
                [Serializable]
                public class LeaderboardRecords
                {
                    public string vehicleId;
                    public string topRecord;
                    public int myRank;
                }

                /// <summary>
                /// One car's state: best time in seconds (0 for none), plays used, and when the wait began.
                /// </summary>
                private class CarStateClass
                {
                    public float record;
                    public int playedCount;
                    public DateTime waitStart;
                }

                private const string TimeTrialKEY = "TimeTrial_";
                private const string RecordKEY = "_Record";
                private const string PlayedCountKEY = "_PlayedCount";
                private const string WaitStartKEY = "_WaitStart";

                public int pistNumer;
                public string Title;
                [TextArea]
                public string description;
                /// <summary>
                /// The Resources path of the track's prefab, which carries its TimeTrialManager.
                /// </summary>
                public string prefabAddress;
                public int levelStateNeeded;
                public int playCountPerCar = 3;
                public int waitMinutes = 60;
                /// <summary>
                /// Coins for a gold, silver and bronze medal.
                /// </summary>
                public int goldCoin;
                public int silverCoin;
                public int bronzeCoin;

                /// <summary>
                /// Server records fetched this session; not saved.
                /// </summary>
                [NonSerialized]
                public List<LeaderboardRecords> leaderboardRecords = new List<LeaderboardRecords>();

                private Dictionary<string, CarStateClass> cars = new Dictionary<string, CarStateClass>();

                private CarStateClass CurrentCar
                {
                    get
                    {
                        string carKey = DatabaseManager.Instance.VehiclesData.vehicleNow.GetKEY;
                        if (!cars.TryGetValue(carKey, out CarStateClass car))
                        {
                            string key = TimeTrialKEY + pistNumer + "_" + carKey;
                            car = new CarStateClass();
                            car.record = PlayerPrefs.GetFloat(key + RecordKEY, 0f);
                            car.playedCount = PlayerPrefs.GetInt(key + PlayedCountKEY, 0);
                            if (long.TryParse(PlayerPrefs.GetString(key + WaitStartKEY, ""), out long waitStart))
                                car.waitStart = DateTime.FromBinary(waitStart);
                            cars[carKey] = car;
                        }
                        return car;
                    }
                }

                private TimeSpan CurrentCarWaitLeft
                {
                    get { return CurrentCar.waitStart.AddMinutes(waitMinutes) - TimeAnticheat.Instance.Now(); }
                }

                public GameObject GetLevel
                {
                    get { return Resources.Load<GameObject>(prefabAddress); }
                }

                /// <summary>
                /// Counts a play of the current car; its last play starts the wait.
                /// </summary>
                public void Played()
                {
                    CarStateClass car = CurrentCar;
                    car.playedCount++;
                    if (car.playedCount >= playCountPerCar)
                        car.waitStart = TimeAnticheat.Instance.Now();
                    Save();
                }

                /// <summary>
                /// Keeps the time (seconds) when it beats the current car's best; true if it did.
                /// The caller saves.
                /// </summary>
                public bool AddRecord(float time, int stars)
                {
                    CarStateClass car = CurrentCar;
                    if (car.record > 0f && time >= car.record)
                        return false;
                    car.record = time;
                    return true;
                }

                /// <summary>
                /// Pays the medal's coins (stars 3 gold, 2 silver, else bronze) and returns them.
                /// </summary>
                public int EarnedCoin(int stars)
                {
                    int coin = stars >= 3 ? goldCoin : stars == 2 ? silverCoin : bronzeCoin;
                    if (coin > 0)
                        DatabaseManager.Instance.CurrencyData.AddCoin(coin, AnalyticsManager.ResourceItems.LevelReward, AnalyticsManager.ResourceID.Test);
                    return coin;
                }

                /// <summary>
                /// The current car's best time in seconds, 0 when it has none.
                /// </summary>
                public float GetCurrentRecord()
                {
                    return CurrentCar.record;
                }

                /// <summary>
                /// Plays left for the current car; a car whose wait is over has all its plays again.
                /// </summary>
                public int CurrentCarPlayLeftCount
                {
                    get
                    {
                        CarStateClass car = CurrentCar;
                        if (car.playedCount >= playCountPerCar && CurrentCarWaitLeft <= TimeSpan.Zero)
                            car.playedCount = 0;
                        return Mathf.Max(0, playCountPerCar - car.playedCount);
                    }
                }

                public bool AllowPlayCurrentCar
                {
                    get { return CurrentCarPlayLeftCount > 0; }
                }

                /// <summary>
                /// The current car's wait left, as hh:mm:ss.
                /// </summary>
                public string CurrentCarTimer
                {
                    get
                    {
                        TimeSpan left = CurrentCarWaitLeft;
                        if (left < TimeSpan.Zero)
                            left = TimeSpan.Zero;
                        return left.ToString(@"hh\:mm\:ss");
                    }
                }

                public void Save()
                {
                    foreach (KeyValuePair<string, CarStateClass> car in cars)
                    {
                        string key = TimeTrialKEY + pistNumer + "_" + car.Key;
                        PlayerPrefs.SetFloat(key + RecordKEY, car.Value.record);
                        PlayerPrefs.SetInt(key + PlayedCountKEY, car.Value.playedCount);
                        PlayerPrefs.SetString(key + WaitStartKEY, car.Value.waitStart.ToBinary().ToString());
                    }
                }

                /// <summary>
                /// Drops what is held in memory; each car is read from PlayerPrefs again when next asked.
                /// </summary>
                public void Load()
                {
                    cars.Clear();
                }
            }

            public GameClass[] Games;

            /// <summary>
            /// Set when the server refuses the time trial leaderboard (the game needs an update); the time
            /// trial then shows the update message instead of starting. Not saved.
            /// </summary>
            [NonSerialized]
            public bool updateLock;

            public void Init()
            {
            }

            public void Save()
            {
                for (int i = 0; i < Games.Length; i++)
                    Games[i].Save();
            }

            public void Load()
            {
                for (int i = 0; i < Games.Length; i++)
                    Games[i].Load();
            }
        }
    }
}
