// Stand-in of the Google Play Games SDK (GooglePlayGames, the sign-in service): not the SDK. The
// configuration is built and kept, and activation works (the platform instance is made and kept);
// the game never asks to authenticate (nobody would be). Nothing goes to the network.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesClientConfiguration configuration;

        PlayGamesPlatform() { }

        public static bool DebugLogEnabled { get; set; }

        static PlayGamesPlatform instance;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            PlayGamesPlatform.configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            return instance;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
