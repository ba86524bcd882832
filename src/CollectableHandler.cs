/*
 * Shows collectables one at a time. Start links each non-null entry to this handler and hides
 * every entry but the first non-null one, and each ObjectCollected call moves the index on and
 * activates the next non-null entry.
 */
using UnityEngine;

public class CollectableHandler : MonoBehaviour {
	public GameObject[] collectables;
	private int _currentObjectIndex;
	// Use this for initialization
	void Start () {
		_currentObjectIndex = 0;
		for(int i = 0; i < collectables.Length; i++) {
			if(collectables[i] == null) {
				// Leading null slots move the starting index past them.
				if(i == _currentObjectIndex)
					_currentObjectIndex++;
				continue;
			}
			collectables[i].GetComponent<CollectableItemBehavior>().handler = this;
			if(i != _currentObjectIndex) {
				collectables[i].SetActive(false);
			}
		}
	}

	public void ObjectCollected() {
		_currentObjectIndex ++;
		if(_currentObjectIndex < collectables.Length) {
			if(collectables[_currentObjectIndex] != null) {
				collectables[_currentObjectIndex].SetActive(true);
			} else {
				while(++_currentObjectIndex < collectables.Length) {
					if(collectables[_currentObjectIndex] != null) {
						collectables[_currentObjectIndex].SetActive(true);
						break;
					}
				}
			}
		}
	}
}
