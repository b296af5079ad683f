// Stand-in for the GameAnalytics Unity SDK (namespace GameAnalyticsSDK; not on this machine): nothing is sent;
// each event is recorded in RecordedEvents and printed with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public static class GameAnalytics
    {
        /// <summary>Stand-in only: every event so far, as printed.</summary>
        public static readonly List<string> RecordedEvents = new List<string>();

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource:" + flowType + ":" + currency + ":" + itemType + ":" + itemId + " amount " + amount);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Record("Progression:" + progressionStatus + ":" + progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Record("Progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + " score " + score);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("Design:" + eventName);
        }

        /// <summary>The SDK takes a string; the game passes its level number, so any value is taken as text.</summary>
        public static void SetCustomDimension01(object customDimension)
        {
            Record("CustomDimension01:" + customDimension);
        }

        static void Record(string text)
        {
            lock (RecordedEvents) RecordedEvents.Add(text);
            Debug.Log("GameAnalytics " + text);
        }
    }
}
