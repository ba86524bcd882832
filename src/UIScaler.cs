/*
 * On each enable, stretches this UI element's width and/or height to the canvas's size, leaving
 * the other dimension as it was.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour {
	
	public Canvas canvas;
	public bool fillWidth;
	public bool fillHeight;
	private RectTransform _rectTransform;
	private float _canvasHeight;
	private float _canvasWidth;

	private void Awake() {
		_rectTransform = gameObject.GetComponent<RectTransform>();
		
	}
	
	private void OnEnable() {
		// Falls back from the assigned canvas to the nearest parent canvas, then to any canvas in
		// the scene. The choice is kept for later enables.
		if (canvas == null) {
			canvas = GetComponentInParent<Canvas>();
		}

		if (canvas == null) {
			canvas = FindObjectOfType<Canvas>();
		}

		// Abs keeps the target size non-negative even if the canvas sizeDelta is negative.
		_canvasHeight = Mathf.Abs(canvas.GetComponent<RectTransform>().sizeDelta.y);
		_canvasWidth = Mathf.Abs (canvas.GetComponent<RectTransform>().sizeDelta.x);

		if (fillHeight) {
			FillCanvasHeight();
		}

		if (fillWidth) {
			FillCanvasWidth();
		}
	}
	
	private void FillCanvasWidth() {
		Vector2 size = new Vector2 (_canvasWidth, _rectTransform.sizeDelta.y);
		_rectTransform.sizeDelta = size;
	}

	private void FillCanvasHeight () {
		Vector2 size = new Vector2 (_rectTransform.sizeDelta.x, _canvasHeight);
		_rectTransform.sizeDelta = size;
	}
}
