using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base for a picker that shows its items on a ring seen from the front. Scrolling works
/// on a straight position line, like ScrollViewBehavior: item i sits at _springLength + i *
/// _distanceBetweenItems. An item one slot from the centre is turned 2π / visibleItemCount round
/// the ring, so its x is sin(angle) * ringWidth / 2, and it shrinks towards the back. Subclasses
/// build the list, set the spacing and limits, cache items by index and are told when an item
/// leaves view. Menu time is unscaled, so the ring moves while the game behind is paused.
/// </summary>
public abstract class RingViewBehavior : TouchArea
{
	public int ringWidth = 400;
	public float minObjectScale = 0.5f;
	public Listener listener;

	/// <summary>
	/// Snap after a release, in seconds.
	/// </summary>
	const float SNAP_TIME = 0.2f;

	protected int itemCount;
	/// <summary>
	/// Number of slots round the whole ring.
	/// </summary>
	protected float visibleItemCount = 8f;
	protected float _distanceBetweenItems = 70f;
	protected float _springLength = 30f;
	protected float _fullScrollingLength;
	protected float _scrollMinPosition = 30f;
	protected float _scrollMaxPosition = 30f;
	/// <summary>
	/// Items farther than this from the centre position are hidden.
	/// </summary>
	protected float _distanceItemVisible = 280f;
	protected int _previousItem = -1;

	int _currentItem = 0;
	float _currentPosition = 30f;

	/// <summary>
	/// -2 means no touch is active; any value above -2 is a finger id.
	/// </summary>
	int _currentTouchIndex = -2;
	float _swipeStartPosition;
	float _swipeStartListPosition;

	bool _moving;
	float _moveTime;
	float _moveTimePosition;
	float _moveStartPosition;
	float _moveLength;
	Coroutine _goToRoutine;

	public interface Listener
	{
		void ItemSelected(GameObject item, RingViewBehavior sender);
	}

	public int CurrentItem
	{
		get { return _currentItem; }

		set
		{
			int newItem = Mathf.Max(Mathf.Min(itemCount - 1, value), 0);

			_currentItem = newItem;
			_currentPosition = _springLength + (newItem * _distanceBetweenItems);
			_moving = false;

			UpdateDelegate();
			UpdateItemPositions();
		}
	}

	public abstract void CreateList();
	public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);
	public abstract void ObjectHidden(GameObject item);

	/// <summary>
	/// Runs once the list exists, at Start; subclasses pick the first item here.
	/// </summary>
	public virtual void AfterStart()
	{
	}

	void Start()
	{
		CreateList();
		AfterStart();
	}

	/// <summary>
	/// Moves the ring to the item in the given time, easing in and out.
	/// </summary>
	public void GoToItem(int itemIndex, float time)
	{
		itemIndex = Mathf.Max(Mathf.Min(itemCount - 1, itemIndex), 0);

		_moveStartPosition = _currentPosition;
		_moveLength = (_springLength + (itemIndex * _distanceBetweenItems)) - _currentPosition;
		_moveTime = time;
		_moveTimePosition = 0;
		_moving = true;
	}

	/// <summary>
	/// GoToItem after a delay; a later call replaces a pending one.
	/// </summary>
	public void GoToItemAfterTime(int itemIndex, float time, float delay)
	{
		if (_goToRoutine != null)
		{
			StopCoroutine(_goToRoutine);
		}
		_goToRoutine = StartCoroutine(GoToItemAfterTimeRoutine(itemIndex, time, delay));
	}

	IEnumerator GoToItemAfterTimeRoutine(int itemIndex, float time, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		_goToRoutine = null;
		GoToItem(itemIndex, time);
	}

	public override void ScrollUpdate()
	{
		if (_moving)
		{
			_moveTimePosition += Time.unscaledDeltaTime;
			if (_moveTimePosition >= _moveTime)
			{
				_currentPosition = _moveStartPosition + _moveLength;
				_moving = false;
			}
			else
			{
				// Cosine ease: progress 0 to 1 becomes (1 - cos(πt)) / 2.
				_currentPosition = _moveStartPosition + (-Mathf.Cos((_moveTimePosition / _moveTime) * Mathf.PI) + 1) / 2 * _moveLength;
			}
		}

		if (itemCount > 0)
		{
			// Nearest item to the position, e.g. offset 100 with 70 between items gives item 1.
			int item = Mathf.RoundToInt((_currentPosition - _springLength) / _distanceBetweenItems);
			_currentItem = Mathf.Max(Mathf.Min(itemCount - 1, item), 0);
		}

		UpdateDelegate();
		UpdateItemPositions();
	}

	void UpdateDelegate()
	{
		// Notifies only on change, so repeated calls in one frame report once.
		if (listener != null && itemCount > 0 && _currentItem != _previousItem)
		{
			listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
			_previousItem = _currentItem;
		}
	}

	protected void UpdateItemPositions()
	{
		float radius = ringWidth / 2f;
		float slotAngle = 2f * Mathf.PI / visibleItemCount;
		List<KeyValuePair<float, GameObject>> shown = new List<KeyValuePair<float, GameObject>>();

		for (int i = 0; i < itemCount; i++)
		{
			float distanceFromCenter = (_springLength + (i * _distanceBetweenItems)) - _currentPosition;

			if (Mathf.Abs(distanceFromCenter) <= _distanceItemVisible)
			{
				GameObject item = ObjectAtIndex(i, true);
				if (item == null)
				{
					continue;
				}
				if (item.transform.parent != transform || !item.activeSelf)
				{
					item.transform.SetParent(transform);
					item.SetActive(true);
				}

				float angle = distanceFromCenter / _distanceBetweenItems * slotAngle;
				// depth is 1 at the front of the ring and 0 at the back.
				float depth = (Mathf.Cos(angle) + 1f) / 2f;
				float scale = minObjectScale + (1f - minObjectScale) * depth;

				item.transform.localPosition = new Vector3(Mathf.Sin(angle) * radius, 0, 1);
				item.transform.localScale = new Vector3(scale, scale, item.transform.localScale.z);
				shown.Add(new KeyValuePair<float, GameObject>(depth, item));
			}
			else
			{
				// Passing false avoids loading items just to hide them.
				GameObject item = ObjectAtIndex(i, false);
				if (item != null && item.transform.parent == transform && item.activeSelf)
				{
					item.SetActive(false);
					ObjectHidden(item);
				}
			}
		}

		// Items nearer the front are drawn later, so they cover those behind.
		shown.Sort((a, b) => a.Key.CompareTo(b.Key));
		foreach (KeyValuePair<float, GameObject> pair in shown)
		{
			pair.Value.transform.SetAsLastSibling();
		}
	}

	public override void TouchBegan(int id, Vector2 position)
	{
		// Only one finger drives the ring; later touches are ignored until it ends.
		if (_currentTouchIndex > -2)
		{
			return;
		}
		_currentTouchIndex = id;
		_swipeStartPosition = position.x;
		_swipeStartListPosition = _currentPosition;
		_moving = false;
	}

	public override void TouchMoved(int id, Vector2 position)
	{
		if (id != _currentTouchIndex)
		{
			return;
		}

		// The position follows the finger from where the ring was at touch start; past the ends
		// it eases in along a sine quarter, to at most one _springLength.
		_currentPosition = _swipeStartListPosition - (position.x - _swipeStartPosition);
		if (_currentPosition < _scrollMinPosition)
		{
			float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200), 1);
			_currentPosition = _scrollMinPosition - Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
		}
		else if (_currentPosition > _scrollMaxPosition)
		{
			float percentage = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition) / 200), 1);
			_currentPosition = _scrollMaxPosition + Mathf.Sin(percentage * (Mathf.PI / 2)) * _springLength;
		}
	}

	public override void TouchEnded(int id, Vector2 position)
	{
		if (id != _currentTouchIndex)
		{
			return;
		}
		_currentTouchIndex = -2;
		// Released, the ring snaps to the nearest item; past the ends that is the first or last.
		GoToItem(_currentItem, SNAP_TIME);
	}

	public override void TouchCanceled(int id)
	{
		if (id == _currentTouchIndex)
		{
			_currentTouchIndex = -2;
			GoToItem(_currentItem, SNAP_TIME);
		}
	}
}
