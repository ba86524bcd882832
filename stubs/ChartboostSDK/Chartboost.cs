// Stand-in of the Chartboost SDK (ChartboostSDK, rewarded video ads): not the SDK. No ad ever loads:
// hasRewardedVideo answers false, cacheRewardedVideo ends in didFailToLoadRewardedVideo, showRewardedVideo
// shows nothing, and didCompleteRewardedVideo is never raised. Nothing goes to the network.
using System;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        readonly string name;

        CBLocation(string name) { this.name = name; }

        public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

        public override string ToString() { return name; }
    }

    public enum CBImpressionError
    {
        NoAdFound = 3
    }

    public class Chartboost
    {
        static Chartboost instance;

        Chartboost() { }

        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

        public static Chartboost Create()
        {
            if (instance == null) instance = new Chartboost();
            return instance;
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return false;
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
        }

        public static void showRewardedVideo(CBLocation location) { }
    }
}
