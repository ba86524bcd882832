/*
 * Checks mission pools and missions from the menu to the match: picking, unlocking and entering a
 * pool on its ring, how a match scene counts its events into the current mission's end conditions,
 * rewards, the testing menu's buttons, and the mission screen's skip button. Each test builds its
 * scene objects by hand inside its own GameRun and reaches the game manager and save through
 * run.Game. The helpers shape objects the way the scenes would hold them. The game object trees
 * are made first and the menu or scene calls come after, often with frames run between them so the
 * components wake in order.
 */
using Serializer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MissionTests
    {
        /// <summary>
        /// Passes straight through to SportsMatchTests.Child, so both test classes build child
        /// objects the same way.
        /// </summary>
        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            return SportsMatchTests.Child(parent, name, components);
        }

        /// <summary>
        /// A child named after its role with a Text added, for the labels that menus write into and
        /// the tests read back.
        /// </summary>
        static Text Label(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<Text>();
        }

        // What the menu scene holds besides the start-up objects: the game manager's match settings
        // (serialized in the scene) and the event system.
        static GameObject MenuScene(GameRun run)
        {
            // The null check keeps match settings that are already set, so a test that filled them
            // before calling this loses nothing.
            if (run.Game.matchSettings == null) run.Game.matchSettings = new GameManager.MatchSettings();
            // The canvas is returned bare so a test can add the MenuHandler and screens to it
            // later, at the point it needs them.
            var canvas = new GameObject("Canvas");
            Child(canvas, "EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            return canvas;
        }

        /// <summary>
        /// The unlock price matters when the pool is locked: the test below reads it back as the
        /// unlock button's text, so 300 shows as "300".
        /// </summary>
        static MissionPool Pool(MissionPoolType id, string nameKey, bool locked, int price)
        {
            return MissionPool.PoolWithAction(p =>
            {
                p.id = id;
                p.nameKey = nameKey;
                p.locked = locked;
                p.unlockPrice = price;
                p.musicFile = "pool_music";
            });
        }

        // A flawless win, as the superstar stadium builds it: win a game, lose no round.
        static Mission Flawless(bool resetOnFail)
        {
            // Active is set because an inactive mission counts nothing, as the kills test shows.
            return Mission.MissionWithAction(m =>
            {
                m.active = true;
                m.missionName = "mission_test";
                m.resetOnFail = resetOnFail;
                // Only the second condition, flagged false, is the one whose progress makes the
                // mission fail in the theory below.
                m.endConditions = new[]
                {
                    new Mission.EndCondition(true, Mission.EndConditionType.WinGames, 1),
                    new Mission.EndCondition(false, Mission.EndConditionType.LoseRounds, 1),
                };
                m.rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 100) };
            });
        }

        [Fact]
        public void APoolIsPickedOnTheRingUnlockedAndEntered()
        {
            using (var run = new GameRun())
            {
                // One frame runs before any menu object exists, so the run is already going when
                // the menu and ring are built.
                run.Frames(1);
                GameObject canvas = MenuScene(run);
                GameObject menuObj = Child(canvas, "MissionPoolMenu");
                var menu = menuObj.AddComponent<MissionPoolMenu>();
                menu.titleText = Label(menuObj, "Title");
                menu.coinText = Label(menuObj, "Coins");
                menu.unlockPriceLabel = Label(menuObj, "Price");
                menu.unlockButtonPriceLabel = Label(menuObj, "ButtonPrice");
                menu.playButton = Child(menuObj, "Play").AddComponent<Button>();
                menu.unlockButton = Child(menuObj, "Unlock").AddComponent<Button>();
                menu.lockedInfo = Child(menuObj, "LockedInfo");

                var card = new GameObject("PoolCard");
                var cardItem = card.AddComponent<MissionPoolItem>();
                cardItem.nameLabel = Label(card, "Name");
                cardItem.lockedOverlay = Child(card, "Lock");
                // The card is kept inactive and given to the ring as its item prefab; the cards
                // checked later come from the ring, not from this object.
                card.SetActive(false);

                var ring = Child(menuObj, "Ring", typeof(RectTransform)).AddComponent<MissionPoolRingView>();
                ring.scrollViewItemPrefab = card;
                MissionPool open = Pool(MissionPoolType.Classic, "pool_open", false, 0);
                MissionPool locked = Pool(MissionPoolType.Aliens, "pool_locked", true, 300);
                // The order sets the ring indices: the open pool is at 0 and the locked pool at 1,
                // which is why the locked card is fetched with index 1.
                ring.pools.Add(open);
                ring.pools.Add(locked);
                menu.ringView = ring;

                // This frame lets the ring and menu start, so the ring settles on its first pool
                // and the menu shows the play button for it.
                run.Frames(1);
                Assert.Same(open, ring.CurrentPool);
                Assert.True(menu.playButton.gameObject.activeSelf);
                Assert.False(menu.unlockButton.gameObject.activeSelf);

                // A swipe of one slot to the left, then the ring snaps to the locked pool.
                ring.TouchBegan(0, Vector2.zero);
                // A drag of -200 along x is enough for one slot to the left; the frame between
                // move and end lets the ring follow the drag.
                ring.TouchMoved(0, new Vector2(-200f, 0f));
                run.Frames(1);
                ring.TouchEnded(0, new Vector2(-200f, 0f));
                // Thirty frames give the snap time to settle on the locked pool before its buttons
                // and labels are checked.
                run.Frames(30);
                Assert.Same(locked, ring.CurrentPool);
                Assert.False(menu.playButton.gameObject.activeSelf);
                Assert.True(menu.unlockButton.gameObject.activeSelf);
                Assert.True(menu.lockedInfo.activeSelf);
                Assert.Equal("300", menu.unlockButtonPriceLabel.text);
                MissionPoolItem lockedCard = ring.ObjectAtIndex(1, false).GetComponent<MissionPoolItem>();
                Assert.True(lockedCard.lockedOverlay.activeSelf);

                // After unlocking, the pool's lockOpened flag, its card's overlay and the menu's
                // buttons all agree right away, with no frame in between.
                menu.UnlockSelectedMissionPool();
                Assert.True(locked.lockOpened);
                Assert.False(lockedCard.lockedOverlay.activeSelf);
                Assert.True(menu.playButton.gameObject.activeSelf);
                Assert.False(menu.unlockButton.gameObject.activeSelf);

                // Entering: the menus' handler on its first screen and the demo game behind them, as
                // the menu scene holds them.
                var handler = canvas.AddComponent<MenuHandler>();
                GameObject main = Child(canvas, "Main");
                // WillEnterMenu is called on the main screen by hand so the handler has a current
                // screen to leave when the pool is entered.
                main.AddComponent<MenuScreenBase>().WillEnterMenu();
                handler.mainMenuObj = main;
                handler.Sidebar = Child(canvas, "Sidebar", typeof(Animator));
                GameObject missions = Child(canvas, "Missions");
                // The mission screen starts inactive, so the activeSelf check after entering shows
                // that the handler took it in.
                missions.SetActive(false);
                missions.AddComponent<MenuScreenBase>();
                handler.missionSelectionMenuObj = missions;
                var background = new GameObject("Background").AddComponent<BackgroundScene>();
                // The background level and the match level are both 4, so the check after entering
                // shows the level is left as it was.
                background.bgLevelID = 4;
                run.Game.matchSettings.level = 4;

                menu.EnterSelectedMissionPool();

                Assert.Same(locked, run.Game.CurrentMissionPool);
                Assert.True(missions.activeSelf);
                Assert.Equal(4, run.Game.matchSettings.level);
            }
        }

        // The match scene's scene manager as its loader makes it for a football match (the round is
        // not started).
        static BaseScene FootballMatchScene(GameRun run)
        {
            // Football is set before the Loader exists; the scene manager is looked up right after
            // the Loader is made, so the Loader must create it at once.
            run.Game.matchSettings.gameMode = Utils.GameMode.Football;
            new GameObject("Loader", typeof(Loader));
            return GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        }

        [Theory]
        [InlineData(false, false, true, false)]  // the game is won without losing a round: completed
        [InlineData(true, false, false, true)]   // a round lost first: failed, and the later win does not complete it
        [InlineData(true, true, true, false)]    // resetOnFail: the lost round wipes the progress, so the win completes it
        public void ASceneCountsTheActiveMissionsEndConditions(bool loseARound, bool resetOnFail, bool completed, bool failed)
        {
            using (var run = new GameRun())
            {
                Mission mission = Flawless(resetOnFail);
                run.Game.currentMission = mission;
                var scene = FootballMatchScene(run);

                // The lost round comes before the win, so the win is counted against a mission
                // that has already failed or, with resetOnFail, was just reset.
                if (loseARound) scene.IncreaseMissionEndCondition(Mission.EndConditionType.LoseRounds, 1);
                // WinRounds matches none of the mission's two conditions; it is sent as the scene
                // would send it during the match.
                scene.IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);
                scene.IncreaseMissionEndCondition(Mission.EndConditionType.WinGames, 1);

                Assert.Equal(completed, mission.completed);
                Assert.Equal(failed, mission.Failed());
                // With resetOnFail the lost round leaves LoseRounds at 0; without it the count
                // stays at 1, which is why that mission fails and the win does not complete it.
                Assert.Equal(loseARound && !resetOnFail ? 1 : 0, mission.endConditions[1].amountComplete);
            }
        }

        [Fact]
        public void KillsCountUpToTheMissionsScoreAndAnInactiveMissionIsNotCounted()
        {
            using (var run = new GameRun())
            {
                Mission mission = Mission.MissionWithAction(m =>
                {
                    m.active = true;
                    m.missionName = "mission_test";
                    m.endConditions = new[] { new Mission.EndCondition(true, Mission.EndConditionType.KothScore, 3) };
                });
                run.Game.currentMission = mission;
                var scene = FootballMatchScene(run);

                // The count only moves up: set to 2, then asked for 1, it stays at 2 and the
                // target of 3 is not yet met.
                scene.SetMissionEndConditionUpTo(Mission.EndConditionType.KothScore, 2);
                scene.SetMissionEndConditionUpTo(Mission.EndConditionType.KothScore, 1);
                Assert.Equal(2, mission.endConditions[0].amountComplete);
                Assert.False(mission.completed);
                // Reaching 3 meets the required KothScore target of 3, so the mission completes.
                scene.SetMissionEndConditionUpTo(Mission.EndConditionType.KothScore, 3);
                Assert.True(mission.completed);

                // The same kind of mission with active off: the WinGames event below leaves its
                // count at 0 and it stays incomplete.
                Mission idle = Flawless(false);
                idle.active = false;
                run.Game.currentMission = idle;
                scene.IncreaseMissionEndCondition(Mission.EndConditionType.WinGames, 1);
                Assert.Equal(0, idle.endConditions[0].amountComplete);
                Assert.False(idle.completed);
            }
        }

        [Fact]
        public void RewardsAreGivenOnceAsCoinsCarsLevelsAndACharactersUpgradePoints()
        {
            using (var run = new GameRun())
            {
                // The match settings are needed before the challenge below copies its AI flags
                // from them.
                if (run.Game.matchSettings == null) run.Game.matchSettings = new GameManager.MatchSettings();
                PlayerDataObject data = run.Game.PlayerData;
                // The car and level are checked as not yet open, so finding them open afterwards
                // can only be due to the reward.
                Assert.DoesNotContain(30, data.openCarIds);
                Assert.DoesNotContain(40, data.openLevelIds);
                data.dailyChallenge = DailyChallenge.ChallengeWithAction(c =>
                {
                    c.descriptionKey = "win_a_game";
                    c.requirement = 1;
                    // The challenge's AI flags are copied from the match settings, so they are the
                    // same as the ones the match is played with.
                    c.p1AIOn = run.Game.matchSettings.p1AIOn;
                    c.p2AIOn = run.Game.matchSettings.p2AIOn;
                    c.endConditions = new[] { new Mission.EndCondition(true, Mission.EndConditionType.WinGames, 1) };
                    c.rewards = new[]
                    {
                        new Mission.Reward(Mission.RewardType.Coins, 50),
                        new Mission.Reward(Mission.RewardType.Car, 30),
                        new Mission.Reward(Mission.RewardType.Level, 40),
                        new Mission.Reward(Mission.RewardType.UpgradePoints, 3, 2),
                    };
                });
                // The coins are read before the match so the +50 check does not depend on the
                // save's starting balance.
                int coins = data.coins;
                var scene = FootballMatchScene(run);

                scene.SetMissionEndConditionUpTo(Mission.EndConditionType.WinGames, 1);
                // A second update, up to 2, after completion must not pay again: the coins rise by
                // 50, not 100.
                scene.SetMissionEndConditionUpTo(Mission.EndConditionType.WinGames, 2);

                Assert.Equal(coins + 50, data.coins);
                Assert.Contains(30, data.openCarIds);
                Assert.Contains(40, data.openLevelIds);
                Assert.Equal(3, data.characterUpgradePoints[1]);
            }
        }

        [Fact]
        public void TheTestingMenusButtonsSetTheProgressItShows()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var go = new GameObject("MissionTestingMenu");
                var menu = go.AddComponent<MissionTestingMenu>();
                // Every public Button, Text and GameObject field of the menu gets a child named
                // after the field; each button's child also carries a Text.
                foreach (var field in typeof(MissionTestingMenu).GetFields())
                {
                    if (field.FieldType == typeof(Button)) field.SetValue(menu, Child(go, field.Name, typeof(Text)).AddComponent<Button>());
                    else if (field.FieldType == typeof(Text)) field.SetValue(menu, Label(go, field.Name));
                    else if (field.FieldType == typeof(GameObject)) field.SetValue(menu, Child(go, field.Name));
                }
                // A frame with all fields filled lets the menu start before the save values below
                // are changed.
                run.Frames(1);
                // The values are set after that frame, so each click acts on them: 30 challenges
                // reset to "0", day 31 becomes day 1, and the star onboarding flag is flipped.
                run.Game.PlayerData.AIDifficultyChallenges = 30;
                bool starOnboarding = run.Game.PlayerData.showStarOnboarding;
                run.Game.currentDay = 31;

                menu.ChallengeAI.onClick.Invoke();
                menu.StarOnboardingButton.onClick.Invoke();
                menu.Day.onClick.Invoke();
                run.Frames(1);

                Assert.Equal("0", menu.AIDiff.text);
                Assert.Equal((!starOnboarding).ToString(), menu.StarOnboarding.text);
                Assert.Equal("1", menu.DayText.text);
                Assert.Equal(1, run.Game.currentTime.Day);
            }
        }

        [Theory]
        [InlineData(1)]  // a ticket skips the wait: it is spent and the next mission is open
        [InlineData(0)]  // no ticket: the out-of-tickets popup instead, nothing spent
        public void TheMissionScreensSkipButtonSpendsATicketAndTheAdIsNeverReady(int tickets)
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                GameObject canvas = MenuScene(run);
                var handler = canvas.AddComponent<MenuHandler>();
                // Only the skip popup gets the ButtonTickets child that the test presses later.
                handler.skipMissionPopup = PopupPrefab("SkipMissionPopup", true);
                handler.NoTicketsPrefab = PopupPrefab("NoTicketsPopup", false);
                handler.infoPopupPrefab = PopupPrefab("InfoPopup", false);

                // The bobble head the mission screen makes from the game manager's prefab.
                var bobble = new GameObject("BobbleHead", typeof(Animator));
                var bobbleHead = bobble.AddComponent<SportsBobbleHeadManager>();
                var bubble = Child(bobble, "Bubble").AddComponent<SportsBobbleHeadBubble>();
                bubble.MissionBubble = Child(bubble.gameObject, "MissionBubble");
                bubble.NormalBubble = Child(bubble.gameObject, "NormalBubble");
                bubble.RewardBubble = Child(bubble.gameObject, "RewardBubble");
                bubble.RewardBubbleIpad = Child(bubble.gameObject, "RewardBubbleIpad");
                bubble.CrossPromoBubble = Child(bubble.gameObject, "CrossPromoBubble");
                bubble.OnboardBubble = Child(bubble.gameObject, "OnboardBubble");
                bubble.ButtonAdSkip = Child(bubble.gameObject, "AdSkip").AddComponent<Button>();
                bubble.ButtonPlayMission = Child(bubble.gameObject, "PlayMission").AddComponent<Button>();
                bobbleHead.Bubble = bubble;
                bobbleHead.Graphics = Child(bobble, "Graphics");
                bobbleHead.Bubbles = Child(bobble, "Bubbles");
                bobbleHead.Buttons = Child(bobble, "Buttons");
                bobble.SetActive(false);
                run.Game.BobbleHeadPrefab = bobble;

                // One object stands for both the main screen and the mission screen, so the popups
                // are opened while the handler is on the mission screen.
                GameObject menuObj = Child(canvas, "MissionMenu");
                var menu = menuObj.AddComponent<MissionMenu>();
                menu.P1Button = Child(menuObj, "P1Button");
                menu.featuredReplayButton = Child(menuObj, "FeaturedReplay");
                menu.shine = Child(menuObj, "Shine");
                menu.challengesTitle = Label(menuObj, "ChallengesTitle");
                handler.mainMenuObj = menuObj;
                handler.missionSelectionMenuObj = menuObj;

                // Nothing in the game fills the red rivals: the save holds none here.
                run.Game.PlayerData.redRivals = new RedRival[0];
                run.Game.PlayerData.gamePhase = 3;
                // A mission was won an hour ago: the next one opens in an hour.
                run.Game.UpdateDailySportsChallenge();
                run.Game.PlayerData.waitingForNewLevel = true;
                // The next challenge is one hour after server or device time, so the wait is still
                // running when the screen is entered.
                run.Game.PlayerData.newSportsChallengeTime = run.Game.GetServerOrDeviceTime().AddHours(1);
                run.Game.PlayerData.tickets = tickets;
                // Entering builds the bobble head from the game manager's prefab; with the wait
                // running, its skip button is shown.
                menu.WillEnterMenu();
                Button skip = menuObj.GetComponentInChildren<SportsBobbleHeadBubble>(true).ButtonAdSkip;
                Assert.True(skip.gameObject.activeSelf);

                skip.onClick.Invoke();
                // The skip popup is the first popup on the canvas; its second button cannot be
                // pressed, which is the ad that is never ready.
                Popup popup = canvas.GetComponentsInChildren<Popup>(true)[0];
                Assert.True(popup.gameObject.activeSelf);
                Assert.False(popup.button2Obj.GetComponent<Button>().interactable);

                popup.transform.Find("ButtonTickets").GetComponent<Button>().onClick.Invoke();
                // With one ticket it is spent and the wait ends; with none the count stays 0, the
                // wait goes on and a second popup is added, the one for running out of tickets.
                Assert.Equal(0, run.Game.PlayerData.tickets);
                Assert.Equal(tickets == 0, run.Game.PlayerData.waitingForNewLevel);
                Assert.Equal(tickets == 0, canvas.GetComponentsInChildren<Popup>(true).Length == 2);
            }
        }

        /// <summary>
        /// Each popup gets an Animator and two buttons. ButtonTickets, with its PulseButton, is
        /// added only when asked for. The popup stays inactive as a prefab, and the handler shows
        /// the copies it makes from it.
        /// </summary>
        static GameObject PopupPrefab(string name, bool ticketButton)
        {
            var go = new GameObject(name, typeof(Animator));
            var popup = go.AddComponent<Popup>();
            popup.button1Obj = Child(go, "Button1", typeof(Button));
            popup.button2Obj = Child(go, "Button2", typeof(Button));
            if (ticketButton) Child(go, "ButtonTickets", typeof(Button), typeof(PulseButton));
            go.SetActive(false);
            return go;
        }
    }
}
