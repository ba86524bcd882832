/*
 * In Start, caches the parent's 3D Collider unless one is already assigned.
 */
using UnityEngine;

public class BasketballGoalDenier : MonoBehaviour {
	Collider goal;
	// Use this for initialization
	void Start () {
		if(goal == null) {
			goal = transform.parent.GetComponent<Collider>();
		}
	
	}

	void OnTriggerEnter(Collider other) {
	}
}
