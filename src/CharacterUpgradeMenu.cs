/*
 * Lets the player spend per-character upgrade points on three stats (mass, acceleration and
 * handling) for the character held in GameManager.activeCharacter, and draws a bar for each stat.
 * Entering the menu reads the stored levels into cached fields through InitCharacterData, and
 * SetBarValues then sizes the bars and wires the preview markers. Update watches for a change of
 * character and enables or disables each plus button. A plus click bumps the cached level, and
 * IncreaseStat then writes PlayerData, spends a point and starts a delayed save that WillExitMenu
 * flushes early. Stored levels, upgrade points and StaticDataObjects.Cars are all indexed by
 * activeCharacter - 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Utils;

public class CharacterUpgradeMenu : MenuScreenBase
{
	public GameObject popUp;
	public Text massLevel;
    public Text accelerationLevel;
    public Text handlingLevel;
    public Text points;
    /// <summary>
    /// Character whose portrait DidEnterMenu scrolls to, matched against each scroll item's
    /// objectId.
    /// </summary>
    private int startingCharacterId = 5;

    public Text titleText;

    public Image massBarStart;
    public Image massBar;
    public Image massBgBar;
    public RectTransform massUpgradePoint;

    public Image velocityBarStart;
    public Image velocityBar;
    public Image velocityBgBar;
    public RectTransform velocityUpgradePoint;

    public Image handlingBarStart;
    public Image handlingBar;
    public Image handlingBgBar;
    public RectTransform handlingUpgradePoint;

    public GameObject CharacterData;
	
	public Button plusMassButton;
	public Button plusAccelerationButton;
	public Button plusHandlingButton;
	public UpgradePopup UpgradePopupScript;

	/// <summary>
	/// Cached copies of the active character's stored levels. Update, SetBarValues and the click
	/// handlers all read them, so every write to PlayerData must be matched here.
	/// </summary>
	private int _mass;
	private int _acceleration;
	private int _handling;

	/// <summary>
	/// True while the onboarding popup opened by WillEnterMenu is showing; the first plus click
	/// checks it to dismiss the popup and advance the phase.
	/// </summary>
	private bool popUpActive = false;

	/// <summary>
	/// Character id last loaded by Update. Its default of 0 differs from any id the next/previous
	/// handlers can produce, so the first Update after creation loads data and closes the upgrade
	/// popup.
	/// </summary>
	private int selectedCharacterId;

    public GameObject scrollViewPortrait;

    public int _exit;
	public int _enter;

    /// <summary>
    /// Seconds left before SaveAfter saves. Every upgrade resets it to 2, so a run of quick taps
    /// ends in one save. WillExitMenu zeroes it so a running SaveAfter loop ends on its next frame.
    /// </summary>
    private float SaveAfterThis = -1.0f;
    /// <summary>
    /// True while a SaveAfter coroutine owns a pending save. It tells IncreaseStat to only reset
    /// the timer, and it tells WillExitMenu that a save is owed.
    /// </summary>
    private bool saveInProgress = false;

    /// <summary>
    /// Set once the staggered marker flashes have been scheduled, so re-entering the menu does not
    /// queue them again; nothing shown here clears it.
    /// </summary>
    private bool flashing = false;

    public override void Show()
    {
        base.Show();

        // Refresh runs after base.Show so the portrait list reflects current data each time the
        // screen is shown.
        scrollViewPortrait.GetComponent<PortraitScrollView>().Refresh();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Re-enables the shared portrait scroll view and its touch and input handling whenever
        // this screen becomes active.
        scrollViewPortrait.SetActive(true);
        ScrollViewBehavior behavior = scrollViewPortrait.GetComponent<ScrollViewBehavior>();
        behavior.touchEnabled = true;
        behavior.inputControlEnabled = true;
    }

    public override void WillEnterMenu()
    {
        base.WillEnterMenu();
        // During the upgrade-intro onboarding phase the popup is shown and the three preview
        // markers are hidden, so only the popup and the plus buttons are highlighted. Outside that
        // phase the popup is hidden and the markers are shown.
        if (GameManager.Instance.PlayerData.gamePhase == (int)OnboardingPhases.UpgradeIntro)
        {
            popUp.SetActive(true);
            popUpActive = true;
            handlingUpgradePoint.gameObject.SetActive(false);
            massUpgradePoint.gameObject.SetActive(false);
            velocityUpgradePoint.gameObject.SetActive(false);

            // Closing the popup advances the phase only if it is still UpgradeIntro, so a plus
            // click that already advanced it is not overridden.
            popUp.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                popUp.SetActive(false);
                if (GameManager.Instance.PlayerData.gamePhase == (int)OnboardingPhases.UpgradeIntro)
                {
                    GameManager.Instance.PlayerData.gamePhase = (int)OnboardingPhases.UpgradeUpgrade;
                }
            });
			OnboardingBlackLayerV2.Instance.AddToHighlight(popUp);
			OnboardingBlackLayerV2.Instance.AddToHighlight(plusMassButton.gameObject);
			OnboardingBlackLayerV2.Instance.AddToHighlight(plusHandlingButton.gameObject);
			OnboardingBlackLayerV2.Instance.AddToHighlight(plusAccelerationButton.gameObject);
        }
		else
		{
			popUp.SetActive(false);
			popUpActive = false;
			handlingUpgradePoint.gameObject.SetActive(true);
			massUpgradePoint.gameObject.SetActive(true);
			velocityUpgradePoint.gameObject.SetActive(true);
		}

        // On tablet resolutions the title is moved to a fixed local position instead of the
        // layout's default.
        if (GameManager.Instance.IsTabletResolution())
        {
            titleText.GetComponent<RectTransform>().localPosition = new Vector3(46.3f, 135f, 0f);
        }
    }

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();
		AnalyticsController.Event("Enter Character Upgrade", new string[] { "Menu" } );
        LocalizationManager localitzationManager = LocalizationManager.Instance;

		// Data must be loaded before SetBarValues, because the bar widths and checkmarks are
		// computed from _mass, _acceleration and _handling.
		InitCharacterData();
        SetBarValues();

        // Linear search for the portrait whose objectId equals startingCharacterId. If none
        // matches, targetIndex ends equal to ItemCount.
        int targetIndex = 0;
        for (int k = 0; k < scrollViewPortrait.GetComponent<PortraitScrollView>().ItemCount; k++)
        {
            if (scrollViewPortrait.GetComponent<PortraitScrollView>().ObjectAtIndex(k).GetComponent<CarSelectionScrollViewItem>().objectId == startingCharacterId)
            {
                break;
            }
            else
            {
                targetIndex++;
            }
        }
        scrollViewPortrait.GetComponent<PortraitScrollView>().GoToItem(targetIndex);

        CharacterData.GetComponent<ShowHideUpgrade>().Show();

        // Until the player has opened a preview, the three markers pulse once, speed at 1.0 s,
        // mass at 1.2 s and handling at 1.4 s. Invoke finds the methods by name, so these strings
        // must match the method names exactly.
        if (!(GameManager.Instance.PlayerData.ClickedOnUpgradePreview) && !(flashing))
        {
            Invoke("FlashSpeed", 1.0f);
            Invoke("FlashMass", 1.2f);
            Invoke("FlashHandling", 1.4f);

            flashing = true;
        }
    }

    public override void WillExitMenu()
    {
        base.WillExitMenu();

        // A pending delayed save is written at once on exit rather than left to the coroutine.
        if (saveInProgress)
        {
            GameManager.Instance.SaveGame();
        }

        // Clearing the flag and zeroing the timer lets a still-running SaveAfter exit its loop
        // without saving a second time.
        saveInProgress = false;
        SaveAfterThis = 0.0f;
    }

	void Update()
	{
        base.Update();

        // Copies the base class's EnterDir and ExitDir into the public fields every frame.
        _enter = EnterDir;
        _exit = ExitDir;

        // Polling catches character changes made from outside this screen, such as the portrait
        // scroll view. It reloads levels, redraws the bars and closes any open preview, which
        // would otherwise show the previous character's upgrade.
        if (selectedCharacterId != GameManager.Instance.activeCharacter)
		{
			selectedCharacterId = GameManager.Instance.activeCharacter;
			InitCharacterData();
            SetBarValues();
            CloseUpgradePopup();
        }

        // Each plus button is disabled once its cached level reaches that car's maximum. For
        // example, a maxDensityLevel of 10 with _mass at 10 disables plusMassButton.
        if (_mass >= StaticDataObjects.Cars[GameManager.Instance.activeCharacter - 1].maxDensityLevel)
		{
			plusMassButton.interactable = false;
		}
		else
		{
			plusMassButton.interactable = true;
		}

		if (_acceleration >= StaticDataObjects.Cars[GameManager.Instance.activeCharacter - 1].maxVelocityLevel)
		{
			plusAccelerationButton.interactable = false;
		}
		else
		{
			plusAccelerationButton.interactable = true;
		}


		if (_handling >= StaticDataObjects.Cars[GameManager.Instance.activeCharacter - 1].maxHandlingLevel)
		{
			plusHandlingButton.interactable = false;
		}
		else
		{
			plusHandlingButton.interactable = true;
		}
	}

	/// <summary>
	/// Loads the active character's three levels into the cached fields, clamps any level above the
	/// car's current maximum and writes the clamped value back to PlayerData. It then refreshes the
	/// "level/max" labels and the remaining points.
	/// </summary>
	void InitCharacterData()
	{
		GameManager gman = GameManager.Instance;

        // Missing entries are created at 0 first, so the TryGetValue calls below find a key and a
        // new character starts at level 0.
        InitializeStat(gman.PlayerData.massLevels);
        InitializeStat(gman.PlayerData.accelerationLevels);
        InitializeStat(gman.PlayerData.handlingLevels);

		gman.PlayerData.massLevels.TryGetValue(gman.activeCharacter - 1, out _mass);
		gman.PlayerData.accelerationLevels.TryGetValue(gman.activeCharacter - 1, out _acceleration);
		gman.PlayerData.handlingLevels.TryGetValue(gman.activeCharacter - 1, out _handling);

        bool wasChanged = false;

		// A stored level above the maximum, for example 12 when maxDensityLevel is 10, is cut down
		// to 10 both in the cache and in PlayerData.
		if (_mass > StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel)
		{
			_mass = StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel;
            GameManager.Instance.PlayerData.massLevels[gman.activeCharacter - 1] = _mass;
            wasChanged = true;
        }

		if (_acceleration > StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel)
		{
			_acceleration = StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel;
            GameManager.Instance.PlayerData.accelerationLevels[gman.activeCharacter - 1] = _acceleration;
            wasChanged = true;
        }

		if (_handling > StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel)
		{
			_handling = StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel;
            GameManager.Instance.PlayerData.handlingLevels[gman.activeCharacter - 1] = _handling;
            wasChanged = true;
        }

        // Saves once, and only if at least one stat was clamped, so a plain load does not write
        // the save.
        if (wasChanged)
        {
            GameManager.Instance.SaveGame();
        }

        // Labels read as level over maximum, for example "3/10".
        massLevel.text = _mass + "/" + StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel;
		accelerationLevel.text = _acceleration + "/" + StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel;
		handlingLevel.text = _handling + "/" + StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel;
		points.text = string.Empty + gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1];
	}

    /// <summary>
    /// Sizes each stat's bar and background and places its requirement marker. It then swaps the
    /// marker sprite and rebinds the marker's click handler. It is called after every upgrade and
    /// every character change.
    /// </summary>
    void SetBarValues ()
    {
        GameManager gman = GameManager.Instance;

        // Width per level: a background bar spans barWidth * maxLevel, for example 1.6 * 10 = 16
        // units.
        float barWidth = 1.6f;

        RectTransform massSize = massBar.GetComponent<RectTransform>();
        float massValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentDensityValue(_mass);
        float minMassValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentDensityValue(1);
        float maxMassValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentDensityValue(StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel);
        // The fill is the stat's value normalised between level 1 and the max level, so level 1
        // gives an empty bar and the max level a full one. With values 1.0 at level 1, 1.45 at
        // level 5 and 1.9 at level 10, level 5 gives (1.45 - 1.0) / 0.9 = 0.5, which is 8 of 16
        // units.
        float massBarFactor = (massValue - minMassValue) / (maxMassValue - minMassValue);
        // The marker sits at the value for half the max level, truncated: maxDensityLevel 7 gives
        // level 3.
        float massRequirement = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentDensityValue((int)(StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel * 0.5f));
        float massRequirementFactor = (massRequirement - minMassValue) / (maxMassValue - minMassValue);
        massSize.sizeDelta = new Vector2(massBarFactor * barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel, massSize.sizeDelta.y);

        RectTransform massBgSize = massBgBar.GetComponent<RectTransform>();
        massBgSize.sizeDelta = new Vector2(barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel, massBgSize.sizeDelta.y);
        // The marker's x is offset by 10 units plus the normalised requirement times the bar
        // length; with the numbers above that is 10 + 1.6 * 0.5 * 10 = 18.
        massUpgradePoint.anchoredPosition = new Vector2(10f + barWidth * massRequirementFactor * StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel, massUpgradePoint.anchoredPosition.y);
        // The checkmark compares against the untruncated half. For maxDensityLevel 7 it needs
        // _mass of at least 3.5, that is 4, while the marker sits at level 3.
        if (_mass >= (StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel * 0.5f))
        {
            massUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button_check_mark");
        }
        else
        {
            massUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button");
        }

        // SetBarValues runs many times per visit, so old listeners are removed first; otherwise
        // one tap would run every listener added so far.
        massUpgradePoint.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        massUpgradePoint.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            // The lambda reads activeCharacter when it is clicked, not when it is bound, and asks
            // for a thumbnail filtered by the "mass_" prefix.
            GameObject prefabObj = GameManager.Instance.GetThumbnail(gman.activeCharacter, true, -1, new List<string> { "mass_" });
            // When the popup accepts the preview, the tapped marker is tinted grey (200/255) and
            // the other two are reset to white. Each image keeps its own alpha, so fades are
            // preserved.
            if (UpgradePopupScript.Initialize(massUpgradePoint.gameObject, prefabObj, "mass"))
            {
                Image[] masses = massUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var mass in masses)
                {
                    mass.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, mass.color.a);
                }

                Image[] handlings = handlingUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var handling in handlings)
                {
                    handling.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, handling.color.a);
                }

                Image[] speeds = velocityUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var speed in speeds)
                {
                    speed.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, speed.color.a);
                }

                // The first successful preview records ClickedOnUpgradePreview and stops the pulse
                // on all three markers, which also stops the flash scheduling in DidEnterMenu on
                // later visits.
                if (!(GameManager.Instance.PlayerData.ClickedOnUpgradePreview))
                {
                    GameManager.Instance.PlayerData.ClickedOnUpgradePreview = true;
                    handlingUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    velocityUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    massUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                }
            }
            else
            {
                // When the popup declines, the thumbnail it was given is destroyed and every
                // marker tint is reset.
                Object.Destroy(prefabObj);
                CloseUpgradePopup();
            }           
        });

        // Same normalisation, marker placement and sprite choice as mass, using the velocity
        // values and maxVelocityLevel.
        RectTransform velocitySize = velocityBar.GetComponent<RectTransform>();
        float velocityValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentVelocityValue(_acceleration);
        float minVelocityValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentVelocityValue(1);
        float maxVelocityValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentVelocityValue(StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel);
        float velocityBarFactor = (velocityValue - minVelocityValue) / (maxVelocityValue - minVelocityValue);
        float velocityRequirement = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentVelocityValue((int)(StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel * 0.5f));
        float velocityRequirementFactor = (velocityRequirement - minVelocityValue) / (maxVelocityValue - minVelocityValue);
        velocitySize.sizeDelta = new Vector2(velocityBarFactor * barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel, velocitySize.sizeDelta.y);
        RectTransform velocityBgSize = velocityBgBar.GetComponent<RectTransform>();
        velocityBgSize.sizeDelta = new Vector2(barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel, velocityBgSize.sizeDelta.y);
        if (_acceleration >= (StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel * 0.5f))
        {
            velocityUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button_check_mark");
        }
        else
        {
            velocityUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button");
        }
        velocityUpgradePoint.anchoredPosition = new Vector2(10f + barWidth * velocityRequirementFactor * StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel, velocityUpgradePoint.anchoredPosition.y);

        velocityUpgradePoint.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        // Mirrors the mass handler with the "speed_" thumbnail filter; the speed marker is greyed
        // and the other two are reset.
        velocityUpgradePoint.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            GameObject prefabObj = GameManager.Instance.GetThumbnail(gman.activeCharacter, true, -1, new List<string> { "speed_" });
            if (UpgradePopupScript.Initialize(velocityUpgradePoint.gameObject, prefabObj, "speed"))
            {
                Image[] speeds = velocityUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var speed in speeds)
                {
                    speed.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, speed.color.a);
                }

                Image[] handlings = handlingUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var handling in handlings)
                {
                    handling.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, handling.color.a);
                }

                Image[] masses = massUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var mass in masses)
                {
                    mass.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, mass.color.a);
                }

                if (!(GameManager.Instance.PlayerData.ClickedOnUpgradePreview))
                {
                    GameManager.Instance.PlayerData.ClickedOnUpgradePreview = true;
                    handlingUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    velocityUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    massUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                }
            }
            else
            {
                Object.Destroy(prefabObj);
                CloseUpgradePopup();
            }          
        });

        // Same layout as the other two bars, using the air-torque values and maxHandlingLevel.
        RectTransform handlingSize = handlingBar.GetComponent<RectTransform>();
        float handlingValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentAirTorqueValue(_handling);
        float minHandlingValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentAirTorqueValue(1);
        float maxHandlingValue = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentAirTorqueValue(StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel);
        float handlingBarFactor = (handlingValue - minHandlingValue) / (maxHandlingValue - minHandlingValue);
        float handlingRequirement = StaticDataObjects.Cars[gman.activeCharacter - 1].GetCurrentAirTorqueValue((int)(StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel * 0.5f));
        float handlingRequirementFactor = (handlingRequirement - minHandlingValue) / (maxHandlingValue - minHandlingValue);
        handlingSize.sizeDelta = new Vector2(handlingBarFactor * barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel, handlingSize.sizeDelta.y);
        RectTransform handlingBgSize = handlingBgBar.GetComponent<RectTransform>();
        handlingBgSize.sizeDelta = new Vector2(barWidth * StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel, handlingBgSize.sizeDelta.y);
        if (_handling >= (StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel * 0.5f))
        {
            handlingUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button_check_mark");
        }
        else
        {
            handlingUpgradePoint.Find("ButtonImage").GetComponent<Image>().sprite = SingletonBase<AssetManager>.Instance.GetSprite("upgrade_preview_button");
        }
        handlingUpgradePoint.anchoredPosition = new Vector2(10f + barWidth * handlingRequirementFactor * StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel, handlingUpgradePoint.anchoredPosition.y);

        handlingUpgradePoint.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        // Mirrors the mass handler with the "handling_" thumbnail filter; the handling marker is
        // greyed and the other two are reset.
        handlingUpgradePoint.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            GameObject prefabObj = GameManager.Instance.GetThumbnail(gman.activeCharacter, true, -1, new List<string> { "handling_" });
            if (UpgradePopupScript.Initialize(handlingUpgradePoint.gameObject, prefabObj, "handling"))
            {
                Image[] handlings = handlingUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var handling in handlings)
                {
                    handling.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, handling.color.a);
                }

                Image[] speeds = velocityUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var speed in speeds)
                {
                    speed.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, speed.color.a);
                }

                Image[] masses = massUpgradePoint.GetComponentsInChildren<Image>();
                foreach (var mass in masses)
                {
                    mass.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, mass.color.a);
                }

                if (!(GameManager.Instance.PlayerData.ClickedOnUpgradePreview))
                {
                    GameManager.Instance.PlayerData.ClickedOnUpgradePreview = true;
                    handlingUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    velocityUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                    massUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Stop();
                }
            }
            else
            {
                Object.Destroy(prefabObj);
                CloseUpgradePopup();
            }
        });
    }

    /// <summary>
    /// Targets of the named Invoke calls in DidEnterMenu; each pulses one marker's ButtonImage
    /// once.
    /// </summary>
    void FlashHandling()
    {
        handlingUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Flash();
    }
    void FlashSpeed()
    {
        velocityUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Flash();
    }
    void FlashMass()
    {
        massUpgradePoint.Find("ButtonImage").GetComponentInChildren<PulseWhite>().Flash();
    }

    /// <summary>
    /// Adds the active character's key at level 0 only when it is absent; an existing level is
    /// never overwritten.
    /// </summary>
    void InitializeStat(SerializableDictionary<int, int> dict)
    {
        GameManager gman = GameManager.Instance;

        if (! dict.ContainsKey(gman.activeCharacter - 1))
        {
            dict.Add(gman.activeCharacter - 1, 0);
        }
    }

    /// <summary>
    /// Spends one point on the stat stored in dict and returns whether it did. With no points it
    /// opens the out-of-coins popup and returns false, leaving PlayerData untouched.
    /// </summary>
    bool IncreaseStat(Text label, SerializableDictionary<int, int> dict, int maxValue)
	{
		GameManager gman = GameManager.Instance;
		if (gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1] < 1)
		{
			Popup pop = MenuHandlerScript.GetPopup(Popups.OutOfCoins);			
			// The first callback only hides the popup; the second hides it and moves to the in-app
			// shop screen.
			pop.Init(SingletonBase<LocalizationManager>.Instance.GetString("out_of_upgrade"), 
			         SingletonBase<LocalizationManager>.Instance.GetString("get_more_coins_to_buy_new_content"), 
			         string.Empty, 
			         string.Empty, 
			         string.Empty,
			         null,
			         Vector2.zero,
                     delegate()
                     {
                         pop.Hide();  
                     }, delegate(){pop.Hide(); MenuHandlerScript.TransitionToNextScreen(Menus.IAPShop);}, -1.0f);
			MenuHandlerScript.ShowPopup(pop);
			return false;
		}
        
        // The lifetime count of points used drives the achievement value, so both are updated
        // before the stat changes.
        GameManager.Instance.PlayerData.statistics.upgradePointsUsed++;
        GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.UseUpgradePoints, GameManager.Instance.PlayerData.statistics.upgradePointsUsed);

        InitializeStat(dict);
        // The stored level and the caller's cached field were both raised by one, which keeps them
        // in step. Point count and label are updated here, and SetBarValues then redraws from the
        // cached fields.
        dict[gman.activeCharacter - 1] = dict[gman.activeCharacter - 1] + 1;
		gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1]--;
		label.text = dict[gman.activeCharacter - 1] + "/" + maxValue;
		points.text = string.Empty + gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1];
        SetBarValues();

        // Debounced save: a running coroutine just gets its timer reset to 2 s, otherwise a new
        // one is started. Taps at 0 s and 1.5 s give one save at about 3.5 s.
        if (saveInProgress)
        {
            SaveAfterThis = 2.0f;
        }
        else
        {
            SaveAfterThis = 2.0f;
            StartCoroutine(SaveAfter());
        }

        return true;
	}

	/// <summary>
	/// The cached level is raised only when a point is available. That is the same test
	/// IncreaseStat makes, so the cache stays equal to PlayerData when the purchase is refused.
	/// </summary>
	public void OnClickIncreseMass()
	{
		GameManager gman = GameManager.Instance;
		// Any plus click closes the onboarding popup and moves the phase on to UpgradeUpgrade.
		if (popUpActive)
		{
			popUp.SetActive(false);
			popUpActive = false;
            GameManager.Instance.PlayerData.gamePhase = (int)OnboardingPhases.UpgradeUpgrade;
        }

		// At the maximum the click does nothing, not even the out-of-coins popup.
		if (_mass >= StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel)
		{
			return;
		}
		if (gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1] > 0)
		{
			_mass++;
		}
		// The sound plays only when IncreaseStat actually spent a point.
		if (IncreaseStat(massLevel, gman.PlayerData.massLevels, StaticDataObjects.Cars[gman.activeCharacter - 1].maxDensityLevel))
		{
			SingletonBase<AudioManager>.Instance.FXPlayOneShot("upgrade_mass_v2", 1.2f);
		}
	}

	/// <summary>
	/// Same flow as the mass handler, for acceleration against maxVelocityLevel.
	/// </summary>
	public void OnClickIncreseAccelertion()
	{
		GameManager gman = GameManager.Instance;
		if (popUpActive)
		{
			popUp.SetActive(false);
			popUpActive = false;
            GameManager.Instance.PlayerData.gamePhase = (int)OnboardingPhases.UpgradeUpgrade;
        }

		if (_acceleration >= StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel)
		{
			return;
		}
		if (gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1] > 0)
		{
			_acceleration++;
		}
		if (IncreaseStat(accelerationLevel, gman.PlayerData.accelerationLevels, StaticDataObjects.Cars[gman.activeCharacter - 1].maxVelocityLevel))
		{
			SingletonBase<AudioManager>.Instance.FXPlayOneShot("upgrade_speed_v3", 1.2f);
		}
	}

	/// <summary>
	/// Same flow as the mass handler, for handling against maxHandlingLevel.
	/// </summary>
	public void OnClickIncreseHandling()
	{
		GameManager gman = GameManager.Instance;
		if (popUpActive)
		{
			popUp.SetActive(false);
			popUpActive = false;
            GameManager.Instance.PlayerData.gamePhase = (int)OnboardingPhases.UpgradeUpgrade;
        }

		if (_handling >= StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel)
		{
			return;
		}
		if (gman.PlayerData.characterUpgradePoints[gman.activeCharacter - 1] > 0)
		{
			_handling++;
		}
		if (IncreaseStat(handlingLevel, gman.PlayerData.handlingLevels, StaticDataObjects.Cars[gman.activeCharacter - 1].maxHandlingLevel))
		{
			SingletonBase<AudioManager>.Instance.FXPlayOneShot("upgrade_handling_v2", 1.2f);
		}
	}

    /// <summary>
    /// Steps to the next character, wrapping past numberOfCharacters back to 1: with 4 characters,
    /// 4 becomes 1. Only the labels and cache are reloaded here; Update sees the new id on the next
    /// frame and redraws the bars.
    /// </summary>
    public void OnClickNextCharacter()
    {
        GameManager.Instance.activeCharacter++;

        if (GameManager.Instance.activeCharacter > GameManager.Instance.numberOfCharacters)
        {
            GameManager.Instance.activeCharacter = 1;
        }
        
        InitCharacterData();
    }

    /// <summary>
    /// Steps back, wrapping below 1 to numberOfCharacters: with 4 characters, 1 becomes 4.
    /// </summary>
    public void OnClickPreviousCharacter()
    {
        GameManager.Instance.activeCharacter--;

        if (GameManager.Instance.activeCharacter < 1)
        {
            GameManager.Instance.activeCharacter = GameManager.Instance.numberOfCharacters;
        }

        InitCharacterData();
    }

    /// <summary>
    /// Counts SaveAfterThis down by frame time and saves once it reaches zero. The save is skipped
    /// if WillExitMenu has already saved and cleared saveInProgress.
    /// </summary>
    IEnumerator SaveAfter()
    {
        saveInProgress = true;
        while (SaveAfterThis > 0.0f)
        {
            SaveAfterThis -= Time.deltaTime;
            yield return null;
        }

        if (saveInProgress)
        {
            saveInProgress = false;
            GameManager.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Hides the upgrade popup, clears its shown upgrade and returns all three markers to white
    /// while keeping each image's alpha.
    /// </summary>
    public void CloseUpgradePopup()
    {
        UpgradePopupScript.gameObject.SetActive(false);
        UpgradePopupScript.shownUpgrade = string.Empty;

        Image[] speeds = velocityUpgradePoint.GetComponentsInChildren<Image>();
        foreach (var speed in speeds)
        {
            speed.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, speed.color.a);
        }

        Image[] handlings = handlingUpgradePoint.GetComponentsInChildren<Image>();
        foreach (var handling in handlings)
        {
            handling.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, handling.color.a);
        }

        Image[] masses = massUpgradePoint.GetComponentsInChildren<Image>();
        foreach (var mass in masses)
        {
            mass.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, mass.color.a);
        }
    }
}
