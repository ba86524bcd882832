/*
 * Drives the daily challenge through the game's statistics. A template built with
 * ChallengeWithAction is turned into a playable copy by instantiatedChallenge and stored on
 * PlayerData. Each later increment of HelmetSmashed or Headshots is expected to update that copy,
 * read back through gm.CurrentDailyChallenge. Match sets the level before any progress is counted,
 * because the theory shows progress only counts in the required arena. The popup built by Ui reads
 * the same copy, so its labels are checked after each step of progress without any explicit
 * refresh.
 */
using System;
using Serializer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The daily challenge: a template deep-copied by its action, progressed by the statistics, completed.</summary>
    public class DailyChallengeTests
    {
        // A template as a catalogue writes it: fixed fields now, the conditions and reward on the copy.
        static DailyChallenge Template(int arena)
        {
            // The outer action sets fields on the template itself. The inner instantiationAction
            // is only stored here and runs on the copy, which is why the first test expects the
            // template's endConditions to stay null.
            return DailyChallenge.ChallengeWithAction(c =>
            {
                c.descriptionKey = "smash_x_helmets";
                c.descriptionReplaceStrings = new[] { "3" };
                c.requirement = 3;
                c.requiredArenaID = arena;
                c.instantiationAction = d =>
                {
                    // The first condition, flagged true, counts helmet smashes up to 3. The
                    // second, flagged false, needs one headshot, and the theory expects meeting it
                    // to wipe the progress made so far.
                    d.endConditions = new[]
                    {
                        new Mission.EndCondition(true, Mission.EndConditionType.SmashHelmets, 3),
                        new Mission.EndCondition(false, Mission.EndConditionType.HeadShots, 1),
                    };
                    // These 50 coins are what the first test expects twice: shown on the popup's
                    // prize label, and added to PlayerData.coins exactly once, on completion.
                    d.rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 50) };
                };
            });
        }

        // The match the challenge is played in: one player against the CPU in arena 116.
        static void Match(GameManager gm)
        {
            // The level set here is compared with the template's requiredArenaID. The theory
            // expects progress only when the two are equal.
            gm.matchSettings = new GameManager.MatchSettings { p2AIOn = true, level = 116 };
            gm.currentMission = null;
        }

        static T Label<T>(string name) where T : Component
        {
            // The object is always created with a Text. Label<Text> therefore returns that Text,
            // and any other T is added beside it. This is why the countdown check can read a
            // LocalizedLabel's text through GetComponent<Text>.
            var go = new GameObject(name, typeof(Text));
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static DailyChallengeUI Ui()
        {
            var go = new GameObject("DailyChallengePopUp", typeof(Animator));
            // The object stays inactive while the references are assigned. The component's
            // activation callbacks, which run when it is activated below, then find every field
            // set.
            go.SetActive(false);
            var ui = go.AddComponent<DailyChallengeUI>();
            ui.popUpAnimator = go.GetComponent<Animator>();
            ui.progressText = Label<Text>("Progress");
            ui.challengeTitleText = Label<LocalizedLabel>("Title");
            ui.challengeNameText = Label<LocalizedLabel>("Name");
            ui.challengeDescriptionText = Label<LocalizedLabel>("Description");
            ui.prizeText = Label<Text>("Prize");
            ui.prizeImage = new GameObject("PrizeImage");
            go.SetActive(true);
            return ui;
        }

        [Fact]
        public void SmashingTheRequiredHelmetsCompletesTheChallengeOnceAndPaysItsReward()
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                Match(gm);
                DailyChallengeUI ui = Ui();
                // One frame runs so the popup has started before the challenge is assigned.
                run.Frames(1);
                DailyChallenge template = Template(0);
                // The player holds the instantiated copy, not the template. The template is kept
                // only to check afterwards that it was left without conditions.
                gm.PlayerData.dailyChallenge = template.instantiatedChallenge();
                int coins = gm.PlayerData.coins;

                // One smash of the three required, so the popup should read 1/3.
                gm.PlayerData.statistics.HelmetSmashed++;
                ui.ShowDailyChallengePopUp();
                Assert.Equal("1/3", ui.progressText.text);
                Assert.Equal("50", ui.prizeText.text);
                Assert.Equal("daily_challenge", ui.challengeTitleText.localizationKey);

                // Two more smashes reach the requirement of 3. Completion pays the 50 coins,
                // records the challenge in completedDailyChallenges, and switches the popup's
                // title and progress.
                gm.PlayerData.statistics.HelmetSmashed++;
                gm.PlayerData.statistics.HelmetSmashed++;
                Assert.True(gm.CurrentDailyChallenge.completed);
                Assert.Equal(coins + 50, gm.PlayerData.coins);
                Assert.Equal(new[] { "smash_x_helmets%0%0%0" }, gm.PlayerData.completedDailyChallenges);
                Assert.Equal("daily_challenge_complete", ui.challengeTitleText.localizationKey);
                Assert.Equal("3/3", ui.progressText.text);

                // A fourth smash after completion must change nothing: coins and
                // DailyChallengesCompleted stay as they were, so completion happens only once.
                gm.PlayerData.statistics.HelmetSmashed++;
                Assert.Equal(coins + 50, gm.PlayerData.coins);
                Assert.Equal(1, gm.PlayerData.statistics.DailyChallengesCompleted);
                Assert.Null(template.endConditions);
                Assert.Null(gm.CurrentDailyChallenge.instantiationAction);

                // Shown again once its time is up: the countdown to the next challenge stops at zero.
                gm.CurrentDailyChallenge.deadline = gm.GetServerOrDeviceTime().AddSeconds(-1);
                ui.ShowDailyChallengePopUp();
                // Seventy frames let the popup refresh its countdown after the deadline was moved
                // one second into the past.
                run.Frames(70);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetFormattedString("new_daily_challenge_in", "00:00:00"), ui.challengeDescriptionText.GetComponent<Text>().text);
            }
        }

        /// <summary>
        /// Each row smashes two helmets and may add a headshot. Status and the goal's
        /// amountComplete must both equal the expected value. No row completes the challenge, since
        /// two is below the requirement of 3.
        /// </summary>
        [Theory]
        [InlineData(116, false, 2)]   // the right arena: progress counts
        [InlineData(51, false, 0)]    // another arena than the one required: nothing counts
        [InlineData(116, true, 0)]    // a loss condition met before the goal: progress is wiped
        public void ProgressCountsOnlyInTheRequiredMatchAndALossWipesIt(int arena, bool headShot, int status)
        {
            using (var run = new GameRun())
            {
                GameManager gm = run.Game;
                Match(gm);
                // Template(arena) sets the required arena while Match always plays level 116, so
                // only the rows with 116 can count progress.
                gm.PlayerData.dailyChallenge = Template(arena).instantiatedChallenge();

                gm.PlayerData.statistics.HelmetSmashed++;
                gm.PlayerData.statistics.HelmetSmashed++;
                // The headshot comes after both smashes, so the wipe in the third row clears
                // progress already made.
                if (headShot) gm.PlayerData.statistics.Headshots++;

                Assert.Equal(status, gm.CurrentDailyChallenge.status);
                Assert.Equal(status, gm.CurrentDailyChallenge.endConditions[0].amountComplete);
                Assert.False(gm.CurrentDailyChallenge.completed);
            }
        }
    }
}
