/*
 * Tests of the king-of-the-hill daily challenge, each run inside a disposable GameRun.
 * SetServerTime pins the kept network time to one day of a fixed week, and the tests check which
 * challenge KothChallengeManager picks for that day. They also check how UpdateDaily keeps or
 * clears the day's score and reward flags, how SetupKothParameters rewrites the match settings,
 * and how scores become text, stars and a better-than order. The remaining tests build the reward
 * popup, the star ending and the menu button as hand-made object trees, drive their public methods
 * and check what is shown and what reaches PlayerData.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>King of the hill: the day's challenge, its match set-up, its score and stars, the reward popup.</summary>
    public class KothTests
    {
        // A week whose days are Monday 3 March to Sunday 9 March 2025.
        static DateTime Day(int mondayFirstIndex) { return new DateTime(2025, 3, 3 + mondayFirstIndex, 12, 0, 0); }

        // The network time the TimeManager keeps, as a poll would have left it.
        static void SetServerTime(GameManager gm, DateTime now)
        {
            gm.PlayerData.networkDateTimeReference = now;
            // The mask clears the sign bit: Environment.TickCount goes negative after about 24.9
            // days of uptime, and the stored processor reference is kept non-negative.
            gm.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
        }

        /// <summary>
        /// The challenge id is the Monday-first weekday index, so Day(2), a Wednesday, gives id 2,
        /// and currentKoth follows it.
        /// </summary>
        [Fact]
        public void TheDaysChallengeIsTheWeekdaysAndANewDayStartsItFresh()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                SetServerTime(gm, Day(2));
                KothChallengeManager koth = gm.kothChallengeManager;
                Assert.Equal(2, koth.GetKothChallenge().id);
                Assert.Equal(2, gm.PlayerData.currentKoth);

                // Same day: the score 7 and the coin flag are set first so the test can see that
                // UpdateDaily keeps the score.
                gm.PlayerData.currentKothScore = 7;
                gm.PlayerData.kothCoins = true;
                koth.UpdateDaily(false);
                Assert.Equal(7, gm.PlayerData.currentKothScore);

                SetServerTime(gm, Day(3));
                koth.UpdateDaily(false);
                Assert.Equal(3, koth.GetKothChallenge().id);
                // Thursday: -1 is the no-result value; it is also the fresh value asserted before
                // a match, and it earns 0 stars.
                Assert.Equal(-1, gm.PlayerData.currentKothScore);
                Assert.False(gm.PlayerData.kothCoins);

                // A week later, on the same weekday, the day starts fresh too.
                gm.PlayerData.currentKothScore = 4;
                // Same weekday a week later: the id is 3 both times, so the reset cannot rest on
                // the weekday index alone.
                SetServerTime(gm, Day(3).AddDays(7));
                koth.UpdateDaily(false);
                Assert.Equal(-1, gm.PlayerData.currentKothScore);
            }
        }

        [Fact]
        public void WithoutServerTimeTheDevicesDayKeepsTheDaysScore()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                // With no network time polled, GetServerTime reports DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, gm.GetServerTime());
                KothChallengeManager koth = gm.kothChallengeManager;
                gm.PlayerData.currentKothScore = 5;

                koth.UpdateDaily(false);

                Assert.Equal(5, gm.PlayerData.currentKothScore);
                // DayOfWeek counts from Sunday = 0; adding 6 modulo 7 makes Monday first: Monday 1
                // → 0, Saturday 6 → 5, Sunday 0 → 6.
                Assert.Equal(((int)DateTime.Now.DayOfWeek + 6) % 7, koth.GetKothChallenge().id);
            }
        }

        [Fact]
        public void ForcedUpdatesCycleThroughTheWeekAndStayForced()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                SetServerTime(gm, Day(6));
                KothChallengeManager koth = gm.kothChallengeManager;
                Assert.Equal(6, koth.GetKothChallenge().id);

                // A forced update moves on to the next challenge and wraps from Sunday's 6 to 0.
                koth.UpdateDaily(true);
                Assert.Equal(0, koth.GetKothChallenge().id);
                SetServerTime(gm, Day(3));
                // The unforced update on Thursday would otherwise give id 3; the expected 0 means
                // the forced choice outlasts a change of day.
                koth.UpdateDaily(false);
                Assert.Equal(0, koth.GetKothChallenge().id);
            }
        }

        [Theory]
        [InlineData(5, 1f, 2f)]
        [InlineData(2, 1f, 1f)]
        public void TheMatchIsSetUpForTheDay(int day, float p1Scale, float p2Scale)
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                SetServerTime(gm, Day(day));
                // p1AIOn, p2Scale 3 and timer 30 are set to values the day's set-up must
                // overwrite, so each assertion proves a write.
                gm.matchSettings = new GameManager.MatchSettings { p1AIOn = true };
                gm.matchSettings.p2Scale = 3f;
                gm.matchSettings.timer = 30f;

                gm.kothChallengeManager.SetupKothParameters();

                Assert.False(gm.matchSettings.p1AIOn);
                Assert.True(gm.matchSettings.p2AIOn);
                Assert.Equal(0f, gm.matchSettings.timer);
                Assert.Equal(p1Scale, gm.matchSettings.p1Scale);
                // Saturday (5) expects player 2 at double scale and Wednesday (2) at normal scale;
                // player 1 stays at 1 on both days.
                Assert.Equal(p2Scale, gm.matchSettings.p2Scale);
            }
        }

        [Theory]
        [InlineData(0, 4520, "45.20 s")]
        [InlineData(1, 7, "7")]
        public void TheScoreReadsAsTimeOrPoints(int day, int score, string text)
        {
            // The invariant culture fixes the decimal separator as a dot; the caller's culture is
            // restored in the finally block, even when an assertion fails.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (var run = new GameRun())
                {
                    SetServerTime(run.Game, Day(day));
                    KothChallengeManager koth = run.Game.kothChallengeManager;
                    run.Game.PlayerData.currentKothScore = score;
                    // Monday reads the score as hundredths of a second, so 4520 → 4520 / 100 =
                    // "45.20 s"; Tuesday shows the bare count, 7 → "7".
                    Assert.Equal(text, koth.CurrentKothScoreToText());
                }
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        // Friday's challenge, where the lower time wins: the day's first result, reached by the match's
        // scoring goal, is recorded and earns its stars and rewards.
        [Fact]
        public void TheFirstResultOfALowerWinsDayIsRecordedAndEarnsStars()
        {
            using (var run = ClassicMatchTests.Start())
            {
                SetServerTime(run.Game, Day(4));
                Assert.Equal(-1, run.Game.PlayerData.currentKothScore);
                // The last argument puts the match in the football king-of-the-hill mode, so the
                // scoring goal below ends it as the day's challenge.
                var match = new SportsMatchEndTests.Match(run, Utils.LevelTheme.Football, Utils.SportsType.Football, true, null, Utils.GameMode.FootballKoth);
                run.Frames(1);
                Assert.Equal(4, run.Game.kothChallengeManager.GetKothChallenge().id);
                // The tutorial button is clicked so play can begin before the goals are scored.
                match.UI.OnTutorialButtonClick();

                // Up to five goals, 60 frames apart, stopping as soon as the game has ended; one
                // frame after each goal lets the match react.
                for (int i = 0; i < 5 && !run.Game.gameEnded; i++)
                {
                    run.Frames(60);
                    match.Goal(1);
                    run.Frames(1);
                }

                Assert.True(run.Game.gameEnded);
                // Friday starts at -1, so this range shows that a first result was recorded.
                Assert.InRange(run.Game.PlayerData.currentKothScore, 100, 4000);
                KothChallengeManager koth = run.Game.kothChallengeManager;
                // A first result on the day sets at least one of the three award flags.
                Assert.True(koth.AwardCoins || koth.AwardTickets || koth.AwardUpgradePoints);
            }
        }

        /// <summary>
        /// Rows are day, score, stars, then a pair where the first must beat the second: Monday and
        /// Tuesday prefer the higher score (1000 over 999, 9 over 8), while Friday and Sunday
        /// prefer the lower (4000 over 4001). Friday gives 12001 no stars and 5000 two.
        /// </summary>
        [Theory]
        [InlineData(0, -1, 0, 1000, 999)]
        [InlineData(0, 4500, 3, 1000, 999)]
        [InlineData(1, 3, 2, 9, 8)]
        [InlineData(4, 12001, 0, 4000, 4001)]
        [InlineData(4, 5000, 2, 4000, 4001)]
        [InlineData(6, 2000, 3, 2000, 2001)]
        public void StarsAndTheBetterScoreFollowTheDaysRule(int day, int score, int stars, int better, int worse)
        {
            using (var run = new GameRun())
            {
                SetServerTime(run.Game, Day(day));
                DailyKothChallenge challenge = run.Game.kothChallengeManager.GetKothChallenge();
                Assert.Equal(stars, challenge.getStars(score));
                // Both orders are checked, so a rule answering true for either order fails; equal
                // scores are not covered.
                Assert.True(challenge.isBetterThan(better, worse));
                Assert.False(challenge.isBetterThan(worse, better));
            }
        }

        // The reward popup as the game scene holds it: three layouts of slots, three items of
        // (0, amount text, small icon, big icon with its flash).
        static KothRewardPopupScript RewardPopup(GameObject root)
        {
            // The popup stays inactive until the test has set the award flags and the league star;
            // its texts are checked only after activation.
            var go = new GameObject("KothRewardPopup");
            go.transform.SetParent(root.transform);
            go.SetActive(false);
            var popup = go.AddComponent<KothRewardPopupScript>();
            popup.Layout1Item = Layout(go, 1);
            popup.Layout2Items = Layout(go, 2);
            popup.Layout3Items = Layout(go, 3);
            popup.Item1 = Item(go);
            popup.Item2 = Item(go);
            popup.Item3 = Item(go);
            var textPanel = new GameObject("KothTextPanel");
            textPanel.transform.SetParent(go.transform);
            var text = new GameObject("KothText", typeof(Text));
            text.transform.SetParent(textPanel.transform);
            popup.kothText = text.GetComponent<Text>();
            var trophy = new GameObject("Trophy", typeof(Image));
            trophy.transform.SetParent(go.transform);
            popup.Trophy = trophy.GetComponent<Image>();
            return popup;
        }

        /// <summary>
        /// One child per slot; a test checks that an item is reparented into a slot of the layout
        /// matching the number of awards.
        /// </summary>
        static GameObject Layout(GameObject parent, int slots)
        {
            var layout = new GameObject("Layout" + slots);
            layout.transform.SetParent(parent.transform);
            for (int i = 0; i < slots; i++) new GameObject("Slot" + i).transform.SetParent(layout.transform);
            return layout;
        }

        /// <summary>
        /// The child order Back, Amount, Small, Big (with Flash inside Big) matters: Amount reads
        /// child index 1.
        /// </summary>
        static GameObject Item(GameObject parent)
        {
            var item = new GameObject("Item");
            item.transform.SetParent(parent.transform);
            new GameObject("Back").transform.SetParent(item.transform);
            new GameObject("Amount", typeof(Text)).transform.SetParent(item.transform);
            new GameObject("Small", typeof(Image)).transform.SetParent(item.transform);
            var big = new GameObject("Big", typeof(Image));
            big.transform.SetParent(item.transform);
            new GameObject("Flash", typeof(FlashWhite)).transform.SetParent(big.transform);
            return item;
        }

        /// <summary>
        /// Index 1 is the "Amount" child, as Item creates it second.
        /// </summary>
        static string Amount(GameObject item) { return item.transform.GetChild(1).GetComponent<Text>().text; }

        [Fact]
        public void TheRewardPopupShowsTheAwardsAndOkGivesThem()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                var root = new GameObject("GameScene");
                KothRewardPopupScript popup = RewardPopup(root);
                gm.kothChallengeManager.AwardCoins = true;
                gm.kothChallengeManager.AwardTickets = true;
                // Balances are taken before OK so that the later checks measure only the increase.
                int coins = gm.PlayerData.coins, tickets = gm.PlayerData.tickets;
                // The league runs and the round earned one star; the coins are left from an earlier round.
                run.Frames(1);
                SetServerTime(gm, Day(0));
                SingletonBase<LeagueManager>.Instance.StartUp();
                // One star is added through the league manager, and the popup's text is expected
                // to report it as "+1 stars gained".
                SingletonBase<LeagueManager>.Instance.AddStar(false, 1);

                popup.gameObject.SetActive(true);

                Assert.Equal("+1 stars gained", popup.kothText.text);

                Assert.True(popup.Item1.activeSelf && popup.Item2.activeSelf);
                Assert.False(popup.Item3.activeSelf);
                // Two awards are expected to use the two-slot layout, with the second item in slot
                // 1.
                Assert.Same(popup.Layout2Items.transform.GetChild(1), popup.Item2.transform.parent);
                // Sorting makes the check independent of which item holds which award; ordinally
                // "x 2" comes before "x 75" because '2' < '7'.
                Assert.Equal(new[] { "x 2", "x 75" }, new[] { Amount(popup.Item1), Amount(popup.Item2) }.OrderBy());

                popup.OnClickOK();

                Assert.False(popup.gameObject.activeSelf);
                // OK pays 75 coins and 2 tickets, sets the day's coin and ticket flags, leaves
                // upgrade points unset and clears the manager's pending flags.
                Assert.Equal(coins + 75, gm.PlayerData.coins);
                Assert.Equal(tickets + 2, gm.PlayerData.tickets);
                Assert.True(gm.PlayerData.kothCoins && gm.PlayerData.kothTickets);
                Assert.False(gm.PlayerData.kothUpgradePoints);
                Assert.False(gm.kothChallengeManager.AwardCoins || gm.kothChallengeManager.AwardTickets);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpgradePointsGoToACharacterThatCanTakeThemElseTicketsInstead(bool carOpen)
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                // The car catalogue the game loads from its car prefabs, with no upgrades bought.
                var cars = new GameObject("Cars");
                // The object stays inactive, so the two CarBehavior components are added without
                // their Awake running.
                cars.SetActive(false);
                StaticDataObjects.Cars = new[] { cars.AddComponent<CarBehavior>(), cars.AddComponent<CarBehavior>() };
                gm.PlayerData.characterUpgradePoints[0] = 0;
                gm.PlayerData.characterUpgradePoints[1] = 0;
                gm.PlayerData.openCarIds.Clear();
                // Opening car id 2 is what makes a character able to take points; the test then
                // expects key 1 to gain them.
                if (carOpen) gm.PlayerData.openCarIds.Add(2);
                // The copy is taken before OK, so an equal count later shows that no new character
                // key was added.
                var points = new System.Collections.Generic.Dictionary<int, int>(gm.PlayerData.characterUpgradePoints);
                int tickets = gm.PlayerData.tickets;
                KothRewardPopupScript popup = RewardPopup(new GameObject("GameScene"));
                gm.kothChallengeManager.AwardUpgradePoints = true;

                popup.gameObject.SetActive(true);
                popup.OnClickOK();

                // With the car open, 3 upgrade points are shown and given; otherwise 2 tickets are
                // shown and given instead.
                Assert.Equal(carOpen ? "x 3" : "x 2", Amount(popup.Item1));
                Assert.Equal(points.Count, gm.PlayerData.characterUpgradePoints.Count);
                Assert.Equal(points[1] + (carOpen ? 3 : 0), gm.PlayerData.characterUpgradePoints[1]);
                Assert.Equal(tickets + (carOpen ? 0 : 2), gm.PlayerData.tickets);
                Assert.True(gm.PlayerData.kothUpgradePoints);
            }
        }

        [Fact]
        public void TheEndingShowsTheStarsEarnedAndOpensTheRewardOnlyWhenOneIsDue()
        {
            using (var run = new GameRun())
            {
                var ending = new GameObject("KothStars").AddComponent<KothStarsEnding>();
                GameObject[] stars = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    stars[i] = new GameObject("Star" + (i + 1));
                    stars[i].transform.SetParent(ending.transform);
                    new GameObject("Flash", typeof(FlashWhite)).transform.SetParent(stars[i].transform);
                    // Stars start hidden, so only what ShowStars and the ShowStar calls reveal is
                    // active afterwards.
                    stars[i].SetActive(false);
                }
                ending.Star1 = stars[0]; ending.Star2 = stars[1]; ending.Star3 = stars[2];
                ending.RewardPopup = new GameObject("RewardPopup");
                ending.RewardPopup.SetActive(false);

                // With arguments 2 and 1 the test expects the first two stars shown, the third
                // hidden, and differing alpha on the first two stars' images.
                ending.ShowStars(2, 1);
                ending.ShowStar1(); ending.ShowStar2(); ending.ShowStar3();
                // With no award flag set, ShowAwards leaves the reward popup closed.
                ending.ShowAwards();

                Assert.True(stars[0].activeSelf && stars[1].activeSelf);
                Assert.False(stars[2].activeSelf);
                Assert.Equal(0f, stars[0].GetComponentInChildren<Image>().color.a);
                Assert.Equal(1f, stars[1].GetComponentInChildren<Image>().color.a);
                Assert.False(ending.RewardPopup.activeSelf);

                // Setting one award flag is enough for the second ShowAwards call to open it.
                run.Game.kothChallengeManager.AwardTickets = true;
                ending.ShowAwards();
                Assert.True(ending.RewardPopup.activeSelf);
            }
        }

        [Fact]
        public void TheMenuButtonShowsTheStarsOfTheDaysBestScore()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                SetServerTime(gm, Day(1));
                var go = new GameObject("KothButton", typeof(Animator));
                // The button stays inactive until its star fields are assigned, so nothing on it
                // runs with those fields empty.
                go.SetActive(false);
                var button = go.AddComponent<KothButton>();
                button.Star1 = new GameObject("Star1");
                button.Star2 = new GameObject("Star2");
                button.Star3 = new GameObject("Star3");
                gm.kothChallengeManager.GetKothChallenge();
                // Tuesday's rule gives 2 points one star (3 points give two, per the rows above).
                gm.PlayerData.currentKothScore = 2;
                go.SetActive(true);

                run.Frames(1);
                // After one frame no star is shown yet; only the ShowStar calls reveal them, and
                // only as many as the score earned.
                Assert.False(button.Star1.activeSelf);
                button.ShowStar1(); button.ShowStar2(); button.ShowStar3();

                Assert.True(button.Star1.activeSelf);
                Assert.False(button.Star2.activeSelf || button.Star3.activeSelf);
            }
        }
    }

    static class KothTestExtensions
    {
        /// <summary>
        /// Sorts a clone, leaving the caller's array unchanged, with ordinal comparison so the
        /// current culture cannot change the order.
        /// </summary>
        public static string[] OrderBy(this string[] values)
        {
            var copy = (string[])values.Clone();
            Array.Sort(copy, StringComparer.Ordinal);
            return copy;
        }
    }
}
