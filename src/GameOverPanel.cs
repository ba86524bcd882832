/*
 * Runs the game-over screen: on enable it picks which buttons to show by game mode and mission
 * state, fills in the coin count and listens for an opponent rematch request. Its button handlers
 * leave the match, retry, play a replay or skip a mission. A skip can be paid for with a rewarded
 * ad or a ticket, and when no ticket is left a second popup leads to the shop. activePopup tracks
 * whichever popup is on top. OnEnable and OnDisable pair the event subscription and restore the
 * panel's hidden starting layout.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour
{
	public GameObject NoTicketsPrefab;

	public GameObject PopUpPrefab;

	public GameObject WarningPopupPrefab;

	public GameObject buttonSetupObj;

	public GameObject buttonBackObj;

	public GameObject buttonBackMissionCompleteObj;

	public GameObject coinCountObj;

	public GameObject buttonPanelObj;

	public GameObject shineObj;

	public GameObject skipButton;

	public GameObject retryButton;

	public GameObject watchReplayButton;

	public GameObject ButtonLayout1;

	public GameObject ButtonLayout2;

	public GameObject ButtonLayout3;

	public Text infoText;

	/// <summary>
	/// Cached in Awake from coinCountObj, so coinCountObj must carry a Text component before the
	/// panel is first enabled.
	/// </summary>
	private Text coinCountLabel;

	/// <summary>
	/// Created from PopUpPrefab on first skip and reused afterwards; each OnClickSkip call
	/// re-initialises its text, buttons and parent.
	/// </summary>
	private Popup AdSkipPop;

	/// <summary>
	/// Created lazily from NoTicketsPrefab by ShowNoTickets and reused in the same way as
	/// AdSkipPop.
	/// </summary>
	private Popup NoTicketsPop;

	/// <summary>
	/// The popup currently on top. ShowNoTickets hides it before opening its own, and the skip
	/// warning sets it back to AdSkipPop when dismissed.
	/// </summary>
	public Popup activePopup;

	private void Awake()
	{
		this.coinCountLabel = this.coinCountObj.GetComponent<Text>();
		this.shineObj.SetActive(false);
		this.buttonPanelObj.SetActive(false);
	}

	private void Update()
	{
		// Checked every frame while the panel is enabled. Once the phase is 0 or 1 the back
		// button's "Pulse" animator flag is set; nothing here clears it.
		if (GameManager.Instance.PlayerData.gamePhase <= 1)
		{
			this.buttonBackObj.GetComponent<Animator>().SetBool("Pulse", true);
		}
	}

	private void OnEnable()
	{
		// Removed again in OnDisable, so a disabled panel never writes the rematch message to
		// infoText.
		Multiplayer.OpponentReady += this.OpponentReady;
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer)
		{
			this.buttonSetupObj.SetActive(false);
			if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
			{
				// adCounter starts at 2, so the first football multiplayer game-over triggers the
				// interstitial; after that it fires every third time (reset to 0, then counts 1,
				// 2).
				if (GameOverPanel.adCounter >= 2)
				{
					GameOverPanel.adCounter = 0;
					base.StartCoroutine(this.ShowInterstitialDelayed(0.5f, "wifi soccer"));
				}
				GameOverPanel.adCounter++;
			}
		}
		// With a completed mission this block is skipped, and buttonPanelObj stays inactive as
		// Awake or OnDisable left it.
		if (GameManager.Instance.currentMission == null || !GameManager.Instance.currentMission.completed)
		{
			this.buttonPanelObj.SetActive(true);
			GameObject gameObject = this.buttonPanelObj.transform.Find("Setup").gameObject;
			if (GameManager.Instance.currentMission != null && GameManager.Instance.currentMission.active)
			{
				// The Setup child is hidden only while a mission is active. A non-mission game
				// keeps it, unless the multiplayer branch above already hid buttonSetupObj.
				gameObject.SetActive(false);
			}
		}
		this.coinCountLabel.text = GameManager.Instance.PlayerData.coins.ToString();
		this.infoText.text = string.Empty;
	}

	private IEnumerator ShowInterstitialDelayed(float delay, string from)
	{
		yield return this.StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(delay));
		yield break;
	}

	private void OnDisable()
	{
		Multiplayer.OpponentReady -= this.OpponentReady;
		this.shineObj.SetActive(false);
		this.buttonPanelObj.SetActive(false);
		RectTransform component = this.buttonPanelObj.GetComponent<RectTransform>();
		// These anchors span the strip from one parent height below up to the parent's bottom
		// edge, so the button panel sits just under its parent's area the next time it is enabled.
		component.anchorMin = new Vector2(0f, -1f);
		component.anchorMax = new Vector2(1f, 0f);
	}

	public void OnClickBack()
	{
		// In a koth match with any coin, ticket or upgrade-point award pending, the back button
		// does nothing.
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth && (GameManager.Instance.kothChallengeManager.AwardCoins || GameManager.Instance.kothChallengeManager.AwardTickets || GameManager.Instance.kothChallengeManager.AwardUpgradePoints))
		{
			return;
		}
		if (NetworkServer.active)
		{
			MyNetworkManager.disconnectionInfo.disconnectedMyself = true;
			GameManager.Instance.multiplayerSettings.player.CallRpcOpponentLeft(true);
			// The opponent is notified first. Stopping through Invoke keeps the host running for
			// another 0.5 s after that call, and the client path below does the same with a
			// command and StopClient.
			NetworkManager.singleton.Invoke("StopHost", 0.5f);
		}
		else if (NetworkClient.active)
		{
			MyNetworkManager.disconnectionInfo.disconnectedMyself = true;
			GameManager.Instance.multiplayerSettings.player.CallCmdOpponentLeft(true);
			NetworkManager.singleton.Invoke("StopClient", 0.5f);
		}
		// A mission that is waiting for its next level takes the after-success exit instead of the
		// normal back path.
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission && GameManager.Instance.PlayerData.waitingForNewLevel)
		{
			base.GetComponentInParent<GameUI>().OnClickBackAfterSuccessfulMission();
		}
		else
		{
			base.GetComponentInParent<GameUI>().OnClickBack();
		}
	}

	public void OnClickSkip()
	{
		if (this.AdSkipPop == null)
		{
			this.AdSkipPop = UnityEngine.Object.Instantiate<GameObject>(this.PopUpPrefab).GetComponent<Popup>();
		}
		// The popup stays hidden while it is reconfigured and is shown only after Init and
		// re-parenting.
		this.AdSkipPop.gameObject.SetActive(false);
		Popup.BtnDelegate btn1Delegate = delegate()
		{
			this.AdSkipPop.Hide();
		};
		Popup.BtnDelegate btn2Delegate = delegate()
		{
			SingletonBase<AdsHelper>.Instance.ShowRewardedAd(Utils.AdRewardType.SkipMission, "MissionMenu", 0, delegate()
			{
				this.OnClickSkipAd();
			});
			this.AdSkipPop.Hide();
		};
		UnityEngine.UI.Button component = this.AdSkipPop.transform.Find("ButtonTickets").GetComponent<UnityEngine.UI.Button>();
		component.interactable = true;
		// The ticket button gets a new listener on every call, so clearing the old ones first
		// keeps repeated opens from stacking handlers.
		component.onClick.RemoveAllListeners();
		component.onClick.AddListener(delegate()
		{
			// With 0 or fewer tickets the skip is refused and the out-of-tickets popup takes over.
			// Otherwise one ticket is spent and the same exit as a finished rewarded ad runs.
			if (GameManager.Instance.PlayerData.tickets > 0)
			{
				GameManager.Instance.SkipMissionWithTicket();
				this.OnClickSkipAd();
				this.AdSkipPop.Hide();
			}
			else
			{
				this.ShowNoTickets();
				this.AdSkipPop.Hide();
			}
		});
		string text = SingletonBase<LocalizationManager>.Instance.GetString("open_next_challenge");
		string text2 = SingletonBase<LocalizationManager>.Instance.GetString("watch_video_of_use_ticket");
		if (GameManager.Instance.PlayerData.waitingForNewLevel)
		{
			text = SingletonBase<LocalizationManager>.Instance.GetString("skip_waiting_no_question");
		}
		// The ad button is enabled only while skipWithAd is positive, so 0 or a negative count
		// leaves the ticket button as the only skip path.
		if (GameManager.Instance.PlayerData.skipWithAd <= 0)
		{
			this.AdSkipPop.button2Obj.GetComponent<Button>().interactable = false;
		}
		else
		{
			this.AdSkipPop.button2Obj.GetComponent<Button>().interactable = true;
		}
		this.AdSkipPop.Init(text, text2, string.Empty, string.Empty, string.Empty, null, default(Vector2), btn1Delegate, btn2Delegate, -1f);
		// The popup is re-parented under the scene's GameUI and moved to the last sibling so it
		// draws above the other UI.
		this.AdSkipPop.transform.parent = UnityEngine.Object.FindObjectOfType<GameUI>().transform;
		this.AdSkipPop.transform.SetAsLastSibling();
		this.AdSkipPop.gameObject.SetActive(true);
		this.activePopup = this.AdSkipPop;
		// A red-rival challenge stacks a warning over the skip popup; closing it makes AdSkipPop
		// the active popup again. A new warning is instantiated on each such call.
		if (!GameManager.Instance.PlayerData.waitingForNewLevel && GameManager.Instance.PlayerData.dailySportsChallenge.isRedRivalChallenge)
		{
			Popup warning = UnityEngine.Object.Instantiate<GameObject>(this.WarningPopupPrefab).GetComponent<Popup>();
			warning.gameObject.SetActive(false);
			Popup.BtnDelegate btn12Delegate = delegate()
			{
				warning.Hide();
				this.activePopup = this.AdSkipPop;
			};
			text = SingletonBase<LocalizationManager>.Instance.GetString("warning");
			text2 = SingletonBase<LocalizationManager>.Instance.GetString("if_you_skip");
			warning.Init(text, text2, string.Empty, string.Empty, string.Empty, null, default(Vector2), btn12Delegate, null, -1f);
			warning.transform.parent = UnityEngine.Object.FindObjectOfType<GameUI>().transform;
			warning.transform.SetAsLastSibling();
			warning.gameObject.SetActive(true);
			this.activePopup = warning;
		}
	}

	private void ShowNoTickets()
	{
		if (this.activePopup != null && this.activePopup.gameObject.activeSelf)
		{
			this.activePopup.Hide();
		}
		if (this.NoTicketsPop == null)
		{
			this.NoTicketsPop = UnityEngine.Object.Instantiate<GameObject>(this.NoTicketsPrefab).GetComponent<Popup>();
		}
		this.NoTicketsPop.gameObject.SetActive(false);
		Popup.BtnDelegate btn1Delegate = delegate()
		{
			this.NoTicketsPop.Hide();
		};
		Popup.BtnDelegate btn2Delegate = delegate()
		{
			this.OnClickNoTickets();
			this.NoTicketsPop.Hide();
		};
		string text = SingletonBase<LocalizationManager>.Instance.GetString("out_of_tickets");
		string text2 = SingletonBase<LocalizationManager>.Instance.GetString("buy_more_tickets");
		this.NoTicketsPop.Init(text, text2, string.Empty, string.Empty, string.Empty, null, default(Vector2), btn1Delegate, btn2Delegate, -1f);
		this.NoTicketsPop.transform.parent = UnityEngine.Object.FindObjectOfType<GameUI>().transform;
		this.NoTicketsPop.transform.SetAsLastSibling();
		this.NoTicketsPop.gameObject.SetActive(true);
		this.activePopup = this.NoTicketsPop;
	}

	public void OnClickNoTickets()
	{
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
		{
			GameManager.Instance.CurrentSportsMission.Reset();
		}
		GameManager.Instance.EveryplayManager.StopRecording();
		// The object named Loader.SCENE_MANAGER_NAME must exist and hold a BaseScene, otherwise
		// this line throws.
		BaseScene component = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		component.StopSlowMotion();
		GameManager.Instance.initialMenuOrder.Clear();
		// The menu scene reads this list, so the player is sent to the main menu with the IAP shop
		// queued behind it. OnClickSkipAd differs only in queuing MissionSelection and in its
		// analytics names.
		GameManager.Instance.initialMenuOrder.Add(Utils.Menus.Main);
		GameManager.Instance.initialMenuOrder.Add(Utils.Menus.IAPShop);
		SceneManager.LoadScene("Menu");
		SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited("Game:" + Utils.Menus.Main.ToString());
		SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered(Utils.Menus.Main.ToString() + ":Game");
		GameManager.Instance.activeScene = Utils.Scenes.Menu;
	}

	public void OnClickSkipAd()
	{
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
		{
			GameManager.Instance.CurrentSportsMission.Reset();
		}
		GameManager.Instance.EveryplayManager.StopRecording();
		BaseScene component = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		component.StopSlowMotion();
		GameManager.Instance.initialMenuOrder.Clear();
		GameManager.Instance.initialMenuOrder.Add(Utils.Menus.Main);
		// The same exit as OnClickNoTickets, but it ends in mission selection. It runs after a
		// rewarded ad and after a ticket skip.
		GameManager.Instance.initialMenuOrder.Add(Utils.Menus.MissionSelection);
		SceneManager.LoadScene("Menu");
		SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited("Game:" + Utils.Menus.MissionSelection.ToString());
		SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered(Utils.Menus.MissionSelection.ToString() + ":Game");
		GameManager.Instance.activeScene = Utils.Scenes.Menu;
	}

	public void OnClickWatchReplay()
	{
		BaseScene component = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		component.PlayReplay();
	}

	public void OnClickRetry()
	{
		// The same award guard as OnClickBack, so retry is also blocked while a koth reward is
		// pending.
		if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth && (GameManager.Instance.kothChallengeManager.AwardCoins || GameManager.Instance.kothChallengeManager.AwardTickets || GameManager.Instance.kothChallengeManager.AwardUpgradePoints))
		{
			return;
		}
		base.GetComponentInParent<GameUI>().OnClickRetry();
	}

	private void OpponentReady()
	{
		// Raised through Multiplayer.OpponentReady while enabled. OnEnable clears this text each
		// time the panel opens.
		this.infoText.text = SingletonBase<LocalizationManager>.Instance.GetString("opponent_wants_rematch");
	}

	/// <summary>
	/// Only 1, 2 and 3 select a layout; any other value only logs.
	/// </summary>
	public void UseButtonLayout(int n)
	{
		GameObject gameObject = null;
		if (n == 1)
		{
			gameObject = this.ButtonLayout1;
		}
		else if (n == 2)
		{
			gameObject = this.ButtonLayout2;
		}
		else if (n == 3)
		{
			gameObject = this.ButtonLayout3;
		}
		if (gameObject != null)
		{
			// Each layout object must have at least five children, whose positions map in order to
			// setup, skip, retry, back and watch-replay. For example, n = 2 moves retryButton to
			// ButtonLayout2's third child.
			this.buttonSetupObj.transform.position = gameObject.transform.GetChild(0).position;
			this.skipButton.transform.position = gameObject.transform.GetChild(1).position;
			this.retryButton.transform.position = gameObject.transform.GetChild(2).position;
			this.buttonBackObj.transform.position = gameObject.transform.GetChild(3).position;
			this.watchReplayButton.transform.position = gameObject.transform.GetChild(4).position;
		}
		else
		{
			Debug.Log("No button layout for " + n.ToString());
		}
	}

	/// <summary>
	/// Static, so the count is shared by all panels and lasts across scene loads for the rest of
	/// the app's run.
	/// </summary>
	private static int adCounter = 2;
}
