/*
 * While a Football-tagged collider stays in the trigger, shows this side's frame if this trigger
 * is lower than otherSide, otherwise otherSide's frame. When lower, it also draws the parent one
 * sorting order above the ball. Ground contact shows this side's frame only while the parent's
 * pucksTouching is zero.
 */
using UnityEngine;

public class PuckTrigger : MonoBehaviour {
	public int frameToShow;
	public SimpleFrameAnimation anim;
	public GameObject otherSide;

	void OnTriggerStay2D(Collider2D coll) {
		if (coll.tag.Equals ("Football")) {

			if (transform.position.y < otherSide.transform.position.y) {
				anim.ChangeFrameTo(frameToShow);
				transform.parent.GetComponent<SpriteRenderer>().sortingOrder = coll.gameObject.GetComponent<SpriteRenderer>().sortingOrder + 1;
			} else {
				anim.ChangeFrameTo(otherSide.GetComponent<PuckTrigger>().frameToShow);
			}
			// OnTriggerStay2D fires every physics step of overlap, so this counts steps rather
			// than balls, until OnTriggerExit2D resets it to zero.
			transform.parent.GetComponent<PuckAnimation>().pucksTouching++;

		} else if (coll.tag.Equals ("Ground")) {
			if(transform.parent.GetComponent<PuckAnimation>().pucksTouching == 0)
				anim.ChangeFrameTo(frameToShow);
		}
	}

	void OnTriggerExit2D(Collider2D coll) {
		if (coll.tag.Equals ("Football")) {
			transform.parent.GetComponent<PuckAnimation>().pucksTouching = 0;
		}
	}
}
