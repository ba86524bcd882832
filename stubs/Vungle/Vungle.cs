// Stand-in of the Vungle SDK (global namespace, rewarded video ads): not the SDK. init is accepted;
// no ad is ever available, playAdWithOptions plays nothing, and onAdFinishedEvent is never raised,
// so nothing is rewarded. Nothing goes to the network.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public double TotalDuration { get; set; }
}

public class Vungle
{
    Vungle() { }

    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId, string winAppId = "") { }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    public static void playAdWithOptions(Dictionary<string, object> options) { }
}
