using UnityEngine;
using UnityEngine.UI;

public class MissionPoolMenu : MenuScreenBase
{
    public MissionPoolRingView ringView;
    public Text titleText;
    public Text coinText;
    public Text keyText;
    public Button playButton;
    public Button unlockButton;
    public GameObject lockedInfo;
    public Text unlockPriceLabel;
    public Text unlockButtonPriceLabel;

    private BackgroundScene _bgScene;
    private int _currentBGLevel;

    public void EnterSelectedMissionPool()
    {
        _gman.CurrentMissionPool = ringView.CurrentPool;

        // Check for currently stored bg.
        BgScene();
        // A pool level of 0 means the pool has no own background, so the scene's current level is
        // used instead.
        int level = ringView.CurrentPool.menuBackgroundLevelID != 0
            ? ringView.CurrentPool.menuBackgroundLevelID
            : BgScene().bgLevelID;
        
        ChangeBGLevel(level, Utils.GameMode.Koth);

        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.MissionSelection);

        // If pool contains a custom music file, change current music file
        var musicId = _gman.CurrentMissionPool.musicFile;
        // A null music file in the pool falls back to the basic music.
        if (musicId == null) { musicId = AudioManager.Instance.basicMusicFile; }
        AudioManager.Instance.ChangeMusic(musicId);
    }

    public void IAPOnClick()
    {
        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);
    }

    public void UnlockSelectedMissionPool()
    {
        // The unlock is saved straight away; no price is taken in this method.
        ringView.CurrentPool.lockOpened = true;
        _gman.SaveGame();
        MissionPoolItem item = ringView.ObjectAtIndex(ringView.CurrentItem).GetComponent<MissionPoolItem>();
        item.Refresh();
        ringView.RefreshButtons(ringView.CurrentPool);
    }

    public override void WillEnterMenu()
    {
        base.WillEnterMenu();
        BgScene().MoveCamera(true);
        titleText.font = LocalizationManager.Instance.GetCurrentFontFamily();
    }

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();
        coinText.text = _gman.PlayerData.coins.ToString();
        AnalyticsController.Event("Enter Mission Pool Menu", new string[] { "Menu" });
    }

    public override void Hide()
    {
        base.Hide();
        BgScene().MoveCamera(false);
    }

    public override void TransitionToPreviousScreen()
    {
        base.TransitionToPreviousScreen();
        // Store and reload the previous bg theme.
        ChangeBGLevel(BgScene().bgLevelID, BgScene().gameMode);
        BgScene().LoadBGCars();
    }

    /* 
     * Stores bg level and game type if needed and reloads the bg
     * when the level differs from the current one.
     */
    private void ChangeBGLevel(int level, Utils.GameMode gameMode)
    {
        // The reload is skipped when the level is unchanged. Only the level is compared, so a
        // different game mode at the same level does not reload.
        if (level == _currentBGLevel)
        {
            // BG already the same, do nothing.
            return;
        }

        _gman.matchSettings.level = level;
        _gman.matchSettings.demoMode = true;
        _gman.matchSettings.gameMode = gameMode;
        _currentBGLevel = level;

        BgScene().Retry();
        BgScene().LoadRandomCars();
        
    }

    /*
     Find the background game scene.
     Initialize bgLevel to the current default value.
     */
    private BackgroundScene BgScene()
    {
        // The scene is cached on the first lookup, and _currentBGLevel is seeded from it then;
        // later calls never re-read it.
        if (_bgScene != null)
        {
            return _bgScene;
        }

        _bgScene = FindObjectOfType<BackgroundScene>();
        _currentBGLevel = _bgScene.bgLevelID;
        return _bgScene;
    }
}
