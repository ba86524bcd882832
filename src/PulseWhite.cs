/*
 * Flashes a white Image and enlarges the parent, then loops. It fades alpha from 1 to 0 while the
 * parent shrinks from 1.05 times back to normal, waits 1.5 seconds, fades in to half alpha at
 * double speed, then jumps to full alpha and size and fades out again. Stop freezes the cycle with
 * the flash hidden and normal scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulseWhite : MonoBehaviour {
	public Image flash;
	public float decreaseAmount = 1.2f;
	private bool pulse;
	private bool pulseToZero;
	private bool pulseToHalf;
	private float wait;
	private float t;
	private Vector3 parentScale = Vector3.one;
	private Vector3 normalScale = Vector3.one;
	private bool stopped = false;
	private Vector3 maxSize = Vector3.one;

	void Start(){
		flash.color = new Color (1f, 1f, 1f, 0f);
		t = 0f;
		// The parent's starting scale is cached once here, and all later scaling is relative to
		// it.
		parentScale = base.transform.parent.localScale;
		maxSize = parentScale;
		normalScale = parentScale;
		maxSize *= 1.05f;
	}

	void Update(){
		if (stopped)
			return;
		if (pulse && wait <= 0f) {
			// With decreaseAmount 1.2, the fade out takes about 1/1.2 = 0.83 s. The doubled rate
			// of 2.4 reaches half alpha in about 0.5/2.4 = 0.21 s.
			t += decreaseAmount * Time.deltaTime;
			if(pulseToZero){
				flash.color = new Color(1f,1f,1f, Mathf.Lerp(1f, 0f, t));
				parentScale = Vector3.Lerp(maxSize, normalScale, t);
				transform.parent.localScale = parentScale;
			}
			if(pulseToHalf){
				flash.color = new Color(1f,1f,1f, Mathf.Lerp(0f, 1f, t));
			}

			if(pulseToHalf){
				if(flash.color.a >= 0.5f){
					pulseToHalf = false;
					pulseToZero = true;
					t = 0f;
					wait = 0f;
					// Halving undoes the doubling applied when the wait ended, so every fade out
					// runs at the configured rate.
					decreaseAmount = decreaseAmount/2f;
					flash.color = new Color(1f,1f,1f, 1f);
					parentScale = maxSize;
					transform.parent.localScale = parentScale;
				}
			}
			// t reaching 1 drives alpha to 0, which ends the fade out and starts the 1.5 second
			// pause.
			if(flash.color.a <= 0f){
				pulseToZero = false;
				t = 0f;
				wait = 1.5f;
			}
		}

		if (wait > 0) {
			wait -= Time.deltaTime;

			if(wait <= 0f){
				pulseToHalf = true;
				decreaseAmount = 2f * decreaseAmount;
			}
		}
	}

	public void Flash(){
		pulse = true;
		flash.color = new Color (1f, 1f, 1f, 1f);
		pulseToZero = true;
		parentScale = maxSize;
		transform.parent.localScale = parentScale;
	}

	/// <summary>
	/// stopped is never cleared, so Update does nothing after this.
	/// </summary>
	public void Stop(){
		stopped = true;
		flash.color = new Color (1f, 1f, 1f, 0f);
		t = 0f;
		transform.parent.localScale = normalScale;
	}
}
