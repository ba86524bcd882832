/*
 * Builds the settings screen: one toggle row per stored PlayerPrefs flag, plus a language submenu
 * and version and player-id texts. Awake creates the rows in a fixed order. A row's position is
 * both its button ID in OnButtonClick and its index in _settingsButtons, so the order of the
 * options and the switch cases must match. A stored value of 1 means enabled and chooses the
 * enabled sprites. ToggleSetting flips the stored value and the sprites; OnButtonClick then
 * applies the new value to audio or replay recording.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Text;
using System;

public class SettingsMenu : MenuScreenBase {

	/// <summary>
	/// One toggle row: its PlayerPrefs key, its localization key and the value read at startup.
	/// </summary>
	private struct SettingsOption {
		public string PLAYER_PREFS_KEY;
		public string LOCALIZED_KEY;
		public int SETTING_VALUE;

		public SettingsOption(string key, string localizedKey, int defaultValue) {
			PLAYER_PREFS_KEY = key;
			LOCALIZED_KEY = localizedKey;
			SETTING_VALUE = defaultValue;
		}
	}

	public RectTransform scrollViewContent;
	public GameObject scrollView;
	public GameObject settingItemPrefab;
	public GameObject languageMenu;
	public GameObject backButton;
	public GameObject flagButton;
	public GameObject versionText;
	public GameObject playfabIDText;
	public Text titleText;
	public LocalizedLabel languageText;

	[SerializeField]
	Sprite _enabledUP;
	[SerializeField]
	Sprite _enabledDown;
	[SerializeField]
	Sprite _restoreUp;
	[SerializeField]
	Sprite _restoreDown;
	[SerializeField]
	Sprite _disabledUp;
	[SerializeField]
	Sprite _disabledDown;

	/// <summary>
	/// Whether the version and id texts are currently shown; OnClickInfoButton flips it.
	/// </summary>
	bool _showingInfoTexts;

	/// <summary>
	/// Row objects in creation order, indexed by button ID.
	/// </summary>
	List<GameObject> _settingsButtons = new List<GameObject>();

    protected override void Awake() {
        base.Awake();
	
		List<SettingsOption> settingsOptions = new List<SettingsOption>(4);
		settingsOptions.Add(new SettingsOption("MusicEnabled", "music", PlayerPrefs.GetInt("MusicEnabled")));
		settingsOptions.Add(new SettingsOption("SoundFXEnabled", "sounds", PlayerPrefs.GetInt("SoundFXEnabled")));
		settingsOptions.Add(new SettingsOption("EveryplayEnabled", "replays", PlayerPrefs.GetInt("EveryplayEnabled")));
		settingsOptions.Add(new SettingsOption("ContinousMatchesEnabled", "continous_matches_free_play", PlayerPrefs.GetInt("ContinousMatchesEnabled")));
		settingsOptions.Add(new SettingsOption("SpecialBallsEnabled", "special_balls_in_free_play", PlayerPrefs.GetInt("SpecialBallsEnabled")));

		// Only a value of exactly 1 shows as enabled; any other stored value shows as disabled.
		for (int i = 0; i < settingsOptions.Count; ++i ) {
			if(settingsOptions[i].SETTING_VALUE == 1) {
				MakeButton(i, settingsOptions[i].LOCALIZED_KEY, _enabledUP, _enabledDown);
			} else {
				MakeButton(i, settingsOptions[i].LOCALIZED_KEY, _disabledUp, _disabledDown);
			}
		}
	}

	protected override void OnEnable() {
		base.OnEnable();
		// Example: version 1.2 with build 7 reads "v 1.2.b7". An empty build leaves just "v 1.2".
		versionText.GetComponent<Text>().text = "v " + CurrentBundleVersion.version + (string.IsNullOrEmpty(CurrentBundleVersion.build) ? string.Empty : ".b" + CurrentBundleVersion.build);
		playfabIDText.GetComponent<Text>().text = "id: " + SingletonBase<GameManager>.Instance.PlayerData.playfabID;
		languageText.SetKey(SingletonBase<LocalizationManager>.Instance.GetCurrentLanguage().ToString().ToLower());
	}

	public override void DidEnterMenu() {
		base.DidEnterMenu();
		AnalyticsController.Event("Enter Settings", new string[]{ "Menu" });
	}

	void MakeButton(int buttonID, string description, Sprite normalSprite, Sprite pressedSprite){

		GameObject btnObj = Instantiate(settingItemPrefab) as GameObject;
		_settingsButtons.Add(btnObj);
		SetButtonSprites(btnObj, normalSprite, pressedSprite);
		Button btn = btnObj.transform.Find("Button").GetComponent<Button>();
		// Each row's listener captures its own buttonID, so a click maps back to its row.
		btn.onClick.AddListener(() => {OnButtonClick(buttonID);});
		btnObj.transform.Find("Text").GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString(description);
        btnObj.transform.Find("Text").GetComponent<Text>().font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
		// Passing false keeps the prefab's local layout under the scroll content.
		btnObj.GetComponent<RectTransform>().SetParent(scrollViewContent, false);
	}

	void SetButtonSprites(GameObject btnObj, Sprite normalSprite, Sprite pressedSprite){

		Button btn = btnObj.transform.Find("Button").GetComponent<Button>();
		SpriteState state = btn.spriteState;
		// Only the pressed sprite goes into the SpriteState; the normal look comes from the child
		// Image.
		state.pressedSprite = pressedSprite;
		btn.spriteState = state;
		btn.transform.Find("Image").GetComponent<Image>().sprite = normalSprite;
	}

	public void ShowLanguageMenu(){
		scrollView.SetActive(false);
		languageMenu.SetActive(true);
		backButton.SetActive(true);
		flagButton.SetActive(false);
		titleText.text = SingletonBase<LocalizationManager>.Instance.GetString("language");
	}

	public void HideLanguageMenu(){
		scrollView.SetActive(true);
		languageMenu.SetActive(false);
		backButton.SetActive(false);
		flagButton.SetActive(true);
		titleText.text = SingletonBase<LocalizationManager>.Instance.GetString("settings");
	}

	public void ChangeLanguage(int languageIndex){
		// Indexes outside 1 to 15 are logged and replaced with 4 before saving.
		if(languageIndex < 1 || languageIndex > 15) {
			Debug.LogError("Unsupported language index given.");
			languageIndex = 4;
		}
		SingletonBase<GameManager>.Instance.PlayerData.currentLanguage = languageIndex;
		SingletonBase<GameManager>.Instance.SaveGame();
		SingletonBase<LocalizationManager>.Instance.LoadLanguage(((LocalizationManager.Languages)languageIndex).ToString());
		// Reloading the Menu scene rebuilds all UI in the new language.
		SceneManager.LoadScene("Menu");
	}

	public void OnButtonClick(int buttonID){
        Debug.Log("Clicked " + buttonID);
		switch(buttonID){
			case 0:
				ToggleSetting("MusicEnabled", buttonID);
				// The value is read back after toggling, so audio follows the stored state.
				int musicOn = PlayerPrefs.GetInt("MusicEnabled");
				if(musicOn == 1){
					SingletonBase<AudioManager>.Instance.UnMuteMusic();
				}else{
					SingletonBase<AudioManager>.Instance.MuteMusic();
				};
				break;
			case 1:
				ToggleSetting("SoundFXEnabled", buttonID);
				int soundsOn = PlayerPrefs.GetInt("SoundFXEnabled");
				if(soundsOn == 1){
					SingletonBase<AudioManager>.Instance.UnMuteFX();
				}else{
					SingletonBase<AudioManager>.Instance.MuteFX();
				};
				break;
			case 2:
				ToggleSetting("EveryplayEnabled", buttonID);
				_gman.EveryplayManager.IsEnabled = (PlayerPrefs.GetInt("EveryplayEnabled") == 1);
				break;
			case 3:
				ToggleSetting("ContinousMatchesEnabled", buttonID);
				break;
			case 4:
				ToggleSetting("SpecialBallsEnabled", buttonID);
				break;
			case 5:
				// Starts restoring purchases through the IAP manager and does not toggle anything.
				_gman.IAPManager.RestoreTransactions();
				break;
			default:
				break;
		};
	}

	private void SetDefaultToggleValue(string key, int defaultValue) {
		PlayerPrefs.SetInt(key, defaultValue);
	}


	private void ToggleSetting(string key, int buttonID) {
		int val = PlayerPrefs.GetInt(key);
		// Flips the sign: 1 becomes -1 (disabled sprites), and -1 becomes 1 (enabled sprites).
		val *= -1;
		PlayerPrefs.SetInt(key, val);
		if(val == 1) {
			SetButtonSprites(_settingsButtons[buttonID], _enabledUP, _enabledDown);
		} else {
			SetButtonSprites(_settingsButtons[buttonID], _disabledUp, _disabledDown);
		}
	}



	public void OnClickInfoButton(){
		if(_showingInfoTexts){
			versionText.SetActive(false);
			playfabIDText.SetActive(false);
			_showingInfoTexts = false;
		}else{
			versionText.SetActive(true);
			playfabIDText.SetActive(true);
			_showingInfoTexts = true;
		}
	}
}
