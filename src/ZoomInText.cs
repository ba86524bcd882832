/*
 * Animates a text's scale and horizontal position from curves sampled over the time since it was
 * enabled. It uses the alternative scale curve in multiplayer and hides itself when a round
 * starts.
 */
using UnityEngine;

public class ZoomInText : MonoBehaviour {

	public AnimationCurve scaleEasing;
	public AnimationCurve scaleEasingAlternative;

	public AnimationCurve horizontalOffset;
	public float horizontalSpeed;
	public float maxOffset;

	public float scaleSpeed = 0.2f;

	private float timePassed;
	private Transform _transform;
	private bool easingCompleted;
	private Vector3 origPos;
	private AnimationCurve _selectedScaleEasing;

	private void Awake() {
		_transform = GetComponent<Transform>();
		origPos = _transform.position;
	}

	private void Start() {
		
	}

	private void Update() {
		timePassed += Time.deltaTime;
		// Each curve is sampled at elapsed seconds times its speed. X is set directly to the curve
		// value × maxOffset, not added to the original position.
		float scale = _selectedScaleEasing.Evaluate(timePassed * scaleSpeed);

		_transform.localScale = new Vector3(scale, scale, 1);

		float easedOffset = horizontalOffset.Evaluate(timePassed * horizontalSpeed) * maxOffset;

		_transform.position = new Vector3(easedOffset, _transform.position.y, _transform.position.z);
	}

	private void OnEnable() {
		// Subscribing on enable and unsubscribing on disable means a hidden text holds no handler.
		// The timer and the scale curve are re-chosen on every enable.
		BaseScene.GameStateChanged += DisableText;
		timePassed = 0;

		_selectedScaleEasing = scaleEasing;

		if (GameManager.Instance.selectedGameMode == Utils.GameMode.Multiplayer) {
			_selectedScaleEasing = scaleEasingAlternative;
		}
	}

	private void OnDisable() {
		BaseScene.GameStateChanged -= DisableText;
	}

	private void DisableText(GameStateEvent gameState) {
		// Only RoundStarted hides the text. Position and scale are reset first, with the position
		// taken from Awake, before the object is deactivated.
		if (gameState == GameStateEvent.RoundStarted) {
			_transform.position = origPos;
			_transform.localScale = new Vector3 (0, 0, 0);
			gameObject.SetActive(false);
		}
	}
}
