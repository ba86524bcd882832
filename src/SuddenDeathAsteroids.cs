using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;

/// <summary>
/// Asteroids that rain on the arena for sudden death: while invoked, one falls from above the top
/// edge at a random place every spawnInterval seconds, slanting down at fallSpeed. Stop ends the
/// rain; a retract ends it too, and a fast one also removes the asteroids still falling.
/// </summary>
public class SuddenDeathAsteroids : MonoBehaviour, ISuddenDeath {

	public float spawnInterval = 1f;
	public float fallSpeed = 150f;

	private bool _raining;
	private List<GameObject> _asteroids = new List<GameObject>();

	public void Invoke() {
		if (!_raining) {
			_raining = true;
			StartCoroutine("Rain");
		}
	}

	public void Retract(bool fastRetract) {
		Stop();
		if (fastRetract) {
			RemoveAsteroids();
		}
	}

	public void Stop() {
		_raining = false;
		StopCoroutine("Rain");
	}

	public void Reset() {
		Stop();
		RemoveAsteroids();
	}

	private IEnumerator Rain() {
		while (true) {
			float x = Random.Range(-GlobalConstants.LevelWidthInPixels / 2, GlobalConstants.LevelWidthInPixels / 2);
			Vector3 position = new Vector3(x, GlobalConstants.LevelHeightInPixels / 2 + 20f, 0);
			GameObject asteroid = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Asteroid"), position, Quaternion.identity);
			asteroid.transform.parent = this.gameObject.transform;
			// Each falls toward the middle, slanting by up to 30 degrees from straight down.
			Vector2 direction = Quaternion.Euler(0, 0, -Mathf.Sign(x) * Random.Range(0f, 30f)) * Vector2.down;
			asteroid.GetComponent<Rigidbody2D>().velocity = direction * fallSpeed;
			_asteroids.Add(asteroid);
			// Asteroids already gone are dropped from the list.
			_asteroids.RemoveAll(a => a == null);
			yield return new WaitForSeconds(spawnInterval);
		}
	}

	private void RemoveAsteroids() {
		foreach (GameObject asteroid in _asteroids) {
			if (asteroid != null) {
				Destroy(asteroid);
			}
		}
		_asteroids.Clear();
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		// Falling asteroids block no spawn position.
		return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Asteroids;
	}
}
