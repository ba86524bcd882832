/*
 * Moves the object back and forth on both axes each frame, reversing each axis on its own once it
 * has covered its distance. Speeds are units per frame, with no frame-time scaling.
 */
using UnityEngine;

public class ShakeEffect : MonoBehaviour {

	public float horizontalDistance;
	public float verticalDistance;
	public float horizontalSpeed;
	public float verticalSpeed;

	private Transform myTransform;
	private int horizontalDirection;
	private int verticalDirection;
	private float movedVertical;
	private float movedHorizontal;

	private void Awake() {
		myTransform = transform;
	}

	private void OnEnable() {
		// Starting halfway makes the first leg half as long, so the shake swings about the
		// position held when enabled.
		movedVertical = verticalDistance / 2;
		movedHorizontal = horizontalDistance / 2;

		horizontalDirection = 1;
		verticalDirection = 1;
	}

	private void Update() {
		float horizontalStep = horizontalSpeed;
		float verticalStep = verticalSpeed;

		movedVertical += verticalSpeed;
		movedHorizontal += horizontalSpeed;

		// Shortens the final step so a leg ends exactly at the distance. With distance 10, speed 3
		// and 9 already moved, the counter reaches 12 and the step is 3 - 2 = 1.
		if (movedVertical > verticalDistance) {
			verticalStep = verticalSpeed - (movedVertical - verticalDistance);
		}

		if (movedHorizontal > horizontalDistance) {
			horizontalStep = horizontalSpeed - (movedHorizontal - horizontalDistance);
		}

		Vector3 step = new Vector3 (horizontalDirection * horizontalStep, verticalDirection * verticalStep, 0);

		myTransform.position += step;
		
		// The counter resets to zero rather than to the overshoot, because the clipped step
		// already ended the leg exactly.
		if (movedVertical >= verticalDistance) {
			movedVertical = 0;
			verticalDirection *= -1;
		}
		
		if (movedHorizontal >= horizontalDistance) {
			movedHorizontal = 0;
			horizontalDirection *= -1;
		}
	}
}
