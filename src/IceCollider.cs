/*
 * Swaps physics materials on tyres and footballs inside this trigger. While one stays inside, it
 * gets an ice material. On exit, a tyre gets back its own original material and a football gets
 * the snow material. Other tags are left alone.
 */
using System;
using UnityEngine;

public class IceCollider : MonoBehaviour
{
    public PhysicsMaterial2D iceRubber;

	public PhysicsMaterial2D icePuck;

	public PhysicsMaterial2D snowPuck;

	/// <summary>
	/// When true, objects on ice are tinted black and turn white again when they leave.
	/// </summary>
	private bool debugColorsEnabled;

	/// <summary>
	/// Runs on every physics step while the colliders overlap, so the ice material is reapplied for
	/// as long as the object stays.
	/// </summary>
	private void OnTriggerStay2D(Collider2D coll) {
		ColliderIsOnIce(coll);
	}

	private void OnTriggerExit2D(Collider2D coll) {
		if (coll.tag.Equals("Tyre")) {
			coll.sharedMaterial = coll.GetComponent<TyreBehaviour>().originalTyreMaterial;
			if (debugColorsEnabled) {
				coll.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
			}
		} else if (coll.tag.Equals("Football")) {
			coll.sharedMaterial = snowPuck;
			if (debugColorsEnabled) {
				coll.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
			}
		}
	}

	private void ColliderIsOnIce(Collider2D coll) {
		if (coll.tag.Equals("Tyre")) {
			coll.sharedMaterial = iceRubber;
			if (debugColorsEnabled) {
				coll.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f);
			}
		} else if (coll.tag.Equals("Football")) {
			coll.sharedMaterial = icePuck;
			if (debugColorsEnabled) {
				coll.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f);
			}
		}
	}
}
