/*
 * Holds the PlayerPrefs key strings for the feature toggles and the purchase-restore entry. Code
 * that writes a setting and code that reads it must use the same key, because PlayerPrefs matches
 * keys exactly.
 */
using UnityEngine;

public static class PlayerPrefsKeys
{
    public const string EVERYPLAY_ENABLED = "EveryplayEnabled";

    public const string MUSIC_ENABLED = "MusicEnabled";

    public const string SOUND_FX_ENABLED = "SoundFXEnabled";

    public const string RANDOM_OBJECTS_ENABLED = "RandomObjectsEnabled";

    public const string CONTINOUS_MATCHES_ENABLED = "ContinousMatchesEnabled";

    public const string SPECIAL_BALLS_ENABLED = "SpecialBallsEnabled";

    public const string RESTORE_PURCHASES = "RestorePuchases";
}
