using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Routes touches, or the mouse when no touch is held, into TouchBegan, TouchMoved and TouchEnded
/// in the rect's local space. ScrollUpdate runs every frame even while touch is disabled.
/// </summary>
public abstract class TouchArea : MonoBehaviour
{
	// Can be null, only needed if you use a camera which not main camera in canvas
	public Camera uiCamera;
	
	[HideInInspector]
	public bool touchEnabled = true;

	[HideInInspector]
	public bool allowTouchFromAnywhere = false;
	
	private bool mouseButtonDown_ = false;
	/// <summary>
	/// Holds only fingers whose touch began inside the rect (or anywhere if allowed). Ended and
	/// Canceled remove only fingers held here.
	/// </summary>
	private readonly HashSet<int> countedFingers_ = new HashSet<int>();

	public abstract void ScrollUpdate();

	public abstract void TouchBegan (int id, Vector2 position);

	public abstract void TouchMoved (int id, Vector2 position);

	public abstract void TouchEnded (int id, Vector2 position);

	public abstract void TouchCanceled (int id);

	void Start ()
	{
	}

	void Update ()
	{
		if(!touchEnabled)
		{
			ScrollUpdate();
			return;
		}

		// To avoid to one hand close mouse one hand touch, some callback was called first
		bool asTouch = countedFingers_.Count > 0;
		var rt = GetComponent<RectTransform>();
		foreach (var touch in Input.touches)
		{
			Vector2 position;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, touch.position, uiCamera, out position);
			if (touch.phase == TouchPhase.Began)
			{
				// Out-of-rect touches get no TouchBegan, yet their later Moved and Ended phases
				// are still forwarded.
				if(!allowTouchFromAnywhere && !RectTransformUtility.RectangleContainsScreenPoint(rt, touch.position, uiCamera))
					continue;
				TouchBegan(touch.fingerId, position);
				countedFingers_.Add(touch.fingerId);
				asTouch = true;
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				TouchMoved(touch.fingerId, position);
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				TouchEnded(touch.fingerId, position);
				countedFingers_.Remove(touch.fingerId);
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				TouchCanceled(touch.fingerId);
				countedFingers_.Remove(touch.fingerId);
			}
		}

		if(!asTouch)
		{
			Vector2 mousePosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, new Vector2(Input.mousePosition.x, Input.mousePosition.y), uiCamera, out mousePosition);
			if (Input.GetMouseButtonDown(0))
			{
				if(allowTouchFromAnywhere || RectTransformUtility.RectangleContainsScreenPoint(rt, Input.mousePosition, uiCamera))
				{
					// The mouse always uses id -1, which no real fingerId takes.
					TouchBegan(-1, mousePosition);
					mouseButtonDown_ = true;
				}
			}

			// Fires every frame while held, even if the pointer did not move.
			if (mouseButtonDown_)
			{
				TouchMoved(-1, mousePosition);
			}

			// Release is forwarded even when the press began outside the rect.
			if (Input.GetMouseButtonUp(0))
			{
				TouchEnded(-1, mousePosition);
				mouseButtonDown_ = false;
			}
		}
		
		ScrollUpdate();
	}
}
