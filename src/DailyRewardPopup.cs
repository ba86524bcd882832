/*
 * Shows a five-day strip of daily rewards, pays out today's reward and then counts down to the
 * next one. Init must run while the popup is inactive. It lays out the strip and sets
 * _initialized, which lets OnEnable schedule GiveReward. GiveReward pays coins or a random locked
 * item, then RewardAnimationFinished ticks today's cell, reveals the timer and spin button and
 * starts the one-second UpdateTimeField loop. _state goes from 0 to 1 in GiveReward, to 2 when the
 * animation ends, and back to 0 on exit. OnDisable resets the panels and clears _initialized, so
 * Init is needed before each showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPopup : PopupBase {
	public GameObject closeButton;
	/// <summary>
	/// Indexed by cell position 0 to 4, so it needs at least five entries. Init lights only today's
	/// entry.
	/// </summary>
	public GameObject[] spinLights;
	/// <summary>
	/// Also indexed by cell position. Init turns on emission for each past day's cell.
	/// </summary>
	public ParticleSystem[] sparkles;
	public GameObject timeUntilRewardObj;
	public GameObject spinButton;
	public GameObject exclamationBubble;
	public GameObject firstSetOfDaysPanel;
	public GameObject nextSetOfDaysPanel;
	public GameObject nextSetOfDaysAnimatedPanel;
	public GameObject flyingCoinsParticleSystemObj;
	public Sprite bgPastDay;
	public Sprite bgCurrentDay;
	public Sprite bgFutureDay;
	public Sprite underGlowCurrentDay;

	GameObject _activeSetOfDays;
	Text _timeUntilRewardLabel;
	/// <summary>
	/// 0 is idle, 1 means a reward is being given and 2 means its animation has finished. Init is
	/// ignored in state 1, and image-area taps count only in state 2.
	/// </summary>
	int _state;
	/// <summary>
	/// Absolute day number from Init. It picks the reward amount and numbers the slide-in strip.
	/// </summary>
	int _day;
	/// <summary>
	/// Cell 0 to 4 of today within the visible strip.
	/// </summary>
	int _dayIndex;
	DateTime _nextRewardTime;
	/// <summary>
	/// Set at the end of Init and cleared in OnDisable. OnEnable and OnDisable do nothing while it
	/// is false.
	/// </summary>
	bool _initialized;
	int _clicksOnImageAreacount;
	bool _showingBubble;


	/// <summary>
	/// One locked reward candidate: its item type and its id within that type.
	/// </summary>
	class RewardItem {
		public Utils.ItemType itemType;
		public int id;

		public RewardItem (Utils.ItemType itemType, int id)
		{
			this.itemType = itemType;
			this.id = id;
		}
	};

	protected override void Awake ()
	{

		base.Awake ();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		// Caches the Text of the timer object's child named Label, which UpdateTimeField rewrites
		// every second.
		_timeUntilRewardLabel = timeUntilRewardObj.transform.Find ("Label").GetComponent<Text> ();
	}

	protected override void OnEnable ()
	{
		// On first opening the window, this method is being called even though the popup isn't shown yet.
		// We need to wait until the Init method is called before the popup can safely be initialize.
		if (!_initialized) {
			return;
		}

		base.OnEnable ();
		flyingCoinsParticleSystemObj.SetActive (false);
		closeButton.SetActive (true);
		Invoke ("GiveReward", 0.65f);
	}

	protected override void OnDisable ()
	{
		// On first opening the window, this method is being called even though the popup isn't shown yet.
		// We need to wait until the Init method is called before the popup can safely be initialize.
		if (!_initialized) {
			return;
		}

		base.OnDisable ();
		// Stops the countdown loop and any running bubble coroutine.
		StopAllCoroutines ();

		// Reset UI
		Vector2 anchoredPosition = firstSetOfDaysPanel.GetComponent<RectTransform> ().anchoredPosition;
		// Puts both day strips back at x 0 and the slide-in strip back at its starting x, keeping
		// each y, so a slide from the last showing is undone.
		firstSetOfDaysPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, anchoredPosition.y);
		anchoredPosition = nextSetOfDaysPanel.GetComponent<RectTransform> ().anchoredPosition;
		nextSetOfDaysPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, anchoredPosition.y);
		anchoredPosition = nextSetOfDaysAnimatedPanel.GetComponent<RectTransform> ().anchoredPosition;
		nextSetOfDaysAnimatedPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (455, anchoredPosition.y);
		_initialized = false;
	}

	public void Init (int day, DateTime nextRewardTime)
	{
		// A new Init during a payout is ignored, so the running sequence keeps its day and layout.
		if (_state == 1) {
			return;
		}
		_day = day;
		_nextRewardTime = nextRewardTime.Copy ();
		closeButton.SetActive (false);
		timeUntilRewardObj.SetActive (false);
		spinButton.SetActive (false);
		exclamationBubble.SetActive (false);
		HideSpinLights ();
		HideSparkles ();

		// Days 1 to 5 use the first panel and every later day uses the second.
		SelectActiveSetOfDays (_day);

		// firstDay is the number in the strip's first cell. Day 7 gives 1 set with remainder 2, so
		// 6. Day 10 gives 2 sets with remainder 0, so 11 is stepped back to 6, because day 10 is
		// the last cell of 6 to 10. Day 5 gives 1.
		int numberOfSets = day / 5;
		int remainder = day % 5;
		int firstDay = (numberOfSets * 5) + 1;
		if (numberOfSets > 0 && remainder == 0) {
			firstDay -= 5;
		}

		// Get the cells in the UI
		GameObject[] days = GetDaysFromPanel (_activeSetOfDays);

		// Create the labels which contain the day and the rewards
		SetRunningDayLabels (days, firstDay);
		SetRunningRewardLabels (days, firstDay);

		// Select the background for each cell
		_dayIndex = remainder - 1;
		// A remainder of 0 puts today in the fifth cell. Day 7 gives index 1 and day 10 gives
		// index 4.
		if (_dayIndex == -1) {
			_dayIndex = 4;
		}

		for (int i = 0; i < days.Length; i++) {
			Image baseImage = days [i].transform.Find ("BaseImage").GetComponent<Image> ();
			Image glowImage = days [i].transform.Find ("Glow").GetComponent<Image> ();
			Image checkImage = days [i].transform.Find ("CheckMark").GetComponent<Image> ();
			glowImage.enabled = false;
			checkImage.enabled = false;

			// Earlier cells get a check mark and sparkles, and today gets the glow and its spin
			// light. Today's own check mark waits for RewardAnimationFinished.
			if (i < _dayIndex) {
				baseImage.sprite = bgPastDay;
				checkImage.enabled = true;
				sparkles [i].enableEmission = true;
			} else if (i == _dayIndex) {
				baseImage.sprite = bgCurrentDay;
				glowImage.enabled = true;
				glowImage.sprite = underGlowCurrentDay;
				spinLights [i].SetActive (true);
			} else if (i > _dayIndex) {
				baseImage.sprite = bgFutureDay;
			}
		}

		_initialized = true;
	}

	void SetRunningDayLabels (GameObject[] days, int firstDay)
	{
		for (int i = 0; i < days.Length; i++) {
			Text label = days [i].transform.Find ("DayLabel").GetComponent<Text> ();
			label.text = (firstDay + i).ToString ();
		}
	}

	void SetRunningRewardLabels (GameObject[] days, int firstDay)
	{
		for (int i = 0; i < days.Length; i++) {
			Text label = days [i].transform.Find ("RewardLabel").GetComponent<Text> ();
			// Multiples of 5 return -1 and show a question mark instead of an amount.
			int reward = GetRewardAmount (firstDay + i);
			// Normal reward
			if (reward == -1) {
				label.text = "?";
			} else {
				label.text = reward.ToString ();
			}
		}
	}

	/// <summary>
	/// Loops until stopped by OnDisable, using server or device time. Once the reward time has
	/// passed, it shows zero.
	/// </summary>
	IEnumerator UpdateTimeField ()
	{
		while (true) {
			DateTime timeNow = GameManager.Instance.GetServerOrDeviceTime ();
			TimeSpan timeUntilReward;

			if (DateTime.Compare (_nextRewardTime, timeNow) == -1) {
				timeUntilReward = TimeSpan.Zero;
			} else {
				timeUntilReward = _nextRewardTime - timeNow;
			}

			string textPart = LocalizationManager.Instance.GetString ("next_reward_in");
			string timePart = (new DateTime (timeUntilReward.Ticks)).ToString ("HH:mm:ss");
			_timeUntilRewardLabel.text = textPart + " " + timePart;
			yield return new WaitForSeconds (1.0f);
		}
	}

	void GiveReward ()
	{
		_state = 1;
		GameObject[] days = GetDaysFromPanel (_activeSetOfDays);

		int reward = GetRewardAmount (_day);
		// -1 means day is a multiple of 5, so an item is given. The next five days slide in after
		// 3 seconds, and the finish step runs at the same moment.
		if (reward == -1) {
			float showTime = 3.0f;
			TryGiveRewardItem (showTime);
			Invoke ("SlideInNextSetOf5Days", showTime);
			Invoke ("RewardAnimationFinished", 3.0f);
		} else {
			GameManager.Instance.PlayerData.coins += reward;
			GameManager.Instance.GotIncomeFromSource (reward, "daily reward");

			// The coin particles start from today's cell, and the finish step waits for their
			// duration plus half a second.
			flyingCoinsParticleSystemObj.transform.position = days [_dayIndex].GetComponent<RectTransform> ().position;
			ParticleSystem coins = flyingCoinsParticleSystemObj.GetComponent<ParticleSystem> ();
			flyingCoinsParticleSystemObj.SetActive (true);
			coins.Play ();
			Invoke ("RewardAnimationFinished", coins.duration + 0.5f);
		}
	}

	void RewardAnimationFinished ()
	{
		// Returns early once finished, so a repeated call changes nothing.
		if (_state == 2) {
			return;
		}
		Invoke ("ShowTimer", 0.3f);
		Invoke ("ShowSpinButton", 0.6f);
		GameObject[] days = GetDaysFromPanel (_activeSetOfDays);
		Image checkImage = days [_dayIndex].transform.Find ("CheckMark").GetComponent<Image> ();
		checkImage.enabled = true;
		// Coroutines cannot start on an inactive object, so the countdown starts only if the popup
		// is still shown.
		if (gameObject.activeSelf) {
			StartCoroutine (UpdateTimeField ());
		}
		_state = 2;
	}

	void ShowTimer ()
	{
		timeUntilRewardObj.SetActive (true);
	}

	void ShowSpinButton ()
	{
		spinButton.SetActive (true);
	}

	void ShowExitButton ()
	{
		closeButton.SetActive (true);
	}

	public void OnClickExit ()
	{
		// Returning to state 0 lets a later Init through and stops tap counting. Deactivating the
		// object runs OnDisable's reset.
		_state = 0;
		gameObject.SetActive (false);
	}

	public void OnClickCasino ()
	{
		OnClickExit ();
		MenuHandlerScript.TransitionToNextScreen (Utils.Menus.Casino);
	}

	public void OnClickImageArea ()
	{
		if (_state == 2) {
			_clicksOnImageAreacount++;
			// Every third tap resets the count and plays the bubble.
			if (_clicksOnImageAreacount > 2) {
				_clicksOnImageAreacount = 0;
				StartCoroutine (ShowExclamationBubble ());
			}
		}
	}

	void SelectActiveSetOfDays (int day)
	{
		firstSetOfDaysPanel.SetActive (false);
		nextSetOfDaysPanel.SetActive (false);
		nextSetOfDaysAnimatedPanel.SetActive (false);
		if (day <= 5) {
			_activeSetOfDays = firstSetOfDaysPanel;
		} else {
			_activeSetOfDays = nextSetOfDaysPanel;
		}
		_activeSetOfDays.SetActive (true);
	}

	IEnumerator ShowExclamationBubble ()
	{
		// A tap while the bubble is up does nothing. The flag clears after the 3-second hide.
		if (_showingBubble) {
			yield break;
		}
		_showingBubble = true;
		this.exclamationBubble.SetActive (true);
		Animator bubbleAnimator = exclamationBubble.GetComponent<Animator> ();
		bubbleAnimator.SetTrigger ("Show");
		yield return new WaitForSeconds (3.0f);
		bubbleAnimator.SetTrigger ("Hide");
		_showingBubble = false;
	}

	void SlideInNextSetOf5Days ()
	{
		GameObject[] days = GetDaysFromPanel (nextSetOfDaysAnimatedPanel);
		// The incoming strip starts the day after today, so day 5 gives 6 to 10.
		SetRunningDayLabels (days, _day + 1);
		SetRunningRewardLabels (days, _day + 1);
		nextSetOfDaysAnimatedPanel.SetActive (true);
		nextSetOfDaysAnimatedPanel.GetComponent<Animator> ().SetTrigger ("SlideIn");
		_activeSetOfDays.GetComponent<Animator> ().SetTrigger ("SlideOut");
	}

	GameObject[] GetDaysFromPanel (GameObject panel)
	{
		// Cells are found by the child names Day1 to Day5, so every panel passed here needs those
		// five children.
		GameObject[] days = new GameObject[5];
		Transform transform = panel.transform;
		days [0] = transform.Find ("Day1").gameObject;
		days [1] = transform.Find ("Day2").gameObject;
		days [2] = transform.Find ("Day3").gameObject;
		days [3] = transform.Find ("Day4").gameObject;
		days [4] = transform.Find ("Day5").gameObject;
		return days;
	}

	int GetRewardAmount (int day)
	{
		// Every multiple of 5, 0 included, is an item day.
		if (day % 5 == 0) {
			return -1; // Rewards an unlockable item
		}

		// Days 1 to 4 pay 100 to 250 in steps of 50, and days 6 to 9 pay 300 to 375 in steps of
		// 25. Any other non-multiple of 5, such as 11, pays 400.
		switch (day) {
		case 1:
			return 100;
		case 2:
			return 150;
		case 3:
			return 200;
		case 4:
			return 250;
		case 6:
			return 300;
		case 7:
			return 325;
		case 8:
			return 350;
		case 9:
			return 375;
		default:
			return 400;
		}
	}

	void TryGiveRewardItem (float popupShowDuration)
	{
		// Candidates are cars, helmets and levels that are still locked and unlocked by the slot
		// machine.
		HashSet<int> carsNotUnlocked = GameManager.Instance.GetLockedItems (Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine);
		HashSet<int> helmetsNotUnlocked = GameManager.Instance.GetLockedItems (Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine);
		HashSet<int> levelsNotUnlocked = GameManager.Instance.GetLockedItems (Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine);

		// With no candidates left, 500 coins are paid and reported as income, and a coin shower
		// popup says the items are already unlocked.
		if (carsNotUnlocked.Count + helmetsNotUnlocked.Count + levelsNotUnlocked.Count == 0) {
			// Next best thing is to give the player some money instead
			Popup tmpPopup = MenuHandlerScript.GetPopup (Utils.Popups.TextWithCoinShowerPopup);
			GameManager.Instance.PlayerData.coins += 500;
			GameManager.Instance.GotIncomeFromSource (500, "daily reward");

			tmpPopup.Init ("500", LocalizationManager.Instance.GetString ("youve_already_unlocked"), string.Empty, string.Empty, string.Empty, null, new Vector2 (), null, null, 2);
			MenuHandlerScript.ShowPopup (tmpPopup);
			return;
		}

		int[] carsNotUnlockedArray = new int[carsNotUnlocked.Count];
		int[] helmetsNotUnlockedArray = new int[helmetsNotUnlocked.Count];
		int[] levelsNotUnlockedArray = new int[levelsNotUnlocked.Count];

		carsNotUnlocked.CopyTo (carsNotUnlockedArray);
		helmetsNotUnlocked.CopyTo (helmetsNotUnlockedArray);
		levelsNotUnlocked.CopyTo (levelsNotUnlockedArray);

		// The three sets are flattened into one list. One entry is picked with equal chance and
		// added to the player's collection.
		List<RewardItem> unlocked = new List<RewardItem> ();

		foreach (int id in carsNotUnlockedArray) {
			unlocked.Add (new RewardItem (Utils.ItemType.Car, id));
		}
		foreach (int id in helmetsNotUnlockedArray) {
			unlocked.Add (new RewardItem (Utils.ItemType.Helmet, id));
		}
		foreach (int id in levelsNotUnlockedArray) {
			unlocked.Add (new RewardItem (Utils.ItemType.Level, id));
		}

		// Select random item
		RewardItem reward = unlocked [UnityEngine.Random.Range (0, unlocked.Count)];

		// Add item to collection and save to disc
		GameManager.Instance.AddItemToPlayersCollection (reward.itemType, reward.id);

		Sprite thumb = null;
		string nameString = string.Empty;
		// Helmets keep a null thumbnail, so no win popup is shown for them. Levels pass a center
		// of 1,1 and cars 2,2.
		Vector2 itemCenter = new Vector2 (2, 2);
		if (reward.itemType == Utils.ItemType.Car) {
			// Get car image
			thumb = CasinoMenu.GetThumbSprite (CasinoMenu.Prize.Car, reward.id);
			nameString = CasinoMenu.GetPrizeName (CasinoMenu.Prize.Car, reward.id);
		} else if (reward.itemType == Utils.ItemType.Level) {
			// Get level image
			thumb = CasinoMenu.GetThumbSprite (CasinoMenu.Prize.Level, reward.id);
			nameString = CasinoMenu.GetPrizeName (CasinoMenu.Prize.Level, reward.id);
			itemCenter = new Vector2 (1, 1);
		}

		// Spawn win popup
		if (thumb != null) {
			// Receives popupShowDuration, which GiveReward sets to the same 3 seconds it waits
			// before sliding in the next days.
			Popup tmpPopup = MenuHandlerScript.GetPopup (Utils.Popups.WinPopup);
			tmpPopup.Init (LocalizationManager.Instance.GetString ("you_got"),
				LocalizationManager.Instance.GetString (nameString), string.Empty, string.Empty, string.Empty, thumb, itemCenter, null, null, popupShowDuration);
			MenuHandlerScript.ShowPopup (tmpPopup);
		}
	}

	void HideSpinLights ()
	{
		// Init turns every light off first and then turns on only today's.
		for (int i = 0; i < spinLights.Length; i++) {
			spinLights [i].SetActive (false);
		}
	}

	void HideSparkles ()
	{
		for (int i = 0; i < sparkles.Length; i++) {
			sparkles [i].enableEmission = false;
		}
	}
}
