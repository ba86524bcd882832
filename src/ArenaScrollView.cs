/*
 * Runs the arena picker. CreateList takes each level in StaticDataObjects.Levels whose unlockedBy
 * is not None and sorts them. Index 0 is kept for a "random" entry, so item i shows _arenas[i-1].
 * ObjectAtIndex builds list items only when asked and keeps them in _itemCache by index.
 * ItemSelected, which CreateList registers as the listener, writes the level id into the match
 * settings and updates the caption and theme icon. For a locked arena it wires a buy button that
 * opens either a purchase popup or an out-of-coins popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ArenaScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener
{
	/// <summary>
	/// Shows the theme of the current selection; only UpdateIcon drives it.
	/// </summary>
	public SportThemeIconScript themeIconScript;

	public GameObject scrollViewItemPrefab;
	public GameObject highlightImageObj;

	private List<Arena> _arenas = new List<Arena>();
	/// <summary>
	/// Keyed by scroll index, not arena id, with index 0 for the random entry. The keys only match
	/// _arenas while its sort order holds, which is why Refresh clears the cache before rebuilding.
	/// </summary>
	private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	private Utils.GameMode _selectedGameMode;
    public GameObject themeSelector;

    private bool _unlockedItemSelected = true;

	private const bool HIDE_ACHIEVEMENT_LEVELS = false;
    private MenuHandler _menuhandler;
    /// <summary>
    /// 0 means no theme was chosen for a random arena. OnClickTheme steps it through -2 to -6 and
    /// writes it into matchSettings.level. CreateList and ItemSelected set it back to 0.
    /// </summary>
    private int RandomTheme;

    /// <summary>
    /// True when the selected entry is the random one (id 0) or an open level. It is written by
    /// ItemSelected and by a successful purchase.
    /// </summary>
    public bool UnlockedItemSelected {
		get { return _unlockedItemSelected; }
		private set { _unlockedItemSelected = value; }
	}

	public override void CreateList ()
	{
		// The handler is looked up once. The buy and out-of-coins popups in ItemSelected call it,
		// so CreateList has to run before a locked arena is picked.
		if (_menuhandler == null) _menuhandler = FindObjectOfType<MenuHandler>();

		GameManager gman = GameManager.Instance;

		_arenas.Clear();
		_selectedGameMode = GameManager.Instance.matchSettings.gameMode;
			
		// Build list of available arenas
		foreach(Arena arena in StaticDataObjects.Levels) {
			// Levels unlocked by None never enter the list or the random entry's image set.
			if (arena.unlockedBy == Utils.UnlockedBy.None)
				continue;
			
			_arenas.Add(arena);
		}

		// Open arenas come before locked ones. Within the same lock state, themes sort in
		// descending order and ids in ascending order. For example, open arenas with themes 2 and
		// 1 put theme 2 first, and two arenas of equal theme with ids 3 and 7 put 3 first.
		_arenas.Sort(delegate (Arena x, Arena y) {
			//If unlocked
			var xUnlocked = gman.PlayerData.openLevelIds.Contains(x.id);
			var yUnlocked = gman.PlayerData.openLevelIds.Contains(y.id);
			if (xUnlocked && !yUnlocked) return -1;
			if(!xUnlocked && yUnlocked) return 1;

			// Multiplying by -1 reverses the natural theme order.
			int compareTheme = x.theme.CompareTo(y.theme)*-1;
			if (compareTheme != 0) return compareTheme;
			return x.id.CompareTo(y.id);
		});

		// The extra slot is the random entry at index 0, which is why ObjectAtIndex reads
		// _arenas[index-1].
		itemCount = _arenas.Count + 1;
        ItemCountChanged();
		// Registers ItemSelected as the selection callback.
		listener = this;
		// Selection returns to the random entry, and the icon shows the plain random theme.
		CurrentItem = 0;
        RandomTheme = 0;
        UpdateIcon(RandomTheme);
    }

	/// <summary>
	/// On a cache hit, an item that was built locked but whose level is now open is updated in
	/// place: the info button is hidden, the name is shown and the image is tinted white. On a
	/// miss, the KeyNotFoundException leaves obj null. A new item is built and cached only when
	/// loadIfNotInCache is true; otherwise null is returned.
	/// </summary>
	public override GameObject ObjectAtIndex (int index, bool loadIfNotInCache)
	{
		GameObject obj = null;
		
		try
		{
			obj = _itemCache[index];

			CarSelectionScrollViewItem obj2 = obj.GetComponent<CarSelectionScrollViewItem>();

			// isLocked is not cleared here, so this update repeats on every lookup until Refresh
			// resets the flag.
			if(obj2.isLocked && GameManager.Instance.PlayerData.openLevelIds.Contains(obj2.objectId))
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
			// Index 0 passes a null arena, which builds the random entry.
			obj = CreateArenaScrollViewItem(index == 0 ? null : _arenas[index-1]);
			_itemCache[index] = obj;
		}
		
		return obj;
	}

	public override void ObjectHidden (GameObject item)
	{
	}
	
	/// <summary>
	/// Sprite names are "level" followed by the arena id, so id 5 gives "level5". The random entry
	/// collects the sprite of each open arena in sorted order and uses the localized "random" name.
	/// hasButton is set only for a locked arena unlocked by achievement.
	/// </summary>
	private GameObject CreateArenaScrollViewItem (Arena arena)
	{
		StringBuilder imageNameBuilder = new StringBuilder();
		string itemName = string.Empty;
		var images = new List<Sprite>();
		bool hasButton = false;

		// In the random branch the builder keeps just "level", and each id is added to its
		// ToString() result, so the prefix is never extended.
		imageNameBuilder.Append("level");
		if (arena == null) {
			for (int i = 0; i < _arenas.Count; i++) {
				if (GameManager.Instance.PlayerData.openLevelIds.Contains(_arenas[i].id))
					images.Add(AssetManager.Instance.GetSprite(imageNameBuilder.ToString()+_arenas[i].id, false));
			}
			itemName = LocalizationManager.Instance.GetString("random");
		} else {
			imageNameBuilder.Append(arena.id);
			images.Add(AssetManager.Instance.GetSprite(imageNameBuilder.ToString(), false));
			itemName = LocalizationManager.Instance.GetString(arena.nameKey);
			if (!GameManager.Instance.PlayerData.openLevelIds.Contains(arena.id) && arena.unlockedBy == Utils.UnlockedBy.Achievement) {
				hasButton = true;
			}
		}

		// The random entry gets id 0, which ItemSelected treats as always unlocked.
		return CreateScrollViewItem(itemName, images.ToArray(), hasButton, arena == null ? 0 : arena.id);
	}
	
	private GameObject CreateScrollViewItem (string name, Sprite[] sprites,  bool hasButton, int objectId)
	{
		GameObject go = Instantiate(scrollViewItemPrefab) as GameObject;
		
		CarSelectionScrollViewItem sItem = go.GetComponent<CarSelectionScrollViewItem>();
		
		// sprites.Length > 1 holds only for the random entry with two or more open arenas. The
		// locked flag is true for a nonzero id missing from openLevelIds.
		sItem.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, objectId != 0 && !GameManager.Instance.PlayerData.openLevelIds.Contains(objectId), Utils.ItemType.Level, true, -1);
		
		// ItemSelected, ObjectAtIndex and Refresh all read the level id back from this field.
		sItem.objectId = objectId;

		// Trophy widgets are hidden for arena items whenever the prefab has both of them.
		if(sItem.trophyImage != null && sItem.trophyLabel != null)
		{
			sItem.trophyImage.SetActive(false); 
			sItem.trophyLabel.SetActive(false);
		}

        return go;
    }
	
	public void SetKothModeLevels(bool kothModeLevels)
	{
	}	

	/// <summary>
	/// Writes the item's id to matchSettings.level, with 0 for random, and resets RandomTheme. An
	/// unlocked pick shows its capitalized name and hides the buy button. A locked pick empties the
	/// caption and shows the buy button with its price from LEVELPRICES.
	/// </summary>
	public void ItemSelected (GameObject item, ScrollViewBehavior sender)
	{
		CarSelectionScrollViewItem sItem = item.GetComponent<CarSelectionScrollViewItem>();
		
		GameManager.Instance.matchSettings.level = sItem.objectId;
        RandomTheme = 0;
		UnlockedItemSelected = sItem.objectId == 0 || GameManager.Instance.PlayerData.openLevelIds.Contains(sItem.objectId);
		
		if (UnlockedItemSelected)
		{
            currentItemName.text = sItem.name;
		}
		else
		{
			currentItemName.text = LocalizationManager.Instance.GetString("locked");
		}

        UpdateIcon(sItem.objectId);
        // Capitalize first character
        string ciText  = currentItemName.text;
 
        // Only the first character is raised with the invariant culture, so "arena one" becomes
        // "Arena one". The locked branch then clears the text.
        string firstLetter  = ciText.Substring(0, 1);
        firstLetter  = firstLetter.ToUpperInvariant();
 
        ciText = ciText.Remove(0, 1);
        currentItemName.text = firstLetter + ciText;
        if (UnlockedItemSelected)
        {
            currentItemName.transform.GetChild(0).GetComponent<EmergeButtonScript>().Hide();
        }
        else
        {
            // Captured by the click handler. When no price exists the button shows "No Price
            // Found" and clicking it does nothing.
            bool canbebought = true;
            currentItemName.transform.GetChild(0).GetComponent<EmergeButtonScript>().Show();
            currentItemName.text = string.Empty;
            if (DriveAheadStoreAssets.LEVELPRICES.ContainsKey(sItem.objectId))
            {
                currentItemName.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = DriveAheadStoreAssets.LEVELPRICES[sItem.objectId].ToString();

            }
            else
            {
                currentItemName.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "No Price Found";
                canbebought = false;
            }

            // Clearing the old listeners first leaves one handler, bound to the current item.
            // Otherwise clicks would also act on arenas selected earlier.
            currentItemName.transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            currentItemName.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
            {
                if (canbebought == true)
                { 
                    // Scrolling is frozen while a popup is open. Each popup button handler below
                    // sets touchEnabled back to true.
                    touchEnabled = false;
                    CancelAllTouches();
                    Popup pop = _menuhandler.GetPopup(Utils.Popups.DirectBuy);
                    // Equal counts are enough: with 500 coins and a price of 500, the buy popup
                    // opens.
                    if (GameManager.Instance.PlayerData.coins >= DriveAheadStoreAssets.LEVELPRICES[sItem.objectId])
                    {
                        pop.Init(LocalizationManager.Instance.GetFormattedString("use_x_coins_to_buy_y", DriveAheadStoreAssets.LEVELPRICES[sItem.objectId].ToString(),sItem.name), string.Empty, DriveAheadStoreAssets.LEVELPRICES[sItem.objectId].ToString(), sItem.name, string.Empty, sItem.imageObj.GetComponent<Image>().sprite, default(Vector2), delegate() {
                            touchEnabled = true;
                            pop.Hide();
                        }, delegate() {
                            // On success, Refresh rebuilds the list and resets the selection to 0.
                            // The loop then finds where sorting moved the bought arena, building
                            // items as it goes, and GoToItem scrolls there. If nothing matches,
                            // index ends at ItemCount.
                            bool success = GameManager.Instance.BuyLevel(sItem.objectId);

                            if (success)
                            {
                                // Unlock in UI
                                _unlockedItemSelected = true;
                                sItem.isLocked = false;
                                Refresh();

                                var index = 0;

                                for (int i = 0; i < this.ItemCount; i++)
                                {
                                    GameObject gO = this.ObjectAtIndex(i, true);
                                    CarSelectionScrollViewItem item2 = gO.GetComponent<CarSelectionScrollViewItem>();

                                    if (item2.objectId == sItem.objectId)
                                    {
                                        break;
                                    }

                                    index++;
                                }

                                GoToItem(index, true);

                            }

                            // After the buy attempt the same popup is turned into a confirmation
                            // with a check button and particles. Its second button is rewired to
                            // hide the popup and restore touch.
                            pop.titleObj.GetComponent<Text>().text = LocalizationManager.Instance.GetString("new_arena");

                            pop.SetButtonImage(pop.button2Obj, AssetManager.Instance.GetSprite("CheckButtonSmallUp", false), AssetManager.Instance.GetSprite("CheckButtonSmallDown", false));
                            pop.button2Obj.transform.GetChild(0).gameObject.SetActive(false);
                            pop.button2Obj.transform.GetChild(1).gameObject.SetActive(false);
                            pop.button2Obj.GetComponent<Button>().onClick.RemoveAllListeners();
                            pop.GetComponent<Animator>().SetTrigger("Show");
                            pop.uiParticleEffect.SetActive(true);
                            pop.button2Obj.GetComponent<Button>().onClick.AddListener(delegate ()
                            {
                                pop.Hide();
                                	touchEnabled = true;
                            });

                           
                        }, -1);
                        _menuhandler.ShowPopup(pop);
                }
                else
                {
                        // The pop variable is reused for the out-of-coins popup, whose second
                        // button opens the IAP shop.
                        pop = _menuhandler.GetPopup(Utils.Popups.OutOfCoins);

                        pop.Init(LocalizationManager.Instance.GetString("not_enough_coins"), LocalizationManager.Instance.GetString("get_more_coins_to_buy_new_content"), string.Empty, string.Empty, string.Empty, null, default(Vector2), delegate()
                        {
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

        // The swap sound plays on every selection, locked or not.
        SingletonBase<AudioManager>.Instance.FXPlayOneShot("char_swap", 0.4f, 1, 0, true);

	}

    /// <summary>
    /// For id &gt; 0, an open arena shows the theme of the matching entry in _arenas, and a locked
    /// one shows the Locked icon. For id &lt;= 0, the Random icon is used, with id passed along, so
    /// 0 and the cycled values from -2 to -6 reach ChangeImage.
    /// </summary>
    private void UpdateIcon(int id)
    {
        if (id > 0)
        {
            if (GameManager.Instance.PlayerData.openLevelIds.Contains(id))
            {
                for (int i = 0; i < _arenas.Count; i++)
                {
                    if (_arenas[i].id == id)
                    {
                        themeIconScript.ChangeImage(_arenas[i].theme,0);
                                                break;
                    }
                }
                // Set the icon for an arena that you own.
            }
            else
            {
                themeIconScript.ChangeImage(Utils.LevelTheme.Locked, 0);

                // Locked Arena Icon
            }
        }
        else
        {
            themeIconScript.ChangeImage(Utils.LevelTheme.Random, id);
            // Set the icon as being random
        }
    }


    /// <summary>
    /// Calls the base Refresh, empties the cache and rebuilds the list. Any cached item whose level
    /// is now open is then marked unlocked and gets its name label back.
    /// </summary>
    public new void Refresh ()
	{
		base.Refresh();
		
		_itemCache.Clear();
		
		CreateList();
		
		CurrentItem = 0;
		foreach (GameObject g in _itemCache.Values) {
			if(g.GetComponent<CarSelectionScrollViewItem>().isLocked && GameManager.Instance.PlayerData.openLevelIds.Contains(g.GetComponent<CarSelectionScrollViewItem>().objectId))
			{
				g.GetComponent<CarSelectionScrollViewItem>().isLocked = false;
				g.GetComponent<CarSelectionScrollViewItem>().nameObj.GetComponent<Text>().text = g.GetComponent<CarSelectionScrollViewItem>().name;
			}
		}
	}

	public override void ScrollUpdate()
	{
		base.ScrollUpdate ();
	}
	
	#region Animation events
	/// <summary>
	/// The animation-event handlers that follow each do nothing when highlightImageObj is
	/// unassigned.
	/// </summary>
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
    /// Acts only while the level is random (0) or already a cycled theme value. Starting from 0,
    /// repeated clicks give -2, -3, -4, -5, -6, 0, -2, because -1 is skipped and anything below -6
    /// wraps to 0. Each value is written to matchSettings.level.
    /// </summary>
    public void OnClickTheme()
    {
        if (GameManager.Instance.matchSettings.level <= 0)
        {
            RandomTheme--;
            if (RandomTheme < -6)
            {
                RandomTheme = 0;
            }
            if (RandomTheme == -1)
            {
                RandomTheme = -2;
            }
            UpdateIcon(RandomTheme);
            GameManager.Instance.matchSettings.level = RandomTheme;
        }
    }
}
