/*
 * Controls a character's speech bubble: it shows one of six bubble objects, sets the bubble's text
 * from a localization key or a raw string, and shows action buttons beneath it. Buttons come
 * through two paths. Select keeps a single ActiveButton and replaces the previous one, while
 * ActivateButton adds to the ActiveButtons list. Update pulses the scale of every interactable
 * button using one shared value that UpdateScale moves between 0.95 and 1.05. ResetButtons hides
 * the buttons from both paths.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SportsBobbleHeadBubble : MonoBehaviour {

    public GameObject MissionBubble, NormalBubble, RewardBubble, RewardBubbleIpad, CrossPromoBubble, OnboardBubble;

    public Text Text1;
    /// <summary>
    /// The one button set by Select. It is null after None.
    /// </summary>
    private Button ActiveButton;
    public Button ButtonDailyChallenge, ButtonMissions, ButtonFacebook, ButtonCasino, ButtonOut, ButtonVideo,ButtonUpgrade,ButtonAdSkip,ButtonPlayMission,ButtonCrossPromo;

    /// <summary>
    /// Buttons added by ActivateButton, in order. A button activated twice appears twice.
    /// </summary>
    List<Button> ActiveButtons = new List<Button>();
    /// <summary>
    /// When false, UpdateScale stops changing the value, but Update still applies the last scale
    /// every frame.
    /// </summary>
    public  bool animateButtons = true;

    public enum SpeechBubble {
        MissionBubble = 1, Normal = 2, Reward = 3,RewardIpad = 4,CrossPromo=5,Onboard=6
    }

    /// <summary>
    /// ReplayVideo has no button field and maps to no button in either Select or ActivateButton.
    /// </summary>
    public enum BubbleButton {
        None=0, DailyChallenge=1, ReplayVideo=2, Facebook=3,Casino=4,Out=5,Mission=6,Upgrade=7,SkipWithAd=8,PlayMission=9,CrossPromo=10,Video=11
    }

    void Start() {
        // Starts the pulse at full size; the field's default would be a zero scale.
        buttonScale = Vector3.one;
    }

    /// <summary>
    /// Hides the single button and every listed one, skipping destroyed entries, and then empties
    /// the list. ActiveButton itself is not cleared.
    /// </summary>
    public void ResetButtons() {
        if(ActiveButton != null) {
            ActiveButton.gameObject.SetActive(false);
        }
        if(ActiveButtons.Count > 0) {
            for(int i = 0; i < ActiveButtons.Count; i++) {
                if(ActiveButtons[i] != null) {
                    ActiveButtons[i].gameObject.SetActive(false);
                }
            }
        }
        ActiveButtons.Clear();
    }

    /// <summary>
    /// Copies the shared scale onto the buttons each frame. The ad-skip button in the list is left
    /// alone unless the player is waiting for a new level, so it pulses only then.
    /// </summary>
    void Update() {
        UpdateScale();

        if(ActiveButton != null && ActiveButton.IsInteractable()) {
            ActiveButton.transform.localScale = buttonScale;
        }

        if(ActiveButtons != null && ActiveButtons.Count > 0) {
            foreach(Button b in ActiveButtons) {
                if(b == ButtonAdSkip) {
                    if(!GameManager.Instance.PlayerData.waitingForNewLevel)
                        continue;
                }
                if(b.IsInteractable()) {
                    b.transform.localScale = buttonScale;
                }
            }
        }
    }

    /// <summary>
    /// Activates the chosen bubble and deactivates the other five, so exactly one bubble is shown
    /// after any listed value. A value outside the enum changes nothing.
    /// </summary>
    public void SetSpeechBubble(SpeechBubble bubbletype) {
        switch(bubbletype) {
            case SpeechBubble.MissionBubble:
                NormalBubble.SetActive(false);
                MissionBubble.SetActive(true);
                RewardBubble.SetActive(false);
                RewardBubbleIpad.SetActive(false);
                CrossPromoBubble.SetActive(false);
                OnboardBubble.SetActive(false);
                break;
            case SpeechBubble.Normal:
                NormalBubble.SetActive(true);
                MissionBubble.SetActive(false);
                RewardBubble.SetActive(false);
                RewardBubbleIpad.SetActive(false);
                CrossPromoBubble.SetActive(false);
                OnboardBubble.SetActive(false);
                // Text1 is rebound only for Normal, CrossPromo and Onboard. Other bubbles keep the
                // previous target.
                Text1 = NormalBubble.GetComponentInChildren<Text>();
                break;
            case SpeechBubble.Reward:
                MissionBubble.SetActive(false);
                NormalBubble.SetActive(false);
                RewardBubble.SetActive(true);
                RewardBubbleIpad.SetActive(false);
                CrossPromoBubble.SetActive(false);
                OnboardBubble.SetActive(false);
                break;
            case SpeechBubble.RewardIpad:
                MissionBubble.SetActive(false);
                NormalBubble.SetActive(false);
                RewardBubble.SetActive(false);
                RewardBubbleIpad.SetActive(true);
                CrossPromoBubble.SetActive(false);
                OnboardBubble.SetActive(false);
                // A width-to-height ratio between 1.59 and 1.61, such as 1280 by 800 at 1.6, moves
                // the bubble to x 130 and y -70 and keeps z. Other ratios leave its position as it
                // was.
                if((float)Screen.width/(float)Screen.height > 1.59f && (float)Screen.width / (float)Screen.height < 1.61f) {
                    RewardBubbleIpad.transform.localPosition = new Vector3(130f, -70f, RewardBubbleIpad.transform.localPosition.z);
                }
                break;
            case SpeechBubble.CrossPromo:
                MissionBubble.SetActive(false);
                NormalBubble.SetActive(false);
                RewardBubble.SetActive(false);
                RewardBubbleIpad.SetActive(false);
                CrossPromoBubble.SetActive(true);
                OnboardBubble.SetActive(false);
                Text1 = CrossPromoBubble.GetComponentInChildren<Text>();
                break;
            case SpeechBubble.Onboard:
                MissionBubble.SetActive(false);
                NormalBubble.SetActive(false);
                RewardBubble.SetActive(false);
                RewardBubbleIpad.SetActive(false);
                CrossPromoBubble.SetActive(false);
                OnboardBubble.SetActive(true);
                Text1 = OnboardBubble.GetComponentInChildren<Text>();
                break;
        }
    }

    /// <summary>
    /// Returns the button that Select left active, or null after None.
    /// </summary>
    public Button SetupButtons(BubbleButton type) {
        Select(type);
        return ActiveButton;
    }

    /// <summary>
    /// When a key is given, Text1 must carry a LocalizedLabel, which receives the key. With notAKey
    /// the string is written straight to the Text.
    /// </summary>
    public void SetupText(string MainTextLocalizationKey,bool notAKey=false) {
        if(!notAKey)
            Text1.GetComponent<LocalizedLabel>().SetKey(MainTextLocalizationKey);
        else
            Text1.text = MainTextLocalizationKey;
    }

    /// <summary>
    /// The previous button is hidden and reparented under this object before the switch, so it
    /// returns here even if it was moved elsewhere. ReplayVideo assigns nothing, so the previous
    /// button stays as ActiveButton and is shown again below.
    /// </summary>
    void Select(BubbleButton type) {
        if(ActiveButton != null) {
            ActiveButton.gameObject.SetActive(false);
            ActiveButton.transform.parent = transform;
        }

        switch(type) {
            case BubbleButton.DailyChallenge: // Daily Challenge
            ActiveButton = ButtonDailyChallenge;
            break;

            case BubbleButton.ReplayVideo: // Replay video
            break;

            case BubbleButton.Facebook: // Share to facebook
            ActiveButton = ButtonFacebook;
            break;

            case BubbleButton.Casino:
            ActiveButton = ButtonCasino;
            break;

            case BubbleButton.Out:
            ActiveButton = ButtonOut;
            break;

            case BubbleButton.Mission:
            ActiveButton = ButtonMissions;
            break;

            case BubbleButton.Upgrade:
            ActiveButton = ButtonUpgrade;
            break;

            case BubbleButton.SkipWithAd:
            ActiveButton = ButtonAdSkip;
            break;

            case BubbleButton.PlayMission:
            ActiveButton = ButtonPlayMission;
            break;

            case BubbleButton.CrossPromo:
            ActiveButton = ButtonCrossPromo;
            break;

            case BubbleButton.Video:
            ActiveButton = ButtonVideo;
            break;

            case BubbleButton.None:
            ActiveButton = null;
            break;
        }

        if(ActiveButton != null) {
            ActiveButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike Select, this hides nothing and adds the button to ActiveButtons, so several buttons
    /// can show at once. ReplayVideo and None return null and add nothing.
    /// </summary>
    public Button ActivateButton(BubbleButton type) {
        Button ButtonToActivate = null;
        switch(type) {
            case BubbleButton.DailyChallenge: // Daily Challenge
            ButtonToActivate = ButtonDailyChallenge;
            break;

            case BubbleButton.ReplayVideo: // Replay video
            break;

            case BubbleButton.Facebook: // Share to facebook
            ButtonToActivate = ButtonFacebook;
            break;

            case BubbleButton.Casino:
            ButtonToActivate = ButtonCasino;
            break;

            case BubbleButton.Out:
            ButtonToActivate = ButtonOut;
            break;
            case BubbleButton.Mission:
            ButtonToActivate = ButtonMissions;
            break;

            case BubbleButton.Upgrade:
            ButtonToActivate = ButtonUpgrade;
            break;

            case BubbleButton.SkipWithAd:
            ButtonToActivate = ButtonAdSkip;
            break;

            case BubbleButton.PlayMission:
            ButtonToActivate = ButtonPlayMission;
            break;

            case BubbleButton.CrossPromo:
            ButtonToActivate = ButtonCrossPromo;
            break;

            case BubbleButton.Video:
            ButtonToActivate = ButtonVideo;
            break;

            case BubbleButton.None:
            ButtonToActivate = null;
            break;
        }

        if(ButtonToActivate != null) {
            ActiveButtons.Add(ButtonToActivate);
            ButtonToActivate.gameObject.SetActive(true);
        }

        return ButtonToActivate;
    }

    /// <summary>
    /// Shared by all pulsing buttons so they grow and shrink together.
    /// </summary>
    Vector3 buttonScale;
    bool makeBigger;
    /// <summary>
    /// Moves at 0.25 per second. makeBigger starts false, so from 1 the scale shrinks to 0.95 in
    /// about 0.2 seconds, and each later swing across the 0.1 range takes about 0.4 seconds.
    /// </summary>
    void UpdateScale() {
        if(!animateButtons) return;
        if(makeBigger) {
            buttonScale += Vector3.one * Time.deltaTime * 0.25f;
            if(buttonScale.x > 1.05f)
                makeBigger = false;
        } else {
            buttonScale -= Vector3.one * Time.deltaTime * 0.25f;
            if(buttonScale.x < 0.95f)
                makeBigger = true;
        }
    }
}
