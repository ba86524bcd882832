/*
 * These tests cover the game when its backend cannot be reached: the PlayFab login result, the
 * campaign and video offers that depend on it, the start of the attribution SDK, and the ids of
 * the analytics events. The login result starts at NA and becomes Error within two frames, which
 * leaves no player id and no campaigns. The campaign tests fill activeCampaigns directly, so the
 * country rule can be checked without a backend. The analytics tests capture output through
 * GameRun.Log and compare only the lines that begin with "GameAnalytics", in the order the calls
 * were made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The backend (PlayfabManager, unavailable here) and what rests on it, and analytics, which only logs.</summary>
    public class BackendTests
    {
        [Fact]
        public void TheBackendLoginFailsAtStartAndNoCampaignVideoOrCrossPromotionIsOffered()
        {
            using (var run = new GameRun())
            {
                PlayfabManager backend = run.Game.PlayfabManager;
                // No frame has run yet, so no login has been tried.
                Assert.Equal(PlayfabManager.LoginResult.NA, backend.loginResult);

                // Two frames give the start-up code time to try the login and record its failure.
                run.Frames(2);

                Assert.Equal(PlayfabManager.LoginResult.Error, backend.loginResult);
                Assert.False(backend.Initialized);
                Assert.Null(run.Game.PlayerData.playfabID);
                Assert.Empty(run.Game.activeCampaigns);
                // The campaign map is empty, so "Spring" is refused before any country is
                // compared.
                Assert.False(run.Game.ShouldShowCampaign("Spring"));
                Assert.False(run.Game.ShouldShowWhatsNewVideo());
                Assert.False(run.Game.ShouldShowYoutubeVideo());
                Assert.False(run.Game.ShouldShowEveryplayVideo());
            }
        }

        // A campaign the backend lists shows where its countries include the player's, or ALL.
        [Theory]
        [InlineData("other", "DE", "DE", false)]
        [InlineData("Spring", "ALL", null, true)]
        [InlineData("Spring", "DE", null, false)]
        [InlineData("Spring", "DE", "DE", true)]
        [InlineData("Spring", "DE", "US", false)]
        public void ACampaignShowsOnlyInItsCountries(string campaign, string country, string playersCountry, bool shown)
        {
            using (var run = new GameRun())
            {
                // The start-up runs first. The map entry and the country are then set directly,
                // because the backend that would list campaigns cannot be reached.
                run.Frames(1);
                // Traced cases: with only "other" listed, "Spring" is absent and hidden even
                // though the countries match. "ALL" shows even for a null player country. "DE"
                // shows only for a player whose country is "DE", and not for null or "US".
                run.Game.activeCampaigns[campaign] = new HashSet<string> { country };
                run.Game.PlayerData.countryCode = playersCountry;

                Assert.Equal(shown, run.Game.ShouldShowCampaign("Spring"));
            }
        }

        [Fact]
        public void TheAttributionSdkIsStartedWithTheGame()
        {
            // If the GameRun constructor throws, run stays null and nothing is disposed. Otherwise
            // the game is torn down before the log is checked.
            string log = null;
            GameRun run = null;
            try
            {
                // The AppsFlyer lines are logged during construction alone, before any frame is
                // stepped.
                log = GameRun.Log(() => run = new GameRun());
            }
            finally
            {
                if (run != null) run.Dispose();
            }

            Assert.Contains("AppsFlyer init", log);
            Assert.Contains("AppsFlyer conversion data requested", log);
        }

        // The events the game sends reach the analytics service under the ids it builds.
        [Fact]
        public void TheGamesEventsAreSentUnderTheirIds()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                AnalyticsManager analytics = AnalyticsManager.Instance;

                string log = GameRun.Log(() =>
                {
                    // The categories come first, then the event name, then each parameter as "key
                    // - value". Here Car comes before Level even though Level was added first.
                    AnalyticsController.Event("Level Selection", new[] { "Game", "Start" }, new Dictionary<string, string> { { "Level", "7" }, { "Car", "3" } });
                    // A float value follows " = ", with the Session category placed before the
                    // event name.
                    AnalyticsController.Event("Session Income", 12.5f, new[] { "Session" });
                    // A row of the 2D array becomes its first entry, " - ", and the rest joined by
                    // commas, under a Multi prefix.
                    analytics.LogEvent("Mode", new[,] { { "sport", "a", "b" } });
                    // Custom types map to fixed ids: StartMission with value 3 is sent as
                    // GameType:Challenge = 3, and IAPClicked is sent as IAP:SKU followed by the
                    // SKU.
                    analytics.LogEventCustom(AnalyticsManager.SportsCustomEventType.StartMission, new Dictionary<string, string> { { "value", "3" } });
                    analytics.LogEventCustom(AnalyticsManager.SportsCustomEventType.IAPClicked, new Dictionary<string, string> { { "SKU", "sku_x" } });
                    analytics.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.TicketsGained, null, 4);
                    // Logout is called twice but appears once among the seven expected lines, so
                    // the repeat adds no design event.
                    analytics.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Logout);
                    analytics.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Logout);
                });

                // Splitting on both newline characters and dropping empty entries leaves one
                // string per logged line, whatever line endings the log uses.
                string[] sent = log.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[]
                {
                    "GameAnalytics design event: Game:Start:Level Selection:Car - 3:Level - 7",
                    "GameAnalytics design event: Session:Session Income = 12.5",
                    "GameAnalytics design event: Multi:Mode:sport - a,b",
                    "GameAnalytics design event: GameType:Challenge = 3",
                    "GameAnalytics design event: IAP:SKU:sku_x",
                    "GameAnalytics design event: Facebook:Tickets Claimed = 4",
                    "GameAnalytics design event: Facebook:Logout",
                }, Array.FindAll(sent, l => l.StartsWith("GameAnalytics")));
            }
        }
    }
}
