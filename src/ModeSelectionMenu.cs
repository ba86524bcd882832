/*
 * Handles the single-player mode choice. Each click handler stores the chosen mode in the shared
 * game manager, then either moves to another menu screen or, for football, fills in the match
 * settings and loads the game scene directly. Classic and king-of-the-hill go on to car selection
 * and missions go to the mission menu. Entering the menu logs an analytics event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Utils;

public class ModeSelectionMenu : MenuScreenBase {
    public GameObject missionButton;
    public GameObject kothButton;
    public GameObject classicButton;
    public GameObject missionText;
    public GameObject kothText;
    public GameObject classicText;

    private const bool DISABLE_MISSION_POOL_MENU = false;

    protected override void Awake() {
        base.Awake();
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();
        AnalyticsController.Event("Enter Mode Selection Menu", new string[] { "Menu" }, (Dictionary<string, string>)null);
    }

    public void OnClickClassic() {
        _gman.selectedGameMode = GameMode.Classic;
        this.TransitionToNextScreen(Menus.CarSelection);
    }

    public void OnClickFootball() {
        _gman.selectedGameMode = GameMode.Football;
        SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
        SingletonBase<GameManager>.Instance.currentMission = null;
        _gman.matchSettings.demoMode = false;

        // Football picks its level from this pool. Random.Range with int bounds excludes the
        // maximum, so the index is 0 or 1 for this two-entry array.
        int[] stadiumPool = new int[] {
            94,
            95
        };
        int stadiumIndex = Random.Range(0, stadiumPool.Length);
        _gman.matchSettings.level = stadiumPool[stadiumIndex];

        // Int Random.Range excludes the upper bound, so each helmet is drawn from 940 to 965. The
        // two draws are independent, so both players can get the same helmet.
        int redHelmet = Random.Range(940, 966);
        int blueHelmet = Random.Range(940, 966);
        _gman.matchSettings.p1Helmet = redHelmet;
        _gman.matchSettings.p2Helmet = blueHelmet;
        _gman.matchSettings.gameMode = GameMode.Football;

        AnalyticsController.Event("Started Football", new string[] { "Game" }, (Dictionary<string, string>)null);
        // Football skips car selection and goes straight into the game scene with the settings
        // filled in above.
        SceneManager.LoadScene("Game");
        SingletonBase<GameManager>.Instance.activeScene = Scenes.Main;
    }

    public void OnClickMission() {
        SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Add("DinosaurPoolGuide01");
        this.TransitionToNextScreen(Menus.MissionMenu);
    }

    public void OnClickKingOfTheHill() {
        _gman.selectedGameMode = GameMode.Koth;
        this.TransitionToNextScreen(Menus.CarSelection);
    }
}
