/*
 * Runs the game's social features in a running game where sign-in is refused, and checks that each
 * screen keeps its logged-out look and that no coins, tickets, sent gifts or achievement reports
 * are credited. Screens are built by hand: UI children are made under an inactive object and put
 * into the component's public fields, and only then is the object activated so the component wakes
 * with them in place. Each GameRun is disposed at the end of its test, and the objects made inside
 * it are destroyed before that. The score coding is also checked on its own, with worked numbers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Social sign-in (Facebook), achievements and leaderboards against their stand-ins, where sign-in is refused.</summary>
    public class SocialTests
    {
        /// <summary>
        /// Counts log lines that contain the text, so a line that holds it twice still counts once.
        /// </summary>
        static int Count(string log, string line) { return log.Split('\n').Count(l => l.Contains(line)); }

        /// <summary>
        /// Makes a child with a RectTransform and the UI component T, so the hand-built screens get
        /// real UI parts in the fields they read.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(T));
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        [Fact]
        public void TheLoginButtonsLoginIsRefusedItsLabelStaysLogInAndTheLoginIsReportedOnce()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var go = new GameObject("Login");
                // A component added to an inactive object does not wake until the object is
                // activated, so its fields are set here before its Awake and OnEnable run.
                go.SetActive(false);
                var button = go.AddComponent<FacebookLoginButton>();
                button.text = Child<Text>(go, "Text");
                go.SetActive(true);
                // The label is compared with the localized string, not a fixed text, so the check
                // follows whatever language LocalizationManager has loaded.
                string logIn = LocalizationManager.Instance.GetString("log_in");
                Assert.Equal(logIn, button.text.text);

                string log = GameRun.Log(() =>
                {
                    // Two clicks with two frames after each. Once both are refused, the manager
                    // reports not logged in and cancelled, the label is unchanged, and the popup
                    // line appears only once for both clicks.
                    button.OnClickLogin();
                    run.Frames(2);
                    button.OnClickLogin();
                    run.Frames(2);
                });

                Assert.False(FacebookManager.Instance.isLoggedIn);
                Assert.True(FacebookManager.Instance.loginCancelled);
                Assert.Equal(logIn, button.text.text);
                Assert.Equal(1, Count(log, "Facebook:Login:Popup:None"));
                Object.DestroyImmediate(go);
            }
        }

        [Fact]
        public void TheSecondLoginButtonKeepsItsLogInLookWhenTheLoginIsRefused()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // The Button sits on the root object because the test later reads its interactable
                // state.
                var go = new GameObject("Login", typeof(Button));
                go.SetActive(false);
                var button = go.AddComponent<FacebookLoginButtonV2>();
                button.text = Child<Text>(go, "Text");
                button.avatar = Child<Image>(go, "Avatar");
                button.SmallButton = Child(go, "Small");
                button.BigButton = Child(go, "Big");
                go.SetActive(true);

                button.OnClickLogin();
                run.Frames(2);

                Assert.True(FacebookManager.Instance.loginCancelled);
                // A refused login leaves the big button shown, the small one hidden and the button
                // still interactable.
                Assert.True(button.BigButton.activeSelf);
                Assert.False(button.SmallButton.activeSelf);
                Assert.True(go.GetComponent<Button>().interactable);
                Assert.Equal(LocalizationManager.Instance.GetString("log_in"), button.text.text);
                Object.DestroyImmediate(go);
            }
        }

        [Fact]
        public void TheSeasonEndShareOffersTheLoginAndClosesWithoutRewardsWhenItIsRefused()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var go = new GameObject("SeasonEnd");
                go.SetActive(false);
                var popup = go.AddComponent<SeasonEndFacebookScript>();
                popup.Login = Child(go, "Login");
                popup.LoginTitle = Child<Text>(go, "LoginTitle");
                popup.LoginDesc = Child<Text>(go, "LoginDesc");
                popup.Rewards = Child(go, "Rewards");
                popup.RewardsTitle = Child<Text>(go, "RewardsTitle");
                popup.LoadingButton = Child<Button>(go, "Loading");
                popup.OkButton = Child<Button>(go, "Ok");
                popup.FriendList = Child(go, "Friends");
                popup.FriendTemplate = Child(go, "Friend");
                popup.FriendTemplate.AddComponent<FacebookFriendReward>();
                popup.FriendTemplate.SetActive(false);
                go.SetActive(true);
                Assert.True(popup.Login.activeSelf);
                Assert.False(popup.Rewards.activeSelf);
                int coins = run.Game.PlayerData.coins;

                popup.OnClickFacebook();
                run.Frames(1);

                // One frame after the click, the popup's object has been destroyed. Unity's ==
                // gives true for a destroyed object, which is why go == null is checked and not
                // Assert.Null.
                Assert.True(go == null);
                Assert.Equal(coins, run.Game.PlayerData.coins);
            }
        }

        // What a friend's box on the ladder does with its send button (the box itself needs the ladder's
        // art): the ticket goes as an app request, which is refused.
        [Fact]
        public void ARefusedGiftIsReportedAsNotSentAndIsNotCounted()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                bool? sent = null;

                // The result callback has already run when SendTicket returns, since sent is
                // checked with no frame in between.
                FacebookManager.Instance.SendTicket("1234", result => sent = result);

                Assert.False(sent);
                Assert.Equal(0, run.Game.PlayerData.TicketsSent);
                Assert.Empty(run.Game.PlayerData.newTicketsSent);
                // The refused friend stays eligible, so a failed send does not use up the ticket
                // for that friend.
                Assert.True(FacebookManager.Instance.CanSendTicket("1234"));
            }
        }

        [Fact]
        public void TheGiftPanelClosesItselfAndCreditsNothingWhenNoGiftIsPending()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var go = new GameObject("Gifts");
                go.SetActive(false);
                var panel = go.AddComponent<FacebookGiftGainedScript>();
                panel.FriendList = Child(go, "List");
                panel.FriendTemplate = Child(go, "Sender");
                panel.FriendTemplate.AddComponent<FacebookGiftSender>();
                int tickets = run.Game.PlayerData.tickets;

                // Activating the panel with no gift pending makes it deactivate itself at once,
                // adding no sender to the list and leaving the tickets unchanged.
                go.SetActive(true);

                Assert.False(go.activeSelf);
                Assert.Equal(0, panel.FriendList.transform.childCount);
                Assert.Equal(tickets, run.Game.PlayerData.tickets);
                Object.DestroyImmediate(go);
            }
        }

        // The Facebook test menu: its buttons code and decode the friends' scores and ask for an invite link.
        [Fact]
        public void TheFacebookTestMenuCodesAndDecodesScoresAndShowsTheRefusedInviteLink()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var go = new GameObject("FacebookMenu");
                go.SetActive(false);
                var menu = go.AddComponent<TestingMenuButtonsFacebook>();
                // Every public Button field gets a child button with a Text label, which is where
                // the login button's status is read from later; every InputField field gets its
                // own child.
                foreach (var field in typeof(TestingMenuButtonsFacebook).GetFields().Where(f => f.FieldType == typeof(Button)))
                {
                    var button = Child<Button>(go, field.Name);
                    Child<Text>(button.gameObject, "Label");
                    field.SetValue(menu, button);
                }
                foreach (var field in typeof(TestingMenuButtonsFacebook).GetFields().Where(f => f.FieldType == typeof(InputField)))
                    field.SetValue(menu, Child<InputField>(go, field.Name));
                menu.FriendInviteText = Child<Text>(go, "InviteText");
                go.SetActive(true);
                run.Frames(1);

                menu.InputSeason.text = "32";
                menu.InputStars.text = "7";
                menu.InputRank.text = "4";
                menu.Code.onClick.Invoke();
                // 32, 7 and 4 are coded as 1, then 032, then 007, then 4.
                Assert.Equal("10320074", menu.Output.text);
                menu.Input.text = "10050123";
                menu.Decode.onClick.Invoke();
                // 10050123 splits into 1, 005, 012 and 3, shown as "5, 12, 3".
                Assert.Equal("5, 12, 3", menu.Output.text);
                menu.InviteFriends.onClick.Invoke();
                Assert.Contains("not available", menu.FriendInviteText.text);
                menu.FacebookLogin.onClick.Invoke();
                menu.FacebookTicket.onClick.Invoke();
                run.Frames(1);
                // With login refused, the login button's label reads status False and the ticket
                // button sends nothing.
                Assert.Equal("Facebook Login:\nStatus: False", menu.FacebookLogin.GetComponentInChildren<Text>().text);
                Assert.Equal(0, run.Game.PlayerData.TicketsSent);
                Object.DestroyImmediate(go);
            }
        }

        // A friend's score is coded as 1, the season and the stars in three digits each, and the last rank.
        [Theory]
        [InlineData(32, 0, 4, 10320004, "32,0,4")]
        [InlineData(1032, 5, 1, 10330051, "33,5,1")]           // seasons past 999 wrap
        [InlineData(7, 1500, 6, 10079996, "7,999,6")]          // stars are capped at 999
        [InlineData(7, 20, 12, 100702012, null)]               // a two-digit rank does not decode
        public void AFriendsScoreIsCodedAndDecoded(int season, int stars, int rank, int coded, string decoded)
        {
            // The coding is checked on a bare FacebookManager, with no running game.
            var go = new GameObject("Facebook");
            var facebook = go.AddComponent<FacebookManager>();

            Assert.Equal(coded, facebook.CodeStars(season, stars, rank));
            // In the last case 100702012 is 1, 007, 020 and the two digits 12, nine digits in all,
            // which DecodeStars answers with null. The capped case decodes to 999, not the 1500
            // that went in.
            int[] back = facebook.DecodeStars(coded);
            Assert.Equal(decoded, back == null ? null : string.Join(",", back));
            EngineLoop.RunFrames(0);
        }

        [Fact]
        public void AchievementsAreNotReportedWhileThePlatformRefusesTheSignIn()
        {
            // AchievementManager is made with new, outside a running game; its log must show the
            // failed sign-in and no report for either the completion or the value set.
            var achievements = new AchievementManager();
            string log = GameRun.Log(() =>
            {
                achievements.Initialize();
                achievements.CompleteAchievementType(AchievementManager.AchievementType.WinSoccerGames, 10);
                achievements.SetAchievementValue(AchievementManager.AchievementType.WinSoccerGames, 10);
            });

            Assert.Contains("Social auth failed", log);
            Assert.DoesNotContain("Report achievement", log);
        }

        [Fact]
        public void TheLeaderboardShownIsTodaysKingOfTheHillBoard()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                LeaderboardManager leaderboard = run.Game.GetLeaderBoard;
                // The board shown is the Android id of the current challenge from
                // kothChallengeManager, and that id must not be empty.
                Assert.Equal(run.Game.kothChallengeManager.GetKothChallenge().leaderboardIdAndroid, leaderboard.leaderboardToShow);
                Assert.NotEmpty(leaderboard.leaderboardToShow);
                // Nothing is asserted after this call: showing the board and running a frame need
                // only finish without an exception, which xUnit would report as a failure.
                leaderboard.ShowLeaderboard();
                run.Frames(1);
            }
        }
    }
}
