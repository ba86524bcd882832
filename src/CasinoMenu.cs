/*
 * Runs a slot-machine screen in which each spin is settled before any reel moves. A start click
 * checks and deducts the bet, then Lottery asks GiveRandomPrize for a weighted prize, applies it
 * to the player data and saves. Lottery then fills the reels with filler thumbnails and starts the
 * RunSlots coroutine, which spins the three reel animators one after another and lands the same
 * prize on all of them. Once the reels stop, RunSlots sets showPopUp, which releases the waiting
 * win-popup coroutine. That popup closes itself on a timer and turns the start and shop buttons
 * back on. The fields prizeItemId, _cashAmount and addCoinAnimation carry the result from the
 * prize roll to the animation and popup, so those steps must run in that order.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
/// <summary>
/// MonoBehaviour for the casino screen. Its public fields are scene references, and Update,
/// RunSlots and the popup code use the reel animators, winPopup and ButtonDisabler without null
/// checks.
/// </summary>
public class CasinoMenu : MonoBehaviour
{
    public Button showCasinoButton;
    public Button showShopButton;
    public Text coinsTotalText;
    /// <summary>
    /// Seconds RunSlots waits between starting each reel and after the last one. It is reset to
    /// 0.25 on a normal press and cut to 0.05 when the button is pressed during a spin, so later
    /// gaps in the same spin get shorter.
    /// </summary>
    public float slotAnimDelay = 0.25f;
    public Text startButtonText;

    public GameObject tutorialPopUp;

    /// <summary>
    /// Update calls its WinPopUpScript every frame, and the popup coroutines drive its Animator and
    /// Image, so this object needs all three components.
    /// </summary>
    public GameObject winPopup;
    public Text winPopupText;
    public Image winPopupImage;

    /// <summary>
    /// SetStartButtonInteractable picks one of these three sprites for the start button, depending
    /// on interactability and coin balance.
    /// </summary>
    public Sprite disabledSprite;
	public Sprite pressedDownSprite;
    public Sprite normalSprite;

	public bool DisableBackButton = false;
    /// <summary>
    /// Switched on when a paid spin begins and off again only in CloseWinPopup.
    /// </summary>
    public GameObject ButtonDisabler;

    /// <summary>
    /// For the two coin values, GiveRandomPrize actually credits 50 coins (Coins125) and 75 coins
    /// (Coins250), and GetThumbSprite loads the "coins50" and "coins75" sprites for them.
    /// </summary>
    public enum Prize
    {
        Car = 0,
        Level,
        UpgradePoint1,
        UpgradePoint2,
        UpgradePoint3,
        UpgradePoint10,
        Coins125,
        Coins250
    };

    /// <summary>
    /// One reel cell: a prize type plus an id. The id is a car id or level id, the 1-based car id
    /// for upgrade prizes, or 0 for the coin thumbnails.
    /// </summary>
    public class SlotEntry
    {
        public Prize prizeType;
        public int id;

        public SlotEntry(Prize prizeType, int id)
        {
            this.prizeType = prizeType;
            this.id = id;
        }
    }

    public Button startButton;

    public Animator startButtonAnim;
    public Animator slot1Anim;
    public Animator slot2Anim;
    public Animator slot3Anim;

    public Image startButtonImage;

    /// <summary>
    /// Animator parameter hashes, filled in Awake so the animator calls pass ints instead of
    /// strings.
    /// </summary>
    private int _isPressedParam, _showBetScreenParam, _runSlotParam, _animateLedsParam;
    /// <summary>
    /// Set by Lottery and cleared once RunSlots has picked the popup. OnStartButtonClick starts no
    /// new spin while it is true.
    /// </summary>
    private bool _isSlotAnimRunning;
    /// <summary>
    /// Cost of one spin and the key of the switch in WhatIsChanceToWin. Nothing in this class
    /// changes it from 100.
    /// </summary>
    private int _bet = 100;
    private float _betPitch = 1f;
    private float chanceToWin;

    public AudioSource _buttonSound;
    
    private bool _backButtonEnabled = true;
    /// <summary>
    /// Coins granted by the latest coin prize. RunSlots puts it in the "x_coins" popup text.
    /// </summary>
    private int _cashAmount;
    /// <summary>
    /// True after a press made while the start button was not interactable. Update then runs the
    /// middle reel at five times speed and forwards the flag to the popup script. Only the next
    /// interactable press clears it.
    /// </summary>
    private bool speedUp = false;
    /// <summary>
    /// Handshake flag. RunSlots sets it after the reels stop, and ShowWinPopUpAfterDelay waits for
    /// it and then clears it.
    /// </summary>
    private bool showPopUp = false;
    /// <summary>
    /// Coin amount handed to GameManager.AddCoins at the end of RunSlots, then reset to 0 so it is
    /// used once.
    /// </summary>
    private int addCoinAnimation = 0;
    /// <summary>
    /// Id of the item won. GiveRandomPrize sets it for upgrade prizes (as a 1-based car id), and
    /// Lottery sets it for car and level prizes.
    /// </summary>
    private int prizeItemId = 0;
    private LocalizationManager _lman;//for the winning/achievement popups
    /// <summary>
    /// Countdown for the auto-close of the win popup. It is a field so CloseWinPopup can zero it
    /// and end the wait.
    /// </summary>
    private float closeTimer;
    public float DUMMY_CHANCE;
    public bool DUMMY_USE_DUMMY_CHANCE;
    public bool DUMMY_USE_DUMMY_PRIZE;
    public bool DUMMY_USE_DUMMY_CASH_PRIZE;

    private GameManager _gman;
    /// <summary>
    /// Last coin balance this screen knew of. Update compares it with the live balance to notice
    /// coins gained outside a spin.
    /// </summary>
    private int currentCoinAmount;
    
    private const bool DISABLE_IAP_MENU = false;
    /// <summary>
    /// Found in Start through the parent MenuHandler. It stays null when there is none, which is
    /// why both sidebar toggles check for null.
    /// </summary>
    private SidebarScript _sideBar;

    /// <summary>
    /// Runs before Start and OnEnable, so _gman is ready when OnEnable calls UpdateInfoScreen on
    /// the first activation.
    /// </summary>
    protected void Awake()
    {
        _isPressedParam = Animator.StringToHash("isPressed");
        _showBetScreenParam = Animator.StringToHash("showBetScreen");
        _runSlotParam = Animator.StringToHash("runSlot");
        _animateLedsParam = Animator.StringToHash("animate");

        _gman = SingletonBase<GameManager>.Instance;
    }

    /// <summary>
    /// _lman is fetched here and later read by RunSlots to build popup strings. The sidebar search
    /// covers every child of the MenuHandler found among this object's parents.
    /// </summary>
    protected void Start()
    {
        UpdateButton();
        _lman = SingletonBase<LocalizationManager>.Instance;

        MenuHandler mh = GetComponentInParent<MenuHandler>();
        if (mh != null)
        {
            _sideBar = mh.GetComponentInChildren<SidebarScript>();
        }
    }

    /// <summary>
    /// Runs each time the screen is shown. It refreshes the coin label and takes a new balance
    /// snapshot, so coins spent or earned while the screen was hidden don't look like a fresh gain
    /// to Update.
    /// </summary>
    protected void OnEnable()
    {
        UpdateInfoScreen();
        UpdateButton();
        SetCasinoButtonsInteractable(true);
        currentCoinAmount = SingletonBase<GameManager>.Instance.PlayerData.coins;
    }

    public void UpdateButton()
    {
    }

    /// <summary>
    /// While the middle reel is in its "CasinoSlotAnimation" state, this only sets that reel's
    /// speed. At other times it watches for a higher balance: for example, with a snapshot of 200,
    /// a purchase that raises coins to 700 updates the snapshot to 700 and re-enables the casino
    /// buttons. A lower balance is ignored here, because OnStartButtonClick lowers the snapshot
    /// itself.
    /// </summary>
    public void Update()
    {
        if (slot2Anim.GetCurrentAnimatorStateInfo(0).IsName("CasinoSlotAnimation"))
        {
            if (speedUp)
            {
                slot2Anim.speed = 5f;
            }
            else
            {
                slot2Anim.speed = 1f;
            }
        }
        else //check coin balance
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.coins > currentCoinAmount)
            {
                currentCoinAmount = SingletonBase<GameManager>.Instance.PlayerData.coins;
                SetCasinoButtonsInteractable(true);
            }
        }
        // Fetches the popup script every frame, even while the popup is inactive, so winPopup must
        // always carry a WinPopUpScript.
        winPopup.GetComponent<WinPopUpScript>().SpeedUp(speedUp);
    }

    public void DidEnterMenu()
    {
        AnalyticsController.Event("Casino Entered", new string[] { "Menu" }, null);
    }

    /// <summary>
    /// The body under the check is empty, so calling this has no effect whether or not the back
    /// button is enabled.
    /// </summary>
    public void TransitionToPreviousScreen()
    {
        if (_backButtonEnabled)
        {
        }
    }

    public bool isStartButtonInteractable()
    {
        return startButton.IsInteractable();
    }

    /// <summary>
    /// When the button is disabled, the sprite shows whether a spin could be afforded, using a
    /// fixed 100 rather than _bet. For example, 150 coins during a spin gives the pressed-down
    /// sprite, and 40 coins gives the disabled one. Enabling always restores the normal sprite.
    /// </summary>
    public void SetStartButtonInteractable(bool interactable)
    {
        startButton.interactable = interactable;
        if (!interactable)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.coins >= 100)
            {
                startButtonImage.sprite = pressedDownSprite;
            }
            else
            {
                startButtonImage.sprite = disabledSprite;
            }
        }
        else
        {
            startButtonImage.sprite = normalSprite;
        }
    }


	/// <summary>
	/// A press on an interactable button plays the press sound and animation and resets the timing
	/// to normal. A press while the button is disabled (for example while a spin runs) instead
	/// speeds up the spin: it shortens the remaining reel gaps and sets speedUp for Update.
	/// </summary>
	public void OnStartButtonDown()
    {
        if(isStartButtonInteractable())
        {
            SingletonBase<AudioManager>.Instance.FXPlayOneShot("ButtonDown", false);
            startButtonAnim.SetBool(_isPressedParam, true);
            slotAnimDelay = 0.25f;
            speedUp = false;
        }
       else
       {
           speedUp = true;
           slotAnimDelay = 0.05f;
       }
    }
    /// <summary>
    /// Releases the press animation only if the button is interactable, matching the check in
    /// OnStartButtonDown.
    /// </summary>
    public void OnStartButtonUp()
    {
        if(isStartButtonInteractable())
        {
		    SingletonBase<AudioManager>.Instance.FXPlayOneShot("ButtonUp", false);
            startButtonAnim.SetBool(_isPressedParam, false);
        }
    }
    /// <summary>
    /// On the very first spin, gamePhase moves from 0 to 1 and is saved. The buttons are disabled
    /// before the cost check. If coins are short, the no-coins branch turns them back on. For a
    /// paid spin they stay off until CloseWinPopup. The bet is taken from PlayerData and from the
    /// snapshot together, so Update does not read a later coin prize as an outside gain.
    /// </summary>
    public void OnStartButtonClick()
    {
        if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 0)
        {
            SingletonBase<GameManager>.Instance.PlayerData.gamePhase = SingletonBase<GameManager>.Instance.PlayerData.gamePhase + 1;
            SingletonBase<GameManager>.Instance.SaveGame();
        }
        SetCasinoButtonsInteractable(false);
        showShopButton.interactable = false;
        SetStartButtonInteractable(false);

        if (!_isSlotAnimRunning)
        {
            // Check if player has money and take that away if player has enough
            if (CheckCost())
            {
                // The blocker goes up only once the spin is certain, and CloseWinPopup lowers it
                // when the win popup closes.
                ButtonDisabler.SetActive(true);
                AnalyticsController.Event("Slot Machine Played", new string[] { "Menu" }, null);
                SingletonBase<GameManager>.Instance.PlayerData.coins -= _bet;
                currentCoinAmount = currentCoinAmount - _bet;
                SingletonBase<AnalyticsManager>.Instance.LogEventCoinsSpent("CasinoSpin", "casino", _bet);
                Lottery();
            }
            else
            {
                // Shows the out-of-coins popup and gives back the shop and start buttons, since no
                // spin follows.
                CasinoMenuPopUps(Utils.Popups.NoCoins);
                showShopButton.interactable = true;
                SetStartButtonInteractable(true);
            }
        }
    }

    public void IapButtonOnClick()
    {
        if (DISABLE_IAP_MENU) return;
    }

    /// <summary>
    /// Shows the live coin balance from PlayerData. It is called on enable, when a spin starts
    /// (after the bet is taken) and after the reels stop.
    /// </summary>
    private void UpdateInfoScreen()
    {
        coinsTotalText.text = _gman.PlayerData.coins.ToString();
    }

    public void SetCasinoButtonsInteractable(bool isInteractable)
    { 
    }

    /// <summary>
    /// For NoCoins it shows the OutOfCoins popup of the first MenuHandler in the scene. Both
    /// callbacks hide the popup, and the last one also clicks the shop button, which sends the
    /// player to the shop. If no MenuHandler exists, nothing appears.
    /// </summary>
    public void CasinoMenuPopUps(Utils.Popups popup)
    {
        Popup popUp;
        if (popup == Utils.Popups.NoCoins)
        {
            MenuHandler mh = FindObjectOfType<MenuHandler>();
            if(mh != null)
            {
                popUp = mh.GetPopup(Utils.Popups.OutOfCoins);
                popUp.Init(SingletonBase<LocalizationManager>.Instance.GetString("not_enough_coins"),
                           SingletonBase<LocalizationManager>.Instance.GetString("get_more_coins_to_buy_new_content"),
                           string.Empty, string.Empty, string.Empty, null, new Vector2(),
                           delegate { popUp.Hide(); },
                           delegate { popUp.Hide(); showShopButton.onClick.Invoke(); });
                mh.ShowPopup(popUp, false);
            }
        }
        else if (popup == Utils.Popups.ZeroWinChance)
        {
        }
    }

    /// <summary>
    /// Only schedules the popup. The coroutine waits for showPopUp, so the popup appears after
    /// RunSlots has seen the middle reel stop, not at the moment this is called.
    /// </summary>
    private void ShowWinPopUp(string prizeName, Sprite image, Vector2 imageScale, bool isCarOrLevel)
    {
        StartCoroutine(ShowWinPopUpAfterDelay(1f, prizeName, image, imageScale, isCarOrLevel));
        DisableBackButton = false;
    }

    /// <summary>
    /// Counts the given seconds down with frame time, then starts the closing stage. Because
    /// closeTimer is a field, setting it to 0 (as CloseWinPopup does) ends this wait on the next
    /// frame.
    /// </summary>
    IEnumerator HideWinPopupAfterDelay(float time)
    {
		closeTimer = time;
        while(closeTimer > 0f)
        {
            yield return null;
            closeTimer -= Time.deltaTime;
        }
        StartCoroutine(HideWinPopupAfterDelayNew(0.3f));
    }

    /// <summary>
    /// Switches the popup animator to state 2 and lets it play for the given time (0.3 s as called)
    /// before CloseWinPopup hides everything.
    /// </summary>
    IEnumerator HideWinPopupAfterDelayNew(float time)
    {
        winPopup.GetComponent<Animator>().SetInteger("state", 2);
        while(time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        CloseWinPopup();
    }

    /// <summary>
    /// Waits for RunSlots to raise showPopUp, then lowers it again so the next spin's popup waits
    /// afresh. It opens the popup in animator state 1 at full opacity and sizes the prize image to
    /// its sprite. The text gets "!" appended and the current localized font. Last, it schedules
    /// the 3.5 s auto-close.
    /// </summary>
    IEnumerator ShowWinPopUpAfterDelay(float seconds, string prizeName, Sprite image, Vector2 imageScale, bool isCarOrLevel)
    {
        while (!showPopUp)
        {
            yield return null;
        }
        showPopUp = false;
        Debug.Log("prize name " + prizeName);

        SingletonBase<AudioManager>.Instance.FXPlayOneShot("slot_machine_victory", true);

        winPopup.SetActive(true);
        winPopup.GetComponent<Animator>().SetInteger("state", 1);
        winPopup.GetComponent<Image>().color = new Vector4(1, 1, 1, 1);
        winPopupImage.sprite = image;
        winPopupImage.SetNativeSize();
        winPopupText.text = prizeName + "!";
        winPopupText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
        winPopup.GetComponent<WinPopUpScript>().isCarOrLevel = isCarOrLevel;
        StartCoroutine(HideWinPopupAfterDelay(3.5f));
    }

    /// <summary>
    /// Undoes what a paid spin switched off: the input blocker, the shop button and the start
    /// button. It also zeroes closeTimer so a countdown still running stops.
    /// </summary>
    public void CloseWinPopup()
    {
        ButtonDisabler.SetActive(false);
		closeTimer = 0;
        winPopup.SetActive(false);
        showShopButton.interactable = true;
        SetStartButtonInteractable(true);
    }

        /// <summary>
        /// An exact balance counts as enough. With 100 coins and a bet of 100, the spin goes ahead
        /// and leaves 0.
        /// </summary>
        private bool CheckCost()
    {
        if (_bet <= SingletonBase<GameManager>.Instance.PlayerData.coins)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Computes a win chance from the share of slot-machine items still locked. holderAmount is the
    /// count of such cars, helmets and levels minus the starter items, and lockedAmount is how many
    /// of them are still locked. A higher bet uses a smaller exponent, which raises the chance, and
    /// each bet has its own floor. For example, 5 locked out of 20 gives a ratio of 0.25, which
    /// becomes 0.0625 at a bet of 100, 0.125 at 200, 0.25 at 300, 0.5 at 400 and about 0.63 at 500.
    /// 1 locked out of 50 at a bet of 100 gives 0.0004, which is clamped up to 0.01.
    /// </summary>
    private float WhatIsChanceToWin()
    {
        _gman = SingletonBase<GameManager>.Instance;
        int holderAmount = _gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount + 
            _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount +
            _gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount;
        int lockedAmount = _gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count +
            _gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count +
            _gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count;
        Debug.Log("players cars" + (_gman.PlayerData.openCarIds.Count - _gman.starterCarCount));
        Debug.Log("players levels" + (_gman.PlayerData.openLevelIds.Count - _gman.starterLevelCount));

        Debug.Log("total amount" + holderAmount);
        Debug.Log("locked items" +lockedAmount);

        float returnValue = 1f;

        // With nothing left to unlock, the chance is 0 no matter the bet. A bet outside 100 to 500
        // falls through to the default and returns 1.
        if (lockedAmount <= 0)
        {
            return 0f;
        }

        switch (_bet)
        {
            case 100:
                returnValue = Mathf.Pow(((float)lockedAmount / (float)holderAmount),2);
                returnValue = Mathf.Clamp(returnValue, 0.01f, 1f);
                return returnValue;
            case 200:
                returnValue = Mathf.Pow(((float)lockedAmount / (float)holderAmount), 1.5f);

                returnValue = Mathf.Clamp(returnValue, 0.02f, 1f);
                return returnValue;
            case 300:
                returnValue = ((float)lockedAmount / (float)holderAmount);
                returnValue = Mathf.Clamp(returnValue, 0.03f, 1f);
                return (returnValue);
            case 400:
                returnValue = Mathf.Pow(((float)lockedAmount / (float)holderAmount), 0.5f);
                returnValue = Mathf.Clamp(returnValue, 0.04f, 1f);
                return returnValue;
            case 500:
                returnValue = Mathf.Pow(((float)lockedAmount / (float)holderAmount), 0.33333f);
                returnValue = Mathf.Clamp(returnValue, 0.05f, 1f);
                return returnValue;
            default:
                return 1f;
        }
    }

    /// <summary>
    /// Weighted draw over cumulative bands. With the default weights (total 80), a draw x from 1 to
    /// 80 maps as follows: 1 to 3 gives a car, 4 to 15 a level, 16 to 50 one upgrade point, 51 to
    /// 65 two, 66 to 70 three, 71 to 72 ten, 73 to 78 gives 50 coins, and 79 to 80 gives 75 coins.
    /// Coin prizes are credited and saved right here. Car, level and upgrade prizes are only
    /// returned, and Lottery applies them.
    /// </summary>
    Prize GiveRandomPrize()
    {
        int carChance = 3;
        int levelChance = 12;
        int upgradePoint1 = 35;
        int upgradePoint2 = 15;
        int upgradePoint3 = 5;
        int upgradePoint10 = 2;
        int coins250Chance = 2;
        int coins125Chance = 6;

        // Players with fewer than three cars or three levels get much larger car or level weights.
        // These weights also widen totalCount and shift every later band.
        if (SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count < 3)
        {
            carChance = 35;
        }
        if (SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Count < 3)
        {
            levelChance = 30;
        }

        int totalCount = carChance + levelChance + upgradePoint1 + upgradePoint2 + upgradePoint3 + upgradePoint10 + 
            coins250Chance + coins125Chance;
        // Never holds more than one entry before the return, so the random pick from it returns
        // the prize just added.
        List<Prize> possiblePrizeResults = new List<Prize>();

        _cashAmount = 0;
        bool foundResult = false;

        //here we check if the player has maxed out all the boosters and if so
        //we dont include those in the spin results
        List<int> canWinCharactersList = new List<int>(); //this is for getting results only from chars that are not fully upgraded

        // Builds the list of owned cars that can still take upgrade points. For car index i, the
        // unspent points plus the three stat levels are compared with the sum of the three
        // maximums. For example, a maximum of 5+5+5=15 against 2 unspent plus levels 4, 4 and 4
        // (14 in total) is still eligible. The list stores i + 1, a 1-based car id, which is why
        // Lottery indexes characterUpgradePoints with prizeItemId - 1.
        for (int i = 0; i < StaticDataObjects.Cars.Length; i++)
        {
            int maxUpgradePoints = StaticDataObjects.Cars[i].maxDensityLevel + StaticDataObjects.Cars[i].maxHandlingLevel + StaticDataObjects.Cars[i].maxVelocityLevel;

            int acLvl = 0;
            SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.TryGetValue(i, out acLvl);
            int dnsLvl = 0;
            SingletonBase<GameManager>.Instance.PlayerData.massLevels.TryGetValue(i, out dnsLvl);
            int hdLvl = 0;
            SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.TryGetValue(i, out hdLvl);
            int currentUpgradePoints = SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints[i] +
                acLvl + dnsLvl + hdLvl;
            if (currentUpgradePoints < maxUpgradePoints && SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(i + 1))
            {
                canWinCharactersList.Add(i + 1);
            }
        }
        
        // The car and level bands loop again when nothing of that kind is locked. After 1000
        // draws, the method stops and grants 50 coins instead.
        int safetyCounter = 0;
        while (!foundResult)
        {
            safetyCounter++;
            if (safetyCounter > 1000)
            {
                SingletonBase<GameManager>.Instance.PlayerData.coins += 50;
                _cashAmount = 50;
                SingletonBase<GameManager>.Instance.GotIncomeFromSource(_cashAmount, "casino");
                _gman.SaveGame();
                addCoinAnimation = 50;
                return Prize.Coins125;
            }
            int x = UnityEngine.Random.Range(1, totalCount + 1);
            // The very first spin skips the random draw. It forces x to the top of the three-point
            // band (70 with default weights), so the player gets three upgrade points if any owned
            // car can take them. The flag is saved at once so this happens only once.
            if (!SingletonBase<GameManager>.Instance.PlayerData.firstUpgradePointWon)
            {
                x = carChance + levelChance + upgradePoint1 + upgradePoint2 + upgradePoint3;
                SingletonBase<GameManager>.Instance.PlayerData.firstUpgradePointWon = true;
                SingletonBase<GameManager>.Instance.SaveGame();
            }
            else if (!SingletonBase<GameManager>.Instance.PlayerData.firstCarWon && _gman.PlayerData.openCarIds.Count <= 1)
            {
                x = carChance;
            }
            UnityEngine.Debug.Log("Checking lottery results");

            if (x <= carChance)
            {
                // Add CAR
                UnityEngine.Debug.Log("Giving car");
                if (_gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count > 0)
                {
                    possiblePrizeResults.Add(Prize.Car);
                    return possiblePrizeResults[UnityEngine.Random.Range(0, possiblePrizeResults.Count)];
                }
            }
            else if (x <= carChance + levelChance)
            {
                // Add LEVEL
                UnityEngine.Debug.Log("Giving level");
                if (_gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count > 0)
                {
                    possiblePrizeResults.Add(Prize.Level);
                    return possiblePrizeResults[UnityEngine.Random.Range(0, possiblePrizeResults.Count)];
                }
            }
            else
            {
                // Each upgrade band also requires an eligible car. If none exists, every x above
                // the level band falls through to the first coin check. For example, with default
                // weights, x = 40 has no eligible car, fails each upgrade test and, being at most
                // 78, pays 50 coins.
                if (x <= carChance + levelChance + upgradePoint1 && canWinCharactersList.Count > 0)
                {
                    // Add 1 UPGRADE POINT
                    UnityEngine.Debug.Log("Giving upgrade points 1");
                    prizeItemId = canWinCharactersList[UnityEngine.Random.Range(0, canWinCharactersList.Count)];
                    return Prize.UpgradePoint1;
                }
                else if (x <= carChance + levelChance + upgradePoint1 + upgradePoint2 && canWinCharactersList.Count > 0)
                {
                    // Add 2 UPGRADE POINTs
                    UnityEngine.Debug.Log("Giving upgrade points 2");
                    prizeItemId = canWinCharactersList[UnityEngine.Random.Range(0, canWinCharactersList.Count)];
                    return Prize.UpgradePoint2;
                }
                else if (x <= carChance + levelChance + upgradePoint1 + upgradePoint2 + upgradePoint3 && canWinCharactersList.Count > 0)
                {
                    // Add 3 UPGRADE POINTs
                    UnityEngine.Debug.Log("Giving upgrade points 3");
                    prizeItemId = canWinCharactersList[UnityEngine.Random.Range(0, canWinCharactersList.Count)];
                    return Prize.UpgradePoint3;
                }
                else if (x <= carChance + levelChance + upgradePoint1 + upgradePoint2 + upgradePoint3 + upgradePoint10 && canWinCharactersList.Count > 0)
                {
                    // Add 10 UPGRADE POINTs
                    UnityEngine.Debug.Log("Giving upgrade points 10");
                    prizeItemId = canWinCharactersList[UnityEngine.Random.Range(0, canWinCharactersList.Count)];
                    return Prize.UpgradePoint10;
                }
                else if (x <= carChance + levelChance + upgradePoint1 + upgradePoint2 + upgradePoint3 + upgradePoint10 + coins125Chance)
                {
                    SingletonBase<GameManager>.Instance.PlayerData.coins += 50;
                    _cashAmount = 50;
                    SingletonBase<GameManager>.Instance.GotIncomeFromSource(_cashAmount, "casino");
                    _gman.SaveGame();
                    addCoinAnimation = 50;
                    return Prize.Coins125;
                }
                else
                {
                    SingletonBase<GameManager>.Instance.PlayerData.coins += 75;
                    _cashAmount = 75;
                    SingletonBase<GameManager>.Instance.GotIncomeFromSource(_cashAmount, "casino");
                    _gman.SaveGame();
                    addCoinAnimation = 75;
                    return Prize.Coins250;
                }
            }
        }
        Debug.LogError("Casino prize bug!");
        return Prize.Coins125;
    }

    /// <summary>
    /// Builds the asset key for a prize thumbnail from its type and id. For example, UpgradePoint2
    /// with id 3 loads "upgradepoint2_3", and Level with id 7 loads "level7". For cars, the loop
    /// runs over every car and keeps the last one whose id matches. If no car matches, null is
    /// returned.
    /// </summary>
    public static Sprite GetThumbSprite(Prize prizeType, int id)
    {
        Sprite imageSprite = null;
        StringBuilder sb = new StringBuilder();
        switch (prizeType)
        {
            case Prize.Car:
                foreach (CarBehavior car in StaticDataObjects.Cars)
                {
                    if (car.id == id)
                    {
                        sb.Append(car.nameKey);
                        sb.Append("_blue_built");
                        imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                    }
                }
                break;
            case Prize.Level:
                sb.Append("level");
                sb.Append(id);
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                break;
            case Prize.UpgradePoint1:
                sb.Append("upgradepoint1_");
                sb.Append(id);
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                break;
            case Prize.UpgradePoint2:
                sb.Append("upgradepoint2_");
                sb.Append(id);
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                break;
            case Prize.UpgradePoint3:
                sb.Append("upgradepoint3_");
                sb.Append(id);
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                break;
            case Prize.UpgradePoint10:
                sb.Append("upgradepoint10_");
                sb.Append(id);
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);
                break;
            case Prize.Coins125:
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite("coins50", false);
                break;
            case Prize.Coins250:
                imageSprite = SingletonBase<AssetManager>.Instance.GetSprite("coins75", false);
                break;
        }
        return imageSprite;
    }

    /// <summary>
    /// Settles the whole spin before any animation. It gathers the locked cars and levels first,
    /// then lets GiveRandomPrize pick the prize type. GiveRandomPrize returns Car or Level only
    /// while such items are locked, so the random index into these arrays has entries to draw from.
    /// The switch then applies the prize to the player data and saves, after which the reels are
    /// filled and started.
    /// </summary>
    void Lottery()
    {
        DisableSideBarButtons();
        AnalyticsController.Event("Slot Machine Played", new string[] { "Menu" }, null);
        UnityEngine.Debug.Log("Lottery started");

        _isSlotAnimRunning = true;

        UpdateInfoScreen();

        // Find lockedItems
        HashSet<int> lockedCars = SingletonBase<GameManager>.Instance.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine);
        HashSet<int> lockedHelmets = SingletonBase<GameManager>.Instance.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine);
        HashSet<int> lockedLevels = SingletonBase<GameManager>.Instance.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine);

        int[] carIndexList = _gman.HashSetToIntArray(lockedCars);
        int[] helmetIndexList = _gman.HashSetToIntArray(lockedHelmets);
        int[] levelIdList = _gman.HashSetToIntArray(lockedLevels);


        // This is where prize is chosen
        UnityEngine.Debug.Log("Giving prize...");
        Prize prize = GiveRandomPrize();

        Utils.SerializableSet<int> openCars = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
        int[] openCarsArray = new int[openCars.Count];
        openCars.CopyTo(openCarsArray);
        // Determine the correct prize based on casino's decision
        switch (prize)
        {
            case Prize.Car:
                //first car won is car with id 4 so we make sure that the player will get the car
                //id 4. firstCarWon in player data makes sure this only happens once
                if (!SingletonBase<GameManager>.Instance.PlayerData.firstCarWon && _gman.PlayerData.openCarIds.Count <= 1)
                {
                    prizeItemId = 4;
                    SingletonBase<GameManager>.Instance.PlayerData.firstCarWon = true;
                    SingletonBase<GameManager>.Instance.SaveGame();
                }
                else
                {
                    prizeItemId = carIndexList[UnityEngine.Random.Range(0, carIndexList.Length)];
                    SingletonBase<GameManager>.Instance.PlayerData.firstCarWon = true;
                }
                SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Car, prizeItemId, true);
                // The won item is taken out of the locked set and the array is rebuilt, so the
                // filler reels below never show the item just unlocked as if it were still to win.
                lockedCars.Remove(prizeItemId);
                carIndexList = SingletonBase<GameManager>.Instance.HashSetToIntArray(lockedCars);
                SingletonBase<GameManager>.Instance.PlayerData.statistics.charactersUnlocked++;
                SingletonBase<GameManager>.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.UnlockCharacters, SingletonBase<GameManager>.Instance.PlayerData.statistics.charactersUnlocked);

                _gman.SaveGame();
                break;
            case Prize.Level:
                prizeItemId = levelIdList[UnityEngine.Random.Range(0, levelIdList.Length)];
                SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Level, prizeItemId, true);
                lockedLevels.Remove(prizeItemId);
                levelIdList = SingletonBase<GameManager>.Instance.HashSetToIntArray(lockedLevels);
                _gman.SaveGame();
                break;
            case Prize.UpgradePoint1:
                // prizeItemId is the 1-based car id chosen in GiveRandomPrize, hence the - 1 to
                // reach the 0-based upgrade array.
                _gman.PlayerData.characterUpgradePoints[prizeItemId - 1]++;
                _gman.SaveGame();
                break;
            case Prize.UpgradePoint2:
                _gman.PlayerData.characterUpgradePoints[prizeItemId - 1] += 2;
                _gman.SaveGame();
                break;
            case Prize.UpgradePoint3:
                _gman.PlayerData.characterUpgradePoints[prizeItemId - 1] += 3;
                _gman.SaveGame();
                break;
            case Prize.UpgradePoint10:
                _gman.PlayerData.characterUpgradePoints[prizeItemId - 1] += 10;
                _gman.SaveGame();
                break;
            default:
                // If cash, no need to do anything here
                break;
        }

        int totalContent = SingletonBase<GameManager>.Instance.GetUnlockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - 5 +
                   SingletonBase<GameManager>.Instance.GetUnlockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - 5 +
                   SingletonBase<GameManager>.Instance.GetUnlockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - 5;

        // Fill array used to spice the prize list with spin-fake-content
        List<SlotEntry> lockedContent = new List<SlotEntry>();
        // Filler content covers only the cars and levels still locked after this spin's prize.
        // Helmets are not added.
        for (int i = 0; i < carIndexList.Length; i++)
        {
            lockedContent.Add(new SlotEntry(Prize.Car, carIndexList[i]));
        }
        for (int i = 0; i < levelIdList.Length; i++)
        {
            lockedContent.Add(new SlotEntry(Prize.Level, levelIdList[i]));
        }

        // Pick up image arrays from each slot animator gameobject
        Image[] images1 = slot1Anim.gameObject.GetComponentsInChildren<Image>();
        Image[] images2 = slot2Anim.gameObject.GetComponentsInChildren<Image>();
        Image[] images3 = slot3Anim.gameObject.GetComponentsInChildren<Image>();

        // Set each slot to have random content, NOTE: Only applies to the locked content that was left for the prize list!
        SetRandomSpritesToSlot(images1, lockedContent);
        SetRandomSpritesToSlot(images2, lockedContent);
        SetRandomSpritesToSlot(images3, lockedContent);

        SlotEntry[] finalRow = new SlotEntry[3];

        // All the slots will contain the same result!

        for (int i = 0; i < 3; i++)
        {
            finalRow[i] = new SlotEntry(prize, prizeItemId);
        }
        // Start spinnies
        SingletonBase<AudioManager>.Instance.FXPlayOneShot("slot_machine_running", true);

        StartCoroutine(RunSlots(finalRow));
    }

    /// <summary>
    /// Fills the middle cells of one reel. The loop skips both the first image and the last one,
    /// which RunSlots sets to the prize. For each cell, a roll from 0 to 9 above 2 (7 chances in
    /// 10) shows a random locked car or level. Otherwise, or when nothing is locked, the cell shows
    /// either the 75-coin thumbnail or an upgrade-point thumbnail for a random owned car.
    /// </summary>
    void SetRandomSpritesToSlot(Image[] images, List<SlotEntry> lockedContent)
    {
        Utils.SerializableSet<int> openCars = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
        int[] openCarsArray = new int[openCars.Count];
        openCars.CopyTo(openCarsArray);
        //images[0] is the animator, skipping that one
        for (int i = 1; i < images.Length - 1; i++)
        {
            int newRandom = UnityEngine.Random.Range(0, 10);

            if(newRandom > 2)
            {
                if (lockedContent.Count > 0)
                {
                    SlotEntry se = lockedContent[UnityEngine.Random.Range(0, lockedContent.Count)];
                    SetSprite(se.prizeType, se.id, images[i]);
                }
                else
                {
                    int newX = UnityEngine.Random.Range(0, 2);
                    if (newX == 0)
                    {
                        images[i].sprite = GetThumbSprite(Prize.Coins250, 0);
                    }
                    else
                    {
                        // Indexing with openCarIds.Count is safe here because openCarsArray was
                        // sized from that same count just above.
                        images[i].sprite = GetThumbSprite(Prize.UpgradePoint3, openCarsArray[UnityEngine.Random.Range(0, SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count)]);
                    }
                    images[i].SetNativeSize();
                }
            }
            else
            {
                int newX = UnityEngine.Random.Range(0, 2);
                if (newX == 0)
                {
                    images[i].sprite = GetThumbSprite(Prize.Coins250, 0);
                }
                else
                {
                    images[i].sprite = GetThumbSprite(Prize.UpgradePoint2, openCarsArray[UnityEngine.Random.Range(0, SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count)]);
                }
                images[i].SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Every case does the same thing: it loads the thumbnail for the given type and id and resizes
    /// the image to the sprite's native size. A value outside the enum leaves the image as it was.
    /// </summary>
    void SetSprite(Prize prize, int prizeID, Image image)
    {
        switch (prize)
        {
            case Prize.Car:
                image.sprite = GetThumbSprite(Prize.Car, prizeID);
                image.SetNativeSize();
                break;
            case Prize.Level:
                image.sprite = GetThumbSprite(Prize.Level, prizeID);
                image.SetNativeSize();
                break;
            case Prize.UpgradePoint1:
                image.sprite = GetThumbSprite(Prize.UpgradePoint1, prizeID);
                image.SetNativeSize();
                break;
            case Prize.UpgradePoint2:
                image.sprite = GetThumbSprite(Prize.UpgradePoint2, prizeID);
                image.SetNativeSize();
                break;
            case Prize.UpgradePoint3:
                image.sprite = GetThumbSprite(Prize.UpgradePoint3, prizeID);
                image.SetNativeSize();
                break;
            case Prize.UpgradePoint10:
                image.sprite = GetThumbSprite(Prize.UpgradePoint10, prizeID);
                image.SetNativeSize();
                break;
            case Prize.Coins125:
                image.sprite = GetThumbSprite(Prize.Coins125, prizeID);
                image.SetNativeSize();
                break;
            case Prize.Coins250:
                image.sprite = GetThumbSprite(Prize.Coins250, prizeID);
                image.SetNativeSize();
                break;
        }
    }

    /// <summary>
    /// Returns a localization key rather than display text: the car's localizationKey or the
    /// arena's nameKey matching the id. Any other type, or an id with no match, gives an empty
    /// string, and the caller passes the result to LocalizationManager.GetString.
    /// </summary>
    public static string GetPrizeName(Prize prizeType, int id)
    {
        string prizeName = string.Empty;
        switch (prizeType)
        {
            case Prize.Car:
                foreach (CarBehavior car in StaticDataObjects.Cars)
                {
                    if (car.id == id)
                    {
                        prizeName = car.localizationKey;
                        break;
                    }
                }
                break;
            case Prize.Level:
                foreach (Arena arena in StaticDataObjects.Levels)
                {
                    if (arena.id == id)
                    {
                        prizeName = arena.nameKey;
                        break;
                    }
                }
                break;
        }
        return prizeName;
    }

    /// <summary>
    /// Starts the reels one after another. After each trigger it waits for the end of the frame,
    /// then puts the prize sprite in that reel's last child. slotAnimDelay is read at each wait, so
    /// a speed-up press during the spin shortens the remaining gaps.
    /// </summary>
    IEnumerator RunSlots(SlotEntry[] finalRow)
    {
        GameObject slot1GO = slot1Anim.gameObject;
        slot1Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();

        SetSprite(finalRow[0].prizeType, finalRow[0].id, slot1GO.transform.GetChild(slot1GO.transform.childCount - 1).GetComponent<Image>());
        yield return new WaitForSeconds(slotAnimDelay);

        GameObject slot2GO = slot2Anim.gameObject;
        slot2Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();
        SetSprite(finalRow[1].prizeType, finalRow[1].id, slot2GO.transform.GetChild(slot2GO.transform.childCount - 1).GetComponent<Image>());
        yield return new WaitForSeconds(slotAnimDelay);

        GameObject slot3GO = slot3Anim.gameObject;
        slot3Anim.SetTrigger(_runSlotParam);
        yield return new WaitForEndOfFrame();
        SetSprite(finalRow[2].prizeType, finalRow[2].id, slot3GO.transform.GetChild(slot3GO.transform.childCount - 1).GetComponent<Image>());

        yield return new WaitForSeconds(slotAnimDelay);

        // Once the last reel leaves its spin state, the prize is also written to each reel's first
        // child, so the resting reel shows the prize at both ends.
        while (slot3Anim.GetCurrentAnimatorStateInfo(0).IsName("CasinoSlotAnimation"))
        {
            yield return new WaitForEndOfFrame();
        }

        SetSprite(finalRow[0].prizeType, finalRow[0].id, slot1GO.transform.GetChild(0).GetComponent<Image>());
        SetSprite(finalRow[1].prizeType, finalRow[1].id, slot2GO.transform.GetChild(0).GetComponent<Image>());
        SetSprite(finalRow[2].prizeType, finalRow[2].id, slot3GO.transform.GetChild(0).GetComponent<Image>());


        // Chooses the popup text from the shared prize type. Coins use "x_coins" with _cashAmount,
        // and upgrade points use "x_upgrade_points" with the count. Cars and levels use their
        // localized name and pass true for isCarOrLevel. _isSlotAnimRunning is cleared in each
        // branch, which lets the next click spin again.
        if((finalRow[0].prizeType == Prize.Coins125 && finalRow[1].prizeType == Prize.Coins125 && finalRow[2].prizeType == Prize.Coins125) ||
            (finalRow[0].prizeType == Prize.Coins250 && finalRow[1].prizeType == Prize.Coins250 && finalRow[2].prizeType == Prize.Coins250))
        {
            ShowWinPopUp(_lman.GetFormattedString("x_coins", _cashAmount.ToString()), 
                GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(2, 2), false);
            _isSlotAnimRunning = false;
            
        }
        else if ((finalRow[0].prizeType == Prize.UpgradePoint1 && finalRow[1].prizeType == Prize.UpgradePoint1 && finalRow[2].prizeType == Prize.UpgradePoint1) ||
                (finalRow[0].prizeType == Prize.UpgradePoint2 && finalRow[1].prizeType == Prize.UpgradePoint2 && finalRow[2].prizeType == Prize.UpgradePoint2) ||
                (finalRow[0].prizeType == Prize.UpgradePoint3 && finalRow[1].prizeType == Prize.UpgradePoint3 && finalRow[2].prizeType == Prize.UpgradePoint3) ||
                (finalRow[0].prizeType == Prize.UpgradePoint10 && finalRow[1].prizeType == Prize.UpgradePoint10 && finalRow[2].prizeType == Prize.UpgradePoint10))
        {
            // Converts the upgrade prize type back into its point count for the text. For example,
            // UpgradePoint10 gives "10".
            int up = 0;
           
            if(finalRow[0].prizeType == Prize.UpgradePoint1)
                up = 1;
            if (finalRow[0].prizeType == Prize.UpgradePoint2)
                up = 2;
            if (finalRow[0].prizeType == Prize.UpgradePoint3)
                up = 3;
            if (finalRow[0].prizeType == Prize.UpgradePoint10)
                up = 10;
            string[] tempsT = new string[1] { up.ToString() };
            ShowWinPopUp(_lman.GetFormattedString("x_upgrade_points", tempsT), 
                GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(2, 2), false);
            _isSlotAnimRunning = false;
            
        }
        else if (finalRow[0].prizeType == finalRow[1].prizeType && finalRow[0].prizeType == finalRow[2].prizeType)
        {
            if (finalRow[0].prizeType == Prize.Level)
            {
                ShowWinPopUp(_lman.GetString(GetPrizeName(finalRow[0].prizeType, finalRow[0].id)), 
                    GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(2, 2), true);
                _isSlotAnimRunning = false;
            }
            else
            {
                ShowWinPopUp(_lman.GetString(GetPrizeName(finalRow[0].prizeType, finalRow[0].id)), 
                    GetThumbSprite(finalRow[0].prizeType, finalRow[0].id), new Vector2(2, 2), true);
                _isSlotAnimRunning = false;
            }

            int totalContentAmount = _gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count - _gman.starterCarCount +
                _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count - _gman.starterHelmetCount +
                _gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count - _gman.starterLevelCount;
            int lockedContentAmount = _gman.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count +
                _gman.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count +
                _gman.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count;
            float mehhgs = 1f - (lockedContentAmount / totalContentAmount);
            AnalyticsController.Event("Slot Machine Prize Won", new string[] { "Menu" }, null);

        }
        else
        {
            //player did not win
            _isSlotAnimRunning = false;
        }

        // Waits until the middle reel also stops before releasing the popup. It then refreshes the
        // coin label and hands any pending coin amount to GameManager.AddCoins, clearing it so it
        // is used once.
        while (slot2Anim.GetCurrentAnimatorStateInfo(0).IsName("CasinoSlotAnimation"))
        {
            yield return new WaitForEndOfFrame();
        }
        showPopUp = true;
        UpdateInfoScreen();
        if (addCoinAnimation > 0)
        {
            _gman.AddCoins(addCoinAnimation);
            addCoinAnimation = 0;
        }
    }

    /// <summary>
    /// Lottery calls this when a spin starts. The null check covers screens that have no parent
    /// MenuHandler and therefore no sidebar.
    /// </summary>
    public void DisableSideBarButtons()
    {
        if (_sideBar != null)
        {
            _sideBar.ToggleSidebarInteractiveState(false);
        }
    }

    public void EnableSideBarButtons()
    {
        if (_sideBar != null)
        {
            _sideBar.ToggleSidebarInteractiveState(true);
        }
    }

    /// <summary>
    /// Sets interactability on every Button under this object. GetComponentsInChildren without
    /// arguments skips inactive objects, so buttons that are hidden at the time keep their state.
    /// </summary>
    public void MakeButtonsInteractable(bool isInteractable)
    {
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (Button tempButton in buttons)
        {
            tempButton.interactable = isInteractable;
        }
    }
}
