/*
 * Tests LeagueManager's stars, ranks and seasons, and the screens that show them. RankMinStars,
 * the lowest star count of each rank, is the yardstick: each test sets currentLeagueStars relative
 * to it rather than to fixed numbers. Most tests start the game through GameRun, then StartLeague
 * gives the league a known server time and starts it, and EndSeason moves the season start back so
 * that the next update finds a season over. Menu and Drones build the menu canvas with its season
 * popups and the drone handler with its league drones, each as prefabs under an inactive holder.
 * The checks then run frames and read the texts, coins, tickets and stars that result.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Ranks = LeagueManager.Ranks;

namespace Tests
{
    /// <summary>
    /// Apart from the first test, each test keeps its objects inside a GameRun, whose Dispose quits
    /// the game and deletes its save folder.
    /// </summary>
    public class LeagueManagerTests
    {
        [Fact]
        public void SeasonStarsTurnIntoRanksAtEachRanksMinimum()
        {
            // A bare LeagueManager on its own object, outside any run; the rank arithmetic is
            // checked on it, and it is destroyed in finally.
            var go = new GameObject("league");
            LeagueManager league = go.AddComponent<LeagueManager>();
            try
            {
                int[] min = league.RankMinStars;
                Assert.Equal(LeagueManager.Ranks.Bronze, (LeagueManager.Ranks)league.GetRank(0));
                // For every rank above Bronze, one star under its minimum is still the rank below,
                // and its minimum is the rank itself; for example, Silver's minimum minus 1 is
                // Bronze.
                for (int rank = 1; rank < min.Length; rank++)
                {
                    Assert.Equal(rank - 1, league.GetRank(min[rank] - 1));
                    Assert.Equal(rank, league.GetRank(min[rank]));
                }
                // Far above the last minimum is still Superstar; there is no rank past it.
                Assert.Equal(LeagueManager.Ranks.Superstar, (LeagueManager.Ranks)league.GetRank(min[min.Length - 1] + 500));

                // Three stars into Gold gives 3 stars within the rank and a Gold bar as long as
                // the gap from Gold's minimum to Platinum's. The name key is gold for now and
                // platinum for next.
                int stars = min[(int)LeagueManager.Ranks.Gold] + 3;
                Assert.Equal(3, league.GetCurrentRankStars(stars));
                Assert.Equal(min[(int)LeagueManager.Ranks.Platinum] - min[(int)LeagueManager.Ranks.Gold],
                    league.GetRequiredStars(LeagueManager.Ranks.Gold));
                Assert.Equal("gold", league.GetRankNameKey(stars, false));
                Assert.Equal("platinum", league.GetRankNameKey(stars, true));
                // Superstar has no next rank: its bar needs 0 stars, and its next name is
                // superstar itself.
                Assert.Equal(0, league.GetRequiredStars(LeagueManager.Ranks.Superstar));
                Assert.Equal("superstar", league.GetRankNameKey(min[min.Length - 1], true));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        // The drone league after a won challenge: the star that crosses into Silver shows the full
        // Bronze bar, then the new rank, then its chest.
        [Fact]
        public void AStarThatCrossesARankShowsTheFullBarThenTheNewRankThenItsChest()
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                run.Game.PlayerData.dailySportsChallenge = new Serializer.DailySportsChallenge();
                // One star below Silver, so the star added next crosses over from Bronze.
                run.Game.PlayerData.currentLeagueStars = league.RankMinStars[(int)Ranks.Silver] - 1;
                DroneMenuHandler drones = Drones(run);

                league.AddStar(false, 1);
                Assert.Equal(Ranks.Silver, (Ranks)league.GetRank());
                // The status drone is entered after the rank is already Silver, yet it shows the
                // Bronze bar full under the plus-one-star title; with a Bronze bar of N, the text
                // is N/N.
                GameObject status = drones.EnterMenuItem(DroneMenuHandler.DroneType.LeagueStatus, 0);
                run.Frames(1);
                DroneLeague statusDrone = status.GetComponent<DroneLeague>();
                int bronzeBar = league.GetRequiredStars(Ranks.Bronze);
                Assert.Equal(bronzeBar + "/" + bronzeBar, statusDrone.leagueStarAmount.text);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("plus_one_star"), statusDrone.title.text);

                // The chests step opens the next-rank drone at 0 of the Silver bar; that drone's
                // own chests step brings up the chest drone.
                statusDrone.ShowRewardChests();
                run.Frames(1);
                DroneLeagueNextRank nextRank = drones.GetComponentInChildren<DroneLeagueNextRank>();
                Assert.Equal("0/" + league.GetRequiredStars(Ranks.Silver), nextRank.leagueStarAmount.text);

                nextRank.ShowRewardChests();
                run.Frames(1);
                Assert.NotNull(drones.GetComponentInChildren<DroneLeagueChest>());
            }
        }

        // A lost challenge (FootballModeUI at the game's end): RemoveStar, then the lost-star drone.
        [Theory]
        [InlineData(Ranks.Diamond, 2, false, "minus_one_star")]
        [InlineData(Ranks.Star, 0, false, "didnt_lose_star")]
        [InlineData(Ranks.Star, 2, true, "minus_one_star")]
        public void ALostChallengeTakesAStarOnlyFromStarUpAndNeverBelowTheRank(Ranks rank, int aboveMin, bool lost, string title)
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                // The three rows: Diamond two above its minimum loses a star, Star exactly at its
                // minimum keeps it, and Star two above loses one.
                int stars = league.RankMinStars[(int)rank] + aboveMin;
                run.Game.PlayerData.currentLeagueStars = stars;
                DroneMenuHandler drones = Drones(run);

                // RemoveStar(1) reports whether a star was taken; the save's stars drop by one
                // only when it was.
                bool lostStar = league.RemoveStar(1);
                Assert.Equal(lost, lostStar);
                Assert.Equal(lost ? stars - 1 : stars, run.Game.PlayerData.currentLeagueStars);
                if (!lost && rank < Ranks.Star)
                    return;
                // Given that result, the lost-star drone is titled minus_one_star or
                // didnt_lose_star and shows the stars within the rank over the rank's bar.
                GameObject drone = drones.EnterMenuItem(DroneMenuHandler.DroneType.LeagueStarLost, 0);
                drone.GetComponent<DroneLostStar>().Init(lostStar);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString(title), drone.GetComponent<DroneLostStar>().title.text);
                Assert.Equal(league.GetCurrentRankStars() + "/" + league.GetRequiredStars(rank), drone.GetComponent<DroneLostStar>().leagueStarAmount.text);
            }
        }

        [Fact]
        public void NoStarIsWonOrLostWhileTheServersTimeIsUnknown()
        {
            using (var run = new GameRun())
            {
                // Match settings are set but StartLeague is not called, so the league stays
                // inactive.
                run.Game.matchSettings = new GameManager.MatchSettings();
                LeagueManager league = SingletonBase<LeagueManager>.Instance;
                run.Game.PlayerData.currentLeagueStars = league.RankMinStars[(int)Ranks.Star] + 2;
                DroneMenuHandler drones = Drones(run);

                Assert.False(league.Active);
                // While the league is inactive, adding three stars and removing one both leave the
                // save's stars as they were.
                league.AddStar(false, 3);
                Assert.False(league.RemoveStar(1));
                Assert.Equal(league.RankMinStars[(int)Ranks.Star] + 2, run.Game.PlayerData.currentLeagueStars);
                GameObject status = drones.EnterMenuItem(DroneMenuHandler.DroneType.LeagueStatus, 0);
                run.Frames(1);
                // The status drone shows the offline warning in its title.
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("warning_you_cant_earn_stars_offline"), status.GetComponent<DroneLeague>().title.text);
            }
        }

        // The menu's start: MenuHandler.Start begins the new season, and the first screen's
        // DidEnterMenu gives the ended season's chest and opens the season-end popups.
        [Fact]
        public void AtTheMenusStartAnEndedSeasonGivesItsChestAndItsPopups()
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                // The season number before EndSeason. The new season carries the same number, and
                // the ended season's stars are filed at index season - 1.
                int season = league.CurrentSeason;
                // Gold, four stars above its minimum, with no challenges won.
                EndSeason(run, Ranks.Gold, 4, 0);
                int coins = run.Game.PlayerData.coins;
                int tickets = run.Game.PlayerData.tickets;
                MenuHandler menu = Menu(run);

                run.Frames(1);
                Assert.Equal(season, league.CurrentSeason);
                // The new season starts at Silver's minimum, the rank below Gold. The reward is
                // marked claimed (-1), and Gold's chest adds its ChestGold coins and ChestTickets
                // tickets.
                Assert.Equal(league.RankMinStars[(int)Ranks.Silver], run.Game.PlayerData.currentLeagueStars);
                Assert.Equal(league.RankMinStars[(int)Ranks.Gold] + 4, run.Game.PlayerData.finishedSeasonStars[season - 1]);
                Assert.Equal(-1, run.Game.PlayerData.unclaimedReward);
                Assert.Equal(coins + league.ChestGold[(int)Ranks.Gold], run.Game.PlayerData.coins);
                Assert.Equal(tickets + league.ChestTickets[(int)Ranks.Gold], run.Game.PlayerData.tickets);

                // A second frame brings up the season-end popup, which names the gold league; its
                // next step opens the chest popup.
                run.Frames(1);
                SeasonEndPopup end = menu.GetComponentInChildren<SeasonEndPopup>();
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetFormattedString("you_made_it_to_x_league", "gold"), end.description.text);
                end.ShowNextPopup();
                run.Frames(1);
                SeasonChestPopup chest = menu.GetComponentInChildren<SeasonChestPopup>();
                // Opening the chest disables its button at once. Twenty frames later the chest
                // popup is gone and a ClaimRewards clone sits under the menu.
                chest.ShowNextPopup();
                Assert.False(chest.ChestButton.interactable);
                run.Frames(20);
                Assert.Null(menu.GetComponentInChildren<SeasonChestPopup>());
                Assert.NotNull(menu.transform.Find("ClaimRewards(Clone)"));
            }
        }

        // A Bronze season gives its chest only to a player who won five challenges in it; without
        // a chest the season-end popup goes straight to the new season's.
        [Theory]
        [InlineData(4, false)]
        [InlineData(5, true)]
        public void ABronzeSeasonGivesItsChestOnlyAfterFiveWonChallenges(int wins, bool chest)
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                // Bronze, three stars above its minimum, with four or five challenges won.
                EndSeason(run, Ranks.Bronze, 3, wins);
                int coins = run.Game.PlayerData.coins;
                MenuHandler menu = Menu(run);
                // Two frames: the first starts the new season and gives any chest, the second
                // opens the popups.
                run.Frames(2);

                Assert.Equal(chest ? coins + league.ChestGold[0] : coins, run.Game.PlayerData.coins);
                SeasonEndPopup end = menu.GetComponentInChildren<SeasonEndPopup>();
                // A Bronze season-end popup has an empty description whether or not a chest comes.
                Assert.Equal(string.Empty, end.description.text);
                end.ShowNextPopup();
                run.Frames(1);
                // With five wins the next popup is the chest; with four it goes straight to the
                // season-began popup.
                Assert.Equal(chest, menu.GetComponentInChildren<SeasonChestPopup>() != null);
                Assert.Equal(!chest, menu.GetComponentInChildren<SeasonBeganPopup>() != null);
            }
        }

        // The new season's headstart: the minimum stars of the rank below the one reached, one
        // rank less for each season missed in between.
        [Theory]
        [InlineData(Ranks.Diamond, 2, Ranks.Silver)]
        [InlineData(Ranks.Gold, 1, Ranks.Bronze)]
        public void TheNewSeasonStartsWithTheRankBelowOneLessForEachSeasonMissed(Ranks reached, int missed, Ranks headstart)
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                int season = league.CurrentSeason;
                // Diamond with two seasons missed drops one rank to Platinum, then two more to
                // Silver. Gold with one missed drops to Silver, then to Bronze, which starts at 0
                // stars.
                EndSeason(run, reached, 1, 0, missed);

                // ForceUpdate runs the season change with no menu, so unclaimedReward stays at the
                // reached rank's index.
                league.ForceUpdate();

                Assert.Equal(season, league.CurrentSeason);
                Assert.Equal((int)reached, run.Game.PlayerData.unclaimedReward);
                Assert.Equal(headstart == Ranks.Bronze ? 0 : league.RankMinStars[(int)headstart], run.Game.PlayerData.currentLeagueStars);
                // starsEarnedLastSeason holds the reached rank's minimum plus the one star that
                // EndSeason put above it.
                Assert.Equal(league.RankMinStars[(int)reached] + 1, league.starsEarnedLastSeason);
            }
        }

        // The league screen: the rank, the stars towards the next one, and the Bronze chest hint.
        [Theory]
        [InlineData(Ranks.Bronze, "3/10", true)]
        [InlineData(Ranks.Superstar, "3", false)]
        public void TheLeagueScreenShowsTheStarsTowardsTheNextRank(Ranks rank, string progress, bool bronzeHint)
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                // Three stars into the rank. For Bronze the expected text is 3 over Bronze's bar,
                // built from GetRequiredStars; Superstar, with no next rank, shows the count
                // alone.
                run.Game.PlayerData.currentLeagueStars = league.RankMinStars[(int)rank] + 3;
                if (bronzeHint)
                    progress = "3/" + league.GetRequiredStars(Ranks.Bronze);
                // The screen is built inactive and turned on only once its fields are set; the
                // checks run straight after SetActive, with no frame.
                GameObject screen = new GameObject("League", typeof(RectTransform));
                screen.SetActive(false);
                LeagueMenu menu = screen.AddComponent<LeagueMenu>();
                menu.SeasonName = Text(screen, "SeasonName");
                menu.SeasonEndsIn = Text(screen, "SeasonEndsIn");
                menu.CurrentNext = Text(screen, "CurrentNext");
                menu.Progress = Text(screen, "Progress");
                menu.Trophy = Image(screen);
                menu.Chest = Image(screen);
                menu.BronzeChestText = Text(screen, "BronzeChest");

                screen.SetActive(true);

                Assert.Equal(progress, menu.Progress.text);
                Assert.Equal(bronzeHint, menu.BronzeChestText.gameObject.activeSelf);
                Assert.StartsWith("ends_in ", menu.SeasonEndsIn.text);
                // CurrentNext names the current rank and, for Bronze, the next one as silver; the
                // Superstar row has no next part.
                Assert.Equal("current " + league.GetRankNameKey() + (bronzeHint ? " - next silver" : ""), menu.CurrentNext.text);
            }
        }

        // The status box of the season-end popup shows the ended season; the others the running one.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheLeagueStatusShowsTheEndedOrTheRunningSeason(bool seasonEnded)
        {
            using (var run = new GameRun())
            {
                LeagueManager league = StartLeague(run);
                // Platinum two above its minimum, then the season change puts the player at Gold's
                // minimum, the rank below, and one star is added on top.
                EndSeason(run, Ranks.Platinum, 2, 0);
                league.ForceUpdate();
                run.Game.PlayerData.currentLeagueStars += 1;
                GameObject box = new GameObject("Status", typeof(RectTransform));
                box.SetActive(false);
                LeagueStatus status = box.AddComponent<LeagueStatus>();
                status.leagueStarAmount = Text(box, "Stars");
                // seasonEnded picks the season the box reads: ended shows 2 of Platinum's bar,
                // running shows 1 of Gold's.
                status.seasonEnded = seasonEnded;
                box.SetActive(true);

                run.Frames(1);

                Assert.Equal(seasonEnded ? "2/" + league.GetRequiredStars(Ranks.Platinum) : "1/" + league.GetRequiredStars(Ranks.Gold),
                    status.leagueStarAmount.text);
            }
        }

        // The league runs on the server's time; a save's reference to it stands for a known clock.
        static LeagueManager StartLeague(GameRun run)
        {
            run.Game.matchSettings = new GameManager.MatchSettings();
            // A fixed server time, paired with the current tick count masked non-negative, so the
            // league has a known clock; without one it stays inactive, as the offline test shows.
            run.Game.PlayerData.networkDateTimeReference = new DateTime(2024, 3, 6, 12, 0, 0);
            run.Game.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
            run.Game.PlayerData.showLeagueOnBoarding = false;
            LeagueManager league = SingletonBase<LeagueManager>.Instance;
            // StartUp runs only after the clock is set; the assert checks that the league went
            // active before any star changes.
            league.StartUp();
            Assert.True(league.Active);
            return league;
        }

        // Puts the player back in the season before the running one (and the missed ones), at the
        // given rank.
        static void EndSeason(GameRun run, Ranks rank, int aboveMin, int wins, int missed = 0)
        {
            LeagueManager league = SingletonBase<LeagueManager>.Instance;
            // Moves the season start back by one season length, plus one more for each missed
            // season; with missed = 2 it moves back three lengths, so the next update finds the
            // season over.
            run.Game.PlayerData.seasonStartDate = run.Game.PlayerData.seasonStartDate.AddDays(-run.Game.SeasonLength * (1 + missed));
            run.Game.PlayerData.currentLeagueStars = league.RankMinStars[(int)rank] + aboveMin;
            run.Game.PlayerData.challengesWonThisSeason = wins;
        }

        // The menu scene's canvas: MenuHandler, a first screen, and the season popups' prefabs.
        static MenuHandler Menu(GameRun run)
        {
            new GameObject("EventSystem", typeof(EventSystem));
            // The prefab holder stays inactive, and the canvas is also built inactive and woken at
            // the end, so MenuHandler starts with every prefab field set.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.SetActive(false);
            MenuHandler menu = canvas.AddComponent<MenuHandler>();
            menu.mainMenuObj = new GameObject("Main", typeof(RectTransform), typeof(MenuScreenBase));
            menu.mainMenuObj.transform.SetParent(canvas.transform);
            menu.mainMenuObj.SetActive(false);
            menu.coinMeter = new GameObject("CoinMeter", typeof(RectTransform));
            menu.coinMeter.transform.SetParent(canvas.transform);
            menu.Sidebar = new GameObject("Sidebar", typeof(RectTransform));
            menu.Sidebar.transform.SetParent(canvas.transform);

            SeasonEndPopup end = Prefab<SeasonEndPopup>(prefabs, "SeasonEnd");
            end.title = Text(end.gameObject, "Title");
            end.description = Text(end.gameObject, "Description");
            menu.seasonEndPrefab = end.gameObject;

            SeasonChestPopup chest = Prefab<SeasonChestPopup>(prefabs, "SeasonChest");
            chest.title = Text(chest.gameObject, "Title");
            // The chest popup gets a Button that the test checks, an Animator, and an
            // AnimationControlScript linked to a FlashWhite child.
            chest.ChestButton = new GameObject("Chest", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            chest.ChestButton.transform.SetParent(chest.transform);
            chest.gameObject.AddComponent<Animator>();
            GameObject flash = new GameObject("Flash", typeof(RectTransform), typeof(Image), typeof(FlashWhite));
            flash.transform.SetParent(chest.transform);
            chest.gameObject.AddComponent<AnimationControlScript>().WhiteFlashScript = flash.GetComponent<FlashWhite>();
            menu.seasonChestPrefab = chest.gameObject;

            SeasonBeganPopup began = Prefab<SeasonBeganPopup>(prefabs, "SeasonBegan");
            began.title = Text(began.gameObject, "Title");
            began.description = Text(began.gameObject, "Description");
            menu.seasonBeganPrefab = began.gameObject;

            // The claim-rewards prefab; the chest test finds its clone under the menu as
            // ClaimRewards(Clone).
            menu.claimingMissionRewardsPrefab = new GameObject("ClaimRewards", typeof(RectTransform));
            menu.claimingMissionRewardsPrefab.transform.SetParent(prefabs.transform);

            canvas.SetActive(true);
            return menu;
        }

        // The match scene's drone handler with one layout of two slots and the league drones' prefabs.
        static DroneMenuHandler Drones(GameRun run)
        {
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            // The handler gets a single layout with two empty slots to place drones in.
            DroneMenuHandler drones = canvas.AddComponent<DroneMenuHandler>();
            GameObject layout = new GameObject("Layout", typeof(RectTransform));
            layout.transform.SetParent(canvas.transform);
            new GameObject("Slot0", typeof(RectTransform)).transform.SetParent(layout.transform);
            new GameObject("Slot1", typeof(RectTransform)).transform.SetParent(layout.transform);
            drones.layouts = new[] { layout };

            // The four league drones are status, next rank, chest and lost star, each given the
            // texts and images that its checks read.
            DroneLeague status = Drone<DroneLeague>(prefabs);
            status.leagueStarAmount = Text(status.gameObject, "Stars");
            status.trophy = Image(status.gameObject);
            status.title = Text(status.gameObject, "Title");
            status.secondaryTitle = Text(status.gameObject, "Subtitle");
            status.texts = Text(status.gameObject, "Texts").transform;
            drones.prefabLeagueStatusDrone = status.gameObject;

            DroneLeagueNextRank next = Drone<DroneLeagueNextRank>(prefabs);
            next.leagueStarAmount = Text(next.gameObject, "Stars");
            next.trophy = Image(next.gameObject);
            next.title = Text(next.gameObject, "Title");
            next.texts = Text(next.gameObject, "Texts").transform;
            drones.prefabLeagueNextRankReachedDrone = next.gameObject;

            DroneLeagueChest chest = Drone<DroneLeagueChest>(prefabs);
            chest.chest = Image(chest.gameObject);
            chest.title = Text(chest.gameObject, "Title");
            chest.desc = Text(chest.gameObject, "Description");
            chest.texts = Text(chest.gameObject, "Texts").transform;
            drones.prefabLeagueChest = chest.gameObject;

            DroneLostStar lost = Drone<DroneLostStar>(prefabs);
            lost.leagueStarAmount = Text(lost.gameObject, "Stars");
            lost.trophy = Image(lost.gameObject);
            lost.title = Text(lost.gameObject, "Title");
            lost.secondaryTitle = Text(lost.gameObject, "Subtitle");
            lost.texts = Text(lost.gameObject, "Texts").transform;
            drones.prefabLeagueLostStar = lost.gameObject;

            // One frame lets the handler start before any test enters a drone.
            run.Frames(1);
            return drones;
        }

        static T Drone<T>(GameObject prefabs) where T : Component
        {
            T drone = Prefab<T>(prefabs, typeof(T).Name);
            // Each drone gets a DroneMenuItem with a straight-line moveCurve from (0,0) to (1,1).
            drone.gameObject.AddComponent<DroneMenuItem>().moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            return drone;
        }

        // A prefab: active itself, kept under an inactive holder so that only its copies run.
        static T Prefab<T>(GameObject prefabs, string name) where T : Component
        {
            // The prefab is active itself; only its parent, the holder, is inactive.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(prefabs.transform);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A named child with a Text component; Image below does the same with an Image component,
        /// always named Image.
        /// </summary>
        static Text Text(GameObject parent, string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(Text));
            go.transform.SetParent(parent.transform);
            return go.GetComponent<Text>();
        }

        static Image Image(GameObject parent)
        {
            GameObject go = new GameObject("Image", typeof(RectTransform), typeof(Image));
            go.transform.SetParent(parent.transform);
            return go.GetComponent<Image>();
        }
    }
}
