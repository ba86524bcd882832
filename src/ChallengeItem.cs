/*
 * Collectible that reports its id once to the ItemCollection above it when a player part touches
 * it.
 */
using UnityEngine;

public class ChallengeItem : MonoBehaviour {
	/// <summary>
	/// This counter is static, so ids increase across every instance that has no preset id.
	/// </summary>
	public static int uid = 0;
	public bool triggered;
	public int id = -1;
	// Use this for initialization
	void Start () {
		if(id == -1) {
			id = uid;
			uid++;
		}
		if(SingletonBase<QualitySettingsManager>.Instance.GetQualityLevel () != 0 ){
			// The first child is enabled only at quality levels other than 0.
			transform.GetChild(0).gameObject.SetActive(true);
		}
	
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(triggered) {
			return;
		}
		if(other.tag == "Body" || other.tag == "Helmet" || other.tag == "Tyre" || other.tag == "Part") {
			GetComponentInParent<ItemCollection>().ItemCollected(id);
			// triggered is set after reporting, so later touches are ignored.
			triggered = true;
			SingletonBase<AudioManager>.Instance.FXPlayOneShot ("collect_05");
		}
	}
}
