/*
 * Tests the ladder screen end to end. Start launches the game through GameRun with the car art
 * placed, a known server time and the player's stars and red rivals in the save. LadderScreen
 * builds the menu canvas and ladder screen by hand, and Enter takes the screen in as MenuHandler
 * would. Each object tree is built inactive and turned on only once its fields are set, so Unity
 * runs the components' Awake and OnEnable with every reference in place. The checks then read the
 * rows of cars under each league, the boxes laid over them, the titles, flags, scroll position and
 * countdown, and the onboarding steps as OK and sign-in are pressed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Serializer;
using Xunit;
using Ranks = LeagueManager.Ranks;

namespace Tests
{
    /// <summary>The ladder: the player among the red rivals by stars, in the leagues of their ranks.</summary>
    public class LadderTests
    {
        // ---- The build's assets and the menu scene's objects the ladder needs ----

        static Sprite Sprite(string name)
        {
            // A 4×4 blank texture is enough, because the checks compare these sprites only by
            // name; the self box's star, for one, is checked as rank_star_gold.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Adds a named child with a RectTransform under parent, plus each listed component; every
        /// screen object below is built through it.
        /// </summary>
        internal static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// Typed form of Child: it makes the child with T on it and returns that component, as the
        /// Text and Image fields below need.
        /// </summary>
        internal static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name, typeof(T)).GetComponent<T>();
        }

        /// <summary>
        /// The art the game loads as it starts: cars 1, 2 and the player's formula car (Resources/Cars), their blue
        /// and red thumbnails (Resources/CarThumbnailsGenerated) and the red portraits, kept under an inactive shelf.
        /// </summary>
        static void CarAssets()
        {
            // The shelf stays inactive, so none of the placed objects' components run on their
            // own.
            var shelf = new GameObject("Assets");
            shelf.SetActive(false);
            // The two rival cars the tests use and the player's formula car; each gets a car
            // object, a blue and a red thumbnail and a red portrait.
            foreach (int id in new[] { 1, 2, (int)eCarId.CAR_ID_RD85R })
            {
                GameObject car = Child(shelf, "Car" + id);
                CarBehavior behaviour = car.AddComponent<CarBehavior>();
                // These keys reach the rival boxes: the car-2 rival's title is checked for
                // car_name_2.
                behaviour.id = id;
                behaviour.nameKey = "car" + id;
                behaviour.localizationKey = "car_name_" + id;
                Resources.PlaceForTest("Cars/Car" + id, car);
                // Each thumbnail is placed as Car{id}_{colour}; the ladder's cars are asserted to
                // hold clones of them, e.g. Car2_red(Clone) for a car-2 rival.
                foreach (string colour in new[] { "blue", "red" })
                {
                    GameObject thumbnail = Child(shelf, "Car" + id + "_" + colour);
                    Child<Image>(thumbnail, "Body").sprite = Sprite("car" + id + "_" + colour + "_body");
                    Resources.PlaceForTest("CarThumbnailsGenerated/" + thumbnail.name, thumbnail);
                }
                // The defeated car-2 rival's box is later checked for the portrait sprite
                // portrait2_red.
                Resources.PlaceForTest("Character Portraits/character_portrait_" + id + "_red", Sprite("portrait" + id + "_red"));
            }
        }

        /// <summary>The game started with the art in place, the server's clock known and the scene's sprite list.</summary>
        static GameRun Start(int stars, params RedRival[] rivals)
        {
            // The art is placed before the run, so it is there while the game starts.
            CarAssets();
            var run = new GameRun();
            run.Game.PlayerData.networkDateTimeReference = new DateTime(2024, 3, 6, 12, 0, 0);
            // Masking with int.MaxValue clears the sign bit, so the tick reference stays
            // non-negative even after Environment.TickCount wraps around.
            run.Game.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
            run.Game.PlayerData.showLeagueOnBoarding = false;
            // Stars and rivals go straight into the save data that the ladder reads when it is
            // entered.
            run.Game.PlayerData.currentLeagueStars = stars;
            run.Game.PlayerData.redRivals = rivals;
            // The running AssetManager is replaced by one that holds the scene's sprite list. It
            // is built inactive and turned on only after spriteReferences is set, so its Awake and
            // OnEnable see the list.
            UnityEngine.Object.DestroyImmediate(SingletonBase<AssetManager>.Instance.gameObject);
            var assets = new GameObject("AssetManager");
            assets.SetActive(false);
            assets.AddComponent<AssetManager>().spriteReferences =
                new[] { "formula_blue_built", "car1_red_built", "car2_red_built", "rank_star_gold" }.Select(Sprite).ToArray();
            assets.SetActive(true);
            return run;
        }

        /// <summary>
        /// A red rival record for the save; carId picks car 1 or 2 from CarAssets, and defeated
        /// marks it beaten.
        /// </summary>
        static RedRival Rival(int carId, int stars, bool defeated = false)
        {
            return new RedRival { carId = carId, starAmount = stars, defeated = defeated };
        }

        /// <summary>
        /// The menu scene's canvas (MenuHandler, a first screen, the sidebar) and its ladder screen, not yet shown:
        /// one league a rank (its title, its row of cars, its line) inside the scroll view, the flags of the top
        /// three, the onboarding bubbles, and the car and box prefabs (active themselves, under an inactive holder).
        /// </summary>
        static LadderMenu LadderScreen(GameRun run)
        {
            // The whole canvas is kept inactive while it is wired, then turned on at the end, so
            // MenuHandler and LadderMenu wake with all their fields set.
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.SetActive(false);
            Child(canvas, "EventSystem", typeof(EventSystem));
            MenuHandler handler = canvas.AddComponent<MenuHandler>();
            // The first screen and the sidebar start hidden; the first test checks that entering
            // the ladder shows the sidebar.
            handler.mainMenuObj = Child(canvas, "Main", typeof(MenuScreenBase));
            handler.mainMenuObj.SetActive(false);
            handler.coinMeter = Child(canvas, "CoinMeter");
            handler.Sidebar = Child(canvas, "Sidebar");
            handler.Sidebar.SetActive(false);

            GameObject screen = Child(canvas, "Ladder");
            screen.SetActive(false);
            LadderMenu menu = screen.AddComponent<LadderMenu>();
            menu.LeaguePopUp = Child(screen, "LeaguePopUp");
            menu.AnimatedToRight = Child(screen, "AnimatedToRight");
            GameObject view = Child(menu.AnimatedToRight, "ScrollView");
            menu.LadderView = view.AddComponent<LadderScrollView>();
            // The scroll view starts disabled; its horizontal flag is what the tests read to see
            // whether the ladder may scroll.
            menu.LadderView.enabled = false;
            menu.Contents = Child(view, "Contents");
            // There are seven leagues, one for each rank value from 0 to 6, each named after its
            // rank. Each holds Title as child 0, Cars as child 1 and Line as child 2, the indices
            // that Titles and Row rely on.
            menu.Leagues = Enumerable.Range(0, 7).Select(rank =>
            {
                GameObject league = Child(menu.Contents, ((Ranks)rank).ToString());
                Child(league, "Title");
                Child(league, "Cars");
                Child(league, "Line");
                return league;
            }).ToArray();
            menu.Titles = menu.Leagues.Select(l => l.transform.GetChild(0).gameObject).ToArray();
            // These are the flags of the top three ranks in rank order; a test's flag index of 0,
            // 1 or 2 means one of them.
            menu.Flags = new[] { "DiamondFlag", "StarFlag", "SuperstarFlag" }.Select(n => Child(menu.Contents, n)).ToArray();
            menu.OnBoardingBubble1 = Child(menu.AnimatedToRight, "Bubble1");
            menu.OnBoardingBubble2 = Child(menu.AnimatedToRight, "Bubble2");
            // Only the third bubble has a button and a Text child; the onboarding test reads that
            // text as one of two sign-in messages.
            menu.OnBoardingBubble3 = Child(menu.AnimatedToRight, "Bubble3", typeof(Image), typeof(Button));
            Child<Text>(menu.OnBoardingBubble3, "Text");
            // All bubbles start hidden under AnimatedToRight; the exit check expects bubble 1 back
            // there.
            foreach (GameObject bubble in new[] { menu.OnBoardingBubble1, menu.OnBoardingBubble2, menu.OnBoardingBubble3 })
                bubble.SetActive(false);
            menu.OnBoardingOKButton = Child(screen, "OK", typeof(Image)).AddComponent<Button>();
            menu.OnBoardingOKButton.gameObject.SetActive(false);
            menu.SeasonEndsIn = Child<Text>(screen, "SeasonEndsIn");
            menu.Title = Child<Text>(screen, "Title");
            menu.LadderRewardButtonImage = Child<Image>(screen, "LadderReward");
            menu.FacebookLoadingIcon = Child(screen, "FacebookLoading");
            menu.P1Button = Child(screen, "P1");

            // The templates are active themselves under an inactive holder, so only their clones
            // can run.
            GameObject templates = Child(screen, "Templates");
            templates.SetActive(false);
            menu.CarObjectTemplate = Child(templates, "Car", typeof(VerticalLayoutGroup));
            LadderCar car = menu.CarObjectTemplate.AddComponent<LadderCar>();
            car.CarImage = Child<Image>(car.gameObject, "CarImage");
            car.Stars = Child<Text>(car.gameObject, "Stars");
            // Only the self box carries the sign-in button, so the onboarding test finds exactly
            // one FacebookLoginButtonV2 among the contents.
            menu.SelfTemplate = Box(templates, "SelfBox", LadderBox.LadderBoxType.Self).gameObject;
            GameObject login = Child(menu.SelfTemplate, "FacebookLogin", typeof(Image), typeof(Button), typeof(Animator));
            FacebookLoginButtonV2 loginButton = login.AddComponent<FacebookLoginButtonV2>();
            loginButton.text = Child<Text>(login, "Text");
            loginButton.avatar = login.GetComponent<Image>();
            loginButton.SmallButton = Child(login, "Small");
            loginButton.BigButton = Child(login, "Big");
            // The rival box's title gets a LocalizedLabel whose key is checked. Its Defeated image
            // starts hidden, and the first test picks the defeated rival by that image being
            // shown.
            LadderBox rival = Box(templates, "RedRivalBox", LadderBox.LadderBoxType.RedRival);
            rival.Title.gameObject.AddComponent<LocalizedLabel>();
            rival.Defeated = Child<Image>(rival.gameObject, "Defeated");
            rival.Defeated.gameObject.SetActive(false);
            menu.RedRivalTemplate = rival.gameObject;
            menu.FriendTemplate = Box(templates, "FriendBox", LadderBox.LadderBoxType.Friend).gameObject;

            // Waking the canvas and running one frame lets MenuHandler and LadderMenu start before
            // any test enters the screen.
            canvas.SetActive(true);
            run.Frames(1);
            return menu;
        }

        /// <summary>
        /// Makes a box template of the given type, with the portrait, star image, star count and
        /// title that every box type uses.
        /// </summary>
        static LadderBox Box(GameObject templates, string name, LadderBox.LadderBoxType type)
        {
            LadderBox box = Child<LadderBox>(templates, name);
            box.BoxType = type;
            box.Portrait = Child<Image>(box.gameObject, "Portrait");
            box.StarImage = Child<Image>(box.gameObject, "StarImage");
            box.Stars = Child<Text>(box.gameObject, "Stars");
            box.Title = Child<Text>(box.gameObject, "Title");
            return box;
        }

        /// <summary>As MenuHandler takes a screen in: shown, WillEnterMenu, and DidEnterMenu once it has slid in.</summary>
        static void Enter(GameRun run, LadderMenu menu)
        {
            // The calls follow MenuHandler's order. The second frame after DidEnterMenu lets
            // whatever it starts run once before the checks.
            menu.Show();
            menu.WillEnterMenu();
            run.Frames(1);
            menu.DidEnterMenu();
            run.Frames(1);
        }

        static LadderCar[] Row(LadderMenu menu, Ranks rank)
        {
            // Child 1 of a league is its Cars row; the cars come back in sibling order, which the
            // checks compare by stars.
            Transform row = menu.Leagues[(int)rank].transform.GetChild(1);
            return Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).GetComponent<LadderCar>()).ToArray();
        }

        // ---- The ladder ----

        // The ladder screen opened: each car in the league of its stars, the player before the red rivals with as
        // many stars or more, the boxes of the rivals (defeated or not), the titles of the leagues that hold cars,
        // the Diamond flag, the season's countdown; leaving it takes away all it placed.
        [Fact]
        public void TheLadderShowsThePlayerAmongTheRedRivalsByStarsInTheLeaguesOfTheirRanks()
        {
            // The player has 22 stars, and the rivals have 12, 20, 22 (defeated), 25 and 45.
            // Silver should get 12, Gold 20, 22, 22 and 25, and Diamond 45.
            using (var run = Start(22, Rival(1, 12), Rival(1, 20), Rival(2, 22, true), Rival(2, 25), Rival(1, 45)))
            {
                LadderMenu menu = LadderScreen(run);
                Enter(run, menu);

                Assert.Equal(new[] { 12 }, Row(menu, Ranks.Silver).Select(c => c.StarAmount));
                LadderCar[] gold = Row(menu, Ranks.Gold);
                // The player's 22 comes before the defeated rival's 22, so the player is gold[1]
                // and that rival is gold[2].
                Assert.Equal(new[] { 20, 22, 22, 25 }, gold.Select(c => c.StarAmount));
                Assert.Equal(new[] { (int)eGender.CPU, (int)eGender.ME, (int)eGender.CPU, (int)eGender.CPU }, gold.Select(c => c.carType));
                Assert.Equal(new[] { 45 }, Row(menu, Ranks.Diamond).Select(c => c.StarAmount));
                Assert.Equal("22", gold[1].Stars.text);
                // The player's car shows a blue thumbnail and the rivals show red ones; the rival
                // at 22 is car 2.
                Assert.Equal("Car5_blue(Clone)", gold[1].carThumbnail.name);
                Assert.Equal("Car2_red(Clone)", gold[2].carThumbnail.name);

                // The boxes, laid over the cars under the ladder's contents.
                LadderBox[] boxes = menu.Contents.GetComponentsInChildren<LadderBox>();
                LadderBox self = boxes.Single(b => b.BoxType == LadderBox.LadderBoxType.Self);
                Assert.Equal("22", self.Stars.text);
                Assert.Equal("rank_star_gold", self.StarImage.sprite.name);
                // The box whose Defeated image is shown belongs to the 22-star car-2 rival.
                LadderBox defeated = boxes.Single(b => b.BoxType == LadderBox.LadderBoxType.RedRival && b.Defeated.gameObject.activeSelf);
                Assert.Equal(22, defeated.StarAmount);
                Assert.Equal("car_name_2", defeated.Title.GetComponent<LocalizedLabel>().localizationKey);
                Assert.Equal("portrait2_red", defeated.Portrait.sprite.name);
                // There is one rival box for each of the five rivals, beside the single self box.
                Assert.Equal(5, boxes.Count(b => b.BoxType == LadderBox.LadderBoxType.RedRival));

                // Titles show only for the leagues that hold cars: Silver, Gold and Diamond.
                Assert.Equal(new[] { false, true, true, false, true, false, false }, menu.Titles.Select(t => t.activeSelf));
                // The 45-star rival sits in Diamond, the lowest of the top three ranks, so only
                // DiamondFlag is on.
                Assert.Equal(new[] { true, false, false }, menu.Flags.Select(f => f.activeSelf));
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetFormattedString("season_placings", SingletonBase<LeagueManager>.Instance.CurrentSeason.ToString()), menu.Title.text);
                Assert.StartsWith(SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " ", menu.SeasonEndsIn.text);
                Assert.True(menu.LadderView.horizontal);
                Assert.True(menu.GetComponentInParent<MenuHandler>().Sidebar.activeSelf);

                // The frame after DidExitMenu lets the exit finish before the rows, boxes and
                // bubble parent are checked.
                menu.WillExitMenu();
                menu.DidExitMenu();
                run.Frames(1);
                Assert.All(menu.Leagues, l => Assert.Equal(0, l.transform.GetChild(1).childCount));
                Assert.Empty(menu.Contents.GetComponentsInChildren<LadderBox>(true));
                Assert.Equal(menu.AnimatedToRight.transform, menu.OnBoardingBubble1.transform.parent);
            }
        }

        // The flags of the top three leagues come from the player's rank or a rival's; the view scrolls up only as
        // far as the highest league that holds a car (all the way, or 0.7, 0.6 or 0.4 of it).
        [Theory]
        [InlineData(Ranks.Superstar, Ranks.Bronze, 2, 1f)]
        [InlineData(Ranks.Bronze, Ranks.Star, 1, 0.7f)]
        [InlineData(Ranks.Diamond, Ranks.Silver, 0, 0.6f)]
        [InlineData(Ranks.Silver, Ranks.Gold, -1, 0.4f)]
        public void TheTopLeaguesFlagsAndTheScrollFollowTheHighestCar(Ranks self, Ranks rival, int flag, float top)
        {
            // One rival at 0 stars. Before the screen is built, both are moved to a rank's
            // minimum: the player exactly to it, the rival one star above.
            using (var run = Start(0, Rival(1, 0)))
            {
                run.Game.PlayerData.currentLeagueStars = SingletonBase<LeagueManager>.Instance.RankMinStars[(int)self];
                run.Game.PlayerData.redRivals[0].starAmount = SingletonBase<LeagueManager>.Instance.RankMinStars[(int)rival] + 1;
                LadderMenu menu = LadderScreen(run);
                Enter(run, menu);

                // flag is the index into Flags of the one flag shown, or -1 for none. A Superstar
                // player gives 2, a Star rival 1, a Diamond player 0, and Silver against Gold
                // none.
                Assert.Equal(Enumerable.Range(0, 3).Select(i => i == flag), menu.Flags.Select(f => f.activeSelf));
                // Setting x to 1 and running a frame brings y back capped at top. Setting x to
                // 0.3, below every cap in the data (the smallest is 0.4), brings y back as 0.3.
                menu.LadderView.normalizedPosition = new Vector2(1f, 0f);
                run.Frames(1);
                Assert.Equal(top, menu.LadderView.normalizedPosition.y, 3);
                menu.LadderView.normalizedPosition = new Vector2(0.3f, 0f);
                run.Frames(1);
                Assert.Equal(0.3f, menu.LadderView.normalizedPosition.y, 3);
            }
        }

        // The season's countdown shows only its largest unit, in the singular for one, and nothing once it is over.
        [Theory]
        [InlineData(29 * 60, "Ends in 1 day")]
        [InlineData(3 * 60 + 30, "Ends in 3 hours")]
        [InlineData(1, "Ends in 1 minute")]
        [InlineData(-60, "")]
        public void TheSeasonsCountdownShowsItsLargestUnit(int minutesLeft, string shown)
        {
            // No rivals; only the clock matters here.
            using (var run = Start(0))
            {
                LadderMenu menu = LadderScreen(run);
                DateTime end = SingletonBase<LeagueManager>.Instance.CurrentSeasonEndDate;
                // The server time is set minutesLeft minutes and 30 seconds before the season's
                // end. For example, 210 minutes (3.5 hours) shows "3 hours" and 29 hours shows "1
                // day". The extra half minute keeps the count from slipping below whole minutes
                // while the test runs.
                run.Game.PlayerData.networkDateTimeReference = end.AddMinutes(-minutesLeft).AddSeconds(-30);
                // The tick reference is taken anew with the new server time, masked as in Start.
                run.Game.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
                Enter(run, menu);

                Assert.Equal(shown, menu.SeasonEndsIn.text);
            }
        }

        // The ladder's onboarding (game phase 1): the player's car, then the first red rival, then the sign-in
        // bubble. Its OK ends it for good (the picker phase); signing in from it marks it shown and waits for the
        // sign-in, which the player cancels, in the phase MainMenu moves on. Either lets the ladder scroll.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheOnboardingShowsThePlayerThenTheFirstRivalThenSignIn(bool signIn)
        {
            // The player has 3 stars, in Bronze, and the rivals have 5 and 14; bubble 2 goes to
            // the 5-star rival.
            using (var run = Start(3, Rival(1, 5), Rival(2, 14)))
            {
                LadderMenu menu = LadderScreen(run);
                // The scene's black layer, made before Enter so that it exists when the onboarding
                // begins.
                new GameObject("BlackLayer", typeof(Canvas), typeof(Image), typeof(OnboardingBlackLayerV2));
                run.Game.PlayerData.gamePhase = 1;
                Enter(run, menu);

                LadderCar self = Row(menu, Ranks.Bronze).Single(c => c.carType == (int)eGender.ME);
                // Bubble 1 is moved onto the player's own car, the ladder stops scrolling and the
                // P1 button is hidden.
                Assert.True(menu.OnBoardingBubble1.activeSelf);
                Assert.Equal(self.transform, menu.OnBoardingBubble1.transform.parent);
                Assert.False(menu.LadderView.horizontal);
                Assert.False(menu.P1Button.activeSelf);

                // Each OK moves one step: from bubble 1 to bubble 2 on the 5-star rival's car,
                // then to bubble 3 and the self box's sign-in button.
                menu.OnBoardingOKButton.onClick.Invoke();
                Assert.False(menu.OnBoardingBubble1.activeSelf);
                Assert.True(menu.OnBoardingBubble2.activeSelf);
                Assert.Equal(5, menu.OnBoardingBubble2.transform.parent.GetComponent<LadderCar>().StarAmount);

                menu.OnBoardingOKButton.onClick.Invoke();
                FacebookLoginButtonV2 login = menu.Contents.GetComponentsInChildren<FacebookLoginButtonV2>(true).Single();
                Assert.False(menu.OnBoardingBubble2.activeSelf);
                Assert.True(menu.OnBoardingBubble3.activeSelf);
                Assert.Contains(menu.OnBoardingBubble3.GetComponentInChildren<Text>().text, new[] { SingletonBase<LocalizationManager>.Instance.GetString("connect_to_facebook_to_challenge"), SingletonBase<LocalizationManager>.Instance.GetString("log_in_to_facebook_to_share") });
                Assert.True(login.gameObject.activeSelf);

                if (signIn)
                {
                    // Signing in shows the loading icon; two frames later it is gone and the
                    // player is still signed out.
                    login.GetComponent<Button>().onClick.Invoke();
                    Assert.True(menu.FacebookLoadingIcon.activeSelf);
                    run.Frames(2);
                    Assert.False(menu.FacebookLoadingIcon.activeSelf);
                    Assert.False(SingletonBase<FacebookManager>.Instance.isLoggedIn);
                }
                else
                    menu.OnBoardingOKButton.onClick.Invoke();
                Assert.False(menu.OnBoardingBubble3.activeSelf);
                Assert.False(menu.OnBoardingOKButton.gameObject.activeSelf);
                Assert.True(menu.LadderView.horizontal);
                // Signing in keeps phase 1, while OK moves to the picker phase; both mark the
                // onboarding shown.
                Assert.Equal(signIn ? 1 : (int)eGamePhase.PHASE_PICKER, run.Game.PlayerData.gamePhase);
                Assert.True(run.Game.PlayerData.LadderOnboardingShown);
            }
        }
    }
}
