using UnityEngine;

public class BeamOfLightBehavior : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Attaches the beam to the body of the first car owned by player 1; if there is none, it
		// stays where it is.
		var cars = FindObjectsOfType<CarBehavior>();
		foreach(var car in cars)
		{
			if(car.GetComponent<CarBehavior>().GetPlayer() == 1)
			{
				this.transform.parent = car.Body.transform;
				this.transform.position = car.Body.transform.position;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
