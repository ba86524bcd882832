/*
 * Slides a UI element into its laid-out anchored position each time it is enabled, starting 600
 * units away on the chosen side.
 */
using UnityEngine;

public class SlideInEffect : MonoBehaviour {

	public enum FromDirection {
		Left,
		Right,
		Top,
		Bottom
	}

	public FromDirection from;

	public float slideSpeed;
	private RectTransform myTransform;
	private Vector3 targetPos;
	private float step;
	private bool targetPosReached;
	
	private void Awake() {
		myTransform = GetComponent<RectTransform>();
	}
	
	private void Update() {
		if (targetPosReached) {
			return;
		}
		
		// The speed is in units per second. MoveTowards lands exactly on the target instead of
		// overshooting, which lets the exact equality check below succeed and stop further
		// updates.
		step = slideSpeed * Time.deltaTime;

		myTransform.anchoredPosition = Vector3.MoveTowards (myTransform.anchoredPosition, targetPos, step);

		if (myTransform.anchoredPosition.Equals((Vector2)targetPos)) {
			targetPosReached = true;
		}
	}

	private void OnEnable() {
		// The current anchored position becomes the target, so the element must already sit at its
		// final spot when enabled.
		targetPos = myTransform.anchoredPosition;

		switch (from) {
		case FromDirection.Left:
			myTransform.anchoredPosition = new Vector3 (targetPos.x - 600, targetPos.y, 0);
			break;
		case FromDirection.Right:
			myTransform.anchoredPosition = new Vector3 (targetPos.x + 600, targetPos.y, 0);
			break;
		case FromDirection.Top:
			myTransform.anchoredPosition = new Vector3 (targetPos.x, targetPos.y + 600, 0);
			break;
		case FromDirection.Bottom:
			myTransform.anchoredPosition = new Vector3 (targetPos.x, targetPos.y - 600, 0);
			break;
		}


		targetPosReached = false;
	}

	private void OnDisable() {
		// Snapping back to the target on disable means the next OnEnable reads the correct target,
		// even if the slide was cut short.
		myTransform.anchoredPosition = targetPos;
	}
}
