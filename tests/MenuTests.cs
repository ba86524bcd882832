/*
 * Runs xUnit tests of the menu scene by building its Unity object tree in code instead of loading
 * it: MenuScene assembles the canvas, the screens and the sidebar, and further helpers add popup
 * prefabs, the mode and car selection screens, and the sprites the AssetManager serves. Most tests
 * open a GameRun, let one frame pass, change player or match data, build the scene, and then let
 * two more frames pass so its components wake and start before the test drives them. A test then
 * calls click handlers and transitions directly, fires the screens' animation events by
 * reflection, and asserts on active state, sprite names, sorting orders and the GameRun's match
 * settings. State set before the scene is built, such as initialMenuOrder, the replaced
 * AssetManager or MyNetworkManager.disconnectionInfo, is what the menu reads when it starts.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test disposes its GameRun through using, so the run ends even when an assertion
    /// throws.
    /// </summary>
    public class MenuTests
    {
        // The menu scene's objects: the canvas with the MenuHandler, its screens, the sidebar, the
        // onboarding layer, the event system and the coin meter. Built inactive, then opened at once,
        // as a scene loads.
        internal sealed class MenuScene
        {
            /// <summary>
            /// Root is the MenuHandler's own GameObject, so Handler.transform and Root.transform
            /// are the same transform, and every Child built without a parent sits directly under
            /// the handler.
            /// </summary>
            public readonly GameObject Root = new GameObject("Canvas");
            public readonly MenuHandler Handler;
            public readonly SidebarScript Sidebar;

            public MenuScene(Action<MenuScene> fill = null)
            {
                // Unity wakes no component on an inactive object, so MenuHandler and the rest stay
                // asleep until every field and the caller's fill have been set, and then wake
                // together when Root is switched on at the end.
                Root.SetActive(false);
                Handler = Root.AddComponent<MenuHandler>();
                Root.AddComponent<CanvasScaler>();
                Handler.coinMeter = Child("CoinMeter");
                Child("EventSystem").AddComponent<EventSystem>();
                GameObject layer = Child("OnboardingBlackLayer");
                layer.AddComponent<Image>();
                layer.AddComponent<Canvas>();
                layer.AddComponent<OnboardingBlackLayerV2>();

                GameObject side = Child("Sidebar");
                // The sidebar starts inactive; the sidebar test later asserts it is active after
                // start-up, so something in the scene switches it on.
                side.SetActive(false);
                Sidebar = side.AddComponent<SidebarScript>();
                Sidebar.Button1PSide = SidebarButton("Button1P");
                Sidebar.SettingsButton = SidebarButton("Settings");
                Sidebar.UpgradeButton = SidebarButton("Upgrade");
                Sidebar.CasinoButton = SidebarButton("Casino");
                Sidebar.MissionButton = SidebarButton("Mission");
                Sidebar.TutorialPopUpUpgrade = Child("TutorialUpgrade");
                Sidebar.TutorialPopUpCasino = Child("TutorialCasino");
                Sidebar.TutorialPopUpStart = Child("TutorialStart");
                Sidebar.TutorialPopUpMission = Child("TutorialMission");
                // One selected and one unselected sprite is made per Utils.Menus value, so the
                // arrays are as long as the enum has values.
                int menus = Enum.GetValues(typeof(Utils.Menus)).Length;
                Sidebar.ButtonSelectedSprites = Sprites(menus, "selected");
                Sidebar.ButtonUnselectedSprites = Sprites(menus, "unselected");
                Handler.Sidebar = side;

                Handler.mainMenuObj = Screen<MenuScreenBase>("Main");
                Handler.settingsMenuObj = Screen<MenuScreenBase>("Settings");
                Handler.iapShopMenuObj = Screen<MenuScreenBase>("IAPShop");
                // fill runs while Root is still inactive, so the prefabs and screens it adds are
                // in place before MenuHandler wakes.
                if (fill != null) fill(this);
                Root.SetActive(true);
            }

            /// <summary>
            /// With no parent given, the new object hangs under Root; the parent's transform is
            /// taken at call time, so a child of an inactive object is itself inactive in the
            /// hierarchy.
            /// </summary>
            public GameObject Child(string name, GameObject parent = null)
            {
                var go = new GameObject(name);
                go.transform.SetParent((parent ?? Root).transform);
                return go;
            }

            /// <summary>
            /// The screen is switched off before T is added, so T does not wake while the scene is
            /// built. Its Awake waits until the menu activates the screen, even after Root is on.
            /// </summary>
            public GameObject Screen<T>(string name) where T : MenuScreenBase
            {
                GameObject go = Child(name);
                // Adding a RectTransform replaces the plain Transform that a new GameObject has,
                // which the UI components on the screen need.
                go.AddComponent<RectTransform>();
                go.SetActive(false);
                go.AddComponent<T>();
                return go;
            }

            GameObject SidebarButton(string name)
            {
                // Sidebar is already assigned when this runs, so the button goes under the sidebar
                // object rather than under Root.
                GameObject go = Child(name, Sidebar.gameObject);
                go.AddComponent<Image>();
                go.AddComponent<Button>();
                go.AddComponent<Animator>();
                return go;
            }

            /// <summary>
            /// Each sprite's name is the given prefix plus its index, e.g. "selected0" through
            /// "selected" followed by count minus one. The sidebar test reads these names back to
            /// see which index a button shows.
            /// </summary>
            static Sprite[] Sprites(int count, string name)
            {
                var sprites = new Sprite[count];
                for (int i = 0; i < count; i++)
                {
                    // A 1x1 texture is enough: the tests compare sprites only by name or
                    // reference, never by pixels.
                    sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                    sprites[i].name = name + i;
                }
                return sprites;
            }
        }

        // The screens' animation events, which the engine calls by name at the end of the Show and
        // Hide animations.
        static void AnimationEvent(GameObject screen, string method)
        {
            // GetMethod returns null when the screen's type has no method of that name, and the
            // Invoke that follows then throws a NullReferenceException. The null argument array
            // fits the parameterless event methods.
            MenuScreenBase script = screen.GetComponent<MenuScreenBase>();
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(script, null);
        }

        /// <summary>
        /// Fires the incoming screen's InTransitionFinished first and the outgoing screen's
        /// OutTransitionFinished second, standing in for the two animations ending. After it, the
        /// tests expect GetCurrentMenu to return the incoming screen.
        /// </summary>
        internal static void FinishTransition(GameObject from, GameObject to)
        {
            AnimationEvent(to, "InTransitionFinished");
            AnimationEvent(from, "OutTransitionFinished");
        }

        // The sprite list the scene's AssetManager holds (the start-up one has none: no art here).
        internal static void Art(params string[] spriteNames)
        {
            // DestroyImmediate removes the running AssetManager at once rather than at frame end,
            // so it is gone before the replacement below wakes.
            UnityEngine.Object.DestroyImmediate(AssetManager.Instance.gameObject);
            var go = new GameObject("AssetManager");
            // The new manager's object is inactive until spriteReferences is set, so the list is
            // in place when its Awake and OnEnable run on SetActive(true).
            go.SetActive(false);
            // Each given name becomes a 1x1 sprite of that name, e.g. Art("button_quit_up",
            // "button_quit_down") serves exactly those two sprites.
            var sprites = new Sprite[spriteNames.Length];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                sprites[i].name = spriteNames[i];
            }
            go.AddComponent<AssetManager>().spriteReferences = sprites;
            go.SetActive(true);
        }

        // A popup prefab as the scene holds it: its own canvas, a title, a description and two buttons.
        internal static GameObject PopupPrefab<T>(MenuScene scene, string name) where T : PopupBase
        {
            GameObject go = scene.Child(name);
            // The prefab stays inactive under the scene so that nothing on it runs; the menu
            // clones it when it needs a popup.
            go.SetActive(false);
            go.AddComponent<Canvas>();
            T popup = go.AddComponent<T>();
            // The title, description and two buttons are built only when T is a Popup. The season
            // popups come back bare, and their test wires its own fields.
            var full = popup as Popup;
            if (full != null)
            {
                full.titleObj = scene.Child("Title", go);
                full.titleObj.AddComponent<Text>();
                full.descriptionObj = scene.Child("Description", go);
                full.descriptionObj.AddComponent<Text>();
                full.button1Obj = scene.Child("Button1", go);
                full.button1Obj.AddComponent<Image>();
                full.button1Obj.AddComponent<Button>();
                full.button2Obj = scene.Child("Button2", go);
                full.button2Obj.AddComponent<Image>();
                full.button2Obj.AddComponent<Button>();
            }
            return go;
        }

        /// <summary>
        /// Init receives the title, empty strings for the other texts, a default position, and a
        /// last callback that hides the same popup. The queue test clicks button1 and sees the
        /// popup hide, so that callback is wired to button1.
        /// </summary>
        static Popup InfoPopup(MenuHandler menu, string title)
        {
            Popup popup = menu.GetPopup(Utils.Popups.Info);
            popup.Init(title, "", "", "", "", null, default(Vector2), () => popup.Hide());
            return popup;
        }

        /// <summary>
        /// Traced: first opens on an empty queue at sorting order 1001, and second waits inactive
        /// behind it. over bypasses the queue at 1002, above first, and closing it leaves second
        /// waiting. Closing first then lets second open at 1001.
        /// </summary>
        [Fact]
        public void PopupsQueueAboveTheScreensAndABypassingPopupLeavesTheQueueAlone()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                var scene = new MenuScene(s => s.Handler.infoPopupPrefab = PopupPrefab<Popup>(s, "InfoPopup"));
                run.Frames(2);
                MenuHandler menu = scene.Handler;
                Popup first = InfoPopup(menu, "first"), second = InfoPopup(menu, "second"), over = InfoPopup(menu, "over");
                // GetPopup parents the new popup under the handler, and the popup stays inactive
                // until ShowPopup is called.
                Assert.Same(menu.transform, first.transform.parent);
                Assert.False(first.gameObject.activeSelf);

                menu.ShowPopup(first);
                menu.ShowPopup(second);
                Assert.True(first.gameObject.activeSelf);
                Assert.Equal("first", first.titleObj.GetComponent<Text>().text);
                Assert.Equal(1001, first.GetComponent<Canvas>().sortingOrder);
                Assert.False(second.gameObject.activeSelf);

                // The second argument true lets over open while first is still showing. The test
                // does not assert that second's place in the queue moved.
                menu.ShowPopup(over, true);
                Assert.Equal(1002, over.GetComponent<Canvas>().sortingOrder);
                over.button1Obj.GetComponent<Button>().onClick.Invoke();
                Assert.False(over.gameObject.activeSelf);
                Assert.False(second.gameObject.activeSelf);

                first.button1Obj.GetComponent<Button>().onClick.Invoke();
                Assert.True(second.gameObject.activeSelf);
                Assert.Equal(1001, second.GetComponent<Canvas>().sortingOrder);
                // Unity destroys objects at the end of the frame, so only after a frame do first
                // and over compare equal to null through Unity's overloaded ==. second is still
                // alive.
                run.Frames(1);
                Assert.True(first == null && over == null);
                Assert.NotNull(second);
            }
        }

        /// <summary>
        /// The prompt is built from noCoinsPopUpPrefab, the only popup prefab this scene has. Art
        /// supplies the quit button sprites the prompt asks for by name.
        /// </summary>
        [Fact]
        public void TheBackKeyAsksToQuitThenClosesThePrompt()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                Art("button_quit_up", "button_quit_down");
                var scene = new MenuScene(s => s.Handler.noCoinsPopUpPrefab = PopupPrefab<Popup>(s, "NoCoinsPopup"));
                run.Frames(2);

                // PressKeyForTest queues Escape, and the frame that follows lets the menu's update
                // read it.
                Input.PressKeyForTest(KeyCode.Escape);
                run.Frames(1);
                Popup prompt = scene.Handler.GetComponentInChildren<Popup>();
                Assert.NotNull(prompt);
                Assert.Equal(LocalizationManager.Instance.GetString("prompt_exit"), prompt.titleObj.GetComponent<Text>().text);
                Assert.Equal("button_quit_up", prompt.button2Obj.GetComponent<Image>().sprite.name);

                Input.PressKeyForTest(KeyCode.Escape);
                run.Frames(1);
                // The second Escape closes the prompt. After the frame the popup object compares
                // equal to null and no Popup is left under the handler.
                Assert.True(prompt == null);
                Assert.Null(scene.Handler.GetComponentInChildren<Popup>());
            }
        }

        /// <summary>
        /// The unclaimed Gold reward is set before the scene is built, so the menu finds it on
        /// start: the reward is cleared to -1, coins rise, and the season end popup opens.
        /// </summary>
        [Fact]
        public void TheEndedSeasonsChestIsGivenAndItsPopupsFollowEachOther()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // showLeagueOnBoarding is set to false before start-up as part of this test's
                // setup.
                run.Game.PlayerData.showLeagueOnBoarding = false;
                run.Game.PlayerData.unclaimedReward = (int)LeagueManager.Ranks.Gold;
                int coins = run.Game.PlayerData.coins;
                var scene = new MenuScene(s =>
                {
                    s.Handler.seasonEndPrefab = PopupPrefab<SeasonEndPopup>(s, "SeasonEnd");
                    SeasonEndPopup end = s.Handler.seasonEndPrefab.GetComponent<SeasonEndPopup>();
                    end.title = s.Child("Title", end.gameObject).AddComponent<Text>();
                    end.description = s.Child("Description", end.gameObject).AddComponent<Text>();
                    s.Handler.seasonChestPrefab = PopupPrefab<SeasonChestPopup>(s, "SeasonChest");
                    // SeasonChestPopup is not built up by PopupPrefab, so its title, chest button,
                    // flash image, Animator and AnimationControlScript are added here on the
                    // prefab itself.
                    s.Handler.seasonChestPrefab.GetComponent<SeasonChestPopup>().title = s.Child("Title", s.Handler.seasonChestPrefab).AddComponent<Text>();
                    s.Handler.seasonChestPrefab.GetComponent<SeasonChestPopup>().ChestButton = s.Child("Chest", s.Handler.seasonChestPrefab).AddComponent<Button>();
                    GameObject flash = s.Child("Flash", s.Handler.seasonChestPrefab);
                    flash.AddComponent<Image>();
                    s.Handler.seasonChestPrefab.AddComponent<Animator>();
                    s.Handler.seasonChestPrefab.AddComponent<AnimationControlScript>().WhiteFlashScript = flash.AddComponent<FlashWhite>();
                    // The claim rewards prefab is a plain inactive object. Nothing on it runs, and
                    // the test only counts its clones.
                    s.Handler.claimingMissionRewardsPrefab = s.Child("ClaimRewards");
                    s.Handler.claimingMissionRewardsPrefab.SetActive(false);
                });
                run.Frames(2);
                Assert.Equal(-1, run.Game.PlayerData.unclaimedReward);
                Assert.True(run.Game.PlayerData.coins > coins);

                SeasonEndPopup endPopup = scene.Handler.GetComponentInChildren<SeasonEndPopup>();
                Assert.NotNull(endPopup);
                Assert.NotEqual("", endPopup.title.text);
                // ShowNextPopup on the end popup opens the chest popup. After a frame the end
                // popup has been destroyed and compares equal to null.
                endPopup.ShowNextPopup();
                run.Frames(1);
                SeasonChestPopup chest = scene.Handler.GetComponentInChildren<SeasonChestPopup>();
                Assert.NotNull(chest);
                Assert.True(endPopup == null);

                chest.ShowNextPopup();
                // The chest's button turns non-interactable at once. The twelve frames that follow
                // let the chest finish and destroy itself.
                Assert.False(chest.ChestButton.interactable);
                run.Frames(12);
                Assert.True(chest == null);
                // Cast enumerates only the handler's direct children. StartsWith also matches the
                // "(Clone)" suffix Unity gives to instances, so 2 counts the inactive prefab
                // itself plus one spawned claim rewards object.
                Assert.Equal(2, scene.Handler.transform.Cast<Transform>().Count(t => t.name.StartsWith("ClaimRewards")));
            }
        }

        /// <summary>
        /// Each forward transition is refused while another is still running. The current menu
        /// changes only when FinishTransition fires the animation events, and
        /// TransitionToPreviousScreen walks back along the recorded history.
        /// </summary>
        [Fact]
        public void ScreensMoveForwardAndBackThroughTheHistory()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // gamePhase is set before the scene is built, so the menu reads it when it starts.
                run.Game.PlayerData.gamePhase = 6;
                var scene = new MenuScene();
                run.Frames(2);
                MenuHandler menu = scene.Handler;
                Assert.Same(menu.mainMenuObj, menu.GetCurrentMenu());
                Assert.True(menu.mainMenuObj.activeSelf);

                Assert.True(menu.TransitionToNextScreen(Utils.Menus.Settings));
                Assert.True(menu.settingsMenuObj.activeSelf);
                // Settings is still animating in, so both the check and the call refuse IAPShop.
                // canTransitionToNextScreen gives the same answer that TransitionToNextScreen acts
                // on.
                Assert.False(menu.canTransitionToNextScreen(Utils.Menus.IAPShop));
                Assert.False(menu.TransitionToNextScreen(Utils.Menus.IAPShop));
                FinishTransition(menu.mainMenuObj, menu.settingsMenuObj);
                Assert.Same(menu.settingsMenuObj, menu.GetCurrentMenu());
                Assert.False(menu.mainMenuObj.activeSelf);
                Assert.True(menu.IsAnimationFinished());

                menu.TransitionToPreviousScreen();
                FinishTransition(menu.settingsMenuObj, menu.mainMenuObj);
                Assert.Same(menu.mainMenuObj, menu.GetCurrentMenu());
            }
        }
        /// <summary>
        /// The sidebar's sprite names carry the array index: Button1P shows entry 1 and Settings
        /// shows entry 9, swapped between the selected and unselected arrays as the selection
        /// moves.
        /// </summary>
        [Fact]
        public void TheSidebarMovesToTheScreenItNamesAndFollowsTheOnboardingPhase()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                run.Game.PlayerData.gamePhase = 6;
                var scene = new MenuScene();
                run.Frames(2);
                MenuHandler menu = scene.Handler;
                SidebarScript side = scene.Sidebar;
                Assert.True(side.gameObject.activeSelf);
                Assert.Equal("selected1", side.Button1PSide.GetComponent<Image>().sprite.name);

                side.OnClick((int)Utils.Menus.Settings);
                Assert.True(menu.settingsMenuObj.activeSelf);
                // ExitDir and EnterDir are the directions the sidebar gives the two screens. The
                // test pins the values 2 and 0 as set.
                Assert.Equal(2, menu.mainMenuObj.GetComponent<MenuScreenBase>().ExitDir);
                Assert.Equal(0, menu.settingsMenuObj.GetComponent<MenuScreenBase>().EnterDir);
                Assert.Equal("unselected1", side.Button1PSide.GetComponent<Image>().sprite.name);
                Assert.Equal("selected9", side.SettingsButton.GetComponent<Image>().sprite.name);

                // Refused while the transition runs: the selection stays.
                side.OnClick((int)Utils.Menus.Main);
                Assert.Equal("selected9", side.SettingsButton.GetComponent<Image>().sprite.name);
                Assert.Equal("unselected1", side.Button1PSide.GetComponent<Image>().sprite.name);

                Assert.True(side.CasinoButton.GetComponent<Button>().interactable);
                // Changing gamePhase while the scene runs takes effect after a frame: Upgrade
                // stays clickable, Casino is locked, and the upgrade tutorial popup is shown.
                run.Game.PlayerData.gamePhase = 2;
                run.Frames(1);
                Assert.True(side.UpgradeButton.GetComponent<Button>().interactable);
                Assert.False(side.CasinoButton.GetComponent<Button>().interactable);
                Assert.True(side.TutorialPopUpUpgrade.activeSelf);
            }
        }

        // The mode and car selection screens with their art, opening on the given screen.
        static MenuScene OpenModeScenesOn(GameRun run, Utils.Menus first)
        {
            run.Frames(1);
            // initialMenuOrder and the car selection art are set up before the scene is built, so
            // the menu opens on the given screen and finds its sprites when it wakes.
            run.Game.initialMenuOrder.Add(first);
            CarSelectionArt(run.Game);
            MenuScene scene = ModeScenes();
            run.Frames(2);
            return scene;
        }

        // The menu scene with the mode selection screens, the car selection screen and the 2P info screen.
        internal static MenuScene ModeScenes()
        {
            return new MenuScene(s =>
            {
                s.Handler.modeSelectionMenuObj = s.Screen<ModeSelectionMenu>("ModeSelection");
                s.Handler.modeSelection2PMenuObj = s.Screen<ModeSelectionMenu2P>("ModeSelection2P");
                s.Handler.missionMenuObj = s.Screen<MenuScreenBase>("MissionMenu");
                GameObject info = s.Child("MultiplayerInfoScreen");
                info.SetActive(false);
                MultiplayerInfoScreen infoScreen = info.AddComponent<MultiplayerInfoScreen>();
                infoScreen.searchingPanel = s.Child("Searching", info);
                infoScreen.opponentLeftPanel = s.Child("OpponentLeft", info);
                infoScreen.disconnectedPanel = s.Child("Disconnected", info);

                // The assignment yields the new screen object, so cars holds the car selection
                // screen and becomes the parent of everything built below.
                GameObject cars = s.Handler.carSelectionMenuObj = s.Screen<CarSelectionMenu>("CarSelection");
                CarSelectionMenu menu = cars.GetComponent<CarSelectionMenu>();
                menu.SportsTypePopUp = s.Child("SportsTypePopUp", cars);
                menu.ThemeButtonTutorial = s.Child("ThemeButtonTutorial", cars);
                menu.coinMeter = s.Child("CoinMeter", cars);
                // CoinCount is the coin meter's first child, the one the car selection test reads
                // through GetChild(0).
                s.Child("CoinCount", menu.coinMeter);
                menu.scrollViewArenas = ScrollView<ArenaScrollView>(s, cars, "Arenas");
                ArenaScrollView arenas = menu.scrollViewArenas.GetComponent<ArenaScrollView>();
                arenas.themeIconScript = s.Child("ThemeIcon", cars).AddComponent<SportThemeIconScript>();
                arenas.themeIconScript.gameObject.AddComponent<Image>();
                menu.scrollViewCarsBlue = ScrollView<CarScrollView>(s, cars, "CarsBlue");
                menu.scrollViewCarsRed = ScrollView<CarScrollView>(s, cars, "CarsRed");
                // The red list is marked as player 2's; the blue list keeps the component's
                // default playerIndex.
                menu.scrollViewCarsRed.GetComponent<CarScrollView>().playerIndex = 2;
                // Each list gets its own pair of portrait objects, even though the names repeat
                // under the same screen.
                foreach (CarScrollView view in new[] { menu.scrollViewCarsBlue.GetComponent<CarScrollView>(), menu.scrollViewCarsRed.GetComponent<CarScrollView>() })
                {
                    view.p1Portrait = s.Child("P1Portrait", cars);
                    view.p1Portrait.AddComponent<Image>();
                    view.p2Portrait = s.Child("P2Portrait", cars);
                    view.p2Portrait.AddComponent<Image>();
                }
                menu.startGameButton = s.Child("Play", cars);
                menu.startGameButton.AddComponent<SoundButton>();
                menu.tapToJoinButton = s.Child("TapToJoin", cars);
                menu.useCPUButton = s.Child("UseCPU", cars);
                menu.P2CarName = s.Child("P2CarName", cars);
                menu.scrollViewRedArrowsContainer = s.Child("RedArrows", cars);
                menu.scrollViewBgRed = s.Child("RedBackground", cars).AddComponent<Image>();
                menu.cpuOrP2Text = s.Child("CpuOrP2", cars).AddComponent<Text>();
                menu.chooseHelmetButton = s.Child("ChooseHelmet", cars);
                menu.chooseHelmetButton.AddComponent<Image>();
                menu.chooseHelmetButton.AddComponent<SoundButton>();
                // Two separate sprites, so Assert.Same can tell which one the helmet button shows
                // after each swap.
                menu.carUpImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                menu.helmetUpImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            });
        }

        // A scroll list as the car selection screen holds it: its item prefab, and the caption with
        // its emerging buy button.
        static GameObject ScrollView<T>(MenuScene s, GameObject screen, string name) where T : ScrollViewBehavior
        {
            GameObject view = s.Child(name, screen);
            view.SetActive(false);
            view.AddComponent<RectTransform>();
            T list = view.AddComponent<T>();
            // The caption is a sibling of the view under the screen, and the Buy button with its
            // Price text hangs under the caption.
            list.currentItemName = s.Child(name + "Caption", screen).AddComponent<Text>();
            GameObject buy = s.Child("Buy", list.currentItemName.gameObject);
            buy.AddComponent<Animator>();
            buy.AddComponent<Button>();
            buy.AddComponent<EmergeButtonScript>();
            s.Child("Price", buy).AddComponent<Text>();

            GameObject item = s.Child(name + "Item", screen);
            // The item is an inactive template; the list is handed it as scrollViewItemPrefab.
            item.SetActive(false);
            CarSelectionScrollViewItem itemScript = item.AddComponent<CarSelectionScrollViewItem>();
            itemScript.imageObj = s.Child("Image", item);
            itemScript.imageObj.AddComponent<Image>();
            itemScript.nameObj = s.Child("Name", item);
            itemScript.nameObj.AddComponent<Text>();
            itemScript.infobuttonObj = s.Child("Info", item);
            itemScript.questionMark = s.Child("QuestionMark", item);
            // The field is set by reflection because it is looked up by name on T. GetField finds
            // only a public instance field, and it returns null, so SetValue throws, if T has none
            // of that name.
            typeof(T).GetField("scrollViewItemPrefab").SetValue(list, item);
            view.SetActive(true);
            return view;
        }

        // The art of the car selection: each car's built sprites and thumbnails, each arena's sprite.
        static void CarSelectionArt(GameManager game)
        {
            // For each car this adds two sprite names, its nameKey plus "_blue_built" and plus
            // "_red_built", and an empty thumbnail object per colour stored under the car's id.
            // Each arena adds "level" plus its id.
            var names = new System.Collections.Generic.List<string>();
            foreach (CarBehavior car in StaticDataObjects.Cars)
            {
                names.Add(car.nameKey + "_blue_built");
                names.Add(car.nameKey + "_red_built");
                game.CarThumbnailsBlue[car.id] = new GameObject("Car" + car.id + "_blue");
                game.CarThumbnailsRed[car.id] = new GameObject("Car" + car.id + "_red");
            }
            foreach (Arena arena in StaticDataObjects.Levels) names.Add("level" + arena.id);
            // Art throws away the running AssetManager and builds one that serves exactly these
            // names.
            Art(names.ToArray());
        }

        [Fact]
        public void ClassicAndKingOfTheHillGoOnToCarSelectionWithTheirMode()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = OpenModeScenesOn(run, Utils.Menus.ModeSelection);
                MenuHandler menu = scene.Handler;
                Assert.Same(menu.modeSelectionMenuObj, menu.GetCurrentMenu());

                // King of the Hill sets the game mode on both selectedGameMode and matchSettings
                // and moves on to car selection.
                menu.modeSelectionMenuObj.GetComponent<ModeSelectionMenu>().OnClickKingOfTheHill();
                Assert.Equal(Utils.GameMode.Koth, run.Game.selectedGameMode);
                Assert.True(menu.carSelectionMenuObj.activeSelf);
                Assert.Equal(Utils.GameMode.Koth, run.Game.matchSettings.gameMode);
                FinishTransition(menu.modeSelectionMenuObj, menu.carSelectionMenuObj);

                // Back from car selection lands on the main menu. The two
                // TransitionToPreviousScreen calls then retrace main, car selection and mode
                // selection, so the history keeps the trip to main as an entry of its own.
                menu.carSelectionMenuObj.GetComponent<CarSelectionMenu>().OnClickBack();
                FinishTransition(menu.carSelectionMenuObj, menu.mainMenuObj);
                menu.TransitionToPreviousScreen();
                FinishTransition(menu.mainMenuObj, menu.carSelectionMenuObj);
                menu.TransitionToPreviousScreen();
                FinishTransition(menu.carSelectionMenuObj, menu.modeSelectionMenuObj);
                Assert.Same(menu.modeSelectionMenuObj, menu.GetCurrentMenu());

                menu.modeSelectionMenuObj.GetComponent<ModeSelectionMenu>().OnClickClassic();
                Assert.Equal(Utils.GameMode.Classic, run.Game.matchSettings.gameMode);
                Assert.Same(menu.carSelectionMenuObj, menu.GetMenu(Utils.Menus.CarSelection));
            }
        }

        /// <summary>
        /// Football needs no car selection: after one frame the Game scene is active and demoMode
        /// is off, with the level and both helmets asserted within fixed sets and ranges.
        /// </summary>
        [Fact]
        public void FootballSkipsCarSelectionAndLoadsTheMatchWithItsStadiumAndHelmets()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = OpenModeScenesOn(run, Utils.Menus.ModeSelection);
                Assert.True(run.Game.matchSettings.demoMode);

                scene.Handler.modeSelectionMenuObj.GetComponent<ModeSelectionMenu>().OnClickFootball();
                run.Frames(1);
                GameManager.MatchSettings match = run.Game.matchSettings;
                Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(Utils.GameMode.Football, match.gameMode);
                Assert.False(match.demoMode);
                Assert.Contains(match.level, new[] { 94, 95 });
                Assert.InRange(match.p1Helmet, 940, 965);
                Assert.InRange(match.p2Helmet, 940, 965);
            }
        }

        [Fact]
        public void TheMissionButtonMarksItsGuideSeenAndOpensTheMissions()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = OpenModeScenesOn(run, Utils.Menus.ModeSelection);
                scene.Handler.modeSelectionMenuObj.GetComponent<ModeSelectionMenu>().OnClickMission();
                // The mission click records its guide id in seenGuideItems before the mission
                // screen is shown.
                Assert.Contains("DinosaurPoolGuide01", run.Game.PlayerData.seenGuideItems);
                Assert.True(scene.Handler.missionMenuObj.activeSelf);
            }
        }

        [Fact]
        public void TwoPlayersLocalClearsTheHelmetsAndTheirFootballSetsBothCars()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = OpenModeScenesOn(run, Utils.Menus.ModeSelection2P);
                var twoPlayers = scene.Handler.modeSelection2PMenuObj.GetComponent<ModeSelectionMenu2P>();
                // The helmet is set before the click so the test can see OnClickLocal reset it to
                // 0.
                run.Game.matchSettings.p1Helmet = 950;
                twoPlayers.OnClickLocal();
                Assert.Equal(Utils.GameMode.Classic, run.Game.selectedGameMode);
                Assert.Equal(0, run.Game.matchSettings.p1Helmet);
                Assert.True(scene.Handler.carSelectionMenuObj.activeSelf);

                twoPlayers.OnClickFootball();
                run.Frames(1);
                GameManager.MatchSettings match = run.Game.matchSettings;
                Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(Utils.GameMode.Football, match.gameMode);
                // After local 2P Football the level is 94 and both players' cars are 1, and only
                // p2Helmet is checked against the range.
                Assert.Equal(94, match.level);
                Assert.Equal(1, match.p1Car);
                Assert.Equal(1, match.p2Car);
                Assert.InRange(match.p2Helmet, 940, 965);
            }
        }

        [Fact]
        public void WifiFootballSearchesForAnOpponentOnTheInfoScreen()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = OpenModeScenesOn(run, Utils.Menus.ModeSelection2P);
                GameObject info = scene.Root.transform.Find("MultiplayerInfoScreen").gameObject;
                scene.Handler.modeSelection2PMenuObj.GetComponent<ModeSelectionMenu2P>().OnClickWifiFootball();
                Assert.Equal(Utils.GameMode.Multiplayer, run.Game.selectedGameMode);
                Assert.Equal(GameManager.MultiplayerMode.Football, run.Game.multiplayerSettings.multiplayerMode);
                Assert.Equal(94, run.Game.matchSettings.level);
                Assert.True(info.activeSelf);
                Assert.True(info.GetComponent<MultiplayerInfoScreen>().searchingPanel.activeSelf);
                // The search starts the network transport at once; the info screen shows its
                // searching panel without waiting a frame.
                Assert.True(UnityEngine.Networking.NetworkTransport.IsStarted);
            }
        }

        /// <summary>
        /// The error is written into the static MyNetworkManager.disconnectionInfo before the scene
        /// is built. On start the menu shows the matching panel instead of the searching one and
        /// clears the error to None, so a later start shows nothing.
        /// </summary>
        [Theory]
        [InlineData(MultiplayerErrors.OpponentLeft, "OpponentLeft")]
        [InlineData(MultiplayerErrors.NetworkProblem, "Disconnected")]
        public void ReturningToTwoPlayersShowsWhyTheLastGameEndedOnce(MultiplayerErrors error, string panel)
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                MyNetworkManager.disconnectionInfo.error = error;
                run.Game.initialMenuOrder.Add(Utils.Menus.ModeSelection2P);
                CarSelectionArt(run.Game);
                MenuScene scene = ModeScenes();
                run.Frames(2);
                GameObject info = scene.Root.transform.Find("MultiplayerInfoScreen").gameObject;
                Assert.True(info.activeSelf);
                Assert.True(info.transform.Find(panel).gameObject.activeSelf);
                Assert.False(info.GetComponent<MultiplayerInfoScreen>().searchingPanel.activeSelf);
                Assert.Equal(MultiplayerErrors.None, MyNetworkManager.disconnectionInfo.error);
            }
        }

        [Fact]
        public void CarSelectionSwitchesTheSecondPlayerAndPlaysTheMatch()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // The preset cars, level and AI flags are the state car selection opens on: player
                // 2 is the CPU, so the red list is hidden and the tap-to-join button is offered.
                run.Game.matchSettings.p1AIOn = false;
                run.Game.matchSettings.p2AIOn = true;
                run.Game.matchSettings.p1Car = run.Game.matchSettings.level = 7;
                run.Game.initialMenuOrder.Add(Utils.Menus.ModeSelection);
                CarSelectionArt(run.Game);
                MenuScene scene = ModeScenes();
                run.Frames(2);
                MenuHandler handler = scene.Handler;
                handler.modeSelectionMenuObj.GetComponent<ModeSelectionMenu>().OnClickClassic();
                FinishTransition(handler.modeSelectionMenuObj, handler.carSelectionMenuObj);
                run.Frames(1);
                CarSelectionMenu menu = handler.carSelectionMenuObj.GetComponent<CarSelectionMenu>();
                Assert.Equal("CPU", menu.cpuOrP2Text.text);
                Assert.False(menu.scrollViewCarsRed.activeSelf);
                Assert.True(menu.tapToJoinButton.activeSelf);
                // Child 0 of the screen's coin meter is the CoinCount object built in ModeScenes.
                Assert.False(menu.coinMeter.transform.GetChild(0).gameObject.activeSelf);
                // The lists hand their selection on as they refresh: without the cars' and arenas'
                // prefabs (art) each holds only its random entry, 0.
                Assert.Equal(0, run.Game.matchSettings.p1Car);
                Assert.Equal(0, run.Game.matchSettings.level);

                // Tapping to join turns player 2 human, showing the red list and the "P2" label.
                // OnClickUseCPU undoes both.
                menu.OnClickTapToJoin();
                Assert.False(run.Game.matchSettings.p2AIOn);
                Assert.True(menu.scrollViewCarsRed.activeSelf);
                Assert.Equal("P2", menu.cpuOrP2Text.text);

                // SwapCarsToHelmets toggles between the cars and the helmets. The first call hides
                // the blue car list and puts carUpImage on the button, and the second brings the
                // red list back, as player 2 has joined, with helmetUpImage.
                menu.SwapCarsToHelmets();
                Assert.False(menu.scrollViewCarsBlue.activeSelf);
                Assert.Same(menu.carUpImage, menu.chooseHelmetButton.GetComponent<Image>().sprite);
                menu.SwapCarsToHelmets();
                Assert.True(menu.scrollViewCarsRed.activeSelf);
                Assert.Same(menu.helmetUpImage, menu.chooseHelmetButton.GetComponent<Image>().sprite);

                menu.OnClickUseCPU();
                Assert.True(run.Game.matchSettings.p2AIOn);
                Assert.False(menu.scrollViewCarsRed.activeSelf);

                // Play loads the Game scene after a frame, and the asserts fix the game mode,
                // p1Helmet and p2AIOn it leaves in matchSettings.
                menu.OnClickPlay();
                run.Frames(1);
                Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(Utils.GameMode.Football, run.Game.matchSettings.gameMode);
                Assert.Equal(-1, run.Game.matchSettings.p1Helmet);
                Assert.True(run.Game.matchSettings.p2AIOn);
            }
        }
        [Fact]
        public void MainMenuAchievementsAskForSignInAndTwoPlayersOpensItsModes()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // The main menu scene comes from CarSelectionTests, with this fill adding a plain
                // 2P mode screen and the info popup that the achievements click needs.
                MenuScene scene = CarSelectionTests.MainMenuScene(s =>
                {
                    s.Handler.modeSelection2PMenuObj = s.Screen<MenuScreenBase>("ModeSelection2P");
                    s.Handler.infoPopupPrefab = PopupPrefab<Popup>(s, "InfoPopup");
                });
                run.Frames(2);
                MainMenu main = scene.Handler.mainMenuObj.GetComponent<MainMenu>();
                Assert.True(main.logo.activeSelf);
                Assert.False(main.kothButton.activeSelf);

                // With no signed-in player the click opens an info popup with the localized
                // "cannot_log_in" text and clears askLogin.
                main.OnClickAchievements();
                Popup popup = scene.Handler.GetComponentInChildren<Popup>();
                Assert.Equal(LocalizationManager.Instance.GetString("cannot_log_in"), popup.descriptionObj.GetComponent<Text>().text);
                Assert.False(run.Game.PlayerData.askLogin);

                // Opening two player modes turns player 2 human and marks its Wifi guide as seen.
                main.OnClick2P();
                Assert.True(scene.Handler.modeSelection2PMenuObj.activeSelf);
                Assert.False(run.Game.matchSettings.p2AIOn);
                Assert.Contains("Wifi2PGuide", run.Game.PlayerData.seenGuideItems);
            }
        }

        // The main menu's Facebook buttons on a device without the Facebook app: each opens the web
        // page; the like pays its reward on the first tap only.
        [Fact]
        public void TheFacebookButtonsOpenThePageAndTheLikePaysOnce()
        {
            using (var run = new GameRun())
            {
                MenuScene scene = CarSelectionTests.MainMenuScene();
                run.Frames(2);
                MainMenu main = scene.Handler.mainMenuObj.GetComponent<MainMenu>();
                int coins = run.Game.PlayerData.coins;

                // GameRun.Log returns the text logged while the action runs, one entry per line,
                // and the test counts the lines that open a Facebook page URL. Traced: two like
                // taps plus one page tap make three, but the coins rise by FBLikeRewardAmount only
                // once, and fbLikeRewardReclaimed is set.
                string log = GameRun.Log(() => { main.FacebookLikeClicked(); main.FacebookLikeClicked(); main.OnClickFacebook(); });

                Assert.Equal(3, log.Split('\n').Count(line => line.StartsWith("OpenURL: https://www.facebook.com/")));
                Assert.Equal(coins + Utils.GlobalConstants.FBLikeRewardAmount, run.Game.PlayerData.coins);
                Assert.True(run.Game.PlayerData.fbLikeRewardReclaimed);
            }
        }
    }
}
