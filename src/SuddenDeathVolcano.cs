using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;

/// <summary>
/// A volcano at the bottom middle of the arena for sudden death: while invoked, it throws a lava
/// rock up every spawnInterval seconds, at up to 45 degrees either side of straight up, and the
/// rocks fall back under gravity. Stop ends the eruption; a retract ends it too, and a fast one
/// also removes the rocks in the air.
/// </summary>
public class SuddenDeathVolcano : MonoBehaviour, ISuddenDeath {

	public float spawnInterval = 0.7f;
	public float launchSpeed = 250f;

	private bool _erupting;
	private Transform _volcano;
	private List<GameObject> _rocks = new List<GameObject>();

	protected virtual void Awake() {
		Vector3 position = new Vector3(0, -GlobalConstants.LevelHeightInPixels / 2, 0);
		GameObject volcano = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Volcano"), position, Quaternion.identity);
		_volcano = volcano.transform;
		_volcano.parent = this.gameObject.transform;
	}

	public void Invoke() {
		if (!_erupting) {
			_erupting = true;
			StartCoroutine("Erupt");
		}
	}

	public void Retract(bool fastRetract) {
		Stop();
		if (fastRetract) {
			RemoveRocks();
		}
	}

	public void Stop() {
		_erupting = false;
		StopCoroutine("Erupt");
	}

	public void Reset() {
		Stop();
		RemoveRocks();
	}

	private IEnumerator Erupt() {
		while (true) {
			GameObject rock = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/VolcanoRock"), _volcano.position, Quaternion.identity);
			rock.transform.parent = this.gameObject.transform;
			Vector2 direction = Quaternion.Euler(0, 0, Random.Range(-45f, 45f)) * Vector2.up;
			rock.GetComponent<Rigidbody2D>().velocity = direction * launchSpeed;
			_rocks.Add(rock);
			// Rocks already destroyed are taken off the list.
			_rocks.RemoveAll(r => r == null);
			yield return new WaitForSeconds(spawnInterval);
		}
	}

	private void RemoveRocks() {
		foreach (GameObject rock in _rocks) {
			if (rock != null) {
				Destroy(rock);
			}
		}
		_rocks.Clear();
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		// The rocks block no spawn position.
		return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Volcano;
	}
}
