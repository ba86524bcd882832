/*
 * Pulse starts one coroutine that grows and shrinks the object between min and max at stepSize per
 * second. Repeat calls are ignored while it runs, and disabling clears the flag so the loop ends.
 */
using UnityEngine;
using System.Collections;

public class PulseButton : MonoBehaviour {
	private bool pulse;
	private Vector3 stepVector = Vector3.one;
	public float max = 1.5f;
	public float min = 1f;
	public float stepSize = 0.2f;
	private bool grow = true;
	/// <summary>
	/// The scale is kept between pulses, so a restarted pulse continues from the last size and
	/// direction.
	/// </summary>
	private Vector3 scale = Vector3.one;

	public void Pulse() {
		if (pulse)
			return;
		pulse = true;
		stepVector = Vector3.one;
		stepVector *= stepSize;
		StartCoroutine (Pulsate ());
	}

	public void OnDisable(){
		pulse = false;
	}

	IEnumerator Pulsate(){
		while (pulse) {
			if(grow){
				scale += stepVector * Time.deltaTime;
				// The check comes after the step, so scale can pass max by up to one frame's step
				// before it turns back.
				if(scale.x > max)
					grow = false;
			}else{
				scale -= stepVector * Time.deltaTime;
				if(scale.x < min)
					grow = true;
			}
			gameObject.transform.localScale = scale;
			yield return null;
		}
	}

}
