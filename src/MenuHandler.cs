/*
 * Runs menu navigation and a popup queue for one UI canvas. Each Utils.Menus value maps to a
 * screen GameObject through GetMenuScreenByType. TransitionToNextScreen pushes the current menu on
 * a stack and TransitionToPreviousScreen pops it. While a transition runs, _transitioningTo and
 * _transitioningFrom hold non-Null values until the screens report back through
 * ToTransitionFinished and FromTransitionFinished. Popups are cloned from prefabs under this
 * object, shown one at a time from a queue at rising sorting orders, and destroyed by
 * PopupDismissed. The Android back key hides the top popup or offers to quit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MenuHandler : MonoBehaviour
{
	/// <summary>
	/// GetMenuScreenByType returns these screen roots, and callers call GetComponent on the result,
	/// so an unassigned entry fails as soon as its menu is used.
	/// </summary>
	public GameObject mainMenuObj;
	public GameObject modeSelectionMenuObj;
	public GameObject carSelectionMenuObj;
	public GameObject casinoMenuObj;
	public GameObject statisticsMenuObj;
	public GameObject iapShopMenuObj;
	public GameObject missionMenuObj;
	public GameObject missionSelectionMenuObj;
	public GameObject settingsMenuObj;
	public GameObject modeSelection2PMenuObj;
	public GameObject superstarStadiumMenuObj;
	public GameObject voteForNewSport;
	public GameObject characterUpgrades;
	public GameObject Sidebar;


	/// <summary>
	/// Prefabs cloned by GetPopupByType and the Show...Popup methods, so every request makes a new
	/// instance.
	/// </summary>
	public GameObject saleIapPopupPrefab;
	public GameObject infoPopupPrefab;
	public GameObject freeGiftPopupPrefab;
	public GameObject noCoinsPopUpPrefab;
	public GameObject zeroWinChancePopupPrefab;
	public GameObject winPopUpPrefab;
	public GameObject dailyRewardPopUpPrefab;
	public GameObject notifyPopoupPrefab;
	public GameObject textWithCoinShowerPopuPrefab;
	public GameObject ImageWithDescriptionPopupPrefab;
	public GameObject itemUnlockedPopup;
	public GameObject skipMissionPopup;
	public GameObject iapPopupPrefab;
	public GameObject dailyChallengeRewardPopupPrefab;
	public GameObject giftPopupPrefab;
	public GameObject updateAvailablePrefab;
	public GameObject claimingMissionRewardsPrefab;
	public GameObject seasonEndPrefab;
	public GameObject seasonChestPrefab;
	public GameObject seasonBonusStarsPrefab;
	public GameObject seasonBeganPrefab;
	public GameObject LeagueOnboardingPrefab;
	public GameObject NoTicketsPrefab;
	public GameObject StarLeagueOnboarding;
	public GameObject SuperstarLeagueOnboarding;
	public GameObject BlackLayer;
	public GameObject DirectBuyPopup;
	public GameObject OutOfCoinsPopup;
	public GameObject FacebookGiftPopup;
	public GameObject PushNotificationPopup;
	public GameObject KingOfTheHillPopUp;

	/////////////////////////////////////////////////
	//menu stack
	private Stack<Utils.Menus> _menuStack;
	/// <summary>
	/// The menu whose screen counts as shown. InitMenuStack sets it, and ToTransitionFinished
	/// replaces it when a screen finishes entering.
	/// </summary>
	private Utils.Menus _currentMenu;
	/// <summary>
	/// A value other than Null in either marker makes every transition method return early. The
	/// finish callbacks reset each marker to Null.
	/// </summary>
	private Utils.Menus _transitioningTo;
	private Utils.Menus _transitioningFrom;
	/// <summary>
	/// The head of the queue is the popup currently on screen. It stays queued until PopupDismissed
	/// removes it.
	/// </summary>
	private Queue<PopupBase> _popupQueue;
	/// <summary>
	/// True from the first enqueue until the queue empties, so ShowPopup starts playback only once.
	/// </summary>
	private bool _playingPopupQueue;
	/// <summary>
	/// The last popup activated, used by the back button. Any dismissal clears it.
	/// </summary>
	private PopupBase _topMostPopup;
	/// <summary>
	/// Rises by one for each popup shown and falls by one for each dismissal, so a new popup draws
	/// above earlier ones. The first popup gets 1001, and a bypassing popup over it gets 1002.
	/// </summary>
	private int _topMostPopupSortingOrder = 1000;

	public GameObject coinMeter;


	/// <summary>
	/// animationFinished becomes true only after both the incoming and the outgoing screen have
	/// reported the end of their animation. IsAnimationFinished returns it.
	/// </summary>
	private bool animationFinished = true;
	private bool lastScreenAnimFinished = true;
	private bool newScreenAnimFinished = true;



	void Awake()
	{
		// The collections are created in Awake so they already exist when Start calls
		// InitMenuStack.
		_menuStack = new Stack<Utils.Menus>(1);
		_popupQueue = new Queue<PopupBase>();
	}

	void Start()
	{
		GameManager gman = GameManager.Instance;

		gman.SetCorrectCanvasSize( GetComponent<CanvasScaler>() );

		LeagueManager.Instance.StartUp();

		// InitMenuStack sets _currentMenu, so it must run before the screen lookup below.
		InitMenuStack();

		GameObject currentMenuScreen = GetMenuScreenByType(_currentMenu);

		// The sidebar is left untouched in game phase 0 and on the car and mission selection
		// screens. Otherwise it is shown with the current menu highlighted.
		if(GameManager.Instance.PlayerData.gamePhase == 0 || _currentMenu == Utils.Menus.CarSelection || _currentMenu == Utils.Menus.MissionSelection)
		{
		}
		else
		{
		Sidebar.SetActive(true);
			Sidebar.GetComponent<SidebarScript>().SelectButton(_currentMenu);
		}
		// The first screen is activated directly and given both enter callbacks at once, without
		// the Show animation that transitions use.
		currentMenuScreen.SetActive(true);

		currentMenuScreen.GetComponent<IMenuScreen>().WillEnterMenu();
		currentMenuScreen.GetComponent<IMenuScreen>().DidEnterMenu();

		GameManager.Instance.activeCoinMeter = coinMeter;
		Input.multiTouchEnabled = false;

		Resources.UnloadUnusedAssets();

		// The coin meter stays hidden while gamePhase is 5 or lower.
		if (GameManager.Instance.PlayerData.gamePhase <= 5) {
			coinMeter.SetActive(false);
		}
	}

	void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable means a disabled handler gets no key
		// presses. Removal works with a new delegate because delegates compare equal by target and
		// method.
		InputManager.KeyDown += new InputManager.KeyDownEventHandler(OnKeyDown);
	}

	void OnDisable()
	{
		InputManager.KeyDown -= new InputManager.KeyDownEventHandler(OnKeyDown);
	}

	/// <summary>
	/// The season and reward popup methods activate their clone directly, outside the queue and the
	/// sorting order counter.
	/// </summary>
	public void ShowSeasonEndPopup()
	{
		GameObject seasonEndPopup = Instantiate(seasonEndPrefab) as GameObject;
		seasonEndPopup.transform.SetParent(this.transform);
		seasonEndPopup.SetActive(true);
	}

	public void ShowRewardClaimPopup()
	{
		GameObject claimMissionsPopup = Instantiate(claimingMissionRewardsPrefab) as GameObject;
		claimMissionsPopup.transform.SetParent(this.transform);
		claimMissionsPopup.SetActive(true);
	}

	public void ShowSeasonChestPopup()
	{
		GameObject seasonChestPopup = Instantiate(seasonChestPrefab) as GameObject;
		seasonChestPopup.transform.SetParent(this.transform);
		seasonChestPopup.SetActive(true);
	}

	public void ShowSeasonBonusStarsPopup()
	{
		GameObject seasonBonusStarsPopup = Instantiate(seasonBonusStarsPrefab) as GameObject;
		seasonBonusStarsPopup.transform.SetParent(this.transform);
		seasonBonusStarsPopup.SetActive(true);
	}

	public void ShowSeasonBeganPopup()
	{
		GameObject seasonBeganPopup = Instantiate(seasonBeganPrefab) as GameObject;
		seasonBeganPopup.transform.SetParent(this.transform);
		seasonBeganPopup.SetActive(true);
	}

	/// <summary>
	/// A menu type with no case falls back to the main menu object.
	/// </summary>
	public GameObject GetMenu(Utils.Menus type)
	{
		return GetMenuScreenByType(type);
	}

	public GameObject GetCurrentMenu()
	{
		GameObject menu = GetMenuScreenByType(_currentMenu);
		return menu;
	}

	/// <summary>
	/// Returns a fresh, inactive instance. The caller sets it up and passes it to ShowPopup, which
	/// activates it.
	/// </summary>
	public Popup GetPopup(Utils.Popups type)
	{
		GameObject popup = GetPopupByType(type);
		return popup.GetComponent<Popup>();
	}

	/// <summary>
	/// Works like GetPopup for the daily reward prefab and returns it inactive.
	/// </summary>
	public DailyRewardPopup GetDailyRewardPopup()
	{
		GameObject popup = Instantiate(dailyRewardPopUpPrefab) as GameObject;
		popup.transform.SetParent(this.transform);
		popup.SetActive(false);
		return popup.GetComponent<DailyRewardPopup>();
	}

	/// <summary>
	/// Runs the same checks as TransitionToNextScreen without any side effects.
	/// </summary>
	public bool canTransitionToNextScreen(Utils.Menus toMenu)
	{
		if(_transitioningTo != Utils.Menus.Null || _transitioningFrom != Utils.Menus.Null)
		{
			return false;
		}
		if(toMenu == Utils.Menus.Null || ( toMenu == _transitioningTo ) || ( toMenu == _currentMenu))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false and changes nothing while a transition runs, when toMenu is Null, or when
	/// toMenu is the menu already shown.
	/// </summary>
	public bool TransitionToNextScreen(Utils.Menus toMenu)
	{
		if(_transitioningTo != Utils.Menus.Null || _transitioningFrom != Utils.Menus.Null)
		{
			return false;
		}
		if(toMenu == Utils.Menus.Null || ( toMenu == _transitioningTo ) || ( toMenu == _currentMenu))
		{
			return false;
		}
		animationFinished = false;
		lastScreenAnimFinished = false;
		newScreenAnimFinished = false;

		// Both markers are set before any animation starts, which blocks further navigation until
		// both finish callbacks have run.
		_transitioningTo = toMenu;
		_transitioningFrom = _currentMenu;

		IMenuScreen toScreenScript = GetMenuScreenByType( toMenu ).GetComponent<IMenuScreen>();


		// Pushing the current menu lets TransitionToPreviousScreen come back to it.
		_menuStack.Push( _currentMenu );

		// Show activates the target screen before its WillEnterMenu runs.
		toScreenScript.Show();

		IMenuScreen fromScreenScript = GetMenuScreenByType( _currentMenu ).GetComponent<IMenuScreen>();
		fromScreenScript.WillExitMenu();

		fromScreenScript.Hide();
		toScreenScript.WillEnterMenu();

		// The exit event is logged as "from:to" and the enter event as "to:from". Going from Main
		// to Casino logs "Main:Casino" and "Casino:Main".
		AnalyticsManager.Instance.LogEventMenuExited( _currentMenu.ToString() + ":" + toMenu.ToString() );
		AnalyticsManager.Instance.LogEventMenuEntered( toMenu.ToString() + ":" + _currentMenu.ToString() );

		if(GameManager.Instance.PlayerData.gamePhase != 0)
		{
		Sidebar.SetActive(true);
		}

		MenuScreenBase fromMenuScreenBase = GetMenu(_currentMenu).GetComponent<MenuScreenBase>();
		MenuScreenBase toMenuScreenBase = GetMenu(toMenu).GetComponent<MenuScreenBase>();

		// Only the leaving screen gets its directions set to 2, and its WillExitMenu has already
		// run above. These values therefore apply to that screen's later WillEnterMenu and
		// WillExitMenu calls. The sidebar animator goes to State 0 for these two menus and to
		// State 1 with the target button selected for all others.
		if(toMenu == Utils.Menus.CarSelection || toMenu == Utils.Menus.MissionSelection)
		{
			fromMenuScreenBase.ExitDir = 2;
			fromMenuScreenBase.EnterDir = 2;

			Sidebar.GetComponent<Animator>().SetInteger("State", 0);
		}
			else
		{

			Sidebar.GetComponent<Animator>().SetInteger("State", 1);
			Sidebar.GetComponent<SidebarScript>().ResetSelected();
			Sidebar.GetComponent<SidebarScript>().SelectButton(toMenu);
		}
		return true;
	}

	/// <summary>
	/// Ignored during a transition, and logs a message when the stack is empty. Here the current
	/// screen exits and hides before the popped screen is shown, and nothing is pushed, so each
	/// back step shrinks the stack by one.
	/// </summary>
	public void TransitionToPreviousScreen()
	{
		if(_transitioningTo != Utils.Menus.Null || _transitioningFrom != Utils.Menus.Null)
		{
			return;
		}
		if(_menuStack.Count < 1)
		{
			Debug.Log("Trying to POP from an empty MenuStack!");
			return;
		}

		lastScreenAnimFinished = false;
		newScreenAnimFinished = false;

		IMenuScreen fromScreenScript = GetMenuScreenByType( _currentMenu ).GetComponent<IMenuScreen>();
		fromScreenScript.WillExitMenu();
		fromScreenScript.Hide();

		Utils.Menus toMenu = _menuStack.Pop();

		_transitioningTo = toMenu;
		_transitioningFrom = _currentMenu;

		IMenuScreen toScreenScript = GetMenuScreenByType( toMenu ).GetComponent<IMenuScreen>();
		toScreenScript.Show();
		toScreenScript.WillEnterMenu();
	}

	/// <summary>
	/// Called when the entering screen's animation ends, and commits _currentMenu.
	/// animationFinished turns true only when FromTransitionFinished has also run, in either order.
	/// </summary>
	public void ToTransitionFinished()
	{
		_currentMenu = _transitioningTo;
		_transitioningTo = Utils.Menus.Null;
		newScreenAnimFinished = true;
		if (newScreenAnimFinished && lastScreenAnimFinished) {
			animationFinished = true;
		}
	}

	/// <summary>
	/// The outgoing counterpart of ToTransitionFinished. It clears only the "from" marker.
	/// </summary>
	public void FromTransitionFinished()
	{
		_transitioningFrom = Utils.Menus.Null;
		lastScreenAnimFinished = true;
		if (newScreenAnimFinished && lastScreenAnimFinished) {
			animationFinished = true;
		}
	}

	public bool IsAnimationFinished()
	{
		return animationFinished;
	}

	/// <summary>
	/// With bypassQueue the popup appears at once above everything shown. Otherwise it is queued.
	/// With an empty queue, popup A shows at 1001. A second call queues B, which shows at 1001
	/// after A is dismissed and the counter falls back to 1000.
	/// </summary>
	public void ShowPopup(PopupBase popup, bool bypassQueue = false)
	{
		if(bypassQueue)
		{
			_topMostPopupSortingOrder++;
			popup.SetSortingOrder(_topMostPopupSortingOrder);
			popup.gameObject.SetActive(true);
			_topMostPopup = popup;
		}
		else
		{
			_popupQueue.Enqueue(popup);

			if(!_playingPopupQueue)
			{
				_playingPopupQueue = true;
				ShowNextPopupFromQueue();
			}
		}
	}

	public void ShowNextPopupFromQueue()
	{
		if(_popupQueue.Count > 0)
		{
			// Peek rather than Dequeue keeps the shown popup at the head until PopupDismissed
			// matches and removes it.
			PopupBase popup = _popupQueue.Peek();

			_topMostPopupSortingOrder++;
			popup.SetSortingOrder(_topMostPopupSortingOrder);
			popup.gameObject.SetActive(true);
			_topMostPopup = popup;
		}
	}

	/// <summary>
	/// Every dismissal lowers the counter, clears _topMostPopup and destroys the popup's object.
	/// The queue advances only when the dismissed popup is the head, so dismissing a bypassed popup
	/// leaves the queue alone.
	/// </summary>
	public void PopupDismissed(PopupBase popup)
	{
		_topMostPopupSortingOrder--;
		_topMostPopup = null;

		// _playingPopupQueue is checked first, so Peek is reached only while the queue holds an
		// entry.
		if(_playingPopupQueue && _popupQueue.Peek() == popup)
		{
			_popupQueue.Dequeue();

			if(_popupQueue.Count > 0)
			{
				ShowNextPopupFromQueue();
			}
			else
			{
				_playingPopupQueue = false;
			}
		}

		Destroy(popup.gameObject);
	}

	private static Popup.BtnDelegate bth;

	/// <summary>
	/// Does nothing while a screen is transitioning in. If a popup is on top, that popup is hidden.
	/// Otherwise an exit prompt is built from the NoCoins prefab: the yes delegate hides the
	/// prompt, the no delegate quits the application, and button2Obj gets the quit sprites.
	/// </summary>
	void OnAndroidBackButtonClick()
	{
		if (_transitioningTo != Utils.Menus.Null)
		{
			return;
		}

		if(_topMostPopup != null)
		{
			_topMostPopup.Hide();
		}
		else
		{
			Popup popup = GetPopup(Utils.Popups.NoCoins);
			Popup.BtnDelegate yesDel = delegate()
				{
					popup.Hide();
				};

			Popup.BtnDelegate noDel = delegate()
				{
					Application.Quit();
				};
			popup.Init(LocalizationManager.Instance.GetString("prompt_exit"), LocalizationManager.Instance.GetString("exit_description"), string.Empty, string.Empty, string.Empty, null, new Vector2(), yesDel, noDel);

			Sprite okSprite = AssetManager.Instance.GetSprite("button_quit_up");
			Sprite okSpriteDown = AssetManager.Instance.GetSprite("button_quit_down");
			popup.SetButtonImage(popup.button2Obj, okSprite, okSpriteDown);

			this.ShowPopup(popup);
		}
	}

	/// <summary>
	/// Reads GameManager.initialMenuOrder as a path of menus. The last entry becomes current and
	/// the earlier entries are pushed in order, so going back walks the path in reverse. [Main,
	/// ModeSelection, CarSelection] makes CarSelection current with ModeSelection on top of the
	/// stack. An empty list counts as [Main], and afterwards the list is reset to [Main].
	/// </summary>
	void InitMenuStack()
	{
		GameManager gman = GameManager.Instance;

		if(gman.initialMenuOrder.Count < 1)
		{
			gman.initialMenuOrder.Add(Utils.Menus.Main);
		}

		_currentMenu = gman.initialMenuOrder[gman.initialMenuOrder.Count - 1];

		for(int i = 0; i < gman.initialMenuOrder.Count - 1; ++i)
		{
			_menuStack.Push(gman.initialMenuOrder[i]);
		}

		gman.initialMenuOrder.Clear();
		gman.initialMenuOrder.Add(Utils.Menus.Main);
	}

	/// <summary>
	/// Types without a case, including Null, return the main menu object.
	/// </summary>
	GameObject GetMenuScreenByType(Utils.Menus screen)
	{
		switch (screen)
		{
		case Utils.Menus.Main:
			return mainMenuObj;
		case Utils.Menus.CarSelection:
			return carSelectionMenuObj;
		case Utils.Menus.Casino:
			return casinoMenuObj;
		case Utils.Menus.ModeSelection:
			return modeSelectionMenuObj;
		case Utils.Menus.Statistics:
			return statisticsMenuObj;
		case Utils.Menus.IAPShop:
			return iapShopMenuObj;
		case Utils.Menus.MissionMenu:
			return missionMenuObj;
		case Utils.Menus.MissionSelection:
			return missionSelectionMenuObj;
		case Utils.Menus.Settings:
			return settingsMenuObj;
		case Utils.Menus.ModeSelection2P:
			return modeSelection2PMenuObj;
		case Utils.Menus.SuperstarStadium:
			return superstarStadiumMenuObj;
		case Utils.Menus.VoteForNewSport:
			return voteForNewSport;
		case Utils.Menus.CharacterUpgrade:
			return characterUpgrades;
		default:
			return mainMenuObj;
		}
	}

	/// <summary>
	/// Every call clones a new instance, and types without a case get the info popup. The clone is
	/// parented here and left inactive until ShowPopup activates it.
	/// </summary>
	GameObject GetPopupByType(Utils.Popups popup)
	{
		GameObject popupObj;
		switch (popup)
		{
		case Utils.Popups.SaleIap:
			popupObj = Instantiate(saleIapPopupPrefab) as GameObject;
			break;
		case Utils.Popups.Info:
			popupObj = Instantiate(infoPopupPrefab) as GameObject;
			break;
		case Utils.Popups.CoinReward:
			popupObj = Instantiate(freeGiftPopupPrefab) as GameObject;
			break;
		case Utils.Popups.NoCoins:
			popupObj = Instantiate(noCoinsPopUpPrefab) as GameObject;
			break;
		case Utils.Popups.ZeroWinChance:
			popupObj = Instantiate(zeroWinChancePopupPrefab) as GameObject;
			break;
		case Utils.Popups.WinPopup:
			popupObj = Instantiate(winPopUpPrefab) as GameObject;
			break;
		case Utils.Popups.NotifyPopup:
			popupObj = Instantiate(notifyPopoupPrefab) as GameObject;
			break;
		case Utils.Popups.TextWithCoinShowerPopup:
			popupObj = Instantiate (textWithCoinShowerPopuPrefab) as GameObject;
			break;
		case Utils.Popups.ImageWithDescriptionPopup:
			popupObj = Instantiate (ImageWithDescriptionPopupPrefab) as GameObject;
			break;
		case Utils.Popups.ItemUnlockedPopup:
			popupObj = Instantiate (itemUnlockedPopup) as GameObject;
			break;
		case Utils.Popups.Iap:
			popupObj = Instantiate (iapPopupPrefab) as GameObject;
			break;
		case Utils.Popups.SkipMissionPopup:
			popupObj = Instantiate (skipMissionPopup) as GameObject;
			break;
		case Utils.Popups.DailyChallengeReward:
			popupObj = Instantiate (dailyChallengeRewardPopupPrefab) as GameObject;
			break;
		case Utils.Popups.Gift:
			popupObj = Instantiate (giftPopupPrefab) as GameObject;
			break;
		case Utils.Popups.UpdateAvailable:
			popupObj = Instantiate (updateAvailablePrefab) as GameObject;
			break;
		case Utils.Popups.LeagueOnboarding:
			popupObj = Instantiate(LeagueOnboardingPrefab) as GameObject;
			break;
		case Utils.Popups.NoTickets:
			popupObj = Instantiate(NoTicketsPrefab) as GameObject;
			break;
		case Utils.Popups.StarLeagueOnboarding:
			popupObj = Instantiate(StarLeagueOnboarding) as GameObject;
			break;
		case Utils.Popups.SuperstarLeagueOnboarding:
			popupObj = Instantiate(SuperstarLeagueOnboarding) as GameObject;
			break;
		case Utils.Popups.DirectBuy:
			popupObj = Instantiate (DirectBuyPopup) as GameObject;
			break;
		case Utils.Popups.OutOfCoins:
			popupObj = Instantiate (OutOfCoinsPopup) as GameObject;
			break;
		case Utils.Popups.FacebookGift:
			popupObj = Instantiate (FacebookGiftPopup) as GameObject;
			break;
		case Utils.Popups.PushNotification:
			popupObj = Instantiate (PushNotificationPopup) as GameObject;
			break;
		case Utils.Popups.KingOfTheHill:
			popupObj = Instantiate (KingOfTheHillPopUp) as GameObject;
			break;
		default:
			popupObj = Instantiate(infoPopupPrefab) as GameObject;
			break;
		}

		popupObj.transform.SetParent(this.transform);
		popupObj.SetActive(false);

		return popupObj;
	}

	/// <summary>
	/// Only the Android back key is handled. Other keys are ignored.
	/// </summary>
	void OnKeyDown(InputManager.Keys key)
	{
		switch (key)
		{
		case InputManager.Keys.AndroidBackButton:
			OnAndroidBackButtonClick();
			break;
		default:
			break;
		}
	}
}
