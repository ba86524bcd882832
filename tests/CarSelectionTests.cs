/*
 * These tests drive the car selection screen, and the main menu's one-player button, through the
 * menu scene helpers in MenuTests. Start places the car prefabs, thumbnails and arena prefabs in
 * Resources before the GameRun exists, then registers the sprite names after one frame. Open sets
 * the players' AI flags and the first menu, builds the mode scenes, and clicks a mode button to
 * reach car selection. The arrow helpers step 15 frames per press so the list's move can end
 * before matchSettings is read. The tests check item order, locked items, and what Play, Buy, Use
 * CPU and the theme button write to matchSettings and player data.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>The car selection screen with the game's cars and arenas in its lists, and the main menu's first match.</summary>
    public class CarSelectionTests
    {
        // ---- The art and the scene's objects these jobs need ----

        static readonly int[] ArenaIds = { 51, 95, 98, 116, 121, 128, 129 };

        /// <summary>
        /// The game started with its art in place: cars 1 to 5 (a new player owns car 5) and their
        /// thumbnails, the arenas (a new player owns all but 98), and the scene's sprite list of their pictures
        /// and of the buy popup's check button.
        /// </summary>
        static GameRun Start()
        {
            // The five entries give cars 1 to 5, the ids the thumbnails below are named after.
            EconomyTests.CarPrefabs(Enumerable.Repeat(UnlockedBy.SlotMachine, 5).ToArray());
            foreach (int id in Enumerable.Range(1, 5))
                foreach (string colour in new[] { "blue", "red" })
                {
                    var thumbnail = new GameObject("Car" + id + "_" + colour);
                    // Each car gets an inactive blue thumbnail and an inactive red thumbnail,
                    // placed under CarThumbnailsGenerated as Car<id>_<colour>.
                    thumbnail.SetActive(false);
                    Resources.PlaceForTest("CarThumbnailsGenerated/" + thumbnail.name, thumbnail);
                }
            EconomyTests.LevelPrefabs(ArenaIds);
            // The game is created only after the prefabs are placed. One frame then runs its
            // start-up before the sprite list is set.
            var run = new GameRun();
            run.Frames(1);
            // This yields 19 names: car<id>_blue_built and car<id>_red_built for each of the five
            // cars, level<id> for each of the seven arenas, and the two states of the buy popup's
            // check button.
            MenuTests.Art(Enumerable.Range(1, 5).SelectMany(i => new[] { "car" + i + "_blue_built", "car" + i + "_red_built" })
                .Concat(ArenaIds.Select(id => "level" + id)).Concat(new[] { "CheckButtonSmallUp", "CheckButtonSmallDown" }).ToArray());
            return run;
        }

        /// <summary>The menu opened on the mode selection, then car selection entered as a mode's button does.</summary>
        static CarSelectionMenu Open(GameRun run, bool twoPlayers, out MenuTests.MenuScene scene)
        {
            // Player one is human. Player two is the CPU unless two players are wanted.
            run.Game.matchSettings.p1AIOn = false;
            run.Game.matchSettings.p2AIOn = !twoPlayers;
            // initialMenuOrder chooses the screen the menu opens on, so mode selection is shown
            // without passing through the main menu.
            run.Game.initialMenuOrder.Add(twoPlayers ? Menus.ModeSelection2P : Menus.ModeSelection);
            scene = MenuTests.ModeScenes();
            run.Frames(2);
            MenuHandler handler = scene.Handler;
            GameObject from = twoPlayers ? handler.modeSelection2PMenuObj : handler.modeSelectionMenuObj;
            // Local in the 2P menu and Classic in the 1P menu are the buttons that lead on to car
            // selection.
            if (twoPlayers) from.GetComponent<ModeSelectionMenu2P>().OnClickLocal();
            else from.GetComponent<ModeSelectionMenu>().OnClickClassic();
            MenuTests.FinishTransition(from, handler.carSelectionMenuObj);
            run.Frames(1);
            return handler.carSelectionMenuObj.GetComponent<CarSelectionMenu>();
        }

        static T List<T>(GameObject view) where T : ScrollViewBehavior { return view.GetComponent<T>(); }

        /// <summary>The list's arrow pressed, and the frames its move takes.</summary>
        static void Right(GameRun run, ScrollViewBehavior list, int presses = 1)
        {
            // Each press is followed by 15 frames, the time the tests allow for the list's move
            // before they read the selection.
            for (int i = 0; i < presses; i++)
            {
                list.OnRightClick();
                run.Frames(15);
            }
        }

        static int[] Ids(ScrollViewBehavior list)
        {
            // This reads objectId for every index from 0 to ItemCount - 1 in display order, with 0
            // as the random entry. For a new player the car list reads 0, 5, 1, 2, 3, 4.
            return Enumerable.Range(0, list.ItemCount).Select(i => list.ObjectAtIndex(i, true).GetComponent<CarSelectionScrollViewItem>().objectId).ToArray();
        }

        /// <summary>
        /// Play counts as enabled when the start button's SoundButton is interactable.
        /// </summary>
        static bool PlayEnabled(CarSelectionMenu menu) { return menu.startGameButton.GetComponent<SoundButton>().interactable; }

        /// <summary>
        /// The buy button is the first child of the label that shows the current item's name.
        /// </summary>
        static Button BuyButton(ScrollViewBehavior list) { return list.currentItemName.transform.GetChild(0).GetComponent<Button>(); }

        // ---- The jobs ----

        [Fact]
        public void TwoPlayersPickTheirCarsAndAnArenaAndPlayHandsThemToTheMatch()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene;
                CarSelectionMenu menu = Open(run, true, out scene);
                CarScrollView blue = List<CarScrollView>(menu.scrollViewCarsBlue), red = List<CarScrollView>(menu.scrollViewCarsRed);
                ArenaScrollView arenas = List<ArenaScrollView>(menu.scrollViewArenas);
                // Every list opens on the random entry, whose label is the localized "random".
                Assert.Equal(LocalizationManager.Instance.GetString("random"), blue.currentItemName.text);

                // Blue's right press moves from random to car 5. Red's left press wraps from
                // random to the last item, car 4. Two right presses on the arenas go past 51 to
                // 95. Hence p1Car 5, p2Car 4 and level 95.
                Right(run, blue);
                red.OnLeftClick();
                run.Frames(15);
                Right(run, arenas, 2);
                GameManager.MatchSettings match = run.Game.matchSettings;
                Assert.Equal(new[] { 5, 4, 95 }, new[] { match.p1Car, match.p2Car, match.level });
                string arenaName = LocalizationManager.Instance.GetString("level_name_95");
                // The arena label is the localized name with only its first letter made upper
                // case.
                Assert.Equal(char.ToUpperInvariant(arenaName[0]) + arenaName.Substring(1), arenas.currentItemName.text);
                // Play is off because red's car 4 is locked.
                Assert.False(PlayEnabled(menu));

                // The red player's car 4 is not theirs: they go on, round past random, to the one they own.
                Right(run, red, 2);
                // From index 5 (car 4), two presses pass index 0 and stop on index 1, which is car
                // 5.
                Assert.Equal(5, match.p2Car);
                run.Frames(1);
                Assert.True(PlayEnabled(menu));

                // Swapping to helmets hides the blue car list. Swapping back leaves both picks at
                // car 5.
                menu.SwapCarsToHelmets();
                Assert.False(menu.scrollViewCarsBlue.activeSelf);
                menu.SwapCarsToHelmets();
                Assert.Equal(new[] { 5, 5 }, new[] { match.p1Car, match.p2Car });

                // Play loads the Game scene after one frame. Its log line names both cars and the
                // arena's localization key.
                string log = GameRun.Log(() => { menu.OnClickPlay(); run.Frames(1); });
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(new[] { 5, 5, 95 }, new[] { match.p1Car, match.p2Car, match.level });
                // p2AIOn stays false, because both players were human.
                Assert.False(match.p2AIOn);
                Assert.Contains("Log car p1 car5 car p2 car5 level level_name_95", log);
            }
        }

        /// <summary>The menu scene opened on its main menu, with a car selection screen to go on to, and what else a test adds.</summary>
        internal static MenuTests.MenuScene MainMenuScene(Action<MenuTests.MenuScene> more = null)
        {
            // The setup callback destroys the default main menu object and replaces it with a
            // MainMenu screen that has the child objects its fields point to, plus a car selection
            // screen. The caller's extra setup runs last, so it can replace either one.
            return new MenuTests.MenuScene(s =>
            {
                UnityEngine.Object.DestroyImmediate(s.Handler.mainMenuObj);
                GameObject screen = s.Handler.mainMenuObj = s.Screen<MainMenu>("Main");
                MainMenu main = screen.GetComponent<MainMenu>();
                main.testingMenu = s.Child("TestingMenu", screen);
                main.missionsButton = s.Child("Missions", screen);
                main.coinButton = s.Child("Coins", screen);
                main.logo = s.Child("Logo", screen);
                main.singlePlayerButton = s.Child("SinglePlayer", screen);
                main.kothButton = s.Child("Koth", screen);
                s.Handler.carSelectionMenuObj = s.Screen<MenuScreenBase>("CarSelection");
                if (more != null) more(s);
            });
        }

        [Fact]
        public void TheFirstOnePlayerMatchSkipsCarSelectionWithCarFiveOnAStarterArena()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene = MainMenuScene();
                run.Frames(2);
                // A new player is still in the Intro phase.
                Assert.Equal((int)GamePhase.Intro, run.Game.PlayerData.gamePhase);

                // In the intro, 1P goes straight to a football match: cars and helmets are all 5,
                // and player two is the CPU. The arena comes from 51, 116, 121, 128 and 129, so
                // neither the locked 98 nor 95 is used.
                string log = GameRun.Log(() => { scene.Handler.mainMenuObj.GetComponent<MainMenu>().OnClick1P(); run.Frames(1); });
                GameManager.MatchSettings match = run.Game.matchSettings;
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(GameMode.Football, match.gameMode);
                Assert.Equal(new[] { 5, 5, 5, 5 }, new[] { match.p1Car, match.p1Helmet, match.p2Car, match.p2Helmet });
                Assert.True(match.p2AIOn);
                Assert.Contains(match.level, new[] { 51, 116, 121, 128, 129 });
                Assert.Contains("Car Selection P1:Car - car5", log);
                Assert.Contains("Level Selection:Level - level_name_" + match.level, log);
            }
        }

        // ---- The rules these rest on ----

        [Fact]
        public void AfterTheIntroOnePlayerGoesToCarSelectionAgainstTheCpu()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene = MainMenuScene();
                run.Frames(2);
                // This moves past the intro and clears p2AIOn, to show that 1P itself switches the
                // CPU on and opens car selection instead of a match.
                run.Game.PlayerData.gamePhase = (int)GamePhase.IntroItemLevelOne;
                run.Game.matchSettings.p2AIOn = false;

                scene.Handler.mainMenuObj.GetComponent<MainMenu>().OnClick1P();
                run.Frames(1);
                Assert.NotEqual("Game", SceneManager.GetActiveScene().name);
                Assert.True(scene.Handler.carSelectionMenuObj.activeSelf);
                Assert.True(run.Game.matchSettings.p2AIOn);
            }
        }

        [Fact]
        public void TheListsStartOnRandomThenWhatThePlayerOwnsAndALockedArenaOffersItsPrice()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene;
                CarSelectionMenu menu = Open(run, false, out scene);
                ArenaScrollView arenas = List<ArenaScrollView>(menu.scrollViewArenas);
                // Owned items follow random: car 5 comes before cars 1 to 4, and every arena
                // except 98 comes in id order before 98.
                Assert.Equal(new[] { 0, 5, 1, 2, 3, 4 }, Ids(List<CarScrollView>(menu.scrollViewCarsBlue)));
                Assert.Equal(new[] { 0, 51, 95, 116, 121, 128, 129, 98 }, Ids(arenas));
                Assert.True(PlayEnabled(menu));

                // Left from random wraps to the last item, the locked arena 98. Its label is
                // emptied and the buy button shows LEVELPRICES[98].
                arenas.OnLeftClick();
                run.Frames(15);
                Assert.Equal(98, run.Game.matchSettings.level);
                Assert.False(PlayEnabled(menu));
                Assert.Equal("", arenas.currentItemName.text);
                Assert.True(BuyButton(arenas).gameObject.activeSelf);
                Assert.Equal(DriveAheadStoreAssets.LEVELPRICES[98].ToString(), BuyButton(arenas).GetComponentInChildren<Text>().text);
            }
        }

        // A coins popup prefab: the buy confirmation turns its second button into a check mark with
        // two children it hides, and starts its particle effect.
        static GameObject CoinsPopup(MenuTests.MenuScene scene, string name)
        {
            GameObject prefab = MenuTests.PopupPrefab<Popup>(scene, name);
            Popup popup = prefab.GetComponent<Popup>();
            scene.Child("Price", popup.button2Obj);
            scene.Child("Coin", popup.button2Obj);
            popup.uiParticleEffect = scene.Child("Particles", prefab);
            // The particles start inactive, so the test can see the purchase switch them on.
            popup.uiParticleEffect.SetActive(false);
            return prefab;
        }

        [Fact]
        public void ALockedCarSendsAPlayerShortOfCoinsToTheShopAndIsBoughtWithEnough()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene;
                CarSelectionMenu menu = Open(run, false, out scene);
                // Both popups are assigned before any purchase, since the buy button opens one of
                // them.
                scene.Handler.DirectBuyPopup = CoinsPopup(scene, "DirectBuy");
                scene.Handler.OutOfCoinsPopup = CoinsPopup(scene, "OutOfCoins");
                CarScrollView blue = List<CarScrollView>(menu.scrollViewCarsBlue);
                // Two presses go from random past car 5 to car 1, a locked car whose price
                // CHARACTERPRIZES[1] appears on the buy button.
                Right(run, blue, 2);
                Assert.Equal(1, run.Game.matchSettings.p1Car);
                Assert.False(PlayEnabled(menu));
                Assert.Equal(DriveAheadStoreAssets.CHARACTERPRIZES[1].ToString(), BuyButton(blue).GetComponentInChildren<Text>().text);

                // With a new player's coins, the out-of-coins popup opens and the list stops
                // taking touches. Its second button restores touches and opens the IAP shop.
                BuyButton(blue).onClick.Invoke();
                Popup shop = scene.Handler.GetComponentInChildren<Popup>();
                Assert.Equal(LocalizationManager.Instance.GetString("not_enough_coins"), shop.titleObj.GetComponent<Text>().text);
                Assert.False(blue.touchEnabled);
                shop.button2Obj.GetComponent<Button>().onClick.Invoke();
                Assert.True(blue.touchEnabled);
                Assert.True(scene.Handler.iapShopMenuObj.activeSelf);
                run.Frames(1);

                // With 5000 coins, the DirectBuy popup opens instead. Confirming it deducts the
                // price, adds car 1 to openCarIds, retitles the popup and starts its particles.
                run.Game.PlayerData.coins = 5000;
                BuyButton(blue).onClick.Invoke();
                Popup buy = scene.Handler.GetComponentsInChildren<Popup>().Single(p => p.name.StartsWith("DirectBuy"));
                buy.button2Obj.GetComponent<Button>().onClick.Invoke();
                Assert.Equal(5000 - DriveAheadStoreAssets.CHARACTERPRIZES[1], run.Game.PlayerData.coins);
                Assert.Contains(1, run.Game.PlayerData.openCarIds);
                Assert.Equal(LocalizationManager.Instance.GetString("new_character"), buy.titleObj.GetComponent<Text>().text);
                Assert.True(buy.uiParticleEffect.activeSelf);
                // Car 1 now sits among the owned cars ahead of 5. The red list is reordered the
                // same way.
                Assert.Equal(new[] { 0, 1, 5, 2, 3, 4 }, Ids(blue));
                // Once the list settles, car 1 is still selected and Play is enabled.
                run.Frames(15);
                Assert.Equal(1, run.Game.matchSettings.p1Car);
                Assert.True(PlayEnabled(menu));
                Assert.Equal(new[] { 0, 1, 5, 2, 3, 4 }, Ids(List<CarScrollView>(menu.scrollViewCarsRed)));
            }
        }

        [Fact]
        public void UsingTheCpuDropsTheCarPlayerTwoPicked()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene;
                CarSelectionMenu menu = Open(run, true, out scene);
                CarScrollView red = List<CarScrollView>(menu.scrollViewCarsRed);
                Right(run, red);
                Assert.Equal(5, run.Game.matchSettings.p2Car);

                // Use CPU sets red back to index 0 and p2Car to 0, and turns p2AIOn on.
                menu.OnClickUseCPU();
                Assert.Equal(0, red.CurrentItem);
                Assert.Equal(0, run.Game.matchSettings.p2Car);
                Assert.True(run.Game.matchSettings.p2AIOn);
            }
        }

        [Fact]
        public void OnRandomArenaTheThemeButtonStepsThroughTheSportsAndOnARealArenaDoesNothing()
        {
            using (var run = Start())
            {
                MenuTests.MenuScene scene;
                CarSelectionMenu menu = Open(run, false, out scene);
                ArenaScrollView arenas = List<ArenaScrollView>(menu.scrollViewArenas);
                // Six presses on the random arena: the level drops by one from -2 to -6, and the
                // sixth press returns it to 0.
                var levels = Enumerable.Range(0, 6).Select(i => { arenas.OnClickTheme(); return run.Game.matchSettings.level; }).ToArray();
                Assert.Equal(new[] { -2, -3, -4, -5, -6, 0 }, levels);

                // On arena 51, the theme button leaves the level at 51.
                Right(run, arenas);
                arenas.OnClickTheme();
                Assert.Equal(51, run.Game.matchSettings.level);
            }
        }
    }
}
