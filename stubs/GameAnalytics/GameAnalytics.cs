// Stand-in for the GameAnalytics SDK: records each event in a list a test can read and logs it; nothing is sent.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete, Fail }

    public enum GAResourceFlowType { Source, Sink }

    public static class GameAnalytics
    {
        public static readonly List<string> RecordedEvents = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record("Design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("Progression " + progressionStatus + " " + progression01);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource " + flowType + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + " " + itemId);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // Only whether a receipt was given is recorded; the signature is ignored, whereas
            // GameAnalytics sends both for validation.
            Record("Business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType + " receipt:" + (string.IsNullOrEmpty(receipt) ? "none" : "given"));
        }

        static void Record(string line)
        {
            RecordedEvents.Add(line);
            UnityEngine.Debug.Log("[GameAnalytics] " + line);
        }
    }
}
