/*
 * Implements a two-tap quit during an online match. The first tap switches to the active sprites
 * and shows a localized quit label for activeDuration seconds. A second tap within that window
 * disconnects and returns to the menu, and Update restores the idle look when the window runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MultiplayerQuitButton : MonoBehaviour {
    public Sprite quitInactiveUp;
    public Sprite quitInactiveDown;
    public Sprite quitActiveUp;
    public Sprite quitActiveDown;
    public Text quitText;
    public Image targetImage;

    public float activeDuration = 2.0f;

    private bool _isActivated;
    private float _timer;

    private void Start() {
        SetInactiveSprites();
        quitText.text = string.Empty;
    }

    private void Update() {
        if (_isActivated) {
            if (_timer <= 0.0f) {
                SetInactiveSprites();
                quitText.text = string.Empty;
                _isActivated = false;
            }
            else {
                // Unscaled time keeps the countdown running while the game is paused with
                // timeScale 0. For example, with activeDuration 2, a second tap 1.5 s later quits.
                _timer -= Time.unscaledDeltaTime;
            }
        }
    }

    public void OnClick() {
        if (_isActivated) {
            // Disconnect
            MyNetworkManager.disconnectionInfo.disconnectedMyself = true;
            if (NetworkServer.active) {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.CallRpcOpponentLeft(false);
                // The other side is notified first, and the stop is scheduled half a second later
                // by method name, so the message is issued before the connection closes.
                NetworkManager.singleton.Invoke("StopHost", 0.5f);
            }
            else if (NetworkClient.active) {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.CallCmdOpponentLeft(false);
                NetworkManager.singleton.Invoke("StopClient", 0.5f);
            }

            // Back to menu
            GetComponentInParent<GameUI>().OnClickBack();
        }
        else {
            SetActiveSprites();
            _timer = activeDuration;
            quitText.text = SingletonBase<LocalizationManager>.Instance.GetString("quit");
            _isActivated = true;
        }
    }

    /// <summary>
    /// Only pressedSprite changes in the Button's spriteState, while the resting sprite goes on
    /// targetImage. spriteState is a struct, so it is copied, edited and assigned back.
    /// </summary>
    private void SetInactiveSprites() {
        var button = gameObject.GetComponent<Button>();
        var spriteState = button.spriteState;
        spriteState.pressedSprite = quitInactiveDown;
        button.spriteState = spriteState;
        targetImage.sprite = quitInactiveUp;
    }

    private void SetActiveSprites() {
        var button = gameObject.GetComponent<Button>();
        var spriteState = button.spriteState;
        spriteState.pressedSprite = quitActiveDown;
        button.spriteState = spriteState;
        targetImage.sprite = quitActiveUp;
    }
}
