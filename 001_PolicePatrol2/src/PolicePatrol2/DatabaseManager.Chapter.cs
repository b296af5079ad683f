using System;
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
            public class ChapterDataClass
            {
                private const string ChapterKEY = "Chapter_";
                private const string VisibleKEY = "_Visible";
                private const string CompleteProgressStepKEY = "_CompleteProgressStep";

                public string name;
                public LevelDataClass[] levels;
                public bool visible = true;
                /// <summary>
                /// Progress reward steps already paid.
                /// </summary>
                [HideInInspector]
                public int completeProgressStep;

                public void Save()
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
    }
}
