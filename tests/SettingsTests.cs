/*
 * Tests of localization, the settings and statistics menus, the frame-rate quality test and the
 * sound button. Instead of loading scenes, the helpers at the end build the menus from plain
 * GameObjects: Settings wires a SettingsMenu, fills its private sprite fields by reflection, and
 * keeps the screen inactive until every reference is set, so the menu's start-up code sees the
 * full tree. Prefabs keeps item templates under an inactive holder, and Child, Text and Label make
 * the pieces. Tests that change state shared across the process, the thread's culture and
 * Console.Out or Console.Error, put it back in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Languages = LocalizationManager.Languages;

namespace Tests
{
    public class SettingsTests
    {
        // The languages at the start: a saved language, else the device's; a device language the
        // game has no texts for is English.
        [Theory]
        [InlineData(-1, "fi-FI", Languages.English, "Settings")]
        [InlineData(-1, "de-DE", Languages.German, "Einstellungen")]
        [InlineData((int)Languages.English, "de-DE", Languages.English, "Settings")]
        public void AtTheStartTheSavedOrTheDevicesLanguageIsLoaded(int saved, string culture, Languages loaded, string settings)
        {
            // The device language comes in through the thread's current culture. The old culture
            // is restored in finally because it outlives the test on this thread.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                using (var run = new GameRun())
                {
                    // -1 stands for no saved language. It is set before the first frame so that
                    // start-up sees it: the first row falls back from fi-FI to English, and the
                    // third row's saved English wins over de-DE.
                    run.Game.PlayerData.currentLanguage = saved;
                    run.Frames(1);
                    LocalizationManager lm = SingletonBase<LocalizationManager>.Instance;
                    Assert.Equal(loaded, lm.GetCurrentLanguage());
                    Assert.Equal(settings, lm.GetString("settings"));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        // The lookups: the key itself where no text is; placeholders counted from {1} in the file;
        // each value put in is looked up as a key too.
        [Fact]
        public void TextsAreLookedUpByKeyWithTheKeyAsTheFallback()
        {
            using (var run = new GameRun())
            {
                run.Game.PlayerData.currentLanguage = (int)Languages.English;
                run.Frames(1);
                LocalizationManager lm = SingletonBase<LocalizationManager>.Instance;

                // A key with no text comes back unchanged.
                Assert.Equal("no_such_key", lm.GetString("no_such_key"));
                // The argument gold is itself looked up as a key, which is why the sentence reads
                // Gold with a capital.
                Assert.Equal("You made it to the Gold league", lm.GetFormattedString("you_made_it_to_x_league", "gold"));
                // 40 and Zed have no texts, so each is put in as it stands, the first into {1} and
                // the second into {2}.
                Assert.Equal("Use 40 coins to buy Zed?", lm.GetFormattedString("use_x_coins_to_buy_y", "40", "Zed"));
                // With no text for the key, the arguments are not used and the key itself is
                // returned.
                Assert.Equal("no_such_key", lm.GetFormattedString("no_such_key", "1"));
            }
        }

        // The settings screen's language button: the choice is saved, the language loaded, and
        // the labels on screen follow it at once; an index out of range chooses English.
        [Theory]
        [InlineData(Languages.English, (int)Languages.French, Languages.French, "Settings", "English", "Paramètres")]
        [InlineData(Languages.German, 16, Languages.English, "Einstellungen", "Deutsch", "Settings")]
        public void AChosenLanguageIsSavedAndTheLabelsFollowIt(Languages start, int index, Languages saved, string before, string shown, string after)
        {
            using (var run = new GameRun())
            {
                run.Game.PlayerData.currentLanguage = (int)start;
                run.Frames(1);
                SettingsMenu menu = Settings(run);
                // A label with the key settings is placed under the menu, and the frame that
                // follows lets it fill in its text before the checks.
                LocalizedLabel title = Label(menu.gameObject, "settings");
                run.Frames(1);
                Assert.Equal(before, title.GetComponent<Text>().text);
                Assert.Equal(shown, menu.languageText.GetComponent<Text>().text);

                // In the second row, index 16 matches no language, so English is chosen and saved.
                menu.ChangeLanguage(index);

                // The title changes straight after ChangeLanguage, without another frame.
                Assert.Equal(after, title.GetComponent<Text>().text);
                Assert.Equal((int)saved, run.Game.PlayerData.currentLanguage);
                run.Frames(1);
                // After one more frame the menu has destroyed itself; Unity's == compares true
                // with null for a destroyed object.
                Assert.True(menu == null);
                // After a restart the language comes from the save, which shows the choice was
                // written there.
                run.Restart();
                run.Frames(1);
                Assert.Equal(saved, SingletonBase<LocalizationManager>.Instance.GetCurrentLanguage());
            }
        }

        // Every language of the menu ships its texts, with exactly the keys of English.
        [Fact]
        public void EveryLanguageHasTheKeysOfEnglish()
        {
            // Reads a language file's keys: it drops everything after // on each line, skips blank
            // lines, and keeps the trimmed text before the first =. Assert.Equal compares the
            // arrays in order, so every file must list the same keys in the same order as English.
            Func<Languages, string[]> keys = language => ((TextAsset)Resources.Load("Localization/" + language)).text.Split('\n')
                .Select(line => line.Split(new[] { "//" }, StringSplitOptions.None)[0]).Where(line => line.Trim() != "")
                .Select(line => line.Split('=')[0].Trim()).ToArray();
            // None is skipped because the check is made only for real languages.
            foreach (Languages language in Enum.GetValues(typeof(Languages)))
                if (language != Languages.None) Assert.Equal(keys(Languages.English), keys(language));
        }

        // Languages in the engine's own font or in Arial (the fonts themselves are art: not here).
        [Theory]
        [InlineData(Languages.English, false, false)]
        [InlineData(Languages.French, false, true)]
        [InlineData(Languages.Japanese, true, true)]
        public void SomeLanguagesUseTheFallbackFonts(Languages language, bool fallback, bool freshmanReplaced)
        {
            // No GameRun is needed: the font checks read only the component's language field,
            // which is set directly.
            var go = new GameObject("Localization");
            LocalizationManager lm = go.AddComponent<LocalizationManager>();
            try
            {
                lm.language = language;
                Assert.Equal(fallback, lm.AlternativeFontUsed());
                // English uses neither fallback font, French replaces only the Freshman font, and
                // Japanese uses both.
                Assert.Equal(freshmanReplaced, lm.AlternativeFontForFreshmanUsed());
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        // The settings screen: a button a setting, shown on or off from PlayerPrefs; a click flips
        // the stored value and the button; the info button shows the version and the player's id.
        [Fact]
        public void TheSettingsScreenSwitchesTheStoredOptions()
        {
            using (var run = new GameRun())
            {
                run.Game.PlayerData.currentLanguage = (int)Languages.English;
                run.Game.PlayerData.playfabID = "ABC123";
                run.Frames(1);
                // By default replays are on (1) unless the device's year class is below 2013, in
                // which case they are off (-1).
                Assert.Equal(AndroidYearClass.GetAndroidYearClass() < 2013 ? -1 : 1, PlayerPrefs.GetInt(PlayerPrefsKeys.EVERYPLAY_ENABLED));
                // Replays are switched off before the menu is built, so the third button has to
                // show the off sprite.
                PlayerPrefs.SetInt(PlayerPrefsKeys.EVERYPLAY_ENABLED, -1);
                SettingsMenu menu = Settings(run);
                run.Frames(1);
                // The private sprites are read back so that Assert.Same can compare the buttons
                // with the very instances the menu was given.
                Sprite on = Field<Sprite>(menu, "_enabledUP");
                Sprite off = Field<Sprite>(menu, "_disabledUp");

                Transform content = menu.scrollViewContent;
                Assert.Equal(5, content.childCount);
                string[] texts = { "Music", "Sound effects", "Video replays", "Continuous matches in free play", "Special balls in free play" };
                // The expected sprites follow the stored values: music and sound on, replays off
                // as set above, continuous matches off, and special balls on.
                Sprite[] shown = { on, on, off, off, on };
                for (int i = 0; i < 5; i++)
                {
                    Assert.Equal(texts[i], content.GetChild(i).Find("Text").GetComponent<Text>().text);
                    Assert.Same(shown[i], ButtonImage(content, i).sprite);
                }
                Assert.Equal("v " + CurrentBundleVersion.version, menu.versionText.GetComponent<Text>().text);
                Assert.Equal("id: ABC123", menu.playfabIDText.GetComponent<Text>().text);
                Assert.Equal("English", menu.languageText.GetComponent<Text>().text);

                // Item 3 is clicked through its Button's onClick and the others through
                // OnButtonClick directly, covering both paths. Each click flips the stored value:
                // 3 goes to 1, 4 to -1, and 2 back to 1.
                content.GetChild(3).Find("Button").GetComponent<Button>().onClick.Invoke();
                menu.OnButtonClick(4);
                menu.OnButtonClick(2);

                Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.CONTINOUS_MATCHES_ENABLED));
                Assert.Same(on, ButtonImage(content, 3).sprite);
                Assert.Equal(-1, PlayerPrefs.GetInt(PlayerPrefsKeys.SPECIAL_BALLS_ENABLED));
                Assert.Same(off, ButtonImage(content, 4).sprite);
                Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.EVERYPLAY_ENABLED));
                Assert.Same(on, ButtonImage(content, 2).sprite);

                // The version and id texts start hidden, and each click on the info button shows
                // or hides both together.
                Assert.False(menu.versionText.activeSelf);
                menu.OnClickInfoButton();
                Assert.True(menu.versionText.activeSelf && menu.playfabIDText.activeSelf);
                menu.OnClickInfoButton();
                Assert.False(menu.versionText.activeSelf || menu.playfabIDText.activeSelf);
            }
        }

        // The statistics screen: a row a statistic from PlayerData.statistics, the unlock rows
        // counted against the cars and arenas that can be unlocked.
        [Fact]
        public void TheStatisticsScreenShowsThePlayersStatistics()
        {
            using (var run = new GameRun())
            {
                run.Game.PlayerData.currentLanguage = (int)Languages.English;
                run.Frames(1);
                // Four cars with cars 1 and 3 open give the Cars unlocked row 2/3, so one of the
                // four is not counted. An empty Levels array leaves no arenas to count.
                StaticDataObjects.Cars = new[] { Car(1, Utils.UnlockedBy.None), Car(2, Utils.UnlockedBy.Achievement), Car(3, Utils.UnlockedBy.SlotMachine), Car(4, Utils.UnlockedBy.IAP) };
                StaticDataObjects.Levels = new Arena[0];
                run.Game.PlayerData.openCarIds.Clear();
                run.Game.PlayerData.openCarIds.UnionWith(new[] { 1, 3 });
                Serializer.Statistics stats = run.Game.PlayerData.statistics;
                stats.Headshots = 7;
                stats.GamesPlayed1PScore = 12;
                stats.KotAverageScore = 1.5f;

                run.Game.matchSettings = new GameManager.MatchSettings();
                GameObject screen = new GameObject("Statistics", typeof(RectTransform));
                // The screen stays inactive until the content and the tile prefab are set, so the
                // menu builds its rows only when SetActive(true) is called.
                screen.SetActive(false);
                StatisticsMenu menu = screen.AddComponent<StatisticsMenu>();
                menu.contentGameObject = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
                menu.contentGameObject.SetParent(screen.transform);
                menu.scrollTilePrefab = Child(Prefabs(), "Tile");
                // Value is made before Title, which makes Row read the title at index 1 and the
                // value at index 0.
                Text(menu.scrollTilePrefab, "Value");
                Text(menu.scrollTilePrefab, "Title");
                screen.SetActive(true);

                RectTransform content = menu.contentGameObject;
                Assert.Equal(18, content.childCount);
                // Each of the 18 rows adds 32 to the content's height.
                Assert.Equal(18 * 32f, content.sizeDelta.y);
                // 2/3 of 100 formatted with 0.0 gives the percentage; it is formatted here the
                // same way as in the menu, so the current culture's decimal sign does not matter.
                Assert.Equal(new[] { "Cars unlocked", "2/3    " + (2f / 3f * 100).ToString("0.0") + "%" }, Row(content, 0));
                Assert.Equal(new[] { "Single player matches played", "12" }, Row(content, 3));
                Assert.Equal(new[] { "King of the hill average score", 1.5f.ToString("0.00") }, Row(content, 7));
                Assert.Equal(new[] { "Headshots", "7" }, Row(content, 13));
                // With no nemesis recorded, the value text is empty.
                Assert.Equal(new[] { "Deadliest nemesis", "" }, Row(content, 17));
            }
        }

        // The quality level: the main menu starts the frame-rate test; at the stand-in's 60 frames
        // a second the device is not low-powered, so the game keeps its quality level 1.
        [Fact]
        public void TheFrameRateTestKeepsTheQualityOfADeviceThatIsNotLowPowered()
        {
            using (var run = new GameRun())
            {
                QualitySettingsManager quality = SingletonBase<QualitySettingsManager>.Instance;
                // A one-second test: the 70 frames below last about 1.17 seconds at 60 frames a
                // second, which is past the end of the test.
                quality.testTime = 1f;
                // Replays are switched on first and checked again at the end: a device found not
                // low-powered leaves them on.
                PlayerPrefs.SetInt(PlayerPrefsKeys.EVERYPLAY_ENABLED, 1);

                // Console.Out is captured so the logged result of the test can be searched, and it
                // is restored in finally.
                TextWriter output = Console.Out;
                var log = new StringWriter();
                Console.SetOut(log);
                try
                {
                    quality.DetermineDevicePower();
                    run.Frames(70);
                }
                finally
                {
                    Console.SetOut(output);
                }

                Assert.Contains("IsLowPowerDevice: False", log.ToString());
                Assert.Equal(1, quality.GetQualityLevel());
                Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.EVERYPLAY_ENABLED));
            }
        }

        // A button with sounds: pressed, its content moves by the offset and the down sound is asked
        // of AudioManager (the clips are art, not here: AudioManager reports the name it lacks);
        // released, the content moves back and the up sound follows.
        [Fact]
        public void ASoundButtonMovesItsContentAndAsksForItsSounds()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                GameObject go = new GameObject("Button", typeof(RectTransform));
                go.SetActive(false);
                SoundButton button = go.AddComponent<SoundButton>();
                button.onButtonDownSound = "btn_down";
                button.onButtonUpSound = "btn_up";
                button.buttonContent = new GameObject("Content", typeof(RectTransform));
                button.buttonContent.transform.SetParent(go.transform);
                // A start of (10, 20) plus the offset (0, -4) gives (10, 16) while the button is
                // pressed.
                button.buttonContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 20);
                button.contentOffset = new Vector2(0, -4);
                go.SetActive(true);
                run.Frames(1);
                // The event data has no EventSystem, because the handlers are called directly.
                var data = new PointerEventData(null);

                // AudioManager's reports go to Console.Error, which is captured until the frames
                // below have run and then restored.
                TextWriter error = Console.Error;
                var log = new StringWriter();
                Console.SetError(log);
                try
                {
                    // The pointer enters before it is pressed, as it does with a real touch.
                    button.OnPointerEnter(data);
                    button.OnPointerDown(data);
                    Assert.Equal(new Vector2(10, 16), button.buttonContent.GetComponent<RectTransform>().anchoredPosition);
                    button.OnPointerUp(data);
                    Assert.Equal(new Vector2(10, 20), button.buttonContent.GetComponent<RectTransform>().anchoredPosition);
                    run.Frames(15);
                }
                finally
                {
                    Console.SetError(error);
                }
                // The reports name both sound names, showing that the down sound and the up sound
                // were each asked for.
                Assert.Contains("btn_down doesn't exist", log.ToString());
                Assert.Contains("btn_up doesn't exist", log.ToString());
            }
        }

        // The scene's settings screen with its item prefab (a button with an image, and a text).
        internal static SettingsMenu Settings(GameRun run)
        {
            // Builds the settings screen inactive, fills every reference the menu reads, and
            // activates it last, so the menu fills its list from a complete tree. The EventSystem
            // made here is not kept by the caller.
            run.Game.matchSettings = new GameManager.MatchSettings();
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject screen = new GameObject("Settings", typeof(RectTransform));
            screen.SetActive(false);
            SettingsMenu menu = screen.AddComponent<SettingsMenu>();
            menu.scrollView = Child(screen, "ScrollView");
            menu.scrollViewContent = Child(menu.scrollView, "Content").GetComponent<RectTransform>();
            menu.languageMenu = Child(screen, "Languages");
            menu.backButton = Child(screen, "Back");
            menu.flagButton = Child(screen, "Flag");
            menu.versionText = Text(screen, "Version").gameObject;
            // The version and id texts start hidden, as the info-button test expects.
            menu.versionText.SetActive(false);
            menu.playfabIDText = Text(screen, "Id").gameObject;
            menu.playfabIDText.SetActive(false);
            menu.titleText = Text(screen, "Title");
            // The language text is a LocalizedLabel with no key; the menu writes the language name
            // into it.
            menu.languageText = Label(screen, null);
            // The four private sprite fields each get a new sprite, so every state has an instance
            // of its own that Assert.Same can tell apart.
            foreach (string sprite in new[] { "_enabledUP", "_enabledDown", "_disabledUp", "_disabledDown" })
                typeof(SettingsMenu).GetField(sprite, BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(menu, Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));

            // The item's layout of Button, Button/Image and Text is the path that the test and
            // ButtonImage follow through each item the menu copies.
            GameObject item = Child(Prefabs(), "Item");
            GameObject button = Child(item, "Button");
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Child(button, "Image").AddComponent<Image>();
            Text(item, "Text");
            menu.settingItemPrefab = item;

            screen.SetActive(true);
            return menu;
        }

        // The holder of a scene's prefabs: inactive, so that only their copies run.
        static GameObject Prefabs()
        {
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            return prefabs;
        }

        static T Field<T>(object target, string name)
        {
            // GetField returns null for an unknown name, so a misspelt name ends in a
            // NullReferenceException.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        static Image ButtonImage(Transform content, int i)
        {
            // This follows the Button/Image path that Settings gives each item.
            return content.GetChild(i).Find("Button").Find("Image").GetComponent<Image>();
        }

        static string[] Row(RectTransform content, int i)
        {
            // Inactive labels are included too. The order is the tiles' child order, with Value
            // first and Title second, and the pair is returned as title then value.
            Text[] labels = content.GetChild(i).GetComponentsInChildren<Text>(true);
            return new[] { labels[1].text, labels[0].text };
        }

        static CarBehavior Car(int id, Utils.UnlockedBy unlockedBy)
        {
            GameObject go = new GameObject("Car" + id);
            // The car object stays inactive, so its component's start-up code never runs; the
            // statistics menu reads only id and unlockedBy.
            go.SetActive(false);
            CarBehavior car = go.AddComponent<CarBehavior>();
            car.id = id;
            car.unlockedBy = unlockedBy;
            return car;
        }

        static LocalizedLabel Label(GameObject parent, string key)
        {
            // The Text sits on the same object as the LocalizedLabel, and the tests read the
            // label's text from that object.
            GameObject go = new GameObject("Label", typeof(RectTransform), typeof(Text));
            go.transform.SetParent(parent.transform);
            LocalizedLabel label = go.AddComponent<LocalizedLabel>();
            label.localizationKey = key;
            return label;
        }

        static GameObject Child(GameObject parent, string name)
        {
            // Unlike the helper in ReplayTests, this one adds a RectTransform, as UI layout needs.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go;
        }

        static Text Text(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<Text>();
        }
    }
}
