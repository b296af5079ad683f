using System;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// The free rides in the city. Nothing of theirs is saved.
        /// </summary>
        [Serializable]
        public class FreerideClass
        {
            [Serializable]
            public class GameClass
            {
                /// <summary>
                /// Named in the unlock message.
                /// </summary>
                public string name;
                public Sprite spr;
                public string title;
                [TextArea]
                public string description;
                /// <summary>
                /// The player level (as shown) that opens the ride.
                /// </summary>
                public int levelStateNeeded;
                /// <summary>
                /// The Resources path of the ride's prefab, which carries its FreeRideManager.
                /// </summary>
                public string prefabAddress;

                public GameObject GetLevel
                {
                    get { return Resources.Load<GameObject>(prefabAddress); }
                }
            }

            public GameClass[] Games;
        }

        /// <summary>
        /// The quiz games: each is played step by step, and the step reached is saved.
        /// </summary>
        [Serializable]
        public class QuizClass : DBItem
        {
            [Serializable]
            public class GameClass : ProgressRewardClass
            {
                /// <summary>
                /// One step of a quiz; the quiz page reads its questions.
                /// </summary>
                [Serializable]
                public class LevelClass
                {
                }

                private const string QuizKEY = "Quiz_";
                private const string LevelNowKEY = "_LevelNow";
                private const string CompleteProgressStepKEY = "_CompleteProgressStep";

                /// <summary>
                /// Unique: the game's state is saved under it.
                /// </summary>
                public string name;
                public bool _lock;
                public LevelClass[] levels;
                /// <summary>
                /// Steps passed; the step at this index is the next to play.
                /// </summary>
                [HideInInspector]
                public int levelNow;

                public override float GetProgressComplete()
                {
                    return levels.Length == 0 ? 0f : Mathf.Clamp01((float)levelNow / levels.Length);
                }

                public override void Save()
                {
                    PlayerPrefs.SetInt(QuizKEY + name + LevelNowKEY, levelNow);
                    PlayerPrefs.SetInt(QuizKEY + name + CompleteProgressStepKEY, completeProgressStep);
                }

                public void Load()
                {
                    PlayerPrefsHelper.GetInt(QuizKEY + name + LevelNowKEY, ref levelNow);
                    PlayerPrefsHelper.GetInt(QuizKEY + name + CompleteProgressStepKEY, ref completeProgressStep);
                }
            }

            public GameClass[] Games;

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
