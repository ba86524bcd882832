/*
 * Plays one of two rim sound effects, chosen at random, when a football, helmet, body or tyre hits
 * this object.
 */
using UnityEngine;

public class HoopBehaviour : MonoBehaviour {

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Football" || coll.gameObject.tag == "Helmet" || coll.gameObject.tag == "Body" || coll.gameObject.tag == "Tyre")
		{
			SingletonBase<AudioManager>.Instance.PlayRandomFXOneShot(new string[] { "Rim", "Rim2" }, 1f, 1f, 0f);
		}
	}

}
