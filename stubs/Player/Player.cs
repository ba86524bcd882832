// Stand-in of the engine's player: not the engine. The host's part of the start: it makes the first
// scene's start-up objects with the game's real components (the scene file itself is not here),
// runs the engine stand-in's frame loop for the given seconds of game time (default 10), or until
// the game calls Application.Quit, then quits as the engine does.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace Player
{
    public static class Program
    {
        // The first scene's objects: the game manager with the components it gets from its own object,
        // and the singletons the game reads through SingletonBase<T>.Instance.
        static readonly Type[][] startUpObjects =
        {
            new[] { typeof(MyNetworkManager), typeof(NetworkManagerHUD), typeof(GameManager), typeof(LeaderboardManager), typeof(NetworkConnector) },
            new[] { typeof(LocalizationManager) },
            new[] { typeof(AudioManager), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource) },
            new[] { typeof(LeagueManager) },
            new[] { typeof(AssetManager) },
            new[] { typeof(AnalyticsManager) },
            new[] { typeof(AnalyticsController) },
            new[] { typeof(FacebookManager) },
            new[] { typeof(AdsHelper) },
            new[] { typeof(UnityAdNetwork) },
            new[] { typeof(VungleAdNetwork) },
            new[] { typeof(ChartboostAdNetwork) },
            new[] { typeof(NewAdMobAdNetwork) },
            new[] { typeof(SuperSonicHelper) },
            new[] { typeof(QualitySettingsManager) },
            new[] { typeof(SportsMissionManager) },
            new[] { typeof(MatchSettingsManager) },
            new[] { typeof(InputManager) },
        };

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
            Start();
            EngineLoop.Run(seconds);
            return 0;
        }

        /// <summary>Opens the first scene: its objects are all made, then wake in order, as a scene loads.</summary>
        public static void Start()
        {
            var scene = new GameObject("StartUp");
            scene.SetActive(false);
            foreach (Type[] components in startUpObjects)
            {
                var go = new GameObject(components[0].Name);
                go.transform.SetParent(scene.transform);
                foreach (Type component in components) go.AddComponent(component);
            }
            scene.SetActive(true);
        }
    }
}
