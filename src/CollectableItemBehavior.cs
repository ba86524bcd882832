using UnityEngine;

/// <summary>
/// An item a car picks up by touching it with any of its parts. It counts once for the scene, tells
/// its handler to show the next item, and hides itself.
/// </summary>
public class CollectableItemBehavior : MonoBehaviour {

	public CollectableHandler handler;

	void OnTriggerEnter2D(Collider2D other) {
		if (other.tag == "Body" || other.tag == "Helmet" || other.tag == "Tyre" || other.tag == "Part") {
			gameObject.SetActive(false);
			SingletonBase<AudioManager>.Instance.FXPlayOneShot("collect_05");
			GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>().ItemCollected(gameObject);
			if (handler != null) {
				handler.ObjectCollected();
			}
		}
	}
}
