/*
 * Runs the frame animation only while the Rigidbody2D moves faster than 350 units per second,
 * checked each physics step.
 */
using UnityEngine;

public class PuckAnimation : MonoBehaviour {
	public SimpleFrameAnimation anim;
	public int pucksTouching = 0;
	private bool onGround = false;

	void Start(){
		anim.Pause ();
	}

	void FixedUpdate(){
		if (transform.GetComponent<Rigidbody2D>().velocity.magnitude > 350f) {
			anim.UnPause();
		} else {
			anim.Pause();
		}
	}
}
