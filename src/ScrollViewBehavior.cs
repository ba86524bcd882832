/*
 * Drives a one-axis scrolling list whose item layout, scale and visibility are recomputed each
 * frame from one scroll offset, _currentPosition. Touch callbacks and axis or button input move
 * that offset. ScrollUpdate then runs a small state machine: decaying slide, a timed eased move to
 * an item, and spring overshoot and return. From the offset it derives the current item index.
 * GoToItem starts the eased move, UpdateDelegate tells the listener when the index changes, and
 * UpdateItemPositions lays out objects the subclass supplies through ObjectAtIndex. Start calls
 * CreateList before ItemCountChanged, so the scroll bounds use whatever itemCount the subclass set
 * there.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ScrollViewBehavior : TouchArea
{
	public bool vertical;
	public bool snapToClosest = true;
	public bool repeating = true;
	public float itemScaleFactor = 1.0f;
	public float minObjectScale = 0.5f;
	public float minObjectOpacity = 1.0f;
	public float distanceItemVisible = 100.0f;
	public float scalingMaxDistance = 100;
	public float scalingMinDistance = 50.0f;
	public float distanceBetweenItems = 70.0f;
	[HideInInspector] public float fullScrollingLength;
	public Listener listener;

	/// <summary>
	/// Caps the release velocity in TouchEnded; in the spring states a delta of this size stands
	/// for one full SpringLength of overshoot.
	/// </summary>
	const float MAX_SCROLL_SWIPING_DELTA = 60.0f;
	/// <summary>
	/// Divides the axis scroll speed into the leftover delta, so releasing the axis still slides:
	/// speed 600 gives 60 per unit of input.
	/// </summary>
	const float INPUT_CONTROL_MULTIPLIER = 10.0f;
	public bool inputControlEnabled;
	public float inputControlSpeed = 600.0f;
	public Text currentItemName;
	/// <summary>
	/// True while the axis is scrolling continuously, so that Sliding starts once when the axis
	/// returns to rest.
	/// </summary>
	bool _inputUsed = false;
	/// <summary>
	/// Keeps the axis branch from running on the frame a touch ends; ScrollUpdate clears it last.
	/// </summary>
	bool _touchEndedThisFrame = false;
	/// <summary>
	/// Used for edge detection: a step fires only when input goes from 0 to full deflection.
	/// </summary>
	float _previousInput = 0;

	public enum ListType
	{
		Helmets,
		Cars,
		Levels

	}
	/// <summary>
	/// Starts at -1 so the first UpdateDelegate call with a listener always fires.
	/// </summary>
	int _previousItem = -1;
	protected int itemCount;
	int _currentItem = 0;
	public int CurrentItem
	{
		get { return _currentItem; }

		set
		{
			// Jumps without animation, after clamping to 0..itemCount-1. For example, with 5 items
			// and value 9 the item becomes 4 and the position 30 + 4*70 = 310 (default spacing).
			int maxItem = itemCount - 1;
			int newItem = Mathf.Min(maxItem, value);
			newItem = Mathf.Max(newItem, 0);

			_currentItem = newItem;
			_currentPosition = _springLength + (newItem * distanceBetweenItems);

			UpdateDelegate();
			UpdateItemPositions();
		}
	}

	public int ItemCount
	{
		get { return itemCount; }
	}

	/// <summary>
	/// -2 means no finger is tracked. TouchBegan ignores new touches while this is above -2, and
	/// axis input runs only while it is below -1.
	/// </summary>
	int _currentTouchIndex = -2;
	/// <summary>
	/// Serves both as the offset of item 0 from position 0 and as the deepest overshoot allowed
	/// past either edge.
	/// </summary>
	float _springLength = 30.0f;
	float _scrollMinPosition;
	float _scrollMaxPosition;
    float _fullScrollingLength;
    float _distanceToStartScrolling = 3.0f;
    float _currentPosition = 30.0f;
    protected bool _touchMovedEnoughToStartScrolling = false;
    public float SpringLength
    {
        get { return _springLength; }
        set
        {
            // Recomputes the bounds but leaves the current position where it is.
            _springLength = value;
            _scrollMinPosition = _springLength;
            _scrollMaxPosition = _fullScrollingLength + _springLength;
        }
    }

    /// <summary>
    /// Holds the per-event finger displacement while dragging, then the velocity while Sliding; in
    /// the spring states its sign picks the edge.
    /// </summary>
    float _swipingDelta;
    /// <summary>
    /// Counts drag moves; fewer than two at release means no fling.
    /// </summary>
    int _deltaDataCount;

    enum ScrollState
	{
		None,
		Sliding,
		CameraMoving,
		EnteringSpring,
		ReturningSpring
	}
    /// <summary>
    /// Sliding hands over to a snap once the velocity magnitude drops below this.
    /// </summary>
    float _snapSpeed = 1.0f;
    ScrollState _scrollState;

    float _swipeStartPosition;
    float _swipeStartListPosition;
    float _swipeLastPosition;

    float _cameraMoveTimePosition;
    float _cameraMoveTime;
    float _cameraStartingPosition;
    float _cameraMovementLength;
    float _cameraMovementPosition;

    /// <summary>
    /// Counts ScrollUpdate frames since the last drag move; after 6 idle frames the velocity is
    /// cleared, so pausing before lifting does not fling.
    /// </summary>
    bool _fingerIdleCounterEnabled;
    int _fingerIdleCounter;

    public interface Listener
    {
        void ItemSelected(GameObject item, ScrollViewBehavior sender);
    }

    public abstract void CreateList();
    public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);
    public abstract void ObjectHidden(GameObject item);
    void Start()
	{
		CreateList();
		ItemCountChanged();
	}

	protected void ItemCountChanged()
	{
		// For example, 5 items at spacing 70 give a length of 280 and bounds of 30..310.
		_fullScrollingLength = (itemCount - 1) * distanceBetweenItems;
		_scrollMinPosition = _springLength;
		_scrollMaxPosition = _fullScrollingLength + _springLength;
	}

	public override void ScrollUpdate()
	{
		float input = 0;
		// Runs only when no finger is tracked and no touch ended this frame.
		if (inputControlEnabled && _currentTouchIndex < -1 && !_touchEndedThisFrame)
		{
			input = Input.GetAxis("HorizontalP1");
			if (input == 0)
			{
				input = Input.GetAxis("HorizontalP2");
			}

			bool goToItemCalled = false;

			// After negation, a raw axis of -1 steps to the next item and +1 to the previous one.
			// Stepping wraps from the last item to the first and back.
			input = -input;
			if (_previousInput == 0 && input == 1)
			{
				int newItem;
				if (_currentItem >= itemCount - 1)
				{
					newItem = 0;
				}
				else
				{
					newItem = _currentItem + 1;
				}
				GoToItem(newItem);
				goToItemCalled = true;
			}
			else if (_previousInput == 0 && input == -1)
			{
				int newItem;
				if (_currentItem <= 0)
				{
					newItem = itemCount - 1;
				}
				else
				{
					newItem = _currentItem - 1;
				}
				GoToItem(newItem);
				goToItemCalled = true;
			}

			// Held shoulder buttons step only while the axis is at rest and no eased move is
			// running, so holding one repeats a step each time a move finishes.
			if (input == 0 && _scrollState != ScrollState.CameraMoving)
			{
				if (Input.GetButton("R1R2P1") || Input.GetButton("R1R2P2"))
				{
					int newItem;
					if (_currentItem <= 0)
					{
						newItem = itemCount - 1;
					}
					else
					{
						newItem = _currentItem - 1;
					}

					GoToItem(newItem);
					goToItemCalled = true;
				}
				else if (Input.GetButton("L1L2P1") || Input.GetButton("L1L2P2"))
				{
					int newItem;
					if (_currentItem >= itemCount - 1)
					{
						newItem = 0;
					}
					else
					{
						newItem = _currentItem + 1;
					}
					GoToItem(newItem);
					goToItemCalled = true;
				}
			}

			// Partial deflection scrolls continuously. For example, input 0.5 at 1/60 s moves 5
			// units and leaves a delta of 0.5.
			if (!goToItemCalled && input != 0)
			{
				_currentPosition += input * inputControlSpeed * Time.deltaTime;
				_swipingDelta = input * (inputControlSpeed / INPUT_CONTROL_MULTIPLIER) * Time.deltaTime;

				_inputUsed = true;
				_scrollState = ScrollState.None;

				// Repeating lists wrap by one full cycle (280 + 70 = 350 with defaults). Otherwise
				// the position rubber-bands: an overshoot d becomes
				// springLength*sin(min(d/200,1)*π/2), so 200 units of push reach the full spring.
				if (_currentPosition < _scrollMinPosition)
				{
					if (repeating)
					{
						_currentPosition += _fullScrollingLength + distanceBetweenItems;
					}
					else
					{
						float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200), 1);
						float f = Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
						_currentPosition = _scrollMinPosition - f;
					}
				}
				else if (_currentPosition > _scrollMaxPosition)
				{
					if (repeating)
					{
						_currentPosition -= _fullScrollingLength + distanceBetweenItems;
					}
					else
					{
						float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition) / 200), 1);
						float f = Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
						_currentPosition = _scrollMaxPosition + f;
					}
				}
			}
			else
			{
				// When the axis is let go after continuous scrolling, the leftover delta decays in
				// Sliding and then snaps.
				if (_inputUsed)
				{
					_inputUsed = false;
					_scrollState = ScrollState.Sliding;
				}
			}
			_previousInput = input;
		}

		if (repeating)
		{
			// Floor applies before the division, and +0.5 rounds to the nearest item. Position 135
			// gives 105/70 + 0.5 = 2 (item 2). Position -20 gives -0.21, which floors to -1 and
			// then adds itemCount (item 4 of 5). The modulo maps one cycle past the end back to 0.
			float itemIndex = Mathf.Floor(_currentPosition - _springLength) / distanceBetweenItems + 0.5f;

			int result;
			if (itemIndex < 0)
			{
				result = (int)Mathf.Floor(itemIndex);
				if (result < 0)
				{
					result += itemCount;
				}
			}
			else
			{
				result = (int)itemIndex;
			}
			_currentItem = result % itemCount;
		}
		else
		{
			// Clamped at 0 below; UpdateItemPositions limits the position above.
			_currentItem = Mathf.Max((int)(Mathf.Floor(_currentPosition - _springLength) / distanceBetweenItems + 0.5f), 0);
		}

		if (_scrollState == ScrollState.Sliding)
		{
			if (_swipingDelta < 0 && _currentPosition < _scrollMinPosition)
			{
				if (repeating)
				{
					_currentPosition += _fullScrollingLength + distanceBetweenItems;
				}
				else
				{
					_scrollState = ScrollState.EnteringSpring;
				}
			}
			else if (_swipingDelta > 0 && _currentPosition > _scrollMaxPosition)
			{
				if (repeating)
				{
					_currentPosition -= _fullScrollingLength + distanceBetweenItems;
				}
				else
				{
					_scrollState = ScrollState.EnteringSpring;
				}
			}
			else
			{
				// The velocity is scaled by 60 per second and decays by a factor of (1 - 3dt) each
				// frame. A delta of 10 at 60 fps moves 10 units and leaves 9.5.
				_currentPosition += _swipingDelta * Time.deltaTime * MAX_SCROLL_SWIPING_DELTA;
				_swipingDelta -= _swipingDelta * Time.deltaTime * 3.0f;
				if (snapToClosest && Mathf.Abs(_swipingDelta) < _snapSpeed)
				{
					GoToItem(_currentItem);
				}
			}
		}
		else if (_scrollState == ScrollState.CameraMoving)
		{
			_cameraMoveTimePosition += Time.deltaTime;
			if (_cameraMoveTimePosition >= _cameraMoveTime)
			{
				_scrollState = ScrollState.None;
				_currentPosition = _cameraMovementPosition;
			}
			else
			{
				// (1 - cos(πt))/2 eases from 0 to 1 with zero speed at both ends, so the move is
				// halfway at 0.1 s of the 0.2 s.
				_currentPosition = _cameraStartingPosition + (-Mathf.Cos((_cameraMoveTimePosition / _cameraMoveTime) * Mathf.PI) + 1) / 2 * _cameraMovementLength;
			}
		}
		else if (_scrollState == ScrollState.EnteringSpring)
		{
			// Keeps gliding at half the Sliding step scale while the position lies beyond
			// (delta/60)*springLength from an edge, against the delta's direction. After that, an
			// overshoot becomes a ReturningSpring delta proportional to its depth, and an in-range
			// position resumes Sliding.
			if ((_currentPosition - _scrollMaxPosition > (_swipingDelta / MAX_SCROLL_SWIPING_DELTA) * _springLength && _swipingDelta < 0) || (_currentPosition - _scrollMinPosition < (_swipingDelta / MAX_SCROLL_SWIPING_DELTA) * _springLength && _swipingDelta > 0))
			{
				_swipingDelta -= _swipingDelta * Time.deltaTime * 3.0f;
				_currentPosition += _swipingDelta * Time.deltaTime * 30.0f;
			}
			else
			{
				if (_currentPosition > _scrollMaxPosition)
				{
					// With spring 30, being 15 past the max gives a delta of (15/30)*60 = 30.
					_swipingDelta = ((_currentPosition - _scrollMaxPosition) / _springLength) * MAX_SCROLL_SWIPING_DELTA;
					_scrollState = ScrollState.ReturningSpring;
				}
				else if (_currentPosition < _scrollMinPosition)
				{
					_swipingDelta = ((_currentPosition - _scrollMinPosition) / _springLength) * MAX_SCROLL_SWIPING_DELTA;
					_scrollState = ScrollState.ReturningSpring;
				}
				else
				{
					_scrollState = ScrollState.Sliding;
				}
			}
		}
		else if (_scrollState == ScrollState.ReturningSpring)
		{
			if (_swipingDelta > 0)
			{
				// Rebuilds the position from the delta each frame, the inverse of the conversion
				// above: a delta of 30 puts it at max + 15.
				_currentPosition = _scrollMaxPosition + (_swipingDelta / MAX_SCROLL_SWIPING_DELTA) * _springLength;
			}
			else
			{
				_currentPosition = _scrollMinPosition + (_swipingDelta / MAX_SCROLL_SWIPING_DELTA) * _springLength;
			}

			// The delta decays by (1 - 6dt) per frame, pulling the list back to the edge. Below
			// 0.2 in magnitude it snaps exactly onto the edge and stops.
			if ((_currentPosition > _scrollMaxPosition && _swipingDelta > 0.2f) || (_currentPosition < _scrollMinPosition && _swipingDelta < -0.2f))
			{
				_swipingDelta -= _swipingDelta * 6.0f * Time.deltaTime;
			}
			else
			{
				if (_swipingDelta > 0)
				{
					_currentPosition = _scrollMaxPosition;
				}
				else
				{
					_currentPosition = _scrollMinPosition;
				}
				_swipingDelta = 0;
				_scrollState = ScrollState.None;
			}
		}
		else if (_scrollState == ScrollState.None)
		{
			// Acts as a fallback snap regardless of snapToClosest: a resting list more than 0.1
			// off its item center, with no finger and no axis, starts an eased move there.
			if (Mathf.Abs(_currentPosition - (_springLength + (_currentItem * distanceBetweenItems))) > 0.1f && _currentTouchIndex < -1 && input == 0)
			{
				GoToItem(_currentItem);
			}
		}

		if (_fingerIdleCounterEnabled)
		{
			_fingerIdleCounter++;
			if (_fingerIdleCounter == 6)
			{
				_swipingDelta = 0;
				_deltaDataCount = 0;
			}
		}

		// Notifies the listener before layout on every frame.
		UpdateDelegate();
		UpdateItemPositions();

		_touchEndedThisFrame = false;
	}

	public void GoToItem(int itemIndex, bool useSound = true)
	{
		int maxItem = itemCount - 1;
		itemIndex = Mathf.Min(maxItem, itemIndex);
		itemIndex = Mathf.Max(itemIndex, 0);

		// First brings a position that sits more than half a gap outside the bounds back into the
		// cycle.
		if (repeating)
		{
			if (_currentPosition < _scrollMinPosition - (distanceBetweenItems * 0.5f))
			{
				_currentPosition += _fullScrollingLength + distanceBetweenItems;
			}
			else if (_currentPosition > _scrollMaxPosition + (distanceBetweenItems * 0.5f))
			{
				_currentPosition -= _fullScrollingLength + distanceBetweenItems;
			}

			_cameraMovementPosition = (itemIndex * distanceBetweenItems) + _springLength;
			_cameraMoveTime = 0.2f;
			_cameraMoveTimePosition = 0;
			_cameraStartingPosition = _currentPosition;
			_cameraMovementLength = _cameraMovementPosition - _currentPosition;

			// Takes the shorter way around the loop. From item 4 (310) to item 0 (30) the length
			// is -280, which exceeds 140, so it becomes +(350 - 280) = +70, moving forward across
			// the wrap.
			if (Mathf.Abs(_cameraMovementLength) > _fullScrollingLength * 0.5f)
			{
				_cameraMovementLength = -Mathf.Sign(_cameraMovementLength) * ((_fullScrollingLength + distanceBetweenItems) - Mathf.Abs(_cameraMovementLength));
			}
			_swipingDelta = 0f;
			_scrollState = ScrollState.CameraMoving;
		}
		else
		{
			_cameraMovementPosition = (itemIndex * distanceBetweenItems) + _springLength;
			_cameraMoveTime = 0.2f;
			_cameraMoveTimePosition = 0;
			_cameraStartingPosition = _currentPosition;
			_cameraMovementLength = _cameraMovementPosition - _currentPosition;
			_swipingDelta = 0f;
			_scrollState = ScrollState.CameraMoving;
		}
	}

	void UpdateDelegate()
	{
		if (listener != null && _currentItem != _previousItem)
		{
			// Loads the object if needed and fires only when the index has changed.
			listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
			_previousItem = _currentItem;
		}
	}

	protected void UpdateItemPositions()
	{
		if (!repeating)
		{
			// Keeps a non-repeating list within one SpringLength beyond each bound.
			_currentPosition = Mathf.Max(Mathf.Min(_currentPosition, _fullScrollingLength + (2 * _springLength)), 0);
		}

		for (int i = 0; i < itemCount; i++)
		{
			float itemPosition = (i * distanceBetweenItems) + _springLength;
			float distanceFromCenter = itemPosition - _currentPosition;
			if (repeating)
			{
				// Wraps the signed distance into half a cycle either side, so items at the far end
				// appear next to the first ones.
				if (distanceFromCenter > _fullScrollingLength * 0.5f)
				{
					distanceFromCenter -= _fullScrollingLength + distanceBetweenItems;
				}
				else if (distanceFromCenter < -_fullScrollingLength * 0.5f)
				{
					distanceFromCenter += _fullScrollingLength + distanceBetweenItems;
				}
			}

			float absoluteDistaceFromCenter = Mathf.Abs(distanceFromCenter);
			if (absoluteDistaceFromCenter <= distanceItemVisible)
			{
				float scale;
				GameObject item = ObjectAtIndex(i, true);
				// Objects that are detached or inactive are attached to this transform and shown
				// again.
				if (item.transform.parent == null || !item.activeSelf)
				{
					item.transform.SetParent(transform);
					item.SetActive(true);
				}

				// Items keep full scale within scalingMinDistance, shrink linearly to
				// minObjectScale at scalingMaxDistance, and stay there beyond it. At distance 75
				// with 50/100 and a minimum of 0.5, the scale is 0.5 + 0.5*0.5 = 0.75.
				if (absoluteDistaceFromCenter < scalingMaxDistance)
				{
					if (absoluteDistaceFromCenter > scalingMinDistance)
					{
						float distance = absoluteDistaceFromCenter - scalingMinDistance;
						float denominator = scalingMaxDistance - scalingMinDistance;
						if (denominator <= 0)
						{
							scale = 1;
						}
						else
						{
							scale = Mathf.Min(minObjectScale + ((1 - (distance / denominator)) * (1 - minObjectScale)), 1);
						}
					}
					else
					{
						scale = 1;
					}
				}
				else
				{
					scale = minObjectScale;
				}
				// The result is multiplied by itemScaleFactor, so that factor is also the largest
				// scale.
				scale = Mathf.Min(scale * itemScaleFactor, itemScaleFactor);

				item.transform.localScale = new Vector3(scale, scale, item.transform.localScale.z);
				if (vertical)
				{
					item.transform.localPosition = new Vector3(0, distanceFromCenter, 1);
				}
				else
				{
					item.transform.localPosition = new Vector3(distanceFromCenter, 0, 1);
				}
			}
			else
			{
				// Does not load; only an active child of this list is hidden and passed to
				// ObjectHidden.
				GameObject item = ObjectAtIndex(i, false);
				if (item != null && item.transform.parent == transform && item.activeSelf)
				{
					item.SetActive(false);
					ObjectHidden(item);
				}
			}
		}
	}

	public override void TouchBegan(int id, Vector2 position)
	{
		// Tracks one finger at a time and stops any current motion.
		if (_currentTouchIndex > -2)
		{
			return;
		}
		_currentTouchIndex = id;
		_touchMovedEnoughToStartScrolling = false;

		if (vertical)
		{
			_swipeStartPosition = position.y;
		}
		else
		{
			_swipeStartPosition = position.x;
		}
		_swipeLastPosition = _swipeStartPosition;
		_swipeStartListPosition = _currentPosition;
		_fingerIdleCounter = 0;
		_scrollState = ScrollState.None;
		_fingerIdleCounterEnabled = true;
	}

	public override void TouchMoved(int id, Vector2 position)
	{
		if (id != _currentTouchIndex)
		{
			return;
		}

		float swipeDistance;
		if (vertical)
		{
			// The delta is last minus current, so the list moves opposite to the finger motion
			// while the finger drags it along.
			_swipingDelta = _swipeLastPosition - position.y;
			_swipeLastPosition = position.y;
			swipeDistance = position.y - _swipeStartPosition;
		}
		else
		{
			_swipingDelta = _swipeLastPosition - position.x;
			_swipeLastPosition = position.x;
			swipeDistance = position.x - _swipeStartPosition;
		}

		if (!_touchMovedEnoughToStartScrolling)
		{
			// A 3-unit dead zone. Resetting the start point once it is crossed keeps the list from
			// jumping by the dead-zone distance.
			if (Mathf.Abs(swipeDistance) > _distanceToStartScrolling)
			{
				_touchMovedEnoughToStartScrolling = true;
				_swipeStartPosition = vertical ? position.y : position.x;
				swipeDistance = 0;
			}
			else
			{
				return;
			}
		}

		_deltaDataCount++;
		_fingerIdleCounter = 0;
		// Computed from the list position at touch start, not accumulated per event.
		_currentPosition = _swipeStartListPosition - swipeDistance;
		if (_currentPosition < _scrollMinPosition)
		{
			if (repeating)
			{
				_currentPosition += _fullScrollingLength + distanceBetweenItems;
			}
			else
			{
				float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200), 1);
				float f = Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
				_currentPosition = _scrollMinPosition - f;
			}
		}
		else if (_currentPosition > _scrollMaxPosition)
		{
			if (repeating)
			{
				_currentPosition -= _fullScrollingLength + distanceBetweenItems;
			}
			else
			{
				float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition) / 200), 1);
				float f = Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
				_currentPosition = _scrollMaxPosition + f;
			}
		}
	}

	public override void TouchEnded(int id, Vector2 position)
	{
		if (id != _currentTouchIndex)
		{
			return;
		}
		_currentTouchIndex = -2;
		_fingerIdleCounterEnabled = false;
		// Flings only after at least two moves with |delta| above 0.1, capped at ±60. Otherwise it
		// snaps when snapToClosest is set.
		if (_deltaDataCount < 2)
		{
			_swipingDelta = 0;
		}

		if (Mathf.Abs(_swipingDelta) > 0.1f)
		{
			_scrollState = ScrollState.Sliding;
			_swipingDelta = Mathf.Min(_swipingDelta, MAX_SCROLL_SWIPING_DELTA);
			_swipingDelta = Mathf.Max(_swipingDelta, -MAX_SCROLL_SWIPING_DELTA);
		}
		else if (snapToClosest)
		{
			GoToItem(_currentItem);
		}

		// A non-repeating list released past an edge springs back, overriding the fling or snap.
		if (!repeating)
		{
			if (_currentPosition > _scrollMaxPosition)
			{
				_scrollState = ScrollState.EnteringSpring;
			}
			else if (_currentPosition < _scrollMinPosition)
			{
				_scrollState = ScrollState.EnteringSpring;
			}
		}

		_touchMovedEnoughToStartScrolling = false;

		_touchEndedThisFrame = true;
	}

	public override void TouchCanceled(int id)
	{
		// Releases the finger without a fling; the None branch of ScrollUpdate snaps later.
		if (id == _currentTouchIndex)
		{
			_currentTouchIndex = -2;
		}
	}

	public void CancelAllTouches()
	{
		_currentTouchIndex = -2;

	}

	public void Refresh()
	{
		// Deactivates children without ObjectHidden; the next layout reactivates visible ones
		// through the activeSelf check.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}
	public void OnRightClick()
	{
		int newItem;
		// Steps with wrap, passing useSound false.
		if (_currentItem >= itemCount - 1)
		{
			newItem = 0;
		}
		else
		{
			newItem = _currentItem + 1;
		}
		GoToItem(newItem, false);
	}

	public void OnLeftClick()
	{
		int newItem;
		if (_currentItem <= 0)
		{
			newItem = itemCount - 1;
		}
		else
		{
			newItem = _currentItem - 1;
		}
		GoToItem(newItem, false);
	}
}
