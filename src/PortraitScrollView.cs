/*
 * Lists the selectable characters as portrait cards in a scroll view, with open characters first,
 * and lets the player buy a locked one with coins. CreateList filters and sorts
 * StaticDataObjects.Cars once into _cars, whose order is the item index used by ObjectAtIndex and
 * the buy flow. Selecting a card sets the active character and shows either the upgrade panel or a
 * direct-buy button. The buy button drives a confirm popup, or an out-of-coins popup when coins
 * are short. After a purchase, Refresh unlocks the cached cards and the view scrolls to the bought
 * character.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class PortraitScrollView : ScrollViewBehavior,ScrollViewBehavior.Listener {
	
	public GameObject scrollViewItemPrefab;
	public Text characterName;
	public GameObject DirectBuy;
	public GameObject highlightImageObj;
	
	public int playerIndex = 1;
	
	private const bool HIDE_ACHIEVEMENT_CARS = false;

	private MenuHandler _menuhandler;
	private bool _unlockedItemSelected = true;
	/// <summary>
	/// Display order of the characters; an item index is a position in this list.
	/// </summary>
	private List<CarBehavior> _cars = new List<CarBehavior>();
	/// <summary>
	/// Cards keyed by item index, created lazily and kept for the life of the view.
	/// </summary>
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();

	public bool UnlockedItemSelected {
		get { return _unlockedItemSelected; }
		private set { _unlockedItemSelected = value; }
	}

	public override void CreateList()
	{
		if(_menuhandler == null)
		{
			_menuhandler = FindObjectOfType<MenuHandler>();
		}

		GameManager gman = SingletonBase<GameManager>.Instance;

		// Characters with UnlockedBy.None are never listed.
		foreach(CarBehavior car in StaticDataObjects.Cars)
		{
			if(car.unlockedBy == Utils.UnlockedBy.None)
				continue;
			
			_cars.Add(car);
		}

		// Example: open cars 5 (theme 2) and 3 (theme 1) and locked car 1 (theme 0) sort as 3, 5,
		// 1. Open state decides first, then theme, then id.
		_cars.Sort((CarBehavior x, CarBehavior y) => {

			// cars that are in the open cars list in the player data are on top.
			// then order by theme and id.

			bool xIsOpen = gman.PlayerData.openCarIds.Contains(x.id);
			bool yIsOpen = gman.PlayerData.openCarIds.Contains(y.id);

			if(xIsOpen && !yIsOpen)
				return -1;
			
			if(!xIsOpen && yIsOpen)
				return 1;

			int theme1 = (int)x.theme;
			int theme2 = (int)y.theme;

			if(theme1 != theme2)
				return theme1 - theme2;

			return x.id.CompareTo(y.id);
		});

		itemCount = _cars.Count;
		listener = this;
		// Starts at the first card, which is an open character whenever any is open.
		CurrentItem = 0;
	}

	public override GameObject ObjectAtIndex (int index, bool loadIfNotInCache = true)
	{
		GameObject item;
		try {
			item = _itemCache[index];
            CarSelectionScrollViewItem csi = item.GetComponent<CarSelectionScrollViewItem>();
            // A cached card built while locked may belong to a character opened since. This hides
            // its info button and clears its tint, but leaves isLocked as it is.
            if (csi.isLocked && SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(csi.objectId)) {
                csi.infobuttonObj.SetActive(false);
                csi.imageObj.GetComponent<Image>().color = Color.white;
            }
		} catch (KeyNotFoundException) {
			item = null;
		}
		
		if (item == null && loadIfNotInCache) {
            // The cache key is the index into the sorted _cars list.
            item = CreateCarScrollViewItem(playerIndex == 1, _cars[index]);
            _itemCache[index] = item;
        }
		
		return item;
	}
	
	public override void ObjectHidden (GameObject item)
	{ }
	
	GameObject CreateCarScrollViewItem(bool isBlue, CarBehavior car)
	{
		string portraitName = string.Empty;
		List<Sprite> portraits = new List<Sprite>();
		bool isSpecialSkin = false;
		
		portraitName = SingletonBase<LocalizationManager>.Instance.GetString(car.localizationKey);

		// Only the blue portrait is loaded, whatever the isBlue flag.
		portraits.Add(Resources.Load<Sprite>("Character Portraits/character_portrait_" + car.id + "_blue"));
		
		// isSpecialSkin is always false here, so the card gets no button.
		return CreateScrollViewItem(portraitName, portraits.ToArray(), isSpecialSkin, car == null ? 0 : car.id, isBlue);
	}
	
	GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue) {
		GameObject item = Instantiate(scrollViewItemPrefab);
		CarSelectionScrollViewItem scrollViewItem = item.GetComponent<CarSelectionScrollViewItem>();
		// The card is locked when it has a nonzero id that is not among the player's open cars.
		// With one sprite, the multi-sprite flag is false.
		scrollViewItem.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, objectId != 0 && !SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(objectId), Utils.ItemType.Car, isBlue, -1);
		scrollViewItem.objectId = objectId;
		scrollViewItem.nameObj.SetActive(false);
		return item;
	}
	
	public void ItemSelected (GameObject item, ScrollViewBehavior sender)
	{
		CarSelectionScrollViewItem sItem = item.GetComponent<CarSelectionScrollViewItem>();

		// Locked cards replace this name with the localized "locked" text below.
		characterName.text = sItem.name;
		
		if(sItem.isLocked) {	
			_menuhandler.GetMenu(Utils.Menus.CharacterUpgrade).GetComponent<CharacterUpgradeMenu>().CharacterData.GetComponent<ShowHideUpgrade>().Hide();
			
			bool canbebought = true;
			DirectBuy.GetComponent<EmergeButtonScript>().Show();
			characterName.text = SingletonBase<LocalizationManager>.Instance.GetString("locked");
			// Characters without an entry in the price table show a placeholder and cannot be
			// bought.
			if (DriveAheadStoreAssets.CHARACTERPRIZES.ContainsKey(sItem.objectId))
			{
				DirectBuy.GetComponentInChildren<Text>().text = DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString();
			}
			else
			{
				DirectBuy.GetComponentInChildren<Text>().text = "No Price Found";
				canbebought = false;
			}
			// Clearing first leaves only the buy action for the selected card, since the same
			// button serves every card.
			DirectBuy.GetComponent<Button>().onClick.RemoveAllListeners();
			DirectBuy.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (canbebought)
				{
					// Touch stays off while a popup is open. Each popup's buttons turn it back on,
					// except the confirm button, which keeps it off until the follow-up check
					// button closes the popup.
					touchEnabled = false;
					CancelAllTouches();
					
					Popup pop = _menuhandler.GetPopup(Utils.Popups.DirectBuy);
					// The price is checked here on click, against the player's coins at that
					// moment.
					if (SingletonBase<GameManager>.Instance.PlayerData.coins >= DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId])
					{
						pop.Init(SingletonBase<LocalizationManager>.Instance.GetFormattedString("use_x_coins_to_buy_y",
						                                                                        DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString(), sItem.name), string.Empty,
						         DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString(), sItem.name, string.Empty, sItem.imageObj.GetComponent<Image>().sprite, new Vector2(), () => {
							touchEnabled = true;
							pop.Hide();						
						},
		                         () => {
							bool bought = SingletonBase<GameManager>.Instance.BuyCharacter(sItem.objectId);
							if (bought)
							{
								// The list order does not change, but cached cards are unlocked
								// and CurrentItem is reset to 0, so the loop below finds the
								// bought character's index. If it is not found, the index ends at
								// ItemCount.
								Refresh(); //reload the collection
								//find the bought character and move to it
								int currentShown = 0;
								for (int i = 0; i < ItemCount; i++)
								{
									GameObject item1 = ObjectAtIndex(i, true);
									CarSelectionScrollViewItem sItem1 = item1.GetComponent<CarSelectionScrollViewItem>();
									if (sItem1.objectId == sItem.objectId)
									{
										break;
									}
									currentShown++;
								}
								GoToItem(currentShown, true);
							}

							// The same popup is reused as the success screen, with a check button
							// that closes it and turns touch back on.
							pop.titleObj.GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString("new_character");
							pop.SetButtonImage(pop.button2Obj, SingletonBase<AssetManager>.Instance.GetSprite("CheckButtonSmallUp"),
							                   SingletonBase<AssetManager>.Instance.GetSprite("CheckButtonSmallDown"));
							pop.button2Obj.transform.GetChild(0).gameObject.SetActive(false);
							pop.button2Obj.transform.GetChild(1).gameObject.SetActive(false);
							pop.button2Obj.GetComponent<Button>().onClick.RemoveAllListeners();
							pop.GetComponent<Animator>().SetTrigger("Show");
							pop.uiParticleEffect.SetActive(true);
							pop.button2Obj.GetComponent<Button>().onClick.AddListener(() =>
							{
								pop.Hide();
								touchEnabled = true;
							});
						}, -1);
						_menuhandler.ShowPopup(pop);
					}
					else
					{
						pop = _menuhandler.GetPopup(Utils.Popups.OutOfCoins);
						pop.Init(SingletonBase<LocalizationManager>.Instance.GetString("not_enough_coins"),
						         SingletonBase<LocalizationManager>.Instance.GetString("get_more_coins_to_buy_new_content"), string.Empty, string.Empty, string.Empty, null, new Vector2(), () => {
							touchEnabled = true;
							pop.Hide();
						},
		                         () => {
							touchEnabled = true;
							pop.Hide();
							// The second button of the out-of-coins popup leads to the in-app
							// shop.
							_menuhandler.TransitionToNextScreen(Utils.Menus.IAPShop);
						}, -1);
						_menuhandler.ShowPopup(pop);
					}
				}
			});
		} else {
            _menuhandler.GetMenu(Utils.Menus.CharacterUpgrade).GetComponent<CharacterUpgradeMenu>().CharacterData.GetComponent<ShowHideUpgrade>().Show();
			DirectBuy.GetComponent<EmergeButtonScript>().Hide();
		}
		
		// The active character is set even when the selected card is locked.
		SingletonBase<GameManager>.Instance.activeCharacter = sItem.objectId;
		SingletonBase<AudioManager>.Instance.FXPlayOneShot("char_swap", 0.4f, 1f, 0, true);
	}

	void OnEnable() {
	}

	public override void ScrollUpdate () {
		base.ScrollUpdate();
	}

	void Highlight()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.SetActive(true);
		}
	}

	void ResetAnimation()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
		}
	}

	void UnHighlight()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the base Refresh. It returns to the first card and marks cached cards whose characters
	/// are now open as unlocked, restoring their name text.
	/// </summary>
	public new void Refresh()
	{
		base.Refresh();
		CurrentItem = 0;

		//Update tags.
		foreach(GameObject go in _itemCache.Values)
		{
			if(go.GetComponent<CarSelectionScrollViewItem>().isLocked && 
			   SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(go.GetComponent<CarSelectionScrollViewItem>().objectId)) {
				go.GetComponent<CarSelectionScrollViewItem>().isLocked = false;
				go.GetComponent<CarSelectionScrollViewItem>().nameObj.GetComponent<Text>().text = go.GetComponent<CarSelectionScrollViewItem>().name;
			}
		}
	}
}
