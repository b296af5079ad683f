/*
 * Decides whether to show limited-count tutorial hints, and shows them through
 * PopUpInfoController. CheckSenario looks up the scenario configured in senario for a hint. A
 * per-hint rule then checks the shown count kept in PlayerPrefs, an optional coin flip and the
 * player's level, login, coins or purchases. Call order matters: GetSenario sets exist, checking
 * sets counter, and ShowInfo writes counter + 1 back as the new count. Accepted hints go into
 * HintQueue, and a single coroutine shows them one at a time once no other popup is open.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.UI
{
    public class HintManager : MonoBehaviourSinglton<HintManager>
    {
        /// <summary>
        /// Hint identifiers; ShopIntro, Profile, KalantariD, KalantariE, FreeRideIntro,
        /// MiniGameIntro, QuizInro and PistIntro have no rule in CheckSenario and never show
        /// through it.
        /// </summary>
        public enum HintList
        {
            Welcome,
            GaragIntro,
            GotoGarag,
            ShopIntro,
            GunShopIntro,
            Profile,
            MapIntro,
            MapIntro1,
            KalantariA,
            KalantariB,
            KalantariC,
            KalantariD,
            KalantariE,
            FreeRideIntro,
            MiniGameIntro,
            QuizInro,
            PistIntro,
            GaragGeneral1,
            GaragGeneral2,
            GaragGeneral3,
            GaragGeneral4,
            Repair,
            GoToProfile,
            CompleteProfile,
            GoToShop,
            BuyNewCar,
            TimeTrialIntro,
            BuyForceAd,
            CheatCode,
            GoToSettings,
            MapIntro2,
        }
        [System.Serializable]
        public struct Senario
        {
            public string name;
            public HintList SenarioName;
            public int SenarioCount;
            public bool random;
            public float showDelay;
            public PopUpInfoController.OptionClass content;
        }
        /// <summary>
        /// True when the current coin total equals the base amount, read once in Awake.
        /// </summary>
        bool newUser;
        const string HintKey = "Hint_";
        public Senario[] senario;
        /// <summary>
        /// Count read by the last checking call; ShowInfo stores one more than it.
        /// </summary>
        int counter;
        /// <summary>
        /// Set by GetSenario to say whether the last lookup found a configured entry.
        /// </summary>
        bool exist;
        /// <summary>
        /// True while QueueIEnumerator runs, so ShowInfo starts at most one at a time.
        /// </summary>
        bool QueueProccessing = false;
        List<Senario> HintQueue = new List<Senario>();
        void Awake()
        {
            newUser = DatabaseManager.Instance.CurrencyData.coinBase == DatabaseManager.Instance.CurrencyData.Coin;
        }
        public void CheckSenario(HintList SenarioName)
        {
            switch (SenarioName)
            {
                // The numbers passed are level limits: GeneralFunc shows below the limit,
                // Kalantari only at exactly that level.
                case HintList.Welcome:
                    GeneralFunc(GetSenario(SenarioName), 6);
                    break;
                case HintList.GaragIntro:
                    GeneralFunc(GetSenario(SenarioName), 4);
                    break;
                case HintList.GotoGarag:
                    GaragGeneral(GetSenario(SenarioName));
                    break;
                case HintList.GaragGeneral1:
                    GeneralFunc(GetSenario(SenarioName));
                    break;
                case HintList.GaragGeneral2:
                    GaragGeneral(GetSenario(SenarioName));
                    break;
                case HintList.GaragGeneral3:
                    GaragGeneral(GetSenario(SenarioName));
                    break;
                case HintList.GaragGeneral4:
                    GaragGeneral(GetSenario(SenarioName));
                    break;
                case HintList.MapIntro:
                    GeneralFunc(GetSenario(SenarioName));
                    break;
                case HintList.MapIntro1:
                    Kalantari(GetSenario(SenarioName), 3);
                    break;
                case HintList.MapIntro2:
                    Kalantari(GetSenario(SenarioName), 4);
                    break;
                case HintList.KalantariA:
                    Kalantari(GetSenario(SenarioName), 1);
                    break;
                case HintList.KalantariB:
                    Kalantari(GetSenario(SenarioName), 3);
                    break;
                case HintList.KalantariC:
                    Kalantari(GetSenario(SenarioName), 4);
                    break;
                case HintList.Repair:
                    Repair(GetSenario(SenarioName));
                    break;
                case HintList.GoToProfile:
                    GoToProfile(GetSenario(SenarioName));
                    break;
                case HintList.GunShopIntro:
                    GeneralFunc(GetSenario(SenarioName));
                    break;
                case HintList.CompleteProfile:
                    CompleteProfile(GetSenario(SenarioName));
                    break;
                case HintList.GoToShop:
                    GoToShop(GetSenario(SenarioName));
                    break;
                case HintList.BuyNewCar:
                    BuyNewCar(GetSenario(SenarioName));
                    break;
                case HintList.TimeTrialIntro:
                    GeneralFunc(GetSenario(SenarioName));
                    break;
                case HintList.BuyForceAd:
                    BuyForceAd(GetSenario(SenarioName));
                    break;
                case HintList.CheatCode:
                    CheatCode(GetSenario(SenarioName));
                    break;
                case HintList.GoToSettings:
                    GoToSettings(GetSenario(SenarioName));
                    break;
                // These hints have no rule here and show nothing.
                case HintList.ShopIntro:
                    break;
                case HintList.Profile:
                    break;
                case HintList.KalantariD:
                    break;
                case HintList.KalantariE:
                    break;
                case HintList.FreeRideIntro:
                    break;
                case HintList.MiniGameIntro:
                    break;
                case HintList.QuizInro:
                    break;
                case HintList.PistIntro:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Example with the default 6: the hint shows at any visual level up to 5.
        /// </summary>
        void GeneralFunc(Senario hintInfo, int maxLevel = 6)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual < maxLevel)
            {
                ShowInfo(hintInfo);
            }
        }
        void GaragGeneral(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Needs the first level of the first chapter done and a visual level below 4.
            if (DatabaseManager.Instance.ChapterData.ChaptersData[0].levels[0].done &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 4)
            {
                ShowInfo(hintInfo);
            }
        }
        void Kalantari(Senario hintInfo, int Level)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Exact match, e.g. MapIntro1 and KalantariB show only at level 3.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual == Level)
            {
                ShowInfo(hintInfo);
            }
        }

        void Repair(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Same test as GaragGeneral, but based on the first level of the second chapter.
            if (DatabaseManager.Instance.ChapterData.ChaptersData[1].levels[0].done && DatabaseManager.Instance.CurrencyData.LevelNowVisual < 4)
            {
                ShowInfo(hintInfo);
            }
        }
        void GoToProfile(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Logged-in players get the count set to 10, which stops the hint without showing it
            // for any SenarioCount up to 10.
            if (DatabaseManager.Instance.ProfileData.Logined)
            {
                PlayerPrefs.SetInt(HintKey + hintInfo.SenarioName.ToString(), 10);
                return;
            }
            // Shows only at level 4 or 5 while the username is empty.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual > 3 &&
                string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.username) &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 6)
            {
                ShowInfo(hintInfo);
            }
        }

        void CompleteProfile(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Only at level 5, for a logged-in player with no name set.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual > 4 &&
                DatabaseManager.Instance.ProfileData.Logined &&
                string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.name) &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 6)
            {
                ShowInfo(hintInfo);
            }
        }

        void GoToShop(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Shown while coins are below 500000, at any level.
            if (DatabaseManager.Instance.CurrencyData.Coin < 500000)
            {
                ShowInfo(hintInfo);
            }
        }

        void BuyNewCar(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Only at level 4, while the vehicles at sorted indexes 1 and 2 are both unbought.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual > 3 &&
                !DatabaseManager.Instance.VehiclesData.VehiclesSorted[1].bought &&
                !DatabaseManager.Instance.VehiclesData.VehiclesSorted[2].bought &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 5)
            {
                ShowInfo(hintInfo);
            }
        }

        void BuyForceAd(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Levels 5 to 7, unless the profile already has noForceAds.
            if (!DatabaseManager.Instance.ProfileData.noForceAds &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual > 4 &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 8)
            {
                ShowInfo(hintInfo);
            }
        }

        void CheatCode(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Levels 5 and 6, for logged-in players only.
            if (DatabaseManager.Instance.ProfileData.Logined &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual > 4 &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 7)
            {
                ShowInfo(hintInfo);
            }
        }

        void GoToSettings(Senario hintInfo)
        {
            if (!checking(hintInfo))
            {
                return;
            }
            // Levels 3 to 7.
            if (
                DatabaseManager.Instance.CurrencyData.LevelNowVisual > 2 &&
                DatabaseManager.Instance.CurrencyData.LevelNowVisual < 8)
            {
                ShowInfo(hintInfo);
            }
        }
        /// <summary>
        /// Returns the first entry with a matching name. When none matches, it returns senario[0]
        /// with exist false so that checking rejects it; the array must therefore hold at least one
        /// entry.
        /// </summary>
        Senario GetSenario(HintList hint)
        {
            foreach (var item in senario)
            {
                if (item.SenarioName == hint)
                {
                    exist = true;
                    return item;
                }
            }
            exist = false;
            return senario[0];
        }

        bool checking(Senario hintInfo)
        {
            if (!exist)
            {
                return false;
            }
            // A missing key reads as 0, so a new hint passes until its count reaches SenarioCount;
            // e.g. SenarioCount 2 lets it show twice.
            counter = PlayerPrefs.GetInt(HintKey + hintInfo.SenarioName.ToString(), 0);
            if (counter >= hintInfo.SenarioCount)
            {
                return false;
            }
            // Random hints are skipped about half the time; the count rises only when a hint is
            // shown, so skipped checks do not use up its showings.
            if (hintInfo.random)
            {
                if (Random.value > 0.5f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Increments the stored count at enqueue time, even if the queue later drops the hint,
        /// using counter from the most recent checking call.
        /// </summary>
        public void ShowInfo(Senario hintInfo)
        {
            HintQueue.Add(hintInfo);
            if (!QueueProccessing)
                StartCoroutine(QueueIEnumerator());
            PlayerPrefs.SetInt(HintKey + hintInfo.SenarioName.ToString(), counter + 1);
        }

        IEnumerator QueueIEnumerator()
        {
            QueueProccessing = true;
            // Waiting a frame lets other hints queued in the same frame join this pass.
            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() => MonoBehaviourSingletonEnable<UIHelper>.Instance.IsShowingAPopUp);
            // Count is re-read on each pass, so hints added while the queue runs are shown in the
            // same pass.
            for (int counter = 0; counter < HintQueue.Count; counter++)
            {
                yield return new WaitForSecondsRealtime(HintQueue[counter].showDelay);
                // If the vehicle HUD is up, the loop stops and every hint still queued is
                // discarded by the Clear below.
                if (MonoBehaviourUI<VehicleControlHUDController>.Instance.isShowing)
                {
                    break;
                }
                MonoBehaviourMinimalUI<PopUpInfoController>.Instance.Show(HintQueue[counter].content);
                // Waits for the popup to close, then leaves a 0.1 s gap before the next hint.
                yield return new WaitWhile(() => MonoBehaviourSingletonEnable<UIHelper>.Instance.IsShowingAPopUp);
                yield return new WaitForSecondsRealtime(.1f);
            }
            HintQueue.Clear();
            QueueProccessing = false;
        }
    }
}
