/*
 * Runs the coin, prize machine, upgrade, unlock and gift flows inside a GameRun. Each scene piece
 * is built by hand with the names and components the game's scripts look up. CarPrefabs and
 * LevelPrefabs place what the game loads through Resources and are called before Start. SpriteList
 * replaces the AssetManager after Start. MenuCanvas assembles the MenuHandler and lets each test
 * add its screen before the canvas activates. Console captures console output so printed analytics
 * events can be checked. Most tests then step frames and compare labels, sprite names and
 * PlayerData values.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Serializer;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>Coins, the prize machine, upgrades, unlocks and gifts.</summary>
    public class EconomyTests
    {
        // ---- The build's assets and the scene's objects these jobs need ----

        static Sprite NamedSprite(string name)
        {
            // A blank 4x4 texture is enough, because the tests compare sprites only by name.
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>The cars of the build's Resources/Cars folder, ids 1..n; the game loads them as it starts.</summary>
        internal static void CarPrefabs(params UnlockedBy[] ways)
        {
            // Car ids start at 1 and follow the order of ways. Every car allows two levels in each
            // stat, which the upgrade test reaches as 2/2.
            for (int i = 0; i < ways.Length; i++)
            {
                var go = new GameObject("Car" + (i + 1));
                // The object stays inactive while it is placed, so CarBehavior's activation
                // callbacks do not run on it.
                go.SetActive(false);
                CarBehavior car = go.AddComponent<CarBehavior>();
                car.id = i + 1;
                car.unlockedBy = ways[i];
                car.nameKey = "car" + car.id;
                car.localizationKey = "car_name_" + car.id;
                car.maxDensityLevel = 2;
                car.maxVelocityLevel = 2;
                car.maxHandlingLevel = 2;
                Resources.PlaceForTest("Cars/" + go.name, go);
            }
        }

        internal static void LevelPrefabs(params int[] idsBySlotMachine)
        {
            foreach (int id in idsBySlotMachine)
            {
                // Each id becomes a level named Level<id> under Levels, unlocked by the prize
                // machine. StartWithMachinePrizes adds a matching level<id> sprite for it.
                var go = new GameObject("Level" + id);
                go.SetActive(false);
                Arena arena = go.AddComponent<Arena>();
                arena.id = id;
                arena.nameKey = "level_name_" + id;
                arena.unlockedBy = UnlockedBy.SlotMachine;
                Resources.PlaceForTest("Levels/" + go.name, go);
            }
        }

        /// <summary>The scene's AssetManager with its sprite list, in place of the start-up one that has none.</summary>
        static void SpriteList(params string[] names)
        {
            // The start-up AssetManager is destroyed at once, before its replacement exists. The
            // replacement receives its sprite list while inactive and activates only afterwards.
            UnityEngine.Object.DestroyImmediate(SingletonBase<AssetManager>.Instance.gameObject);
            var go = new GameObject("AssetManager");
            go.SetActive(false);
            go.AddComponent<AssetManager>().spriteReferences = names.Select(NamedSprite).ToArray();
            go.SetActive(true);
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // The child is parented to the given object, and its components are added in the order
            // listed. The generic overload returns the one component it asked for.
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name, typeof(T)).GetComponent<T>();
        }

        /// <summary>The game starts with its settings from the scene (the GameManager's serialized match settings).</summary>
        static GameRun Start()
        {
            var run = new GameRun();
            // Fresh match settings, as the scene would supply them, set before any frame runs.
            run.Game.matchSettings = new GameManager.MatchSettings();
            return run;
        }

        /// <summary>Captures what the game writes to the console (the analytics stand-ins log their events there).</summary>
        sealed class Console : IDisposable
        {
            /// <summary>
            /// The previous writer is kept so that Dispose can restore it. The tests wrap Console
            /// in using, so output is restored even when an assertion inside fails.
            /// </summary>
            readonly TextWriter old = System.Console.Out;
            readonly StringWriter text = new StringWriter();
            public Console() { System.Console.SetOut(text); }
            public string Text { get { return text.ToString(); } }
            public void Dispose() { System.Console.SetOut(old); }
        }

        /// <summary>The menu canvas: the MenuHandler with its first screen, coin meter and popup prefabs.</summary>
        sealed class MenuCanvas
        {
            public readonly GameObject Root = new GameObject("Canvas");
            public readonly MenuHandler Handler;

            public MenuCanvas(Action<MenuCanvas> fill = null)
            {
                // The root stays inactive until fill has run. MenuHandler's activation code then
                // finds the coin meter, the main screen, and any screens that fill added.
                Root.SetActive(false);
                Root.AddComponent<CanvasScaler>();
                Handler = Root.AddComponent<MenuHandler>();
                Handler.coinMeter = Child(Root, "CoinMeter");
                Child(Root, "EventSystem", typeof(EventSystem));
                GameObject main = Child(Root, "Main", typeof(RectTransform));
                main.SetActive(false);
                main.AddComponent<MenuScreenBase>();
                Handler.mainMenuObj = main;
                if (fill != null) fill(this);
                Root.SetActive(true);
            }

            /// <summary>A popup prefab: title, description, image, extra text and two buttons.</summary>
            public GameObject PopupPrefab(string name, params Type[] more)
            {
                var go = new GameObject(name);
                // The prefab is not parented to the canvas. Shown therefore finds only popups
                // placed under the canvas, returns null when there are none, and throws if there
                // are several.
                go.SetActive(false);
                Popup popup = go.AddComponent<Popup>();
                popup.titleObj = Child(go, "Title", typeof(Text));
                popup.descriptionObj = Child(go, "Description", typeof(Text));
                popup.extraText1 = Child(go, "Extra", typeof(Text));
                popup.imageObj = Child(go, "Image", typeof(Image));
                popup.button1Obj = Child(go, "Button1", typeof(Image), typeof(Button));
                popup.button2Obj = Child(go, "Button2", typeof(Image), typeof(Button));
                foreach (Type t in more) go.AddComponent(t);
                return go;
            }

            public Popup Shown { get { return Root.GetComponentsInChildren<Popup>().SingleOrDefault(); } }
        }

        // ---- Coins ----

        /// <summary>The coin meter of the menu: CoinsContainer/CoinCount with its "+N" label, coin image and flying coins.</summary>
        static CoinCounterAnimation CoinMeter(GameObject meter)
        {
            // The counter's pieces are found by these names. The first coin test reads
            // CoinsContainer/CoinCount and PlusCoins back by path.
            GameObject container = Child(meter, "CoinsContainer");
            GameObject count = Child(container, "CoinCount", typeof(Text));
            Text plus = Child<Text>(container, "PlusCoins");
            plus.gameObject.AddComponent<CircleOutline>();
            plus.gameObject.AddComponent<ShowCoinUpdate>();
            GameObject coin = Child(container, "CoinImage", typeof(RectTransform), typeof(CoinAnimation));
            GameObject flying = Child(container, "FlyingCoins", typeof(ParticleSystem));
            CoinCounterAnimation counter = count.AddComponent<CoinCounterAnimation>();
            counter.plusCoinsText = plus;
            counter.coinImage = coin.transform;
            counter._flyingCoins = flying.transform;
            return counter;
        }

        [Fact]
        public void CoinsGivenFlyToTheMeterWhichThenRollsUpToTheBalance()
        {
            using (var run = Start())
            {
                var canvas = new MenuCanvas(c => CoinMeter(c.Handler.coinMeter));
                // Two frames let the menu and the game finish starting before the meter is shown.
                run.Frames(2);
                // Past the onboarding the meter is shown.
                canvas.Handler.coinMeter.SetActive(true);
                run.Frames(1);
                Text count = canvas.Handler.coinMeter.transform.Find("CoinsContainer/CoinCount").GetComponent<Text>();
                Text plus = canvas.Handler.coinMeter.transform.Find("CoinsContainer/PlusCoins").GetComponent<Text>();
                // Showing the meter makes it the game's activeCoinMeter, reading the starting 200
                // coins.
                Assert.Same(canvas.Handler.coinMeter, run.Game.activeCoinMeter);
                Assert.Equal("200", count.text);

                // The balance is raised first, and AddCoins only animates the change. For 520
                // coins the test expects an emission rate of 650, and the digits stay at 200 while
                // the coins fly.
                run.Game.PlayerData.coins += 520;
                run.Game.AddCoins(520);
                run.Frames(30);
                // The coins fly first; the digits wait for them.
                Assert.True(canvas.Handler.coinMeter.GetComponentInChildren<ParticleSystem>().isPlaying);
                Assert.Equal(650f, canvas.Handler.coinMeter.GetComponentInChildren<ParticleSystem>().emission.rate.constantMax);
                Assert.Equal("200", count.text);
                run.Frames(15);
                Assert.Equal("+520", plus.text);
                // Part way through the roll, the shown value lies strictly between the old balance
                // and the new one.
                int shown = int.Parse(count.text);
                Assert.InRange(shown, 201, 719);
                // A 26th of the gap a frame, at least 1: about 120 frames for this one.
                run.Frames(130);
                Assert.Equal("720", count.text);
            }
        }

        /// <summary>
        /// With no delay and a hidden meter, nothing flies at all. With a one-second delay and the
        /// meter shown, the coins fly only after the first 30 frames. In both rows delayCoins is
        /// back to 0 by then.
        /// </summary>
        [Theory]
        [InlineData(0f, false, false)]
        [InlineData(1f, true, true)]
        public void CoinsGivenWaitForTheSetDelayAndAHiddenMeterShowsNone(float delay, bool meterShown, bool flies)
        {
            using (var run = Start())
            {
                var canvas = new MenuCanvas(c => CoinMeter(c.Handler.coinMeter));
                run.Frames(2);
                canvas.Handler.coinMeter.SetActive(meterShown);
                // Passing true finds the particle system even while the meter is inactive.
                ParticleSystem coins = canvas.Handler.coinMeter.GetComponentInChildren<ParticleSystem>(true);
                run.Game.delayCoins = delay;

                run.Game.PlayerData.coins += 40;
                run.Game.AddCoins(40);
                run.Frames(30);
                Assert.False(coins.isPlaying);
                Assert.Equal(0f, run.Game.delayCoins);
                run.Frames(50);
                Assert.Equal(flies, coins.isPlaying);
            }
        }

        [Fact]
        public void TheMatchCoinCounterRollsInTheMissionsCoinsAfterTheirFlight()
        {
            using (var run = Start())
            {
                run.Frames(1);
                // As GiveRewards hands a mission's coins on.
                run.Game.coinsAwardedFromMission = 60;
                run.Game.PlayerData.coins += 60;
                var root = new GameObject("GameUI");
                root.SetActive(false);
                Text plus = Child<Text>(root, "PlusCoins");
                plus.gameObject.AddComponent<CircleOutline>();
                plus.gameObject.AddComponent<ShowCoinUpdate>();
                GameObject count = Child(root, "CoinCount", typeof(Text));
                CoinUpdater updater = count.AddComponent<CoinUpdater>();
                updater.plusCoinsText = plus;
                updater.coinImage = Child(root, "CoinImage", typeof(RectTransform), typeof(CoinAnimation)).transform;
                root.SetActive(true);

                run.Frames(1);
                Text text = count.GetComponent<Text>();
                Assert.Equal("200", text.text);
                Assert.Equal(0, run.Game.coinsAwardedFromMission);
                run.Frames(40);
                Assert.Equal("200", text.text);
                run.Frames(5);
                Assert.Equal("+60", plus.text);
                run.Frames(80);
                Assert.Equal("260", text.text);
                // The root is destroyed at once, so its updater stops within this run.
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void EachSessionsSpendingAndIncomeAreReportedWhenTheGameIsPaused()
        {
            using (var run = Start())
            {
                run.Frames(1);
                // The first pause and resume report and reset whatever start-up left behind, so
                // the session measured below starts here.
                EngineLoop.ApplicationPause(true);
                EngineLoop.ApplicationPause(false);
                run.Game.PlayerData.coins -= 130;
                run.Game.PlayerData.coins += 45;
                // Assigning the balance to itself is expected to add nothing: the report shows
                // exactly 130 spent and 45 earned.
                run.Game.PlayerData.coins = run.Game.PlayerData.coins;
                using (var console = new Console())
                {
                    EngineLoop.ApplicationPause(true);
                    Assert.Contains("GameAnalytics design event: Session:Session Spending = 130", console.Text);
                    Assert.Contains("GameAnalytics design event: Session:Session Income = 45", console.Text);
                }
                // After the report, both session totals are reset to 0.
                Assert.Equal(0, run.Game.analyticsSpending);
                Assert.Equal(0, run.Game.analyticsIncome);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheCoinShopButtonsFlagTheStarterPackUntilItIsSeen(bool seen)
        {
            using (var run = Start())
            {
                run.Frames(1);
                // Marking starter_pack_promo as seen turns off the glow and the bubble when the
                // counter starts.
                if (seen) run.Game.PlayerData.seenGuideItems.Add("starter_pack_promo");
                var root = new GameObject("CoinCounter");
                root.SetActive(false);
                CoinCounter counter = root.AddComponent<CoinCounter>();
                counter.enabledCoinButton = NamedSprite("coin_button_on");
                counter.disabledCoinButton = NamedSprite("coin_button_off");
                counter.Button = Child(root, "Button", typeof(Image));
                counter.Button2 = Child(root, "Button2", typeof(Image));
                Child(counter.Button, "Click", typeof(Image), typeof(Button));
                Child(counter.Button2, "Click", typeof(Image), typeof(Button));
                counter.glow = Child(root, "Glow");
                counter.exclamationMarkBubble = Child(root, "Bubble");
                root.SetActive(true);
                run.Frames(1);
                Assert.Equal(!seen, counter.glow.activeSelf);
                Assert.Equal(!seen, counter.exclamationMarkBubble.activeSelf);

                // Disabling swaps in the off sprite, makes the click buttons non-interactable, and
                // hides the glow. Enabling restores the on sprite and interactivity and shows the
                // bubble again, even when the pack was already seen.
                counter.SetButtonEnabled(false);
                Assert.Equal("coin_button_off", counter.Button2.GetComponent<Image>().sprite.name);
                Assert.False(counter.Button.GetComponentInChildren<Button>().interactable);
                Assert.False(counter.glow.activeSelf);
                counter.SetButtonEnabled(true);
                Assert.Equal("coin_button_on", counter.Button.GetComponent<Image>().sprite.name);
                Assert.True(counter.Button2.GetComponentInChildren<Button>().interactable);
                Assert.True(counter.exclamationMarkBubble.activeSelf);
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        // ---- The prize machine ----

        static readonly int[] machineLevels = { 60, 61 };

        /// <summary>Cars 1-5 and two levels of the prize machine; the starter car 5 is open from the start.</summary>
        static GameRun StartWithMachinePrizes()
        {
            // All five cars are unlocked by the prize machine. The sprite list gives each car a
            // built image and upgrade-point images for 1, 2, 3 and 10 points, which the reels and
            // the win popup show.
            CarPrefabs(UnlockedBy.SlotMachine, UnlockedBy.SlotMachine, UnlockedBy.SlotMachine, UnlockedBy.SlotMachine, UnlockedBy.SlotMachine);
            LevelPrefabs(machineLevels);
            GameRun run = Start();
            var names = new System.Collections.Generic.List<string> { "coins50", "coins75", "upgrade_preview_button", "upgrade_preview_button_check_mark", "mass_body" };
            for (int id = 1; id <= 5; id++)
            {
                names.Add("car" + id + "_blue_built");
                foreach (int points in new[] { 1, 2, 3, 10 }) names.Add("upgradepoint" + points + "_" + id);
            }
            foreach (int id in machineLevels) names.Add("level" + id);
            SpriteList(names.ToArray());
            return run;
        }

        /// <summary>The prize machine screen: start button, three reels, win popup and the shop button.</summary>
        static CasinoMenu PrizeMachine(MenuCanvas canvas)
        {
            // The machine is parented to the canvas, so it activates together with it.
            GameObject root = Child(canvas.Root, "Casino");
            CasinoMenu menu = root.AddComponent<CasinoMenu>();
            menu.showCasinoButton = Child<Button>(root, "CasinoButton");
            menu.showShopButton = Child<Button>(root, "ShopButton");
            menu.coinsTotalText = Child<Text>(root, "CoinsTotal");
            menu.startButtonText = Child<Text>(root, "StartText");
            menu.tutorialPopUp = Child(root, "Tutorial");
            menu.ButtonDisabler = Child(root, "ButtonDisabler");
            // The disabler starts hidden. A spin shows it, and the end of the win sequence hides
            // it again.
            menu.ButtonDisabler.SetActive(false);
            menu.disabledSprite = NamedSprite("start_disabled");
            menu.pressedDownSprite = NamedSprite("start_down");
            menu.normalSprite = NamedSprite("start_up");
            GameObject start = Child(root, "StartButton", typeof(Image), typeof(Button), typeof(Animator));
            menu.startButton = start.GetComponent<Button>();
            menu.startButtonImage = start.GetComponent<Image>();
            menu.startButtonAnim = start.GetComponent<Animator>();
            menu.slot1Anim = Reel(root, "Reel1");
            menu.slot2Anim = Reel(root, "Reel2");
            menu.slot3Anim = Reel(root, "Reel3");
            GameObject win = Child(root, "WinPopup", typeof(Image), typeof(Animator));
            win.SetActive(false);
            WinPopUpScript popup = win.AddComponent<WinPopUpScript>();
            popup.menu = menu;
            popup.btn = Child<Button>(win, "Close");
            menu.winPopup = win;
            menu.winPopupText = Child<Text>(win, "Text");
            menu.winPopupImage = Child<Image>(win, "Image");
            return menu;
        }

        static Animator Reel(GameObject parent, string name)
        {
            GameObject reel = Child(parent, name, typeof(Image), typeof(Animator));
            // Each reel gets five item images. Reels reads only the first one to tell what the
            // reel landed on.
            for (int i = 0; i < 5; i++) Child(reel, "Item" + i, typeof(Image));
            return reel.GetComponent<Animator>();
        }

        static string[] Reels(CasinoMenu menu)
        {
            return new[] { menu.slot1Anim, menu.slot2Anim, menu.slot3Anim }
                .Select(a => a.transform.GetChild(0).GetComponent<Image>().sprite.name).ToArray();
        }

        [Fact]
        public void ASpinPaysTheBetAndTheFirstGivesThreeUpgradePointsToTheStarterCar()
        {
            using (var run = StartWithMachinePrizes())
            {
                CasinoMenu machine = null;
                var canvas = new MenuCanvas(c => machine = PrizeMachine(c));
                run.Frames(2);
                Animator startAnim = machine.startButtonAnim;

                // Pressing sets the animator's isPressed and releasing clears it. Only the click
                // starts the spin.
                machine.OnStartButtonDown();
                Assert.True(startAnim.GetBool("isPressed"));
                machine.OnStartButtonUp();
                Assert.False(startAnim.GetBool("isPressed"));
                machine.OnStartButtonClick();

                // The 100-coin bet leaves 100 of the starting 200 and moves gamePhase to 1. As the
                // first spin, it gives three upgrade points at index 4, which belongs to the
                // starter car 5.
                Assert.Equal(100, run.Game.PlayerData.coins);
                Assert.Equal(1, run.Game.PlayerData.gamePhase);
                Assert.Equal(3, run.Game.PlayerData.characterUpgradePoints[4]);
                Assert.True(machine.ButtonDisabler.activeSelf);
                Assert.False(machine.isStartButtonInteractable());
                // A press while the reels run speeds them and the popup up.
                machine.OnStartButtonDown();
                run.Frames(60);
                Assert.Equal(new[] { "upgradepoint3_5", "upgradepoint3_5", "upgradepoint3_5" }, Reels(machine));
                Assert.True(machine.winPopup.activeSelf);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetFormattedString("x_upgrade_points", "3") + "!", machine.winPopupText.text);
                Assert.Equal("upgradepoint3_5", machine.winPopupImage.sprite.name);
                Assert.False(machine.winPopup.GetComponent<WinPopUpScript>().isCarOrLevel);
                Assert.Equal(4f, machine.winPopup.GetComponent<Animator>().speed);

                // After 240 more frames the win popup has closed itself, the disabler is gone, the
                // button is usable again, and the total label shows the remaining 100.
                run.Frames(240);
                Assert.False(machine.winPopup.activeSelf);
                Assert.False(machine.ButtonDisabler.activeSelf);
                Assert.True(machine.isStartButtonInteractable());
                Assert.Equal("100", machine.coinsTotalText.text);
            }
        }

        /// <summary>
        /// With FirstCar, the player owns only the starter car. With Nothing, the player owns every
        /// car and level plus six points on each car, and the test expects a coin prize.
        /// </summary>
        public enum Lacking { FirstCar, Nothing }

        [Theory]
        [InlineData(Lacking.FirstCar)]
        [InlineData(Lacking.Nothing)]
        public void ThePrizeIsSomethingThePlayerLacksElseCoins(Lacking lacking)
        {
            using (var run = StartWithMachinePrizes())
            {
                CasinoMenu machine = null;
                var canvas = new MenuCanvas(c => { CoinMeter(c.Handler.coinMeter); machine = PrizeMachine(c); });
                run.Frames(2);
                canvas.Handler.coinMeter.SetActive(true);
                PlayerDataObject data = run.Game.PlayerData;
                // Setting firstUpgradePointWon skips the fixed first-spin prize, so the draw is no
                // longer the starter car's three points.
                data.firstUpgradePointWon = true;
                if (lacking == Lacking.Nothing)
                {
                    for (int id = 1; id <= 4; id++) run.Game.AddItemToPlayersCollection(ItemType.Car, id);
                    foreach (int id in machineLevels) run.Game.AddItemToPlayersCollection(ItemType.Level, id);
                    for (int i = 0; i < 5; i++) data.characterUpgradePoints[i] = 6;
                }

                using (var console = new Console())
                {
                    machine.OnStartButtonClick();
                    run.Frames(60);
                    if (lacking == Lacking.FirstCar)
                    {
                        // The car won is 4. The coins stay at 100 after the bet, and firstCarWon
                        // and charactersUnlocked record the win.
                        Assert.Contains(4, data.openCarIds);
                        Assert.Equal(2, data.openCarIds.Count);
                        Assert.True(data.firstCarWon);
                        Assert.Equal(1, data.statistics.charactersUnlocked);
                        Assert.Equal(100, data.coins);
                        Assert.Equal(new[] { "car4_blue_built", "car4_blue_built", "car4_blue_built" }, Reels(machine));
                        Assert.Equal("car_name_4!", machine.winPopupText.text);
                        Assert.True(machine.winPopup.GetComponent<WinPopUpScript>().isCarOrLevel);
                    }
                    else
                    {
                        // The coin prize is either 50 or 75, matching the coins50 and coins75
                        // sprites. The same amount appears in the casino income event printed to
                        // the console.
                        int won = data.coins - 100;
                        Assert.True(won == 50 || won == 75, "won " + won);
                        Assert.Equal("coins" + won, machine.winPopupImage.sprite.name);
                        Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetFormattedString("x_coins", won.ToString()) + "!", machine.winPopupText.text);
                        Assert.Contains("Income:Income from casino = " + won, console.Text);
                        // The meter flies the won coins in.
                        Assert.True(canvas.Handler.coinMeter.GetComponentInChildren<ParticleSystem>().isPlaying);
                    }
                }
            }
        }

        [Fact]
        public void WithoutTheBetTheMachineOffersTheShopAndChargesNothing()
        {
            using (var run = StartWithMachinePrizes())
            {
                CasinoMenu machine = null;
                var canvas = new MenuCanvas(c =>
                {
                    // The out-of-coins prefab lets the refused click show its not-enough-coins
                    // popup.
                    c.Handler.OutOfCoinsPopup = c.PopupPrefab("OutOfCoinsPopup");
                    machine = PrizeMachine(c);
                });
                run.Frames(2);
                bool toShop = false;
                machine.showShopButton.onClick.AddListener(() => toShop = true);
                // One coin short of the 100 bet.
                run.Game.PlayerData.coins = 99;

                machine.OnStartButtonClick();
                run.Frames(1);
                Assert.Equal(99, run.Game.PlayerData.coins);
                Assert.True(machine.isStartButtonInteractable());
                Assert.False(machine.ButtonDisabler.activeSelf);
                Popup popup = canvas.Shown;
                Assert.True(popup.gameObject.activeSelf);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("not_enough_coins"), popup.titleObj.GetComponent<Text>().text);

                // Button 2 of that popup fires the shop button's listener and closes the popup.
                popup.button2Obj.GetComponent<Button>().onClick.Invoke();
                run.Frames(1);
                Assert.True(toShop);
                Assert.Null(canvas.Shown);
            }
        }

        // ---- Upgrades ----

        /// <summary>The upgrade screen: level labels, bars, the three milestone markers, plus buttons and the preview popup.</summary>
        static CharacterUpgradeMenu UpgradeScreen(MenuCanvas canvas)
        {
            GameObject screen = Child(canvas.Root, "CharacterUpgrade", typeof(RectTransform));
            // The screen starts inactive. initialMenuOrder in OpenUpgrades is what opens it.
            screen.SetActive(false);
            CharacterUpgradeMenu menu = screen.AddComponent<CharacterUpgradeMenu>();
            canvas.Handler.characterUpgrades = screen;
            menu.popUp = Child(screen, "TutorialPopup");
            Child(menu.popUp, "Ok", typeof(Image), typeof(Button));
            menu.massLevel = Child<Text>(screen, "MassLevel");
            menu.accelerationLevel = Child<Text>(screen, "AccelerationLevel");
            menu.handlingLevel = Child<Text>(screen, "HandlingLevel");
            menu.points = Child<Text>(screen, "Points");
            menu.titleText = Child<Text>(screen, "Title");
            menu.massBar = Child<Image>(screen, "MassBar");
            menu.massBgBar = Child<Image>(screen, "MassBgBar");
            menu.velocityBar = Child<Image>(screen, "VelocityBar");
            menu.velocityBgBar = Child<Image>(screen, "VelocityBgBar");
            menu.handlingBar = Child<Image>(screen, "HandlingBar");
            menu.handlingBgBar = Child<Image>(screen, "HandlingBgBar");
            menu.massUpgradePoint = Marker(screen, "MassMarker");
            menu.velocityUpgradePoint = Marker(screen, "VelocityMarker");
            menu.handlingUpgradePoint = Marker(screen, "HandlingMarker");
            menu.plusMassButton = Child<Button>(screen, "PlusMass");
            menu.plusAccelerationButton = Child<Button>(screen, "PlusAcceleration");
            menu.plusHandlingButton = Child<Button>(screen, "PlusHandling");
            menu.CharacterData = Child(screen, "CharacterData", typeof(Animator), typeof(ShowHideUpgrade));
            GameObject preview = Child(screen, "UpgradePopup", typeof(RectTransform));
            preview.SetActive(false);
            menu.UpgradePopupScript = preview.AddComponent<UpgradePopup>();
            menu.scrollViewPortrait = Child(screen, "Portraits", typeof(RectTransform));
            menu.scrollViewPortrait.SetActive(false);
            PortraitScrollView portraits = menu.scrollViewPortrait.AddComponent<PortraitScrollView>();
            portraits.characterName = Child<Text>(menu.scrollViewPortrait, "Name");
            // DirectBuy is given the Price text child that the portrait view looks for.
            portraits.DirectBuy = Child(screen, "DirectBuy", typeof(Image), typeof(Button), typeof(Animator), typeof(EmergeButtonScript));
            Child(portraits.DirectBuy, "Price", typeof(Text));
            GameObject item = Child(screen, "PortraitItem", typeof(RectTransform));
            // The portrait item is an inactive prefab for the scroll view to copy.
            item.SetActive(false);
            CarSelectionScrollViewItem view = item.AddComponent<CarSelectionScrollViewItem>();
            view.nameObj = Child(item, "Name", typeof(Text));
            view.infobuttonObj = Child(item, "Info");
            view.imageObj = Child(item, "Image", typeof(Image));
            view.questionMark = Child(item, "QuestionMark");
            portraits.scrollViewItemPrefab = item;
            return menu;
        }

        static RectTransform Marker(GameObject parent, string name)
        {
            GameObject marker = Child(parent, name, typeof(RectTransform));
            GameObject image = Child(marker, "ButtonImage", typeof(Image), typeof(Button));
            // The pulse image sits on the marker's button image, and its PulseWhite flashes it.
            GameObject pulse = Child(image, "Pulse", typeof(Image));
            pulse.AddComponent<PulseWhite>().flash = pulse.GetComponent<Image>();
            return (RectTransform)marker.transform;
        }

        /// <summary>The upgrade screen opened on the starter car, as the portraits select it.</summary>
        static CharacterUpgradeMenu OpenUpgrades(GameRun run, out MenuCanvas canvas)
        {
            // Portraits for cars 1 to 5 are placed before the canvas starts, so the portrait view
            // can load them by car id.
            for (int id = 1; id <= 5; id++)
                Resources.PlaceForTest("Character Portraits/character_portrait_" + id + "_blue", NamedSprite("portrait" + id));
            CharacterUpgradeMenu menu = null;
            // The handler is set to open Main and then CharacterUpgrade, with car 5 active. The
            // two frames below let that happen.
            run.Game.initialMenuOrder = new System.Collections.Generic.List<Menus> { Menus.Main, Menus.CharacterUpgrade };
            run.Game.activeCharacter = 5;
            canvas = new MenuCanvas(c =>
            {
                c.Handler.OutOfCoinsPopup = c.PopupPrefab("OutOfCoinsPopup");
                menu = UpgradeScreen(c);
            });
            run.Frames(2);
            return menu;
        }

        [Fact]
        public void AnUpgradeSpendsAPointOnTheStatUpToTheCarsMaximumAndIsSaved()
        {
            using (var run = StartWithMachinePrizes())
            {
                run.Game.PlayerData.characterUpgradePoints[4] = 3;
                MenuCanvas canvas;
                CharacterUpgradeMenu menu = OpenUpgrades(run, out canvas);
                // Levels read as current/maximum. The three points are those set at index 4, the
                // entry for car 5.
                Assert.Equal("0/2", menu.massLevel.text);
                Assert.Equal("3", menu.points.text);
                Assert.True(menu.CharacterData.GetComponent<Animator>().GetBool("Show"));

                // With three points, three mass clicks stop at the maximum: the level reads 2/2
                // and one point is left. The mass button is disabled, the marker shows its check
                // mark, and the bar is 3.2 wide, written as 1.6 per level.
                menu.OnClickIncreseMass();
                menu.OnClickIncreseMass();
                menu.OnClickIncreseMass();
                run.Frames(1);
                Assert.Equal("2/2", menu.massLevel.text);
                Assert.Equal("1", menu.points.text);
                Assert.False(menu.plusMassButton.interactable);
                Assert.True(menu.plusAccelerationButton.interactable);
                Assert.Equal("upgrade_preview_button_check_mark", menu.massUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite.name);
                Assert.Equal(1.6f * 2, ((RectTransform)menu.massBar.transform).sizeDelta.x, 3);

                menu.OnClickIncreseAccelertion();
                Assert.Equal("1/2", menu.accelerationLevel.text);
                Assert.Equal("0", menu.points.text);
                // With no points left, the handling click changes nothing and shows the
                // out_of_upgrade popup. Three points were used in all.
                menu.OnClickIncreseHandling();
                run.Frames(1);
                Assert.Equal("0/2", menu.handlingLevel.text);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("out_of_upgrade"), canvas.Shown.titleObj.GetComponent<Text>().text);
                Assert.Equal(3, run.Game.PlayerData.statistics.upgradePointsUsed);

                // After three seconds of frames and a restart, the levels and remaining points
                // come back from the player's saved data.
                run.Frames(3 * 60);
                run.Restart();
                Assert.Equal(2, run.Game.PlayerData.massLevels[4]);
                Assert.Equal(1, run.Game.PlayerData.accelerationLevels[4]);
                Assert.Equal(0, run.Game.PlayerData.characterUpgradePoints[4]);
            }
        }

        [Fact]
        public void NextAndPreviousCharacterWrapAroundAndShowThatCarsLevels()
        {
            using (var run = StartWithMachinePrizes())
            {
                run.Game.PlayerData.characterUpgradePoints[0] = 7;
                MenuCanvas canvas;
                CharacterUpgradeMenu menu = OpenUpgrades(run, out canvas);
                // Starting from the last character, next wraps to car 1 with its 7 points, and
                // previous wraps back to the last car with 0 points.
                run.Game.activeCharacter = run.Game.numberOfCharacters;

                menu.OnClickNextCharacter();
                Assert.Equal(1, run.Game.activeCharacter);
                Assert.Equal("7", menu.points.text);
                menu.OnClickPreviousCharacter();
                Assert.Equal(run.Game.numberOfCharacters, run.Game.activeCharacter);
                Assert.Equal("0", menu.points.text);
            }
        }

        [Fact]
        public void AMilestoneMarkerPreviewsTheUpgradedCarAndASecondTapClosesIt()
        {
            // Thumbnail prefabs hold only images: they are left active, as a prefab is, so that its copy is.
            var thumbnail = new GameObject("Car5_blue");
            Child(thumbnail, "Body", typeof(Image)).GetComponent<Image>().sprite = NamedSprite("body");
            Resources.PlaceForTest("CarThumbnailsGenerated/" + thumbnail.name, thumbnail);
            // A red thumbnail is placed as well, with no images of its own.
            var red = new GameObject("Car5_red");
            Resources.PlaceForTest("CarThumbnailsGenerated/" + red.name, red);
            using (var run = StartWithMachinePrizes())
            {
                MenuCanvas canvas;
                CharacterUpgradeMenu menu = OpenUpgrades(run, out canvas);
                Button marker = menu.massUpgradePoint.GetComponentInChildren<Button>();

                // The first tap opens the mass preview, shows the copied thumbnail's Body image as
                // mass_body, and records ClickedOnUpgradePreview. A second tap on the same marker
                // closes the preview and clears shownUpgrade.
                marker.onClick.Invoke();
                UpgradePopup preview = menu.UpgradePopupScript;
                Assert.True(preview.gameObject.activeSelf);
                Assert.Equal("mass", preview.shownUpgrade);
                Image body = preview.GetComponentsInChildren<Image>(true).Single(i => i.name == "Body");
                Assert.Equal("mass_body", body.sprite.name);
                Assert.True(run.Game.PlayerData.ClickedOnUpgradePreview);

                marker.onClick.Invoke();
                run.Frames(1);
                Assert.False(preview.gameObject.activeSelf);
                Assert.Equal(string.Empty, preview.shownUpgrade);
            }
        }

        [Fact]
        public void TheUpgradeArrowsFadeInFromTheBottomThenOut()
        {
            // Runs without a GameRun, stepping EngineLoop directly.
            var root = new GameObject("UpgradeArrows");
            root.SetActive(false);
            UpgradeButtonAnimation arrows = root.AddComponent<UpgradeButtonAnimation>();
            arrows.arrowBottom = Child<Image>(root, "Bottom");
            arrows.arrowMid = Child<Image>(root, "Mid");
            arrows.arrowTop = Child<Image>(root, "Top");
            // All three arrows start fully transparent.
            foreach (Image i in new[] { arrows.arrowBottom, arrows.arrowMid, arrows.arrowTop }) i.color = new Color(1, 1, 1, 0);
            root.SetActive(true);

            // After two steps only the bottom arrow has begun to appear. After 45 more, the middle
            // arrow is opaque and the top is part way in. After 40 more, the bottom is fading
            // while the top is fully opaque.
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.True(arrows.arrowBottom.color.a > 0f);
            Assert.Equal(0f, arrows.arrowMid.color.a);
            for (int i = 0; i < 45; i++) EngineLoop.Step();
            Assert.True(arrows.arrowMid.color.a >= 1f);
            Assert.True(arrows.arrowTop.color.a > 0f && arrows.arrowTop.color.a < 1f);
            for (int i = 0; i < 40; i++) EngineLoop.Step();
            Assert.True(arrows.arrowBottom.color.a < 1f);
            Assert.Equal(1f, arrows.arrowTop.color.a);
            EngineLoop.RunFrames(0);
        }

        // ---- Unlocks ----

        [Fact]
        public void ItemsAreLockedAndUnlockedOnlyByTheirOwnWay()
        {
            // The locked lists are grouped by the way each car is unlocked: cars 1 and 4 by the
            // prize machine, car 2 by achievement, and car 3 by IAP.
            CarPrefabs(UnlockedBy.SlotMachine, UnlockedBy.Achievement, UnlockedBy.IAP, UnlockedBy.SlotMachine, UnlockedBy.None);
            using (var run = Start())
            {
                GameManager game = run.Game;
                Assert.Equal(new[] { 1, 4 }, game.GetLockedItems(ItemType.Car, UnlockedBy.SlotMachine).OrderBy(i => i));
                Assert.Equal(new[] { 2 }, game.GetLockedItems(ItemType.Car, UnlockedBy.Achievement));
                Assert.Equal(new[] { 3 }, game.GetLockedItems(ItemType.Car, UnlockedBy.IAP));
                // The starter car is open from the start and never locked.
                Assert.Empty(game.GetLockedItems(ItemType.Car, UnlockedBy.None));
                Assert.Equal(new[] { 5 }, game.GetUnlockedItems(ItemType.Car, UnlockedBy.None));

                game.AddItemToPlayersCollection(ItemType.Car, 4);
                Assert.Equal(new[] { 1 }, game.GetLockedItems(ItemType.Car, UnlockedBy.SlotMachine));
                Assert.Equal(new[] { 4 }, game.GetUnlockedItems(ItemType.Car, UnlockedBy.SlotMachine));
                // GetAllUnlockableItems counts locked and unlocked cars alike, here cars 1 and 4.
                Assert.Equal(2, game.GetAllUnlockableItems(ItemType.Car, UnlockedBy.SlotMachine).Count);
                // Adding a helmet with id 4 leaves openCarIds as it was: the starter car and car
                // 4.
                game.AddItemToPlayersCollection(ItemType.Helmet, 4);
                Assert.Equal(2, game.PlayerData.openCarIds.Count);
            }
        }

        /// <summary>
        /// 2000 coins are expected to cover the price and 10 are not. A refused buy changes neither
        /// the coins, the open cars, nor the statistics.
        /// </summary>
        [Theory]
        [InlineData(2000, true)]
        [InlineData(10, false)]
        public void ACharacterIsBoughtOnlyWithItsPriceInCoins(int coins, bool bought)
        {
            CarPrefabs(UnlockedBy.SlotMachine, UnlockedBy.SlotMachine);
            using (var run = Start())
            {
                run.Game.PlayerData.coins = coins;
                // The price comes from the store table, indexed by car id.
                int price = DriveAheadStoreAssets.CHARACTERPRIZES[2];
                using (var console = new Console())
                {
                    Assert.Equal(bought, run.Game.BuyCharacter(2));
                    // A BoughtCharacter line on the console is printed only when the buy succeeds.
                    Assert.Equal(bought, console.Text.Contains("BoughtCharacter"));
                }
                Assert.Equal(bought, run.Game.PlayerData.openCarIds.Contains(2));
                Assert.Equal(bought ? coins - price : coins, run.Game.PlayerData.coins);
                Assert.Equal(bought ? 1 : 0, run.Game.PlayerData.statistics.charactersUnlocked);
            }
        }

        // ---- Gifts ----

        [Fact]
        public void OpeningTheGiftRevealsWhatItHolds()
        {
            using (var run = Start())
            {
                GiftPopup gift = null;
                var canvas = new MenuCanvas(c =>
                {
                    // The gift is a popup prefab carrying a GiftPopup. Its first button, image and
                    // extra text start hidden and are revealed on opening.
                    GameObject prefab = c.PopupPrefab("GiftPopup", typeof(GiftPopup));
                    gift = prefab.GetComponent<GiftPopup>();
                    gift.giftButton = Child(prefab, "Gift", typeof(Image), typeof(Button));
                    gift.particles = Child(prefab, "Particles");
                    gift.particles.SetActive(false);
                    foreach (GameObject part in new[] { "Button1", "Image", "Extra" }.Select(n => prefab.transform.Find(n).gameObject)) part.SetActive(false);
                    c.Handler.giftPopupPrefab = prefab;
                });
                run.Frames(2);
                Popup popup = canvas.Handler.GetPopup(Popups.Gift);
                // Init sets the title, description, extra text and image. The image stays hidden
                // until the gift is opened.
                popup.Init("gift_title", "open_your_gift", "car_name_4", string.Empty, string.Empty, NamedSprite("car4_blue_built"), new Vector2(), () => popup.Hide());
                canvas.Handler.ShowPopup(popup);
                run.Frames(1);
                Assert.Equal("gift_title", popup.titleObj.GetComponent<Text>().text);
                Assert.False(popup.imageObj.activeSelf);

                // Opening hides the gift button and the description, shows the image and extra
                // text, and changes the title to the you_got string.
                popup.GetComponent<GiftPopup>().GiftButtonSelected();
                Assert.False(popup.GetComponent<GiftPopup>().giftButton.activeSelf);
                Assert.False(popup.descriptionObj.activeSelf);
                Assert.True(popup.imageObj.activeSelf);
                Assert.True(popup.extraText1.activeSelf);
                Assert.Equal("car_name_4", popup.extraText1.GetComponent<Text>().text);
                Assert.Equal("car4_blue_built", popup.imageObj.GetComponent<Image>().sprite.name);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("you_got"), popup.titleObj.GetComponent<Text>().text);

                // Button 1 runs the Hide callback given to Init, so no popup remains under the
                // canvas.
                popup.button1Obj.GetComponent<Button>().onClick.Invoke();
                run.Frames(1);
                Assert.Null(canvas.Shown);
            }
        }
    }
}
