using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {


	// Use this for initialization
	void Awake () {
		// Keeps this object across scene loads. Unity only honours this for root objects.
		DontDestroyOnLoad(this);	
	}
}
