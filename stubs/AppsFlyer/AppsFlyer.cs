// Stand-in of the AppsFlyer SDK (global class AppsFlyer, install attribution): not the SDK. Each call
// is written to the console (Debug.Log) with the values the game handed it; nothing is sent, and no
// conversion data ever comes back (the named callback object is never called).
using UnityEngine;

public class AppsFlyer
{
    AppsFlyer() { }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer init: " + devKey);
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("AppsFlyer app id: " + appleAppId);
    }

    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        Debug.Log("AppsFlyer conversion data requested for " + callbackObject + "." + callbackMethod + " / " + callbackFailedMethod);
    }
}
