/*
 * Runs one player's car picker with the same layout as the arena list: index 0 is "random", and
 * items are built when asked and cached by index. When playerIndex is 1 the picker uses blue
 * sprites and thumbnails, the p1 portrait and p1Car; any other value uses red, p2Portrait and
 * p2Car. ItemSelected updates the match settings, portrait and caption. For a locked car it wires
 * a buy button priced from CHARACTERPRIZES. A successful purchase refreshes this view and calls
 * UnlockCar on the other player's view. OnEnable re-selects the current item so those outputs
 * match what is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class CarScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener
{
	public GameObject scrollViewItemPrefab;

	public GameObject p1Portrait;
	public GameObject p2Portrait;
	
	public GameObject highlightImageObj;

	private List<CarBehavior> _cars = new List<CarBehavior>();
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	
	private bool _unlockedItemSelected = true;

	private const bool HIDE_ACHIEVEMENT_CARS = false;

	private MenuHandler _menuhandler;
	private CarSelectionMenu _menu;

	/// <summary>
	/// 1 selects the blue side and player 1; any other value selects red and player 2.
	/// </summary>
	public int playerIndex = 1;

	public bool UnlockedItemSelected {
		get { return _unlockedItemSelected; }
		private set { _unlockedItemSelected = value; }
	}

	public override void CreateList ()
	{
		if (_menuhandler == null) _menuhandler = FindObjectOfType<MenuHandler>();
		
		// Requires the MenuHandler found on the line before.
		_menu = _menuhandler.GetMenu(Utils.Menus.CarSelection).GetComponent<CarSelectionMenu>();

		_cars.Clear();
		
		GameManager gman = GameManager.Instance;
		
		foreach(CarBehavior car in StaticDataObjects.Cars) {
			if (car.unlockedBy == Utils.UnlockedBy.None) continue;
			
			_cars.Add(car);
		}

		// Open cars come first, then themes in ascending order, then ids in ascending order.
		_cars.Sort(delegate(CarBehavior x, CarBehavior y) {
            //If unlocked
            var xUnlocked = gman.PlayerData.openCarIds.Contains(x.id);
			var yUnlocked = gman.PlayerData.openCarIds.Contains(y.id);
			if(xUnlocked && !yUnlocked) return -1;
			if(!xUnlocked && yUnlocked) return 1;
					
			int compareTheme = x.theme.CompareTo(y.theme);
			if (compareTheme != 0) return compareTheme;
			return x.id.CompareTo(y.id);
		});

		// The extra slot is the random entry at index 0.
		itemCount = _cars.Count + 1;
		listener = this;

		CurrentItem = 0;
	}

	/// <summary>
	/// Loads the id 0 red portrait, the one the random entry uses, and removes any black locked
	/// tint.
	/// </summary>
	public void SetDefaultP2Portrait() {
		Image portraitImage = p2Portrait.GetComponent<Image>();
		Sprite portraitSprite = Resources.Load<Sprite>("Character Portraits/character_portrait_"+0+"_red");
		portraitImage.sprite = portraitSprite;
		portraitImage.color = Color.white;
	}

	/// <summary>
	/// Same cache rules as the arena list. An item that was locked but is now open is patched in
	/// place, and a cache miss builds an item only when loadIfNotInCache is true.
	/// </summary>
	public override GameObject ObjectAtIndex (int index, bool loadIfNotInCache)
	{
		GameObject obj = null;
		
		try
		{
			obj = _itemCache[index];
			
			CarSelectionScrollViewItem obj2 = obj.GetComponent<CarSelectionScrollViewItem>();

			if(obj2.isLocked && GameManager.Instance.PlayerData.openCarIds.Contains(obj2.objectId))
			{
				obj2.infobuttonObj.SetActive(false); 
				
				obj2.nameObj.SetActive(true);
				obj2.imageObj.GetComponent<Image>().color = Color.white;
			}
		}
		catch (KeyNotFoundException)
		{
			obj = null;
		}
		
		if (obj == null && loadIfNotInCache) {
			// Player 1 builds blue items; every other index builds red.
			obj = CreateCarScrollViewItem(playerIndex == 1, index == 0 ? null : _cars[index-1]);
			_itemCache[index] = obj;
		}
		
		return obj;
	}

	public override void ObjectHidden (GameObject item)
	{
	}
	
	/// <summary>
	/// The random entry gathers a built sprite for each open car in StaticDataObjects.Cars order,
	/// not the sorted _cars. A car named "x" on the blue side maps to "x_blue_built".
	/// </summary>
	private GameObject CreateCarScrollViewItem (bool isBlue, CarBehavior car)
	{
        StringBuilder imageNameBuilder = new StringBuilder();
        string itemName = string.Empty;
        var images = new List<Sprite>();
        bool hasButton = false;

        if (car == null) {
			string teamColour = "_blue_built";
			if (isBlue == false) {
				teamColour = "_red_built";
			}
			for (int i = 0; i < StaticDataObjects.Cars.Length; i++) {
				if (GameManager.Instance.PlayerData.openCarIds.Contains(StaticDataObjects.Cars[i].id))
					images.Add(AssetManager.Instance.GetSprite(StaticDataObjects.Cars[i].nameKey + teamColour, false));
			}
			itemName = LocalizationManager.Instance.GetString("random");
		} else {
			imageNameBuilder.Append(car.nameKey);
			itemName = LocalizationManager.Instance.GetString(car.localizationKey);
			if (isBlue == true)
				imageNameBuilder.Append("_blue_built");
			else
				imageNameBuilder.Append("_red_built");
			Sprite sprite = AssetManager.Instance.GetSprite(imageNameBuilder.ToString(),false);
			images.Add(sprite);

			// The buy-info button is only for locked cars that are unlocked by achievement.
			if (!GameManager.Instance.PlayerData.openCarIds.Contains(car.id) && car.unlockedBy == Utils.UnlockedBy.Achievement) {
				hasButton = true;
			}

            // Car id 90 never shows the button, whatever its unlock state.
            if(car.id==90)
            {
                hasButton = false;
            }
		}

		return CreateScrollViewItem(itemName, images.ToArray(), hasButton, car == null ? 0 : car.id, isBlue);
	}
	
	/// <summary>
	/// Real cars get a thumbnail parented to the item, drawn locked when the id is not open. Its z
	/// position is set to 0 and its scale to 1 so it sits flat in the item. For nonzero ids the
	/// item's own Image is then disabled, so only the thumbnail shows; the random entry keeps its
	/// sprites.
	/// </summary>
	private GameObject CreateScrollViewItem (string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue)
	{
		GameObject go = Instantiate(scrollViewItemPrefab) as GameObject;
		if (objectId > 0) {
			GameObject car = GameManager.Instance.GetThumbnail(objectId,isBlue,-1,null, !GameManager.Instance.PlayerData.openCarIds.Contains(objectId));
			car.transform.parent = go.transform;
			Vector3 carPos = car.transform.localPosition;
			carPos.z = 0;
			car.transform.localPosition = carPos;
			car.transform.localScale = new Vector3(1,1,1);
		}

		CarSelectionScrollViewItem sItem = go.GetComponent<CarSelectionScrollViewItem>();
		sItem.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, objectId != 0 && !GameManager.Instance.PlayerData.openCarIds.Contains(objectId), Utils.ItemType.Car, isBlue, objectId);
		sItem.objectId = objectId;

        if(objectId != 0)
            sItem.imageObj.GetComponent<Image>().enabled = false;

        return go;
	}
	
	public void ItemSelected(GameObject item, ScrollViewBehavior sender)
	{
		CarSelectionScrollViewItem sItem = item.GetComponent<CarSelectionScrollViewItem>();
		
		// Lets a selection arriving before CreateList has run, such as from OnEnable, still find
		// the handler and menu.
		if (_menuhandler == null) {
			_menuhandler = FindObjectOfType<MenuHandler>();
			_menu = _menuhandler.GetMenu(Utils.Menus.CarSelection).GetComponent<CarSelectionMenu>();
		}

			if(playerIndex == 1)
			{
                GameManager.Instance.matchSettings.p1Car = sItem.objectId;

				Image portraitImage = p1Portrait.GetComponent<Image>();
				// The portrait is loaded by id and color, so the random entry uses id 0. A locked
				// real car is shown as a black silhouette.
				Sprite portraitSprite = Resources.Load<Sprite>("Character Portraits/character_portrait_"+sItem.objectId+"_blue"); 
				portraitImage.sprite = portraitSprite;
				if(sItem.isLocked && sItem.objectId != 0) {
					portraitImage.color = Color.black;
				} else {
					portraitImage.color = Color.white;
				}
			}
			else
			{
                GameManager.Instance.matchSettings.p2Car = sItem.objectId;

                Image portraitImage = p2Portrait.GetComponent<Image>();
				Sprite portraitSprite = Resources.Load<Sprite>("Character Portraits/character_portrait_"+sItem.objectId+"_red");
				portraitImage.sprite = portraitSprite; 
				if(sItem.isLocked && sItem.objectId != 0) {
					portraitImage.color = Color.black;
				} else {
					portraitImage.color = Color.white;
				}
			}
		
		// Id 0 (random) always counts as unlocked.
		UnlockedItemSelected = sItem.objectId == 0 || GameManager.Instance.PlayerData.openCarIds.Contains(sItem.objectId);
		currentItemName.text = sItem.name;
		
		if (UnlockedItemSelected) {
			currentItemName.transform.GetChild(0).GetComponent<EmergeButtonScript>().Hide();
				// Capitalization is applied only here, since the locked branch clears the caption.
				string ciText  = currentItemName.text;
				 
				string firstLetter  = ciText.Substring(0, 1);
				firstLetter  = firstLetter.ToUpperInvariant();
				 
				ciText = ciText.Remove(0, 1);
				currentItemName.text = firstLetter + ciText;
		} else {
            // Captured by the click handler. If CHARACTERPRIZES has no entry, the button shows "No
            // Price Found" and clicks do nothing.
            bool canbebought = true;
			currentItemName.transform.GetChild(0).GetComponent<EmergeButtonScript>().Show();
			currentItemName.text = string.Empty;
            if (DriveAheadStoreAssets.CHARACTERPRIZES.ContainsKey(sItem.objectId))
            {
                currentItemName.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString();
                
            }
            else
            {
                currentItemName.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "No Price Found";
                canbebought = false;
            }
            
            // Replacing the listeners leaves a single handler tied to the current car.
            currentItemName.transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
			currentItemName.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate() {
                    if (canbebought == true) {
                        // Scrolling is frozen until a popup button handler sets touchEnabled back
                        // to true.
                        touchEnabled = false;
                        CancelAllTouches();
                        Popup pop = _menuhandler.GetPopup(Utils.Popups.DirectBuy);
                        // Coins equal to the price are enough to open the buy popup.
                        if (GameManager.Instance.PlayerData.coins >= DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId]) {
                            pop.Init(LocalizationManager.Instance.GetFormattedString("use_x_coins_to_buy_y", DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString(), sItem.name), string.Empty, DriveAheadStoreAssets.CHARACTERPRIZES[sItem.objectId].ToString(), sItem.name, string.Empty, sItem.imageObj.GetComponent<Image>().sprite, default(Vector2), delegate() {
                                touchEnabled = true;
                                pop.Hide();
                            }, delegate () {
                                bool success = GameManager.Instance.BuyCharacter(sItem.objectId);

                                if (success) {
                                    // Unlock in UI
                                    _unlockedItemSelected = true;
                                    sItem.isLocked = false;
                                    // Refresh destroys and rebuilds all items. The loop then finds
                                    // the bought car's new sorted index for GoToItem, and index
                                    // ends at ItemCount if nothing matches.
                                    Refresh();

                                    var index = 0;

                                    for (int i = 0; i < this.ItemCount; i++) {
                                        GameObject gO = this.ObjectAtIndex(i, true);
                                        CarSelectionScrollViewItem item2 = gO.GetComponent<CarSelectionScrollViewItem>();

                                        if (item2.objectId == sItem.objectId) {
                                            break;
                                        }

                                        index++;
                                    }

                                    GoToItem(index, true);
                                }

                                // After the buy attempt the popup becomes a confirmation whose
                                // second button only hides it and restores touch.
                                pop.titleObj.GetComponent<Text>().text = LocalizationManager.Instance.GetString("new_character");

                                pop.SetButtonImage(pop.button2Obj, AssetManager.Instance.GetSprite("CheckButtonSmallUp", false), AssetManager.Instance.GetSprite("CheckButtonSmallDown", false));
                                pop.button2Obj.transform.GetChild(0).gameObject.SetActive(false);
                                pop.button2Obj.transform.GetChild(1).gameObject.SetActive(false);
                                pop.button2Obj.GetComponent<Button>().onClick.RemoveAllListeners();
                                pop.GetComponent<Animator>().SetTrigger("Show");
                                pop.uiParticleEffect.SetActive(true);
                                pop.button2Obj.GetComponent<Button>().onClick.AddListener(delegate () {
                                    pop.Hide();
                                    touchEnabled = true;
                                });

                                // Unlock in screen
                                if (playerIndex == 1) {
                                    
                                    // The blue view updates the red one and the red view updates
                                    // the blue one, so both players' lists reflect the purchase.
                                    _menuhandler.GetCurrentMenu().GetComponent<CarSelectionMenu>().scrollViewCarsRed.GetComponent<CarScrollView>().UnlockCar(sItem.objectId);
                                } else {
                                    _menuhandler.GetCurrentMenu().GetComponent<CarSelectionMenu>().scrollViewCarsBlue.GetComponent<CarScrollView>().UnlockCar(sItem.objectId);
                                }

                            }, -1);
                            _menuhandler.ShowPopup(pop);
                        } else {
                            // The pop variable is reused; its second button opens the IAP shop.
                            pop = _menuhandler.GetPopup(Utils.Popups.OutOfCoins);

                            pop.Init(LocalizationManager.Instance.GetString("not_enough_coins"), LocalizationManager.Instance.GetString("get_more_coins_to_buy_new_content"), string.Empty, string.Empty, string.Empty, null, default(Vector2), delegate () {
                                touchEnabled = true;
                                pop.Hide();
                            }, delegate () {
                                touchEnabled = true;
                                pop.Hide();
                                _menuhandler.TransitionToNextScreen(Utils.Menus.IAPShop);
                            }, -1f);
                            _menuhandler.ShowPopup(pop);
                        }
                    }
            });
		}

		SingletonBase<AudioManager>.Instance.FXPlayOneShot("char_swap", 0.4f, 1, 0, true);
	}
	
	/// <summary>
	/// Each activation re-selects CurrentItem, building it if needed, so the portrait, match
	/// settings and caption follow it.
	/// </summary>
	private void OnEnable()
	{
			ItemSelected(ObjectAtIndex(CurrentItem,true), this);
	}
	
	public override void ScrollUpdate()
	{
		base.ScrollUpdate ();
	}
	
	#region Animation events
	private void Highlight()
	{
		if (highlightImageObj != null)
		{
			highlightImageObj.SetActive(true);
		}
	}
	
	private void ResetAnimation()
	{	if (highlightImageObj != null)
		{
			highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
		}
	}
	
	private void UnHighlight()
	{
		if (highlightImageObj != null)
		{
        		highlightImageObj.SetActive(false);
		}
	}
	#endregion
	
	/// <summary>
	/// Resets the selection to 0 and copies the cached items into an array before clearing the
	/// cache. It then destroys each one and rebuilds the list, and items are recreated later
	/// through ObjectAtIndex.
	/// </summary>
	public new void Refresh ()
	{
		base.Refresh();
		
		CurrentItem = 0;
		
		GameObject[] allItems = new GameObject[_itemCache.Count];
		
		int i = 0;
		foreach(GameObject go in _itemCache.Values) {
			allItems[i] = go;
			i++;
		}
		
		_itemCache.Clear();
		
		for (int j = allItems.Length-1; j >= 0; j--) {
			Destroy (allItems[j]);
		}
		
		allItems = null;
		
		CreateList();
	}

	/// <summary>
	/// The id is not used. A full Refresh rebuilds every item, so lock states are read fresh from
	/// openCarIds.
	/// </summary>
	public void UnlockCar (int id)
	{
		Refresh();
	}
}
