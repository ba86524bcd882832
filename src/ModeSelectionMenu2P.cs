/*
 * Drives the two-player mode menu. Local play goes to car selection, and local football configures
 * the match and loads the game scene. The wifi options set the multiplayer mode and hand the info
 * screen to the network connector to find a game. On entering, it reads the disconnection record
 * left by the network code, shows a matching notice when the opponent or the network ended the
 * last session, and then clears the record.
 */
using UnityEngine;
using UnityEngine.Networking;
using Utils;
using UnityEngine.SceneManagement;

public class ModeSelectionMenu2P : MenuScreenBase {
    private GameObject _multiplayerInfoScreen;

    /// <summary>
    /// Finds the sibling named MultiplayerInfoScreen under this menu's parent and caches it. The
    /// Find runs again only while the cached reference compares equal to null.
    /// </summary>
    private GameObject GetMultiplayerInfoScreen() {
        if (_multiplayerInfoScreen == null) {
            _multiplayerInfoScreen = transform.parent.Find("MultiplayerInfoScreen").gameObject;
        }
        return _multiplayerInfoScreen;
    }

    /// <summary>
    /// This override has an empty body, so the base class's Start does not run for this menu.
    /// </summary>
    protected override void Start() {
        
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();

        // Check errors
        if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeft) {
            // A notice appears only when the disconnect was not self-initiated. The in-game quit
            // button sets disconnectedMyself, so the player who left sees no opponent-left screen.
            // The false and true arguments below tell OpponentLeft apart from OpponentLeftMidGame.
            var ms = GetMultiplayerInfoScreen();
            ms.SetActive(true);
            ms.GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(false);
        }
        else if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeftMidGame) {
            var ms = GetMultiplayerInfoScreen();
            ms.SetActive(true);
            ms.GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(true);
        }
        else if (!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.NetworkProblem) {
            var ms = GetMultiplayerInfoScreen();
            ms.SetActive(true);
            ms.GetComponent<MultiplayerInfoScreen>().ShowDisconnectedScreen();
        }

        // Cleared on every entry, whether or not a notice was shown, so the same error is reported
        // at most once.
        MyNetworkManager.disconnectionInfo.error = MultiplayerErrors.None;
        MyNetworkManager.disconnectionInfo.disconnectedMyself = false;
    }

    public void OnClickLocal() {
        _gman.selectedGameMode = GameMode.Classic;
        _gman.matchSettings.p1Helmet = 0;
        _gman.matchSettings.p2Helmet = 0;
        this.TransitionToNextScreen(Menus.CarSelection);
    }

    public void OnClickFootball() {
        SetupFootballMode();
        _gman.matchSettings.gameMode = GameMode.Football;
        // LoadScene completes on the next frame, so activeScene is set before the scene actually
        // swaps.
        SceneManager.LoadScene("Game");
        SingletonBase<GameManager>.Instance.activeScene = Scenes.Main;
    }

    /// <summary>
    /// Shared by local and wifi football. It resets scores and the mission, fixes both cars to 1
    /// and the level to 94, and draws helmets with System.Random. Next excludes its upper bound, so
    /// each helmet falls between 940 and 965.
    /// </summary>
    private void SetupFootballMode() {
        _gman.selectedGameMode = GameMode.Football;
        SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
        SingletonBase<GameManager>.Instance.currentMission = null;
        _gman.matchSettings.p1Car = 1;
        _gman.matchSettings.p2Car = 1;

        var rand = new System.Random();

        _gman.matchSettings.level = 94;
        int redHelmet = rand.Next(940, 966);
        int blueHelmet = rand.Next(940, 966);

        _gman.matchSettings.p1Helmet = redHelmet;
        _gman.matchSettings.p2Helmet = blueHelmet;
    }

    public void OnClickWifi() {
        _gman.matchSettings.level = 0;
        _gman.selectedGameMode = GameMode.Multiplayer;
        var ms = GetMultiplayerInfoScreen();
        ms.SetActive(true);
        // The info screen is activated before FindGame receives it.
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().FindGame(ms);
    }

    public void OnClickWifiFootball() {
        SetupFootballMode();
        _gman.multiplayerSettings.multiplayerMode = GameManager.MultiplayerMode.Football;
        _gman.selectedGameMode = GameMode.Multiplayer;

        _gman.selectedGameMode = GameMode.Multiplayer;
        var ms = GetMultiplayerInfoScreen();
        ms.SetActive(true);
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().FindGame(ms);
    }
}
