using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads key=value translation files from Resources/Localization/&lt;Language&gt; and chooses the
/// fonts that suit the current language.
/// </summary>
public class LocalizationManager : SingletonBase<LocalizationManager>
{
    public delegate void LanguageChangedEventHandler();

    #region Public Attributes

    public static event LanguageChangedEventHandler LanguageChanged;//delegate event

    public bool testAllLanguagesAtLoad;

    /// <summary>
    /// Languages supported by DriveAhead.
    /// </summary>
    [HideInInspector]
    public Languages language = LocalizationManager.Languages.None;

    #endregion	

    #region Private Attributes

    private Languages _currentLanguage;

    /// <summary>
    /// The translations will be stored as key:value pairs in this dictionary.
    /// </summary>
    private Dictionary<string, string> _strings;

    /// <summary>
    /// Primary font for the game.
    /// </summary>
    private Font _driveAheadFont;
    private Font _fallbackFont;
    private Font _freshmanFont;

    private bool isLanguageLoaded;

    #endregion
    #region Monobehaviour Methods

    /// <summary>
    /// Unity's Awake-method implementation.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        _strings = new Dictionary<string, string>();
        _driveAheadFont = (Font)Resources.Load("Fonts/upheavtt");
        _freshmanFont = (Font)Resources.Load("Fonts/Freshman");
        _fallbackFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        // The saved language field is restored after the test run, because every load overwrites
        // it. The loaded dictionary is still left holding the last language tested.
        if (testAllLanguagesAtLoad)
        {
            Languages temp = language;
            TestAllLanguages();
            language = temp;
        }
    }

    /// <summary>
    /// Unity's Start-method implementation.
    /// </summary>
    private void Start()
    {
        Debug.Log("Setting up localizations");
        if (SingletonBase<GameManager>.Instance.PlayerData.currentLanguage == -1)
        {
            // When no language has been saved, the device language name is used. Any name the enum
            // lacks falls back to English inside LoadLanguage.
            LoadLanguage(Application.systemLanguage.ToString());
        }
        else
        {
            // The saved integer is cast straight to the enum, so reordering the Languages enum
            // changes which language a saved value refers to.
            language = (Languages)SingletonBase<GameManager>.Instance.PlayerData.currentLanguage;
            LoadLanguage(language.ToString());
        }
    }
    #endregion

    #region Public Methods

    #region LoadLanguage
    /// <summary>
    /// Loads the translations for the given language.
    /// </summary>
    /// <param name="newLanguageStr"></param>
    public void LoadLanguage(string newLanguageStr)
    {
        Languages newLanguage = Languages.None;
        // The device language reports plain "Chinese", which has no matching enum member, so it is
        // mapped to Simplified.
        if (newLanguageStr.Equals("Chinese"))
        {
            newLanguageStr = LocalizationManager.Languages.ChineseSimplified.ToString();
        }

        if (!Enum.IsDefined(typeof(Languages), newLanguageStr))
        {
            newLanguage = Languages.English;
        }
        else
        {
            newLanguage = (Languages)Enum.Parse(typeof(Languages), newLanguageStr);
        }

        // Reloading the current language does nothing, which saves re-reading the file.
        if (newLanguage == _currentLanguage || (newLanguage == Languages.None))
        {
            return;
        }

        // The old strings are cleared before the file is checked. If the file is missing, no
        // strings remain and the current language is left unchanged.
        _strings.Clear();

        TextAsset textFile = Resources.Load("Localization/" + newLanguage.ToString()) as TextAsset;

        if (textFile == null) // File not found
        {
            return;
        }

        string[] strLines = textFile.text.Split("\n"[0]);

        for (int i = 0; i < strLines.Length; i++)
        {
            // Everything after "//" is dropped, including any "//" inside a translation.
            string comm = strLines[i].Split(new[] { "//" }, StringSplitOptions.None)[0];

            if (comm.Trim().Equals(string.Empty))
            {
                continue; // Empty line or commented
            }

            // Remove double quotation marks from beginning and ending
            // Replaces escaped double quotations marks with single ones

            string[] res = comm.Split("="[0]);

            string key = res[0].Trim();
            key = key.Trim(new[] { ' ', '\"' });
            string translation = res[1].Trim();
            translation = translation.Trim(new[] { ' ', '\"', ';' });

            translation = translation.Replace("\\n", "\n");
            translation = translation.Replace("\\\"", "\"");

            // Shifts placeholders from one-based to zero-based for string.Format, so "{1}" becomes
            // "{0}". The replacements run in ascending order, so one placeholder never turns into
            // another. Anything at "{4}" or above stays unchanged.
            translation = translation.Replace("{1}", "{0}");
            translation = translation.Replace("{2}", "{1}");
            translation = translation.Replace("{3}", "{2}");

            try
            {
                // If a key appears twice, the first translation is kept and the duplicate is only
                // logged.
                _strings.Add(key, translation);
            }
            catch (ArgumentException)
            {
                Debug.LogError("An element with Key: " + key + " already exists.");
            }
            // These run inside the loop, so LanguageChanged fires once for every line that loads,
            // not once per file.
            _currentLanguage = newLanguage;
            language = newLanguage;
            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }
    }
    #endregion

    /// <summary>
    /// Finds translation for the given key.
    /// </summary>
    /// <param name="key">
    /// The key for the desired translation. <see cref="System.String"/>
    /// </param>
    /// <returns>
    /// Translation for the given key. If not found, returns the key itself <see cref="System.String"/>.
    /// </returns>
    public string GetString(string key)
    {
        // A missing key returns the key text itself, so untranslated UI shows the key rather than
        // staying empty.
        if (_strings != null && _strings.ContainsKey(key))
        {
            return (_strings[key]);
        }
        else
        {
            return key;
        }
    }
    /// <summary>
    /// Returns the translation for the given key using string.Format.
    /// Use this when there are dynamic variables within the text. Will not recursively find
    /// translations for the dynamic variables.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="replaceStrings"></param>
    /// <returns></returns>
    public string GetFormattedString(string key, params string[] replaceStrings)
    {
        // Each replacement value is also looked up as a key, and values with no translation pass
        // through unchanged. String.Format throws if the text uses a placeholder index beyond the
        // number of values supplied.
        string formatString = GetString(key);
        List<string> strings = new List<string>();
        for (int i = 0; i < replaceStrings.Length; i++)
        {
            strings.Add(GetString(replaceStrings[i]));
        }

        formatString = String.Format(formatString, strings.ToArray());
        return formatString;
    }
    /// <summary>
    /// This function returns the translation for the given key, and
    /// performs the given replacement.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="toBeReplaced"></param>
    /// <param name="toReplaceWith"></param>
    /// <returns></returns>
    public string GetStringAndReplaceOccurences(string key, string toBeReplaced, string toReplaceWith)
    {
        string ret = GetString(key);
        ret = ret.Replace(toBeReplaced, toReplaceWith);
        return ret;
    }
    public Font GetFreshmanFont()
    {
        // Every language except English replaces the Freshman font with the general font for the
        // current language.
        if (AlternativeFontForFreshmanUsed())
        {
            return GetCurrentFontFamily();
        }
        return _freshmanFont;
    }
    public Font GetCurrentFontFamily()
    {
        if (AlternativeFontUsed())
        { 
            return _fallbackFont;
        }
        return _driveAheadFont;
    }
    public bool AlternativeFontForFreshmanUsed()
    {
        if (language != LocalizationManager.Languages.English)
        {
            return true;
        }
        return false;
    }
    public Font GetFallBackFont()
    {
        return _fallbackFont;
    }
    public Font GetNormalFont()
    {
        return _driveAheadFont;
    }
    /// <summary>
    /// These languages use the built-in Arial font in place of the main game font.
    /// </summary>
    public bool AlternativeFontUsed()
    {
        if (language == LocalizationManager.Languages.Russian || 
            language == LocalizationManager.Languages.Japanese || 
            language == LocalizationManager.Languages.Korean ||
            language == LocalizationManager.Languages.Vietnamese ||
            language == LocalizationManager.Languages.Turkish ||
            language == LocalizationManager.Languages.Polish ||
            language == LocalizationManager.Languages.ChineseSimplified ||
            language == LocalizationManager.Languages.ChineseTraditional)
        {
            return true;
        }
        return false;
    }
    public bool RightToLeftReadingOrder()
    {
        return false;
    }
    /// <summary>
    /// Returns the current language setting.
    /// </summary>
    /// <returns>Language value <see cref="Languages"/>.</returns>
    public LocalizationManager.Languages GetCurrentLanguage()
    {
        return _currentLanguage;
    }

    /// <summary>
    /// Return the current time zone we're in verses UTC as a TimeSpan, which can
    /// then be added to a UTC timestamp for display, eg:
    /// var d1 = DateTime.UtcNow;
    /// var d2 = d1 + utcOffset;
    /// </summary>
    /// <returns>
    /// The timespan from UTC to local time.
    /// </returns>
    public TimeSpan GetUtcOffset()
    {
        TimeSpan utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        Debug.Log("utcOffset "+utcOffset);
        return utcOffset;
    }
    #endregion	

    #region Private Methods

    /// <summary>
    /// Reads through all the languages, and tries to load them.
    /// </summary>
    private void TestAllLanguages()
    {
        // Runs only in debug builds.
        if (!Debug.isDebugBuild)
            return;

        foreach (Languages s in Enum.GetValues(typeof(Languages)))
        {
            LoadLanguage(s.ToString());
        }
    }

    /// <summary>
    /// Measures how long loading a language takes.
    /// </summary>
    /// <returns>Time elapsed in milliseconds <see cref="System.Single"/></returns>
    public float TestPerformance()
    {
        float start = Time.realtimeSinceStartup;
        LoadLanguage("Finnish");
        float stop = Time.realtimeSinceStartup;
        return ((stop - start) * 1000);
    }

    /// <summary>
    /// Used to update the localization csv file with missing line items and translations.
    /// </summary>
    /// <param name="filename"></param>
    private void PrintTranslationsToFile(Languages language, string filename)
    {
        LoadLanguage(language.ToString());
        Debug.Log("Printing " + language.ToString() + " translations to a text file @ " + filename);
        System.IO.StreamWriter file = System.IO.File.CreateText(filename);
        file.WriteLine("DriveAhead translations for " + language.ToString() + "\n");

        Dictionary<string, string>.KeyCollection keys = _strings.Keys;
        foreach (string key in keys)
        {
            string str = GetStringAndReplaceOccurences(key, "\n", " ");
            file.WriteLine(str);
        }

        file.Close();

    }

    /// <summary>
    /// Returns the next language as a enum object of Languages enum.
    /// </summary>
    /// <returns>Next languages <see cref="Languages"/>.</returns>
    public LocalizationManager.Languages GetNextLanguage()
    {
        // Walks the enum in declared order. After the last member, or when the current language is
        // not found, it wraps to ChineseSimplified, which skips None.
        bool next = false;
        foreach (Languages s in Enum.GetValues(typeof(Languages)))
        {
            if (next)
                return s; // this is the next language, return it
            if (s == _currentLanguage) // last iteration has the current language, on next one, return the next language on the list
                next = true;
        }

        return Languages.ChineseSimplified; // If we don't find anything return the first language of enum
    }

    public enum Languages
    {
        None,
        ChineseSimplified,
        ChineseTraditional,
        Danish,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Polish,
        Russian,
        Spanish,
        Turkish,
        Vietnamese,
    }

    #endregion
}
