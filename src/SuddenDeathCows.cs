using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;

/// <summary>
/// Cows that drop on the arena for sudden death: while invoked, one falls from above the top edge
/// at a random place every spawnInterval seconds and comes down under gravity. Stop ends the
/// drop; a retract ends it too, and a fast one also removes the cows already dropped.
/// </summary>
public class SuddenDeathCows : MonoBehaviour, ISuddenDeath {

	public float spawnInterval = 1f;

	private bool _dropping;
	private List<GameObject> _cows = new List<GameObject>();

	public void Invoke() {
		if (!_dropping) {
			_dropping = true;
			StartCoroutine("Drop");
		}
	}

	public void Retract(bool fastRetract) {
		Stop();
		if (fastRetract) {
			RemoveCows();
		}
	}

	public void Stop() {
		_dropping = false;
		StopCoroutine("Drop");
	}

	public void Reset() {
		Stop();
		RemoveCows();
	}

	private IEnumerator Drop() {
		while (true) {
			float x = Random.Range(-GlobalConstants.LevelWidthInPixels / 2, GlobalConstants.LevelWidthInPixels / 2);
			Vector3 position = new Vector3(x, GlobalConstants.LevelHeightInPixels / 2 + 20f, 0);
			GameObject cow = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Cow"), position, Quaternion.identity);
			cow.transform.parent = this.gameObject.transform;
			// A random spin; gravity does the rest.
			cow.GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-180f, 180f);
			_cows.Add(cow);
			// Cows already destroyed are taken off the list.
			_cows.RemoveAll(a => a == null);
			yield return new WaitForSeconds(spawnInterval);
		}
	}

	private void RemoveCows() {
		foreach (GameObject cow in _cows) {
			if (cow != null) {
				Destroy(cow);
			}
		}
		_cows.Clear();
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		// Falling cows block no spawn position.
		return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Cows;
	}
}
