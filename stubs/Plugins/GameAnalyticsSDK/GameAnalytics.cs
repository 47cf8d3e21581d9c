// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): events are written to the log instead of being sent.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined = 0, GAResourceFlowTypeSource = 1, Sink = 2 }

    public class GameAnalytics : MonoBehaviour
    {
        /// <summary>
        /// Initialize only writes a log line here, while the real SDK reads its settings object and
        /// starts a session; no event method here checks that it ran.
        /// </summary>
        public static void Initialize() => Debug.Log("Info/GameAnalytics: initialized");

        public static void NewDesignEvent(string eventName) => Log("DESIGN", $"eventId: {eventName}");

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Log("DESIGN", $"eventId: {eventName}, value: {eventValue.ToString(CultureInfo.InvariantCulture)}");

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) =>
            Log("BUSINESS", $"currency: {currency}, amount: {amount}, itemType: {itemType}, itemId: {itemId}, cartType: {cartType}");

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Log("RESOURCE", $"flowType: {flowType}, currency: {currency}, amount: {amount.ToString(CultureInfo.InvariantCulture)}, itemType: {itemType}, itemId: {itemId}");

        static void Log(string kind, string fields) => Debug.Log($"Info/GameAnalytics: Add {kind} event: {{{fields}}}");
    }
}
