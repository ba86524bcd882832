using System;
using System.Linq;
using Serializer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The missions of a pool: the mission screen and its ring of mission cards.</summary>
    public class MissionRingTests
    {
        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return LadderTests.Child(parent, name, components);
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            return LadderTests.Child<T>(parent, name);
        }

        /// <summary>
        /// A pool of missions 1..count, each with its hardcore version at id + hardcoreMissionIdAddition, its
        /// cards from "Menus/CardClassic".
        /// </summary>
        static MissionPool Pool(GameRun run, int count, int unlocked, int hardcoreUnlocked)
        {
            return MissionPool.PoolWithAction(p =>
            {
                p.id = MissionPoolType.Classic;
                p.cardName = "Classic";
                p.missionsUnlocked = unlocked;
                p.hardcoreMissionsUnlocked = hardcoreUnlocked;
                p.missions = Enumerable.Range(1, count).Select(id => NewMission(id, "mission_" + id, NewMission(id + run.Game.hardcoreMissionIdAddition, "mission_hc_" + id, null))).ToList();
            });
        }

        static Mission NewMission(int id, string name, Mission hardcore)
        {
            return Mission.MissionWithAction(m =>
            {
                m.id = id;
                m.poolId = MissionPoolType.Classic;
                m.missionName = name;
                m.missionDescription = "win_a_match";
                m.endConditions = new[] { new Mission.EndCondition(true, Mission.EndConditionType.WinGames, 1) };
                m.rewards = new[] { new Mission.Reward(Mission.RewardType.Coins, 10 * id), new Mission.Reward(Mission.RewardType.Keys, 1) };
                m.hardcoreVersion = hardcore;
            });
        }

        /// <summary>The card prefab the ring loads as "Menus/CardClassic", where the art would be.</summary>
        static void CardPrefab()
        {
            var card = new GameObject("CardClassic", typeof(RectTransform));
            card.SetActive(false);
            MissionItem item = card.AddComponent<MissionItem>();
            item.content = Child(card, "Content").transform;
            item.titleLabel = Child<Text>(card, "Title");
            item.descriptionLabel = Child<Text>(card, "Description");
            item.coinRewardLabel = Child<Text>(card, "Coins");
            item.keyRewardLabel = Child<Text>(card, "Keys");
            item.lockedOverlay = Child(card, "Locked");
            item.completedMark = Child(card, "Completed");
            item.key = Child(card, "Key");
            item.gift = Child(card, "Gift");
            item.normalCardBase = Child(card, "NormalBase");
            item.hcCardBase = Child(card, "HardcoreBase");
            Resources.PlaceForTest("Menus/CardClassic", card);
        }

        /// <summary>
        /// The menu scene's canvas (MenuHandler, a first screen, the sidebar) and its mission screen, not yet shown:
        /// the screen's buttons and labels, the ring of cards with its play button, and the bobble head prefab.
        /// The menu scene is not yet open.
        /// </summary>
        static MissionMenu MissionScreen(GameRun run)
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.SetActive(false);
            Child(canvas, "EventSystem", typeof(EventSystem));
            MenuHandler handler = canvas.AddComponent<MenuHandler>();
            handler.mainMenuObj = Child(canvas, "Main", typeof(MenuScreenBase));
            handler.mainMenuObj.SetActive(false);
            handler.coinMeter = Child(canvas, "CoinMeter");
            handler.Sidebar = Child(canvas, "Sidebar", typeof(Animator));
            handler.Sidebar.SetActive(false);

            GameObject screen = Child(canvas, "MissionSelection");
            screen.SetActive(false);
            handler.missionSelectionMenuObj = screen;
            MissionMenu menu = screen.AddComponent<MissionMenu>();
            menu.P1Button = Child(screen, "P1Button");
            menu.featuredReplayButton = Child(screen, "FeaturedReplay");
            menu.shine = Child(screen, "Shine");
            menu.challengesTitle = Child<Text>(screen, "ChallengesTitle");
            Child(screen, "AnimatedFromRight");
            MissionRingView ring = Child<MissionRingView>(screen, "Ring");
            ring.playMissionButton = Child<Button>(screen, "PlayMission");

            var bobble = new GameObject("BobbleHead", typeof(RectTransform), typeof(Animator));
            bobble.SetActive(false);
            SportsBobbleHeadManager head = bobble.AddComponent<SportsBobbleHeadManager>();
            head.Bubble = Child<SportsBobbleHeadBubble>(bobble, "Bubble");
            foreach (var field in typeof(SportsBobbleHeadBubble).GetFields())
            {
                if (field.FieldType == typeof(GameObject)) field.SetValue(head.Bubble, Child(head.Bubble.gameObject, field.Name));
                else if (field.FieldType == typeof(Button)) field.SetValue(head.Bubble, Child<Button>(head.Bubble.gameObject, field.Name));
            }
            head.Graphics = Child(bobble, "Graphics");
            head.Bubbles = Child(bobble, "Bubbles");
            head.Buttons = Child(bobble, "Buttons");
            run.Game.BobbleHeadPrefab = bobble;
            return menu;
        }

        /// <summary>The menu scene opens: MenuHandler starts on the first screen of the game's menu order.</summary>
        static void Open(GameRun run, MissionMenu menu)
        {
            menu.transform.root.gameObject.SetActive(true);
            run.Frames(1);
        }

        /// <summary>As MenuHandler takes a screen in: shown, WillEnterMenu, and DidEnterMenu once it has slid in.</summary>
        static void Enter(GameRun run, MissionMenu menu)
        {
            menu.Show();
            menu.WillEnterMenu();
            run.Frames(1);
            menu.DidEnterMenu();
            run.Frames(1);
        }

        static MissionItem Card(MissionRingView ring, int index)
        {
            return ring.ObjectAtIndex(index, true).GetComponent<MissionItem>();
        }

        // The mission screen entered with a pool chosen: the ring makes the pool's cards from the pool's card prefab,
        // opens on the latest unlocked mission, makes it the game's mission and lets it be played; later cards are
        // locked.
        [Fact]
        public void TheMissionScreenShowsThePoolsCardsOnTheRingAtTheLatestUnlockedMission()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                CardPrefab();
                MissionPool pool = Pool(run, 3, 2, 1);
                run.Game.CurrentMissionPool = pool;
                MissionMenu menu = MissionScreen(run);
                MissionRingView ring = menu.GetComponentInChildren<MissionRingView>(true);
                Open(run, menu);

                Enter(run, menu);

                Assert.Equal(1, ring.CurrentItem);
                Assert.Same(pool.missions[1], run.Game.currentMission);
                Assert.True(ring.playMissionButton.interactable);
                Assert.Equal(3, ring.transform.childCount);
                MissionItem card = Card(ring, 1);
                Assert.Equal("mission_2", card.titleLabel.text);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("win_a_match"), card.descriptionLabel.text);
                Assert.Equal("20", card.coinRewardLabel.text);
                Assert.False(card.lockedOverlay.activeSelf);
                Assert.True(Card(ring, 2).lockedOverlay.activeSelf);
            }
        }

        // Back from a won hardcore mission, the menu opens on the mission screen: the ring turns to the hardcore
        // cards, centres on the won one, then moves on to the next, locked by the hardcore count.
        [Fact]
        public void BackFromAWonHardcoreMissionTheRingShowsTheHardcoreCardsAndMovesOnToTheNext()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                CardPrefab();
                MissionPool pool = Pool(run, 3, 3, 1);
                run.Game.CurrentMissionPool = pool;
                Mission won = pool.missions[0].hardcoreVersion;
                won.completed = true;
                run.Game.currentMission = won;
                run.Game.initialMenuOrder.Clear();
                run.Game.initialMenuOrder.AddRange(new[] { Utils.Menus.Main, Utils.Menus.MissionSelection });
                MissionMenu menu = MissionScreen(run);
                MissionRingView ring = menu.GetComponentInChildren<MissionRingView>(true);

                Open(run, menu);

                Assert.True(menu.gameObject.activeSelf);
                Assert.True(ring.hardcoreMissionsOn);
                Assert.Equal(0, ring.CurrentItem);
                Assert.Same(won, run.Game.currentMission);
                MissionItem card = Card(ring, 0);
                Assert.Equal("mission_hc_1", card.titleLabel.text);
                Assert.True(card.completedMark.activeSelf);
                Assert.True(card.hcCardBase.activeSelf);
                Assert.False(card.normalCardBase.activeSelf);

                run.Frames(120);
                Assert.Equal(1, ring.CurrentItem);
                Assert.Same(pool.missions[1].hardcoreVersion, run.Game.currentMission);
                Assert.True(Card(ring, 1).lockedOverlay.activeSelf);
                Assert.False(ring.playMissionButton.interactable);
            }
        }

        /// <summary>The ring alone on its screen, as the engine wakes it: enabled as the screen shows, started a frame later.</summary>
        static MissionRingView ShownRing(GameRun run)
        {
            var screen = new GameObject("Screen", typeof(RectTransform));
            screen.SetActive(false);
            MissionRingView ring = Child<MissionRingView>(screen, "Ring");
            ring.playMissionButton = Child<Button>(screen, "PlayMission");
            screen.SetActive(true);
            run.Frames(1);
            return ring;
        }

        // Where the ring opens: on the latest unlocked mission, on the first card once all are open, or on a
        // mission of this pool just won and then on the next (round to the first after the last); the debug
        // switch that opens every mission is off outside debug builds.
        [Theory]
        [InlineData(4, -1, false, false, 0, 0)]  // every mission unlocked (the count past the list): the first card
        [InlineData(3, 2, true, false, 2, 0)]    // the last mission just won: on it, then round to the first
        [InlineData(2, 0, true, true, 1, 1)]     // a mission of another pool won: the latest unlocked
        [InlineData(2, 0, false, false, 1, 1)]   // a mission of this pool not won: the latest unlocked
        public void TheRingOpensOnTheLatestMission(int unlocked, int current, bool won, bool otherPool, int first, int then)
        {
            using (var run = new GameRun())
            {
                CardPrefab();
                MissionPool pool = Pool(run, 3, unlocked, 1);
                run.Game.CurrentMissionPool = pool;
                if (current >= 0)
                {
                    Mission mission = otherPool ? NewMission(pool.missions[current].id, "other_pool", null) : pool.missions[current];
                    if (otherPool) mission.poolId = MissionPoolType.Aliens;
                    mission.completed = won;
                    run.Game.currentMission = mission;
                }
                MissionRingView.ALL_MISSIONS_OPEN = true;

                MissionRingView ring = ShownRing(run);
                Assert.Equal(first, ring.CurrentItem);
                Assert.Same(pool.missions[first], run.Game.currentMission);
                Assert.False(MissionRingView.ALL_MISSIONS_OPEN);
                Assert.Equal(unlocked <= 2, Card(ring, 2).locked);

                run.Frames(120);
                Assert.Equal(then, ring.CurrentItem);
                Assert.Same(pool.missions[then], run.Game.currentMission);
            }
        }
    }
}
