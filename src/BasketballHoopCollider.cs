/*
 * Tracks footballs inside a hoop trigger. It also plays chain sounds when a ball or player part
 * enters.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasketballHoopCollider : MonoBehaviour {
	public BasketballHoopCollider pair;
	public List<Collider2D> balls = new List<Collider2D>();

	void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.tag  == "Football" || other.gameObject.tag == "Helmet"|| other.gameObject.tag == "Body"|| other.gameObject.tag == "Tyre") {
			SingletonBase<AudioManager>.Instance.PlayRandomFXOneShot(new string[]{"Chain_move_long1", "Chain_move_long2", "Chain_move_long2", "Chain_move_short1", "Chain_move_short2", "Chain_move_short3"}, 0.5f);
		}
	}

	private void OnTriggerStay2D(Collider2D other) {
		if(other.tag == "Football") {
			// A ball already held by the paired collider is not added here, so only one collider
			// of the pair lists it.
			if(pair != null && pair.balls.Contains(other)) {
				return;
			}
			if(balls.Contains(other)) {
				return;
			}
			balls.Add(other);
		}
	}

	void Update() {
		// Iterates backward so RemoveAt does not skip entries, and drops balls that were destroyed
		// or deactivated without an exit event.
		for(int i = balls.Count-1; i >= 0; i--) {
			if(balls[i] == null || !balls[i].gameObject.activeInHierarchy) {
				balls.RemoveAt(i);
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other) {
		if(other.tag == "Football") {
			balls.Remove(other);
		}
	}
}
