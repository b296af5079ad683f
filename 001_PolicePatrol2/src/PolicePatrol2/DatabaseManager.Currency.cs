using CodeStage.AntiCheat.ObscuredTypes;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        [System.Serializable]
        public partial class CurrencyDataClass
        {
            private const string CoinKEY = "Coin";
            private const string CoinSecureKEY = "CoinSecure";
            private const string GemKEY = "Gem";
            private const string GemSecuredKEY = "GemSecured";
            private const string BramelixXPKEY = "BramelixXP";
            private const string DYNAMICWEATHERKEY = "DynamicWeather";
            private const string HUDFXKEY = "HudFX";
            private const string FreeRideCoinKey = "FreeRideCoin";
            private const string FreeRideGemKey = "FreeRideGem";
            public const string JsonKEY = "DB_Currency";

            /// <summary>
            /// A balance above this is taken as tampering: the add methods quit the game.
            /// </summary>
            private const int EXTgeALI = 100000000;

            /// <summary>
            /// XP above this, or below 0, fails CheckSafeXP.
            /// </summary>
            private const int MAX_XP = 10000000;

            /// <summary>
            /// XP at which each level starts, ascending; the first entry is 0.
            /// </summary>
            [SerializeField]
            private int[] levelsXP;

            private ObscuredInt coinSecure;
            private ObscuredInt gemSecure;
            private ObscuredInt mechanicSecure;
            private ObscuredInt xpSecure;
            private ObscuredInt precheck;

            // Plain copies from older saves, read by Load.
            private int coin;
            private int gem;
            private int mechanic;
            private int xp;

            private int freerideCoin;
            private int freerideGem;

            /// <summary>
            /// The PlayerPrefs key of the plain coin copy, for classes that cannot see CoinKEY.
            /// </summary>
            public string coinKey
            {
                get { return CoinKEY; }
            }

            public int Coin
            {
                get { return coinSecure; }
            }

            public int Gem
            {
                get { return gemSecure; }
            }

            public int Mechanic
            {
                get { return mechanicSecure; }
            }

            public int XP
            {
                get { return xpSecure; }
            }

            /// <summary>
            /// Zero-based: the last level whose start XP has been reached.
            /// </summary>
            public int LevelNow
            {
                get
                {
                    int level = 0;
                    while (level + 1 < levelsXP.Length && xpSecure >= levelsXP[level + 1])
                        level++;
                    return level;
                }
            }

            /// <summary>
            /// The level as shown to the player, counting from 1.
            /// </summary>
            public int LevelNowVisual
            {
                get { return LevelNow + 1; }
            }

            public int LevelNowXPValue
            {
                get { return levelsXP.Length == 0 ? 0 : levelsXP[LevelNow]; }
            }

            /// <summary>
            /// The XP the next level starts at; at the last level, that level's own start XP.
            /// </summary>
            public int LeveNextXPNeeded
            {
                get { return levelsXP.Length == 0 ? 0 : levelsXP[Mathf.Min(LevelNow + 1, levelsXP.Length - 1)]; }
            }

            /// <summary>
            /// How far XP is from this level's start to the next, 0 to 1; 1 at the last level.
            /// </summary>
            public float LevelNeedXPSliderValue
            {
                get
                {
                    int range = LeveNextXPNeeded - LevelNowXPValue;
                    return range <= 0 ? 1f : Mathf.Clamp01((float)(XP - LevelNowXPValue) / range);
                }
            }

            /// <summary>
            /// The badge sprites are indexed by level.
            /// </summary>
            public int GetIndexBadgeNow
            {
                get { return LevelNow; }
            }

            /// <summary>
            /// The shooting skill of the colleague Farhad (stored as bramelixXP).
            /// </summary>
            public int FarhadXP
            {
                get { return bramelixXP; }
            }

            public bool GetDynamicWeather
            {
                get { return dynamicWeather; }
            }

            public bool ShowHudFX
            {
                get { return showHudFX; }
            }

            private bool CheckSafeXP(int value)
            {
                return value >= 0 && value <= MAX_XP;
            }

            /// <summary>
            /// The steps of AddMechanic without its sounds: analytics, the EXTgeALI limit (quits before
            /// anything is saved), the clamp at zero, the header display, then Save.
            /// </summary>
            public void AddCoin(int value, AnalyticsManager.ResourceItems ResourceType, AnalyticsManager.ResourceID ResourceID)
            {
                if (value > 0)
                    AnalyticsManager.Instance.ResourceCoinSource(value, ResourceType, ResourceID);
                else
                    AnalyticsManager.Instance.ResourceCoinSink(-value, ResourceType, ResourceID);
                coinSecure += value;

                if (coinSecure > EXTgeALI)
                {
                    Application.Quit();
                    return;
                }

                if (coinSecure < 0)
                    coinSecure = 0;

                BaseController.Instance.UpdateData();

                Save();
            }

            /// <summary>
            /// As AddCoin, for gems.
            /// </summary>
            public void AddGem(int value, AnalyticsManager.ResourceItems ResourceType, AnalyticsManager.ResourceID ResourceID)
            {
                if (value > 0)
                    AnalyticsManager.Instance.ResourceGemSource(value, ResourceType, ResourceID);
                else
                    AnalyticsManager.Instance.ResourceGemSink(-value, ResourceType, ResourceID);
                gemSecure += value;

                if (gemSecure > EXTgeALI)
                {
                    Application.Quit();
                    return;
                }

                if (gemSecure < 0)
                    gemSecure = 0;

                BaseController.Instance.UpdateGem(gemSecure);

                Save();
            }

            /// <summary>
            /// XP never goes below 0. With save false nothing is written: the mission result page takes
            /// the earned XP away and counts it back in steps this way.
            /// </summary>
            public void AddXP(int value, bool save)
            {
                xpSecure += value;
                if (xpSecure < 0)
                    xpSecure = 0;

                if (save)
                    Save();
            }

            /// <summary>
            /// Running total of the coins picked up in the city; Save stores it.
            /// </summary>
            public void AddFreeRideCoin(int value, bool save)
            {
                freerideCoin += value;
                if (save)
                    Save();
            }

            public void AddFreeRideGem(int value, bool save)
            {
                freerideGem += value;
                if (save)
                    Save();
            }

            /// <summary>
            /// Gems for that many minutes of waiting: one for each minutesToGem minutes begun, so with 10
            /// one gem pays for 1 to 10 minutes and 11 minutes cost two. No time costs nothing.
            /// </summary>
            public static int GetMinutesToGem(int minutes)
            {
                if (minutes <= 0)
                    return 0;
                return Mathf.CeilToInt((float)minutes / Instance.CurrencyData.minutesToGem);
            }
        }
    }
}
