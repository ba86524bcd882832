using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ring of mission pool cards for the MissionPoolMenu it sits in. The pools are handed to it in
/// pools; each card is made from the pool's scrollViewItemPrefabName under "Menus/", or from
/// scrollViewItemPrefab when the pool names none. Selecting a card refreshes the menu's play and
/// unlock buttons for that pool.
/// </summary>
public class MissionPoolRingView : RingViewBehavior, RingViewBehavior.Listener
{
	public GameObject scrollViewItemPrefab;
	public List<Serializer.MissionPool> pools = new List<Serializer.MissionPool>();

	Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
	MissionPoolMenu _menu;

	public Serializer.MissionPool CurrentPool
	{
		get
		{
			if (CurrentItem < 0 || CurrentItem >= pools.Count)
			{
				return null;
			}
			return pools[CurrentItem];
		}
	}

	public override void CreateList()
	{
		itemCount = pools.Count;
		// At least four slots round the ring, so that neighbouring cards never overlap in the
		// centre (two slots would put them both at x = 0).
		visibleItemCount = Mathf.Max(itemCount, 4);

		_itemCache.Clear();
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			Destroy(transform.GetChild(i).gameObject);
		}

		// Same spacing as the mission ring: the chord for one slot, a spring of 70% of it.
		_distanceBetweenItems = Mathf.Sin(2f * Mathf.PI / visibleItemCount) * (ringWidth / 2);
		_springLength = _distanceBetweenItems * 0.7f;
		_fullScrollingLength = (itemCount - 1) * _distanceBetweenItems;
		_scrollMinPosition = _springLength;
		_scrollMaxPosition = _fullScrollingLength + _springLength;
		_distanceItemVisible = visibleItemCount / 2f * _distanceBetweenItems;

		listener = this;
	}

	/// <summary>
	/// Opens on the game's current pool, or on the first one.
	/// </summary>
	public override void AfterStart()
	{
		int index = pools.IndexOf(SingletonBase<GameManager>.Instance.CurrentMissionPool);
		_previousItem = -1;
		CurrentItem = index < 0 ? 0 : index;
	}

	public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache = true)
	{
		GameObject item;
		if (!_itemCache.TryGetValue(index, out item))
		{
			item = null;
		}

		if (item == null && loadIfNotInCache && index >= 0 && index < pools.Count)
		{
			item = CreatePoolItem(pools[index]);
			_itemCache[index] = item;
		}
		return item;
	}

	public override void ObjectHidden(GameObject item)
	{ }

	GameObject CreatePoolItem(Serializer.MissionPool pool)
	{
		GameObject prefab = scrollViewItemPrefab;
		if (!string.IsNullOrEmpty(pool.scrollViewItemPrefabName))
		{
			prefab = (GameObject)Resources.Load("Menus/" + pool.scrollViewItemPrefabName);
		}

		GameObject item = Instantiate(prefab);
		MissionPoolItem poolItem = item.GetComponent<MissionPoolItem>();
		poolItem.pool = pool;
		poolItem.Refresh();
		return item;
	}

	public void ItemSelected(GameObject item, RingViewBehavior sender)
	{
		if (CurrentPool != null)
		{
			RefreshButtons(CurrentPool);
		}
	}

	/// <summary>
	/// A pool that is locked and not yet opened shows the unlock button, its price and the locked
	/// info instead of the play button.
	/// </summary>
	public void RefreshButtons(Serializer.MissionPool pool)
	{
		if (_menu == null)
		{
			_menu = GetComponentInParent<MissionPoolMenu>();
		}

		bool locked = pool.locked && !pool.lockOpened;
		_menu.titleText.text = SingletonBase<LocalizationManager>.Instance.GetString(pool.nameKey);
		_menu.playButton.gameObject.SetActive(!locked);
		_menu.unlockButton.gameObject.SetActive(locked);
		_menu.lockedInfo.SetActive(locked);
		_menu.unlockPriceLabel.text = pool.unlockPrice.ToString();
		_menu.unlockButtonPriceLabel.text = pool.unlockPrice.ToString();
	}
}
