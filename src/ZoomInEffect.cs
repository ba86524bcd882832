/*
 * After each enable, grows the object from startScale toward 1 by a fixed amount each frame, then
 * snaps to exactly one.
 */
using UnityEngine;

public class ZoomInEffect : MonoBehaviour {

	public float startScale;
	public float zoomSpeed;
	private Transform myTransform;
	private Vector3 step;
	private bool targetScaleReached;
	
	private void Awake() {
		myTransform = transform;
		// The step is fixed in Awake, so changing zoomSpeed later has no effect. Z stays 0 until
		// the snap sets it to 1.
		step = new Vector3 (zoomSpeed, zoomSpeed, 0);
	}
	
	private void Update() {
		if (targetScaleReached) {
			return;
		}

		myTransform.localScale += step;
		
		// Both x and y must reach 1, so the finish waits for the slower axis.
		if (myTransform.localScale.x >= 1) {
			if (myTransform.localScale.y >= 1) {
				myTransform.localScale = Vector3.one;
				targetScaleReached = true;
			}
		}
	}

	private void OnEnable() {
		myTransform.localScale = new Vector3 (startScale, startScale, 0);
		targetScaleReached = false;
	}
}
