/*
 * Checks DailyReward's streak rules and its popup against a server time written straight into
 * PlayerData. TryGetDailyRewardPopup is the single entry point. When a reward is due, it fills and
 * returns the popup it was given and updates consecutiveDays, previousRewardDate and
 * nextRewardTime; otherwise it returns null. The coins themselves are paid only when the returned
 * popup is active and runs its frames. The tests that expect a reward call run.Restart first, and
 * the test that skips it expects none.
 */
using System;
using System.Linq;
using Serializer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The daily reward: the streak of days, the next reward's time, the popup that pays it.</summary>
    public class DailyRewardTests
    {
        /// <summary>
        /// An afternoon rather than midnight. This shows that the next reward time is the start of
        /// the following day, not now plus 24 hours.
        /// </summary>
        static readonly DateTime Afternoon = new DateTime(2025, 3, 5, 14, 0, 0);

        // The network time the TimeManager keeps, as a poll would have left it.
        static void SetServerTime(GameManager gm, DateTime now)
        {
            // The network time is paired with the processor tick taken at the same moment. Masking
            // with int.MaxValue keeps the tick non-negative, because Environment.TickCount wraps
            // to negative values after about 24.9 days of uptime.
            gm.PlayerData.networkDateTimeReference = now;
            gm.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return SportsMatchTests.Child(parent, name, components);
        }

        static GameObject Days(GameObject popup, string name)
        {
            // Each panel holds five days, each with three images and two labels that the popup
            // looks up by name. Label below reads DayN/RewardLabel relative to the first panel.
            GameObject panel = Child(popup, name, typeof(RectTransform), typeof(Animator));
            for (int i = 1; i <= 5; i++)
            {
                GameObject day = Child(panel, "Day" + i, typeof(RectTransform));
                foreach (string image in new[] { "BaseImage", "Glow", "CheckMark" }) Child(day, image, typeof(Image));
                Child(day, "DayLabel", typeof(Text));
                Child(day, "RewardLabel", typeof(Text));
            }
            return panel;
        }

        // The popup as its prefab holds it.
        static DailyRewardPopup Popup()
        {
            var go = new GameObject("DailyRewardPopup", typeof(RectTransform));
            // The popup stays inactive while its references are assigned; the first test activates
            // it only once the reward has been granted.
            go.SetActive(false);
            var popup = go.AddComponent<DailyRewardPopup>();
            popup.closeButton = Child(go, "Close");
            popup.spinButton = Child(go, "Spin");
            popup.exclamationBubble = Child(go, "Bubble", typeof(Animator));
            popup.timeUntilRewardObj = Child(go, "TimeUntilReward");
            Child(popup.timeUntilRewardObj, "Label", typeof(Text));
            popup.firstSetOfDaysPanel = Days(go, "FirstDays");
            popup.nextSetOfDaysPanel = Days(go, "NextDays");
            popup.nextSetOfDaysAnimatedPanel = Days(go, "NextDaysAnimated");
            // There is one spin light and one sparkle for each of the five days. The first test
            // expects light 0 to be lit on the first day of a streak.
            popup.spinLights = Enumerable.Range(0, 5).Select(i => Child(go, "SpinLight" + i)).ToArray();
            popup.sparkles = Enumerable.Range(0, 5).Select(i => Child(go, "Sparkle" + i, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
            popup.flyingCoinsParticleSystemObj = Child(go, "FlyingCoins", typeof(ParticleSystem));
            return popup;
        }

        static string Label(DailyRewardPopup popup, int day, string label)
        {
            return popup.firstSetOfDaysPanel.transform.Find("Day" + day + "/" + label).GetComponent<Text>().text;
        }

        [Fact]
        public void TheFirstRewardOfTheDayIsShownAndPaid()
        {
            using (var run = new GameRun())
            {
                run.Restart();
                GameManager gm = run.Game;
                SetServerTime(gm, Afternoon);
                var reward = new DailyReward();
                DailyRewardPopup popup = Popup();
                int coins = gm.PlayerData.coins;

                // The same popup comes back when a reward is due. On a first reward the streak
                // becomes 1 and the next reward time is the start of the day after the fixed
                // afternoon.
                Assert.Same(popup, reward.TryGetDailyRewardPopup(popup));
                Assert.Equal(1, reward.consecutiveDays);
                Assert.Equal(Afternoon.Date.AddDays(1), reward.nextRewardTime);
                // The day rewards rise by 50 from 100, and the fifth day is shown as a question
                // mark.
                Assert.Equal(new[] { "100", "150", "200", "250", "?" }, Enumerable.Range(1, 5).Select(d => Label(popup, d, "RewardLabel")));
                Assert.True(popup.spinLights[0].activeSelf);

                // Activating the popup and running 45 frames lets its own sequence pay the first
                // day's 100 coins.
                popup.gameObject.SetActive(true);
                run.Frames(45);

                Assert.Equal(coins + 100, gm.PlayerData.coins);
                // Straight after paying, a fresh popup is refused, so no second reward is granted
                // on the same day.
                Assert.Null(reward.TryGetDailyRewardPopup(Popup()));
            }
        }

        /// <summary>
        /// Both rows start from a streak of 2 with the last reward on the fixed day. One day later
        /// the streak becomes 3, and two days later it restarts at 1. In both cases
        /// previousRewardDate moves to the new day's date.
        /// </summary>
        [Theory]
        [InlineData(1, 3)]  // the day after the last reward: the streak goes on
        [InlineData(2, 1)]  // a day missed: the streak starts again
        public void TheStreakGoesOnOnlyFromDayToDay(int daysLater, int streak)
        {
            using (var run = new GameRun())
            {
                run.Restart();
                GameManager gm = run.Game;
                var reward = new DailyReward { consecutiveDays = 2, previousRewardDate = Afternoon.Date, nextRewardTime = Afternoon.Date.AddDays(1) };
                SetServerTime(gm, Afternoon.AddDays(daysLater));

                DailyRewardPopup popup = reward.TryGetDailyRewardPopup(Popup());

                Assert.NotNull(popup);
                Assert.Equal(streak, reward.consecutiveDays);
                Assert.Equal(Afternoon.Date.AddDays(daysLater), reward.previousRewardDate);
            }
        }

        [Fact]
        public void NoRewardOnTheFirstRun()
        {
            using (var run = new GameRun())
            {
                // Unlike the other tests this one skips run.Restart. It expects no popup and a
                // streak left at 0.
                SetServerTime(run.Game, Afternoon);
                var reward = new DailyReward();
                Assert.Null(reward.TryGetDailyRewardPopup(Popup()));
                Assert.Equal(0, reward.consecutiveDays);
            }
        }
    }
}
