/*
 * Xunit tests that run the game in a GameRun and check video replays and promotions from the
 * outside. The replay manager stays disabled and records nothing, and the mission video query
 * stays in its loading state. A ReplayVideoRequest turns its fields into a query string.
 * PromotionManager picks, records and filters promotion items against the player's saved view
 * history. Tests that replace the static PromotionData.PromotionItems array first keep the old one
 * and put it back in a finally block, so a failed assert cannot leave the replacement list for
 * later tests.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Video replays (EveryplayManager and the replay queries; recording is not supported here) and the promotions.</summary>
    public class ReplayTests
    {
        /// <summary>
        /// Makes a plain GameObject (no RectTransform) with the given name under parent, so
        /// destroying parent at the end of a test also removes it.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        [Fact]
        public void NothingIsRecordedAndTheDronesReplayButtonPlaysNothing()
        {
            using (var run = new GameRun())
            {
                // The managers on run.Game are read only after one frame has run.
                run.Frames(1);
                EveryplayManager everyplay = run.Game.EveryplayManager;
                Assert.False(everyplay.IsEnabled);
                // StartRecording is called while IsEnabled is false, and GotVideo staying false
                // afterwards shows the call produced no recording.
                everyplay.StartRecording();
                Assert.False(everyplay.GotVideo);
                // This scene object exists while WatchReplay runs and is destroyed explicitly at
                // the end together with the drone.
                var scene = new GameObject(Loader.SCENE_MANAGER_NAME, typeof(BaseScene));
                var drone = new GameObject("Drone").AddComponent<DroneReplay>();

                // GameRun.Log takes the method as a delegate, runs it, and returns the text logged
                // meanwhile, which the two checks below search.
                string log = GameRun.Log(drone.WatchReplay);

                // Selecting the replay still sends the analytics event, but the replay manager
                // never gets as far as reporting a missing recording.
                Assert.Contains("GameAnalytics design event: Game:Replay Selected", log);
                Assert.DoesNotContain("Everyplay: no recording to play", log);
                Object.DestroyImmediate(scene);
                Object.DestroyImmediate(drone.gameObject);
            }
        }

        // The mission menu's replay thumbnail: the replay service cannot be reached, so it keeps loading.
        [Fact]
        public void TheMissionReplayKeepsLoadingAndItsButtonDoesNothingWhenTheServiceCannotBeReached()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                run.Game.UpdateDailySportsChallenge(false);
                var go = new GameObject("MissionVideo", typeof(RawImage));
                // The object is inactive while its components are added and wired, so that Unity
                // runs their start-up code only on SetActive(true), once every child reference
                // below is set.
                go.SetActive(false);
                var fetcher = go.AddComponent<EveryplayVideoFetcher>();
                fetcher.TutorialBubble = Child(go, "Bubble");
                var query = go.AddComponent<MissionVideoQuery>();
                query.loadingArrow = Child(go, "Arrow");
                query.thumbnailLoading = Child(go, "Loading");
                query.thumbnailReady = Child(go, "Ready");
                query.shine = Child(go, "Shine");
                query.userName = Child(go, "User").AddComponent<Text>();
                query.textNew = Child(go, "New").AddComponent<Text>();
                go.SetActive(true);

                // Ten frames give the query time to try the service, and it still has no video
                // afterwards.
                run.Frames(10);

                Assert.False(query.videoLoaded);
                Assert.True(query.thumbnailLoading.activeSelf);
                Assert.False(query.thumbnailReady.activeSelf);
                // No video id was fetched, so the ButtonSelected call that follows has nothing to
                // play and leaves hasWatchedReplay and shownEveryplayVideos untouched.
                Assert.Null(fetcher.VideoId);
                fetcher.ButtonSelected();
                Assert.False(run.Game.PlayerData.hasWatchedReplay);
                Assert.Empty(run.Game.PlayerData.shownEveryplayVideos);
                // Destroying the root also destroys every child made by Child.
                Object.DestroyImmediate(go);
            }
        }

        // The replay search's query: its filter object, then limit, range, offset and sort.
        [Theory]
        [InlineData(3, ReplayVideoRequest.SpecialContentType.Normal, ReplayVideoRequest.SortElement.CreatedAt, false, 0,
            "filter={\"metadata.missionId\":\"3\",\"metadata.contentType\":\"normal\"}&limit=10&sort=created_at:desc")]
        [InlineData(-1, ReplayVideoRequest.SpecialContentType.None, ReplayVideoRequest.SortElement.Likes, true, 20,
            "limit=10&range=week&offset=20&sort=likes_count:asc")]
        [InlineData(-1, ReplayVideoRequest.SpecialContentType.BestReplays, ReplayVideoRequest.SortElement.None, false, 0,
            "filter={\"metadata.contentType\":\"bestReplays\",\"metadata.winner\":\"1\"}&limit=10")]
        public void AReplaySearchAsksForWhatItsRequestHolds(int missionId, ReplayVideoRequest.SpecialContentType content, ReplayVideoRequest.SortElement sort, bool ascending, int offset, string expected)
        {
            // RequestWithAction builds a request and lets the lambda set its fields. In the first
            // row, mission 3 and Normal give both filter keys, CreatedAt descending gives
            // sort=created_at:desc, and offset 0 adds no offset part. In the second row, mission
            // -1 and None give no filter at all, while offset 20, the week range and ascending
            // likes each appear. In the third row, sort None leaves out the sort part. limit=10
            // appears in every row although no row sets it.
            var request = ReplayVideoRequest.RequestWithAction(r =>
            {
                r.missionId = missionId;
                r.specialContentType = content;
                r.sortElement = sort;
                r.sortAscending = ascending;
                r.offset = offset;
                // The range is set only in the likes row, so the other two rows also check that no
                // range part is written when none is set.
                if (sort == ReplayVideoRequest.SortElement.Likes) r.rangeElement = ReplayVideoRequest.RangeElement.Week;
                // The raw filter fragment is added only in the sort-None row, where it lands
                // inside the same filter object after the content type.
                if (sort == ReplayVideoRequest.SortElement.None) r.filters = "\"metadata.winner\":\"1\"";
            });

            Assert.Equal(expected, request.QueryString());
        }

        // The mascot's promotion: what a new player is shown first is recorded as seen and kept in the save.
        [Fact]
        public void APromotionShownIsRecordedAndSavedAndNotShownAgainAtOnce()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                PromotionManager promotions = run.Game.PromotionManager;
                // SetupNextPromotionItem has to run before IsNextPromotionItemAvailable or
                // GetNextPromotionItem can answer.
                promotions.SetupNextPromotionItem();
                Assert.True(promotions.IsNextPromotionItemAvailable());
                PromotionItem item = promotions.GetNextPromotionItem();
                // Consuming the item is what records the view that the checks after the restart
                // read.
                promotions.ConsumeNextPromotionItem();
                Assert.Equal((int)PromotionItem.Index.LikeOnFacebook, item.id);

                // Restart starts the game again from its save, so the values read below come from
                // what was written, not from memory.
                run.Restart();
                Assert.Equal(1, run.Game.PlayerData.seenPromotionItemsCount);
                PromotionSeenData seen = run.Game.PlayerData.seenPromotionItems[item.id];
                Assert.Equal(1, seen.times);
                // The first view takes index 0 and moves seenPromotionItemsCount to 1.
                Assert.Equal(0, seen.lastIndex);
                promotions = run.Game.PromotionManager;
                promotions.SetupNextPromotionItem();
                // Directly after that view, no promotion passes the rules, including the one just
                // shown.
                Assert.False(promotions.IsNextPromotionItemAvailable());
            }
        }

        // One promotion and its view history: it shows only while its view limit, its index, its spacing
        // after its last view, its time since then and its own check allow.
        [Theory]
        [InlineData(2, 0, 0, 0, true, 2, 1, 4000, 3, false)]   // seen as often as it may be
        [InlineData(0, 3, 0, 0, true, 0, -1, 0, 2, false)]     // before its first index
        [InlineData(0, 0, 2, 0, true, 1, 0, 4000, 2, false)]   // one other shown since: too soon
        [InlineData(0, 0, 2, 0, true, 1, 0, 4000, 3, true)]    // two others shown since
        [InlineData(0, 0, 0, 3600, true, 1, 0, 600, 3, false)] // seen ten minutes ago, an hour apart
        [InlineData(0, 0, 0, 0, false, 0, -1, 0, 0, false)]    // its own check says no
        public void APromotionShowsOnlyWhenItsRulesAllow(int maxViews, int minIndex, int minDelay, int minSeconds, bool check,
            int times, int lastIndex, int secondsAgo, int count, bool shown)
        {
            // The game's promotion list is kept here and restored in finally, because each row
            // replaces it with a single test item.
            PromotionItem[] items = PromotionData.PromotionItems;
            using (var run = new GameRun())
            {
                try
                {
                    run.Frames(1);
                    PromotionData.PromotionItems = new[]
                    {
                        PromotionItem.ItemWithAction(i =>
                        {
                            i.id = 1;
                            i.maxViewCount = maxViews;
                            i.minIndex = minIndex;
                            i.minShowDelay = minDelay;
                            i.minTimeBetweenShows = minSeconds;
                            // The lambda captures the row's check value, so the item's own check
                            // answers with it every time it is asked.
                            i.canShow = () => check;
                        }),
                    };
                    // seenPromotionItemsCount acts as the index the next view would take. In the
                    // third row, a lastIndex of 0 and a count of 2 leave only index 1 to another
                    // promotion, which is too soon for minShowDelay 2. The fourth row's count of 3
                    // leaves indexes 1 and 2, which is enough.
                    run.Game.PlayerData.seenPromotionItemsCount = count;
                    // lastDateTime is set relative to now, so in the fifth row the last view is
                    // 600 seconds old against a minimum of 3600.
                    run.Game.PlayerData.seenPromotionItems[1] = new PromotionSeenData { times = times, lastIndex = lastIndex, lastDateTime = DateTime.Now.AddSeconds(-secondsAgo) };

                    run.Game.PromotionManager.SetupNextPromotionItem();

                    Assert.Equal(shown, run.Game.PromotionManager.IsNextPromotionItemAvailable());
                }
                finally
                {
                    PromotionData.PromotionItems = items;
                }
            }
        }

        // Among the promotions that may show, one of priority 10000 or more is taken over any other.
        [Fact]
        public void AnUrgentPromotionIsTakenOverTheOthers()
        {
            // The game's list is kept and restored in finally, because the test replaces it with
            // two items.
            PromotionItem[] items = PromotionData.PromotionItems;
            using (var run = new GameRun())
            {
                try
                {
                    run.Frames(1);
                    // The two priorities sit one apart, on either side of 10000, so moving the
                    // bound in either direction changes the item chosen.
                    PromotionData.PromotionItems = new[]
                    {
                        PromotionItem.ItemWithAction(i => { i.id = 1; i.priority = 9999; }),
                        PromotionItem.ItemWithAction(i => { i.id = 2; i.priority = 10000; }),
                    };

                    run.Game.PromotionManager.SetupNextPromotionItem();

                    Assert.Equal(2, run.Game.PromotionManager.GetNextPromotionItem().id);
                }
                finally
                {
                    PromotionData.PromotionItems = items;
                }
            }
        }
    }
}
