/*
 * Follows DailySportsChallenge through GameManager and SportsMissionManager.
 * UpdateDailySportsChallenge sets CurrentSportsMission, taking a red rival when one sits at the
 * player's star count. SetupMissionParameters writes that challenge into matchSettings and
 * matchLength, and IncreaseConditionTypeBy advances it to completion. Completion stores
 * newSportsChallengeTime and sets waitingForNewLevel. Later updates compare that stored time with
 * the server time the tests set. gamePhase and currentLeagueStars change which challenge comes up,
 * so each test sets them before calling the update. The two UI tests read the same current
 * challenge.
 */
using System;
using System.Globalization;
using System.Threading;
using Serializer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The daily sports challenge: picked from the pool, set up for the match, completed, then the wait for the next.</summary>
    public class DailySportsChallengeTests
    {
        /// <summary>
        /// The fixed moment that the completion wait is measured from.
        /// </summary>
        static readonly DateTime Noon = new DateTime(2025, 3, 5, 12, 0, 0);

        // The network time the TimeManager keeps, as a poll would have left it (the league runs on it).
        static void SetServerTime(GameManager gm, DateTime now)
        {
            gm.PlayerData.networkDateTimeReference = now;
            // Called again each time a test moves the clock, so the wait checks see the new time.
            gm.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
        }

        static GameManager Start(GameRun run)
        {
            GameManager gm = run.Game;
            // Fresh settings, so the values checked afterwards are only those
            // SetupMissionParameters writes.
            gm.matchSettings = new GameManager.MatchSettings();
            SetServerTime(gm, Noon);
            return gm;
        }

        [Fact]
        public void TheFirstChallengeIsPlayedCompletedAndTheNextComesAfterTheWait()
        {
            using (var run = new GameRun())
            {
                GameManager gm = Start(run);
                int stars = gm.PlayerData.currentLeagueStars;

                // On a fresh save the first pick is challenge 1, and its id is recorded in
                // previousDailyChallengesWithId.
                gm.UpdateDailySportsChallenge(false);
                DailySportsChallenge challenge = gm.CurrentSportsMission;
                Assert.Equal(1, challenge.id);
                Assert.Equal(new[] { 1 }, gm.PlayerData.previousDailyChallengesWithId);

                SingletonBase<SportsMissionManager>.Instance.SetupMissionParameters();
                // Any of the three levels is accepted, so the test leaves open which of them is
                // chosen. The rival car and the match length are fixed at 5 and 3.
                Assert.Contains(gm.matchSettings.level, new[] { 128, 116, 51 });
                Assert.Equal(5, gm.matchSettings.p2Car);
                Assert.Equal(3, gm.matchLength);

                // Two goals of the three required do not complete the challenge. The third goal
                // sets waitingForNewLevel, makes the challenge the CompletedSportsChallenge, adds
                // one league star, and records its key first in completedDailyChallenges.
                challenge.IncreaseConditionTypeBy(Mission.EndConditionType.FootballGoals, 2);
                Assert.False(gm.PlayerData.waitingForNewLevel);
                challenge.IncreaseConditionTypeBy(Mission.EndConditionType.FootballGoals, 1);
                Assert.True(gm.PlayerData.waitingForNewLevel);
                Assert.Same(challenge, gm.CompletedSportsChallenge);
                Assert.Equal(stars + 1, gm.PlayerData.currentLeagueStars);
                Assert.StartsWith("yo_defeat_me%", gm.PlayerData.completedDailyChallenges[0]);
                // The wait for the next challenge is about 30 minutes from Noon. The one-minute
                // range allows for time passing while the test runs.
                TimeSpan wait = gm.PlayerData.newSportsChallengeTime - Noon;
                Assert.InRange(wait.TotalMinutes, 30, 31);
                // A further goal after completion must neither add another star nor record the
                // challenge a second time.
                challenge.IncreaseConditionTypeBy(Mission.EndConditionType.FootballGoals, 1);
                Assert.Equal(stars + 1, gm.PlayerData.currentLeagueStars);
                Assert.Single(gm.PlayerData.completedDailyChallenges);

                // At 29 minutes the wait is not over, so the update keeps the player waiting.
                SetServerTime(gm, Noon.AddMinutes(29));
                gm.UpdateDailySportsChallenge(false);
                Assert.True(gm.PlayerData.waitingForNewLevel);

                gm.PlayerData.gamePhase = 5;
                // Past the 30-minute wait, and with gamePhase set to 5, the update ends the wait
                // and is expected to pick challenge 46.
                SetServerTime(gm, Noon.AddMinutes(31));
                gm.UpdateDailySportsChallenge(false);
                Assert.False(gm.PlayerData.waitingForNewLevel);
                Assert.Equal(46, gm.CurrentSportsMission.id);
            }
        }

        // Played on a device that writes decimals with a comma: the rival's car sizes still read as written.
        [Fact]
        public void ARedRivalAtTheCurrentStarsIsOfferedAndBeatingItMarksItDefeated()
        {
            // The thread's culture is saved and restored in finally, so de-DE, which writes
            // decimals with a comma, does not carry over into other tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var run = new GameRun())
                {
                    GameManager gm = Start(run);
                    // With gamePhase 3 and a rival at exactly the player's 12 stars, the update
                    // with true is expected to offer that rival.
                    gm.PlayerData.gamePhase = 3;
                    gm.PlayerData.currentLeagueStars = 12;
                    gm.PlayerData.redRivals = new[]
                    {
                        new RedRival { carId = 7, starAmount = 12, titleKey = "rival_title", descriptionKey = "rival_text" },
                    };

                    gm.UpdateDailySportsChallenge(true);
                    DailySportsChallenge challenge = gm.CurrentSportsMission;
                    Assert.True(challenge.isRedRivalChallenge);
                    Assert.Equal("rival_title", challenge.titleKey);
                    SingletonBase<SportsMissionManager>.Instance.SetupMissionParameters();
                    Assert.Equal(7, gm.matchSettings.p2Car);
                    // Assert.Equal on floats is exact here, so both scales must come out exactly
                    // as the literals 1.6 and 0.6.
                    Assert.Equal(1.6f, gm.matchSettings.p1Scale);
                    Assert.Equal(0.6f, gm.matchSettings.p2Scale);

                    // One flawless victory completes the rival challenge. The rival is marked
                    // defeated, gamePhase goes from 3 to 4, and the stars go from 12 to 15.
                    challenge.IncreaseConditionTypeBy(Mission.EndConditionType.FootballFlawlessVictory, 1);

                    Assert.True(gm.PlayerData.redRivals[0].defeated);
                    Assert.Equal(4, gm.PlayerData.gamePhase);
                    Assert.Equal(15, gm.PlayerData.currentLeagueStars);
                }
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void ARefreshOverAnOpenRivalChallengeTakesTheRivalBackAStar()
        {
            using (var run = new GameRun())
            {
                GameManager gm = Start(run);
                gm.PlayerData.gamePhase = 5;
                gm.PlayerData.currentLeagueStars = 12;
                gm.PlayerData.redRivals = new[] { new RedRival { carId = 7, starAmount = 12 } };
                gm.UpdateDailySportsChallenge(true);
                Assert.True(gm.CurrentSportsMission.isRedRivalChallenge);

                // Skipping an open rival challenge takes the rival from 12 stars down to 11. Pool
                // challenge 46 then becomes the current one.
                gm.SkipMission();

                Assert.Equal(11, gm.PlayerData.redRivals[0].starAmount);
                Assert.Equal(46, gm.CurrentSportsMission.id);
            }
        }

        /// <summary>
        /// The three rows give 25, 30 and 35 seconds at 0, 30 and 60 stars. Every row expects level
        /// 303 and a match length of 1.
        /// </summary>
        [Theory]
        [InlineData(0, 25f)]
        [InlineData(30, 30f)]
        [InlineData(60, 35f)]
        public void HigherLeaguesGetMoreTime(int stars, float timer)
        {
            using (var run = new GameRun())
            {
                GameManager gm = Start(run);
                gm.PlayerData.gamePhase = 5;
                gm.PlayerData.currentLeagueStars = stars;
                // The pool is reloaded after the stars are set and before the update picks from
                // it.
                SingletonBase<SportsMissionManager>.Instance.ReloadMissionPool();

                gm.UpdateDailySportsChallenge(true);
                SingletonBase<SportsMissionManager>.Instance.SetupMissionParameters();

                Assert.Equal(timer, gm.matchSettings.timer);
                Assert.Equal(303, gm.matchSettings.level);
                Assert.Equal(1, gm.matchLength);
            }
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return SportsMatchTests.Child(parent, name, components);
        }

        [Fact]
        public void ThePanelShowsTheChallengeThenCountsDownToTheNext()
        {
            using (var run = new GameRun())
            {
                GameManager gm = Start(run);
                gm.UpdateDailySportsChallenge(false);
                // The panel stays inactive while its fields are wired. Activation then fills the
                // mission details from the current challenge.
                var go = new GameObject("DailyChallengeSports", typeof(Animator));
                go.SetActive(false);
                var ui = go.AddComponent<DailyChallengeSportsUI>();
                ui.missionDetails = Child(go, "MissionDetails");
                ui.waitDetails = Child(go, "WaitDetails");
                ui.missionDescription = Child(ui.missionDetails, "Title", typeof(Text), typeof(LocalizedLabel));
                ui.missionDescriptionLong = Child(ui.missionDetails, "Description", typeof(Text), typeof(LocalizedLabel));
                ui.coinRewardAmount = Child(ui.missionDetails, "Coins", typeof(Text));
                ui.CoinIcon = Child(ui.missionDetails, "CoinIcon", typeof(Image)).GetComponent<Image>();
                ui.missionWaitingText = Child(ui.waitDetails, "WaitText", typeof(Text), typeof(LocalizedLabel));
                ui.missionWaitingTime = Child(ui.waitDetails, "WaitTime", typeof(Text));

                go.SetActive(true);
                Assert.True(ui.missionDetails.activeSelf);
                Assert.False(ui.waitDetails.activeSelf);
                Assert.Equal("blue_vs_red", ui.missionDescription.GetComponent<LocalizedLabel>().localizationKey);
                // The reward label is the coin amount followed by " X".
                Assert.Equal("20 X", ui.coinRewardAmount.GetComponent<Text>().text);

                // Three goals complete the challenge. UpdateChallengeDetails and one frame then
                // swap the mission details for the wait details.
                gm.CurrentSportsMission.IncreaseConditionTypeBy(Mission.EndConditionType.FootballGoals, 3);
                ui.UpdateChallengeDetails();
                run.Frames(1);

                Assert.True(ui.waitDetails.activeSelf);
                Assert.False(ui.missionDetails.activeSelf);
                // The wait is shown as hh:mm:ss. The pattern accepts 00:30:00 or any time within
                // the last ten seconds before it, to allow for time passing during the test.
                Assert.Matches("^00:(29:5\\d|30:00)$", ui.missionWaitingTime.GetComponent<Text>().text);
            }
        }

        [Fact]
        public void ThePopupTellsTheGoalThenTheCompletionAndTheWait()
        {
            using (var run = new GameRun())
            {
                GameManager gm = Start(run);
                // With gamePhase 5 the first challenge is expected to be the collect-items one
                // titled go_fast, worth 35 coins.
                gm.PlayerData.gamePhase = 5;
                gm.UpdateDailySportsChallenge(false);
                var go = new GameObject("DailyChallengePopUp", typeof(Animator));
                go.SetActive(false);
                var popup = go.AddComponent<DailyChallengePopUpScript>();
                popup.animator = go.GetComponent<Animator>();
                popup.text = Child(go, "Text", typeof(Text), typeof(LocalizedLabel)).GetComponent<LocalizedLabel>();
                popup.completedText = Child(go, "Completed", typeof(Text), typeof(LocalizedLabel)).GetComponent<LocalizedLabel>();
                popup.details = Child(go, "Details");
                GameObject time = Child(popup.details, "Time"), reward = Child(popup.details, "Reward");
                popup.challengeDetailsTimeText = Child(time, "TimeText", typeof(Text), typeof(LocalizedLabel));
                popup.challengeDetailsTime = Child(time, "TimeValue", typeof(Text));
                popup.challengeDetailsReward = Child(reward, "RewardValue", typeof(Text));
                popup.challengeDetailsTitle = Child(popup.details, "Title", typeof(Text), typeof(LocalizedLabel));
                popup.challengeDetailsStatus = Child(popup.details, "Status", typeof(Text), typeof(LocalizedLabel));
                popup.CoinIcon = Child(reward, "CoinIcon", typeof(Image)).GetComponent<Image>();
                go.SetActive(true);
                run.Frames(1);

                Assert.Equal("go_fast", popup.challengeDetailsTitle.GetComponent<LocalizedLabel>().localizationKey);
                Assert.Equal("collect_x_trophies", popup.challengeDetailsStatus.GetComponent<LocalizedLabel>().localizationKey);
                Assert.Equal("35 X", popup.challengeDetailsReward.GetComponent<Text>().text);
                // Before completion the time row is hidden and the reward row is shown.
                Assert.False(time.activeSelf);

                // Ten collected items complete the challenge. ShowCompleted and
                // UpdateChallengeDetails then show the completed text and the countdown to the
                // next challenge, and hide the reward.
                gm.CurrentSportsMission.IncreaseConditionTypeBy(Mission.EndConditionType.CollectItems, 10);
                popup.ShowCompleted();
                popup.UpdateChallengeDetails();
                run.Frames(1);

                Assert.Equal("go_fast", popup.text.localizationKey);
                Assert.True(popup.completedText.gameObject.activeSelf);
                Assert.True(time.activeSelf);
                Assert.False(reward.activeSelf);
                Assert.Matches("^00:(29:5\\d|30:00)$", popup.challengeDetailsTime.GetComponent<Text>().text);
            }
        }
    }
}
