/*
 * Drives the sidebar of menu buttons: it highlights the button for the current menu, sets the
 * slide directions of the outgoing and incoming screens, and asks MenuHandlerScript to switch
 * screens. Which buttons can be clicked, and which tutorial pop-up shows, follow the player's
 * gamePhase. Update polls that value every frame and reapplies it through UpdateOnBoarding when it
 * changes. OnClick reads SelectedObjectMenu as the menu being left, so the selection must be kept
 * current through SelectButton for the directions to come out right.
 */
using UnityEngine;
using UnityEngine.UI;

public class SidebarScript : MenuScreenBase {

    /// <summary>
    /// Values for OnClick, which takes them as Utils.Menus: the trophy room is the statistics menu
    /// and the store the IAP shop.
    /// </summary>
    public enum Buttons {
        TrophyRoom = (int)Utils.Menus.Statistics,
        Store = (int)Utils.Menus.IAPShop
    }

    public GameObject Button1PSide;
    public GameObject SettingsButton;
    public GameObject UpgradeButton;
    public GameObject CasinoButton;
    public GameObject MissionButton;
    public GameObject TutorialPopUpUpgrade;
    public GameObject TutorialPopUpCasino;
    public GameObject TutorialPopUpStart;
    public GameObject TutorialPopUpMission;

	// Update
    int currentOnBoarding = 0;
    /// <summary>
    /// Hides the base Update with new, so base.Update is called by hand first to keep the base
    /// class's per-frame work.
    /// </summary>
    new void Update() {
        base.Update();
        if(currentOnBoarding != GameManager.Instance.PlayerData.gamePhase) {
            UpdateOnBoarding();
        }
    }

    // Use this for initialization
    new void Start () {
        base.Start();
        UpdateOnBoarding();

        // Runs after UpdateOnBoarding, so these objects become visible but keep the interactable
        // flags that the phase set. MissionButton is not activated here.
        Button1PSide.SetActive(true);
        SettingsButton.SetActive(true);
        UpgradeButton.SetActive(true);
        CasinoButton.SetActive(true);
    }

    /// <summary>
    /// Both arrays are indexed by (int)Utils.Menus of the selected menu. Each must therefore be at
    /// least as long as the highest menu value that SelectButton maps to a button.
    /// </summary>
    [Header("Button Sprites, use same order as Menu Enums!")]
    public Sprite[] ButtonSelectedSprites;
    public Sprite[] ButtonUnselectedSprites;
    Utils.Menus SelectedObjectMenu;
    GameObject SelectedObject;

    /// <summary>
    /// Returns the highlighted button to its unselected sprite and animator State 1, and sets
    /// SelectedObjectMenu to Null. SelectedObject still references the old button.
    /// </summary>
    public void ResetSelected() {
        if(SelectedObject!=null) {
            SelectedObject.GetComponent<Image>().sprite = ButtonUnselectedSprites[(int)SelectedObjectMenu];
            SelectedObject.GetComponent<Animator>().SetInteger("State", 1);
            SelectedObjectMenu = Utils.Menus.Null;
        }
    }
    /// <summary>
    /// Reads SelectedObjectMenu for the sprite index, so SelectButton sets that field before
    /// calling this.
    /// </summary>
    void Select(GameObject obj) {
        obj.GetComponent<Animator>().SetInteger("State", 2);
        SelectedObject = obj;
        SelectedObject.GetComponent<Image>().sprite = ButtonSelectedSprites[(int)SelectedObjectMenu];
    }

    /// <summary>
    /// Slide directions handed to the screen being left and the screen being entered. SetDirs
    /// changes them only in its matched cases, so other targets reuse the last pair.
    /// </summary>
    int exitDir = 0,enterDir=0;
    public void OnClick(int menuType) {
        // The sound plays before the transition check, so it plays even when the switch is
        // refused.
        if(menuType == 6) {
            AudioManager.Instance.FXPlayOneShot("menu_shop_button");
        }
        Utils.Menus type = (Utils.Menus)menuType;
        if(!MenuHandlerScript.canTransitionToNextScreen(type)) return;
        // SetDirs must run before ResetSelected, because ResetSelected sets SelectedObjectMenu to
        // Null and the menu being left would be lost.
        SetDirs(SelectedObjectMenu, type);

        if(type == Utils.Menus.CharacterUpgrade) {
            TutorialPopUpUpgrade.SetActive(false);
        }

        GameObject fromObj = MenuHandlerScript.GetCurrentMenu();
        GameObject toObj = MenuHandlerScript.GetMenu(type);
        // Directions are written onto both screens' MenuScreenBase before the transition starts.
        fromObj.GetComponent<MenuScreenBase>().ExitDir = exitDir;
        toObj.GetComponent<MenuScreenBase>().EnterDir = enterDir;
        ResetSelected();
        SelectButton(type);
        MenuHandlerScript.TransitionToNextScreen(type);
    }

    /// <summary>
    /// Leaving CarSelection always gives 2 and 2. Otherwise the target menu, and for some targets
    /// the source menu, picks the pair. For example, IAPShop to Main gives exit 2 and enter 0,
    /// while Settings to Main gives exit 0 and enter 2. Targets with no branch here, such as
    /// Statistics, keep the previous values.
    /// </summary>
    void SetDirs(Utils.Menus menuFrom, Utils.Menus menuTo) {
        if(menuFrom == Utils.Menus.CarSelection) {
            exitDir = 2; enterDir = 2;
            return;
        }
        if(menuTo == Utils.Menus.IAPShop) {
            exitDir = 0;
            enterDir = 2;
        } else if(menuTo == Utils.Menus.CharacterUpgrade) {
            if(menuFrom == Utils.Menus.IAPShop) {
                exitDir = 2;
                enterDir = 0;
            } else {
                exitDir = 0;
                enterDir = 2;
            }
        } else if(menuTo == Utils.Menus.Main) {
            if(menuFrom == Utils.Menus.CharacterUpgrade || menuFrom == Utils.Menus.IAPShop) {
                exitDir = 2;
                enterDir = 0;
            } else {
                exitDir = 0;
                enterDir = 2;
            }
        } else if(menuTo == Utils.Menus.MissionMenu) {
            if(menuFrom == Utils.Menus.Settings) {
                exitDir = 0;
                enterDir = 2;
            } else {
                exitDir = 2;
                enterDir = 0;
            }
        } else if(menuTo == Utils.Menus.Settings) {
            exitDir = 2;
            enterDir = 0;
        }
    }

    /// <summary>
    /// Records menu as SelectedObjectMenu even when no button matches it. The default case clears
    /// SelectedObject, so the next ResetSelected has no sprite to restore.
    /// </summary>
    public void SelectButton(Utils.Menus menu) {
        SelectedObjectMenu = menu;
        switch(menu) {
            case Utils.Menus.IAPShop:
                Select(CasinoButton);
                break;
            case Utils.Menus.CharacterUpgrade:
                Select(UpgradeButton);
                break;
            case Utils.Menus.Main:
                Select(Button1PSide);
                break;
            case Utils.Menus.Settings:
                Select(SettingsButton);
                break;
            case Utils.Menus.MissionMenu:
                Select(MissionButton);
                break;
            default:
                SelectedObject = null;
                break;
        }
    }

    /// <summary>
    /// Stores the phase first so Update stops re-triggering, clears any highlight, and then unlocks
    /// buttons by phase. Phase 0 leaves only the main button, 1 adds settings and missions, and 2
    /// adds upgrade and highlights it. Phase 3 highlights the main button instead, and 4 and 5 keep
    /// the same unlocks with no highlight. The casino button is unlocked only in the default case,
    /// meaning any phase outside 0 to 5. The method ends by refreshing the tutorial pop-ups.
    /// </summary>
    public void UpdateOnBoarding() {
        currentOnBoarding = GameManager.Instance.PlayerData.gamePhase;
        OnboardingBlackLayerV2.Instance.ResetHighlight();
        switch(currentOnBoarding) {
            case 0://starting playing
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = false;
                UpgradeButton.GetComponent<Button>().interactable = false;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = false;
                break;
            case 1://level one completed
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = false;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = true;
                break;
            case 2://start upgrade tutorial and channel point
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = true;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = true;
                OnboardingBlackLayerV2.Instance.AddToHighlight(UpgradeButton);
                break;
            case 3://finish upgrade. unlock exiting start
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = true;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = true;
                OnboardingBlackLayerV2.Instance.AddToHighlight(Button1PSide);
                break;
            case 4://start next level
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = true;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = true;
                OnboardingBlackLayerV2.Instance.ResetHighlight();
                break;
            case 5://view crosspromo level
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = true;
                CasinoButton.GetComponent<Button>().interactable = false;
                MissionButton.GetComponent<Button>().interactable = true;
                break;
            default:
                Button1PSide.GetComponent<Button>().interactable = true;
                SettingsButton.GetComponent<Button>().interactable = true;
                UpgradeButton.GetComponent<Button>().interactable = true;
                CasinoButton.GetComponent<Button>().interactable = true;
                MissionButton.GetComponent<Button>().interactable = true;
                break;
        }
        ShowPopUps();
    }

    /// <summary>
    /// Hides all four tutorial pop-ups whatever the phase.
    /// </summary>
    public void HidePopUps() {
        TutorialPopUpCasino.SetActive(false);
        TutorialPopUpUpgrade.SetActive(false);
        TutorialPopUpMission.SetActive(false);
        TutorialPopUpStart.SetActive(false);
    }

    /// <summary>
    /// Rereads gamePhase itself, so it works when called alone. Only phase 2 shows a pop-up, the
    /// upgrade one; every other phase hides all four.
    /// </summary>
    public void ShowPopUps() {
        currentOnBoarding = GameManager.Instance.PlayerData.gamePhase;
        switch(currentOnBoarding) {
            case 0://starting playing
                TutorialPopUpCasino.SetActive(false);
                TutorialPopUpUpgrade.SetActive(false);
                TutorialPopUpStart.SetActive(false);
                TutorialPopUpMission.SetActive(false);
                break;
            case 1://starting playing
                TutorialPopUpCasino.SetActive(false);
                TutorialPopUpUpgrade.SetActive(false);
                TutorialPopUpStart.SetActive(false);
                TutorialPopUpMission.SetActive(false);
                break;
            case 2://start upgrade tutorial and channel point
                TutorialPopUpUpgrade.SetActive(true);
                TutorialPopUpCasino.SetActive(false);
                TutorialPopUpMission.SetActive(false);
                TutorialPopUpStart.SetActive(false);
                break;
            case 3://finish upgrade. unlock exiting start
                TutorialPopUpUpgrade.SetActive(false);
                TutorialPopUpCasino.SetActive(false);
                TutorialPopUpMission.SetActive(false);
                TutorialPopUpStart.SetActive(false);
                break;
            default:
                TutorialPopUpCasino.SetActive(false);
                TutorialPopUpUpgrade.SetActive(false);
                TutorialPopUpStart.SetActive(false);
                TutorialPopUpMission.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Disabling turns off all five buttons. Enabling does not turn them all on but reapplies the
    /// phase rules through UpdateOnBoarding, so locked buttons stay locked and the pop-ups are
    /// refreshed.
    /// </summary>
    public void ToggleSidebarInteractiveState(bool interactive) {
        if(interactive == false) {
            Button1PSide.GetComponent<Button>().interactable = false;
            SettingsButton.GetComponent<Button>().interactable = false;
            UpgradeButton.GetComponent<Button>().interactable = false;
            CasinoButton.GetComponent<Button>().interactable = false;
            MissionButton.GetComponent<Button>().interactable = false;
        } else {
            UpdateOnBoarding();
        }
    }
}
