using System;
using PolicePatrol2.Core.Managers;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        public partial class ChapterClass : DBItem
        {
            /// <summary>
            /// A chapter of missions. Its state is saved under its name, its levels' under their keySave,
            /// so both must be unique.
            /// </summary>
            [Serializable]
            public class ChapterDataClass : ProgressRewardClass
            {
                private const string ChapterKEY = "Chapter_";
                private const string VisibleKEY = "_Visible";
                private const string CompleteProgressStepKEY = "_CompleteProgressStep";

                public string name;
                /// <summary>
                /// Shown when the chapter unlocks.
                /// </summary>
                public string title;
                public Sprite splash;
                public LevelDataClass[] levels;
                public bool visible = true;

                /// <summary>
                /// The share of levels done, 0 to 1.
                /// </summary>
                public override float GetProgressComplete()
                {
                    if (levels.Length == 0)
                        return 0f;
                    int done = 0;
                    for (int i = 0; i < levels.Length; i++)
                        if (levels[i].done)
                            done++;
                    return (float)done / levels.Length;
                }

                /// <summary>
                /// An open level not done yet.
                /// </summary>
                public bool ExistLevel
                {
                    get { return GetRemainingLevel != null; }
                }

                /// <summary>
                /// The first open level not done yet, or null.
                /// </summary>
                public LevelDataClass GetRemainingLevel
                {
                    get
                    {
                        for (int i = 0; i < levels.Length; i++)
                            if (!levels[i].done && !levels[i].Lock)
                                return levels[i];
                        return null;
                    }
                }

                /// <summary>
                /// A random open level, done or not; any level when none is open.
                /// </summary>
                public LevelDataClass GetRandomLevel
                {
                    get
                    {
                        LevelDataClass[] open = Array.FindAll(levels, level => !level.Lock);
                        if (open.Length == 0)
                            open = levels;
                        return open[UnityEngine.Random.Range(0, open.Length)];
                    }
                }


                public override void Save()
                {
                    PlayerPrefsHelper.SetBool(ChapterKEY + name + VisibleKEY, visible);
                    PlayerPrefs.SetInt(ChapterKEY + name + CompleteProgressStepKEY, completeProgressStep);
                    for (int i = 0; i < levels.Length; i++)
                        levels[i].Save();
                }

                /// <summary>
                /// Values never saved keep their inspector state.
                /// </summary>
                public void Load()
                {
                    PlayerPrefsHelper.GetBool(ChapterKEY + name + VisibleKEY, ref visible);
                    PlayerPrefsHelper.GetInt(ChapterKEY + name + CompleteProgressStepKEY, ref completeProgressStep);
                    for (int i = 0; i < levels.Length; i++)
                        levels[i].Load();
                }
            }

            public partial class LevelDataClass
            {
                /// <summary>
                /// What a finished run paid.
                /// </summary>
                public class LevelState
                {
                    public int earnedXP;
                    public int earnedCoin;
                }

                /// <summary>
                /// The Resources path of the level's prefab, which carries its LevelManager.
                /// </summary>
                public string prefabAddress;

                public GameObject GetLevel
                {
                    get { return Resources.Load<GameObject>(prefabAddress); }
                }

                /// <summary>
                /// Locked until the player reaches levelStateNeeded, unless all levels are unlocked.
                /// </summary>
                public bool Lock
                {
                    get { return !Instance.ChapterData.unlockAllLevels && Instance.CurrencyData.LevelNowVisual < levelStateNeeded; }
                }

                /// <summary>
                /// Pays the run by its stars (1 to 3): that star's percent of CoinReward and of
                /// xpRewardNow. While the first-time coin reward lasts, the coins paid come off it.
                /// Records the stars; the caller saves.
                /// </summary>
                public LevelState Done(int stars, AnalyticsManager.ResourceID resourceID)
                {
                    int percent = Instance.ChapterData.RewardPercent(stars);
                    LevelState state = new LevelState();
                    state.earnedCoin = CoinReward * percent / 100;
                    state.earnedXP = xpRewardNow * percent / 100;
                    if (remainingCoinReward > 0)
                        remainingCoinReward -= state.earnedCoin;

                    done = true;
                    this.stars = Mathf.Max(this.stars, stars);
                    playedCount++;
                    if (stars >= 3)
                        goldCount++;
                    else if (stars == 2)
                        silverCount++;
                    else
                        bronzeCount++;

                    if (state.earnedCoin > 0)
                        Instance.CurrencyData.AddCoin(state.earnedCoin, AnalyticsManager.ResourceItems.LevelReward, resourceID);
                    Instance.CurrencyData.AddXP(state.earnedXP, true);
                    return state;
                }

                /// <summary>
                /// After Done: whether that was the level's first completion.
                /// </summary>
                public bool FirstDone()
                {
                    return goldCount + silverCount + bronzeCount == 1;
                }

                /// <summary>
                /// A lost run counts as played; the caller saves.
                /// </summary>
                public void Fail()
                {
                    playedCount++;
                }

                /// <summary>
                /// Keys: "LVL_State_" + keySave + the field's suffix, e.g. "LVL_State_C1L1_done".
                /// </summary>
                public void Save()
                {
                    string key = levelCategoryDataKEY + keySave;
                    PlayerPrefsHelper.SetBool(key + doneKEY, done);
                    PlayerPrefs.SetInt(key + degreeKEY, stars);
                    PlayerPrefs.SetInt(key + playedCountKEY, playedCount);
                    PlayerPrefs.SetInt(key + GoldCountCountKEY, goldCount);
                    PlayerPrefs.SetInt(key + SilverCountCountKEY, silverCount);
                    PlayerPrefs.SetInt(key + bronzeCountCountKEY, bronzeCount);
                    PlayerPrefs.SetInt(key + remainingCoinRewardKEY, remainingCoinReward);
                    PlayerPrefs.SetInt(key + xpRewardNowKEY, xpRewardNow);
                }

                /// <summary>
                /// Values never saved keep their inspector state.
                /// </summary>
                public void Load()
                {
                    string key = levelCategoryDataKEY + keySave;
                    // coinReward is not an inspector field: the inspector's remainingCoinReward
                    // is the full first-time reward, taken before the saved remainder replaces it.
                    coinReward = remainingCoinReward;
                    PlayerPrefsHelper.GetBool(key + doneKEY, ref done);
                    PlayerPrefsHelper.GetInt(key + degreeKEY, ref stars);
                    PlayerPrefsHelper.GetInt(key + playedCountKEY, ref playedCount);
                    PlayerPrefsHelper.GetInt(key + GoldCountCountKEY, ref goldCount);
                    PlayerPrefsHelper.GetInt(key + SilverCountCountKEY, ref silverCount);
                    PlayerPrefsHelper.GetInt(key + bronzeCountCountKEY, ref bronzeCount);
                    PlayerPrefsHelper.GetInt(key + remainingCoinRewardKEY, ref remainingCoinReward);
                    PlayerPrefsHelper.GetInt(key + xpRewardNowKEY, ref xpRewardNow);
                }
            }

            /// <summary>
            /// The chapter's percent of a level's reward for that many stars.
            /// </summary>
            private int RewardPercent(int stars)
            {
                if (stars >= 3)
                    return goldRewardPercentPerLevel;
                return stars == 2 ? silverRewardPercentPerLevel : boronzeRewardPercentPerLevel;
            }

            /// <summary>
            /// The synced form of the chapters: per-player progress only.
            /// </summary>
            [Serializable]
            public class JsonClass
            {
                [Serializable]
                public class ChapterDataClass
                {
                    [Serializable]
                    public class LevelDataClass
                    {
                        public bool done;
                        public int stars;
                        public int goldCount;
                        public int silverCount;
                        public int bronzeCount;
                        public int playedCount;
                        public int remainingCoinReward;
                        public int xpRewardNow;
                    }

                    public bool visible;
                    public int completeProgressStep;
                    public LevelDataClass[] levels;
                }

                public bool unlockAllLevels;
                public ChapterDataClass[] ChaptersData;
            }
        }

        /// <summary>
        /// A game made of steps (a chapter, a quiz) whose progress pays gemRewardOverall in
        /// progressStepCount equal steps: each time progress passes the next step, that step's gems
        /// are paid once.
        /// </summary>
        [Serializable]
        public abstract class ProgressRewardClass
        {
            public int gemRewardOverall;
            public int progressStepCount = 4;
            /// <summary>
            /// Progress reward steps already paid.
            /// </summary>
            [HideInInspector]
            public int completeProgressStep;

            /// <summary>
            /// 0 to 1.
            /// </summary>
            public abstract float GetProgressComplete();

            public abstract void Save();

            /// <summary>
            /// The gems of one step.
            /// </summary>
            public int GetNextProgressStep()
            {
                return progressStepCount <= 0 ? 0 : gemRewardOverall / progressStepCount;
            }

            /// <summary>
            /// Where the next unpaid step sits, 0 to 1.
            /// </summary>
            public float nextProgressStepPercent
            {
                get { return progressStepCount <= 0 ? 1f : Mathf.Min(1f, (float)(completeProgressStep + 1) / progressStepCount); }
            }

            /// <summary>
            /// Pays the steps the progress has passed and not been paid for, then saves.
            /// </summary>
            public void checkChapterProgressReward()
            {
                int reached = Mathf.FloorToInt(GetProgressComplete() * progressStepCount);
                if (reached <= completeProgressStep)
                    return;
                Instance.CurrencyData.AddGem(GetNextProgressStep() * (reached - completeProgressStep), AnalyticsManager.ResourceItems.LevelReward, AnalyticsManager.ResourceID.Test);
                completeProgressStep = reached;
                Save();
            }
        }
    }
}