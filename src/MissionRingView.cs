/*
 * Shows the missions of the GameManager's current mission pool as cards on a ring, in a normal or
 * a hardcore variant. OnEnable rebuilds the ring only when the pool object has changed, then picks
 * the starting card. The base ring asks ObjectAtIndex for cards; each card is built once, cached
 * by index, and refreshed with mission data, lock state and variant visuals on every request.
 * ItemSelected passes the chosen card's mission to GameManager and sets whether the play button
 * can be pressed. hardcoreMissionsOn, _itemCache and _currentObject are shared by all these paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionRingView : RingViewBehavior, RingViewBehavior.Listener {
    
	public GameObject scrollViewItemPrefab;
    public GameObject comingSoonItemPrefab;

    public Button playMissionButton;

    /// <summary>
    /// The pool the ring was last built from, compared by reference so that reopening the menu on
    /// the same pool keeps the existing cards.
    /// </summary>
    Serializer.MissionPool _pool;
    GameObject _currentObject;
    /// <summary>
    /// Cards keyed by ring index; it is cleared whenever the child cards are destroyed, so it never
    /// returns a destroyed object.
    /// </summary>
    Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
    
    const bool SHOW_COMING_SOON_CARD = false;
    /// <summary>
    /// Static, so it is shared by every instance; when true, no card is locked. CreateMissionList
    /// resets it outside debug builds.
    /// </summary>
    public static bool ALL_MISSIONS_OPEN = false;

	public bool hardcoreMissionsOn;
    public CoinUpdater keyUpdater;

    public void OnEnable() {
        // The list is built before positioning, because SetPositionToLatestMission reads _pool.
        CreateMissionList();
        AfterStart();
    }

    void CreateMissionList() {
        // Reference comparison: an equal but different pool object still causes a rebuild.
        if (SingletonBase<GameManager>.Instance.CurrentMissionPool == _pool) {
            return;
        }

		hardcoreMissionsOn = false;
        _pool = SingletonBase<GameManager>.Instance.CurrentMissionPool;
        
        // The card prefab depends on the pool, so it is reloaded for each new pool.
        scrollViewItemPrefab = (GameObject)Resources.Load("Menus/Card" + _pool.cardName);
		itemCount = _pool.missions.Count;
        visibleItemCount = itemCount;
        
        _itemCache.Clear();
        for (int i = transform.childCount - 1; i >= 0; --i) {
            Destroy(transform.GetChild(i).gameObject);
        }

        if (!Debug.isDebugBuild) {
            ALL_MISSIONS_OPEN = false;
        }

        // Spacing is the chord for one step around the ring. Example: 8 missions and ringWidth
        // 1000 give sin(π/4)·500 ≈ 353.6, a spring of about 247.5, a full scroll of 7·353.6 ≈
        // 2475, a maximum of about 2722.6 and a visible range of 4·353.6 ≈ 1414.
        _distanceBetweenItems = Mathf.Sin(2f * Mathf.PI / visibleItemCount) * (ringWidth / 2);
		_springLength = _distanceBetweenItems * 0.7f;
		_fullScrollingLength = (itemCount - 1) * _distanceBetweenItems;
		_scrollMinPosition = _springLength;
		_scrollMaxPosition = _fullScrollingLength + _springLength;
		_distanceItemVisible = visibleItemCount / 2f * _distanceBetweenItems;
    }

    public override void AfterStart()
    {
        SetPositionToLatestMission();
    }

    public override void CreateList()
    {
        CreateMissionList();
        listener = this;
    }
	
	public override GameObject ObjectAtIndex (int index, bool loadIfNotInCache)
	{
		GameObject item;
        // A missing key is treated the same as a cached null.
        try {
            item = _itemCache[index];
        } catch (KeyNotFoundException) {
            item = null;
        }

        if (item == null && loadIfNotInCache) {
            item = CreateMissionItem(index);
            // CreateMissionItem returns null only when the index is past the last mission; that
            // slot gets a coming-soon card.
            if (item == null) {
                item = CreateComingSoonCard();
            }
            _itemCache[index] = item;
        }

		// Mission data, lock state and variant visuals are applied again on every call, cached or
		// not. Changing hardcoreMissionsOn and requesting the cards again therefore switches
		// existing cards between variants. Hardcore cards use their own unlock count.
		if(hardcoreMissionsOn && item != null) {
			MissionItem m = item.GetComponent<MissionItem>();
			m.mission = _pool.missions[index].hardcoreVersion;
			m.locked = index >= _pool.hardcoreMissionsUnlocked && !ALL_MISSIONS_OPEN;

			if(m.normalCardBase != null && m.hcCardBase != null){
				m.normalCardBase.SetActive(false);
				m.hcCardBase.SetActive(true);
			}
			if (m.hcGiftBaseSprite != null && m.giftBase != null) {
				m.giftBase.GetComponent<Image>().sprite = m.hcGiftBaseSprite;
			}

			if (m.hcKeyBaseSprite != null && m.keyBase != null) {
				m.keyBase.GetComponent<Image>().sprite = m.hcKeyBaseSprite;
			}

			m.ResetCardInfo();
		} else if(item != null && !hardcoreMissionsOn){
			MissionItem m = item.GetComponent<MissionItem>();
			m.mission = _pool.missions[index];
			// Example: with missionsUnlocked = 3, indices 0 to 2 are open and index 3 and later
			// are locked.
			m.locked = index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN;

			if(m.normalCardBase != null && m.hcCardBase != null){
				m.normalCardBase.SetActive(true);
				m.hcCardBase.SetActive(false);
			}

			if(m.normalGiftBaseSprite != null && m.giftBase != null){
				m.giftBase.GetComponent<Image>().sprite = m.normalGiftBaseSprite;
			}

			if(m.normalKeyBaseSprite != null && m.keyBase != null){
				m.keyBase.GetComponent<Image>().sprite = m.normalKeyBaseSprite;
			}

			m.ResetCardInfo();
		}
        return item;
	}

    public override void ObjectHidden(GameObject item)
    { }

    GameObject CreateComingSoonCard() {
        GameObject item = Instantiate(comingSoonItemPrefab);
        MissionItem missionItem = item.GetComponent<MissionItem>();
        missionItem.mission = null;
        missionItem.ResetCardInfo();
        missionItem.staticContent = true;
        missionItem.playMissionButton = playMissionButton;
        return item;
    }

    GameObject CreateMissionItem(int index)
    {
        if (_pool.missions.Count <= index) {
            return null;
        }

        GameObject item = Instantiate(scrollViewItemPrefab);
		MissionItem missionItem = item.GetComponent<MissionItem>();
		missionItem.id = index;
		missionItem.mission = _pool.missions[index];
		missionItem.locked = index >= _pool.missionsUnlocked && !ALL_MISSIONS_OPEN;
		missionItem.ResetCardInfo();
        missionItem.playMissionButton = playMissionButton;

		return item;
    }

	public void ItemSelected (GameObject item, RingViewBehavior sender) {
		// Reselecting the current card does nothing, so it is not highlighted twice.
		if (item == _currentObject) {
			return;
		}

		if (_currentObject != null) {
            _currentObject.GetComponent<MissionItem>().Highlight(false);
        }
		MissionItem itemMissionItem = item.GetComponent<MissionItem>();
        itemMissionItem.Highlight(true);

		// The selection, even a locked card or a null coming-soon mission, becomes GameManager's
		// current mission.
		SingletonBase<GameManager>.Instance.currentMission = itemMissionItem.mission;
		_currentObject = item;

        // Play is allowed only for a real mission that is unlocked.
        if (itemMissionItem.mission != null && !itemMissionItem.locked) {
            playMissionButton.interactable = true;
        } else {
            playMissionButton.interactable = false;
        }
	}

    void SetPositionToLatestMission() {
        GameManager gman = SingletonBase<GameManager>.Instance;
        // Only a completed mission from this same pool moves the ring to that mission and on to
        // the next one. Otherwise the ring opens at the last unlocked card.
        if (gman.currentMission != null && gman.currentMission.poolId == _pool.id && gman.currentMission.completed) {
            int objectIndex = 0;
            // Finds the mission's index by id, also checking each hardcore version. If nothing
            // matches, objectIndex ends at missions.Count.
            foreach (Serializer.Mission mission in _pool.missions) {
                if (mission.id == gman.currentMission.id) {
                    break;
                }

                if (mission.hardcoreVersion != null && mission.hardcoreVersion.id == gman.currentMission.id) {
                    hardcoreMissionsOn = true;
                    break;
                }
                ++objectIndex;
            }
            _previousItem = -1;
			CurrentItem = objectIndex;

			float delay = 1.5f;
      
			// On a first completion, the key animation starts from the card's key position, and
			// the move to the next card waits 3 seconds instead of 1.5.
			if (gman.currentMission.firstCompletion)
			{
				GameObject go = ObjectAtIndex(objectIndex, true);
				MissionItem mi = go.GetComponent<MissionItem>();
				keyUpdater.runGetAnimation(mi.key.GetComponent<RectTransform> ().position);
				delay = 3.0f;
			}

			// Wraps around: after the last of 10 missions (index 9), the ring moves to index 0.
			int nextIndex = objectIndex + 1;
			if(nextIndex >= _pool.missions.Count)
				nextIndex = 0;
			GoToItemAfterTime(nextIndex, 0.4f, delay);

        } else {
            // Example: 5 unlocked of 10 missions starts at index 4; 12 unlocked of 10 falls back
            // to index 0.
            int objectIndex = _pool.missionsUnlocked - 1;
            if (_pool.missionsUnlocked > _pool.missions.Count) {
                objectIndex = 0;
            }

            _previousItem = -1;
			CurrentItem = objectIndex;
        }
    }

    public void RefreshCards() {
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
        _itemCache.Clear();
        _previousItem = -1;
        // Lands one card before the last unlocked one; 5 unlocked selects index 3.
        CurrentItem = _pool.missionsUnlocked - 2;
    }

    public void RefreshCardsWithoutMovingToBeginning() {
        _previousItem = -1;
        // Cleared so that a selection of the same card is not skipped by ItemSelected's early
        // return.
        _currentObject = null;
        CurrentItem = CurrentItem;
        MissionItem itemMissionItem = _currentObject.GetComponent<MissionItem>();
        if (itemMissionItem.mission != null && !itemMissionItem.locked) {
            playMissionButton.interactable = true;
        } else {
            playMissionButton.interactable = false;
        }
    }

    public void MoveToLastOpenMission() {
        GoToItem(_pool.missionsUnlocked - 1, 1f);
    }
}
