using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// Pause and slow motion for the whole game, set on Time.timeScale. A pause holds the clock at
    /// 0 and leaves the slow-motion state alone, so a resume returns to slow motion if it is still on.
    /// </summary>
    public static class TimeManager
    {
        /// <summary>
        /// Seconds after the scene loads before the game asks for a network connection.
        /// </summary>
        public static float forceOnlineTimer = 120f;

        public static bool PauseGameState { get; private set; }

        /// <summary>
        /// Time scale of SlowMotion(true). GameManager sets it at start.
        /// </summary>
        private static float slowMotionValue = 0.02f;

        /// <summary>
        /// The time scale when not paused: 1, or the slow-motion scale.
        /// </summary>
        private static float runningScale = 1f;

        public static void SetSlowMotionValue(float value)
        {
            slowMotionValue = value;
        }

        public static void PauseGame()
        {
            PauseGameState = true;
            Apply();
        }

        public static void ResumeGame()
        {
            PauseGameState = false;
            Apply();
        }

        public static void SlowMotion(bool value)
        {
            SlowMotion(value ? slowMotionValue : 1f);
        }

        /// <summary>
        /// Runs the game at scale; 1 ends slow motion.
        /// </summary>
        public static void SlowMotion(float scale)
        {
            runningScale = scale;
            Apply();
        }

        public static bool slowmotionStateCheck()
        {
            return runningScale < 1f;
        }

        private static void Apply()
        {
            Time.timeScale = PauseGameState ? 0f : runningScale;
        }
    }
}
