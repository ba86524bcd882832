// Stand-in of the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics, analytics): not the SDK. Each
// event is written to the console (Debug.Log) with the values the game handed it; nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        GameAnalytics() { }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics design event: " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics design event: " + eventName + " = " + eventValue);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Debug.Log("GameAnalytics business event: " + currency + " " + amount + ", " + itemType + " " + itemId + ", cart " + cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Debug.Log("GameAnalytics Google Play business event: " + currency + " " + amount + ", " + itemType + " " + itemId + ", cart " + cartType + ", receipt " + receipt + ", signature " + signature);
        }
    }
}
