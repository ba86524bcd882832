/*
 * The spikes object is made in Awake below the floor, and the other methods need it, so Awake must
 * run first. Invoke, Retract and Stop only set state, and FixedUpdate moves the spikes by it.
 * Ascending climbs until the spikes snap to the highest position and turn Stationary. Descending
 * and FastRetracting sink until they snap to the lowest position and turn Inactive.
 * GetFreeSpawnPositions drops each position that has a spike collider nearby.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

/// <summary>
/// Spikes that rise out of the floor for sudden death, like the rising water: they move between a
/// lowest position below the floor and a highest one spikesHeight above it.
/// </summary>
public class SuddenDeathSpikes : MonoBehaviour, ISuddenDeath {

	public float spikesHeight = 40f;
	// A spawn position closer than this to a spike is not free.
	public float spawnClearance = 30f;

	protected SuddenDeathState state;
	protected Transform _spikes;
	protected Vector3 _highestPosition;
	protected Vector3 _lowestPosition;
	/// <summary>
	/// Speeds are in units per second and are scaled by Time.fixedDeltaTime each physics step; the
	/// downward ones are negative because MoveDown adds them to y.
	/// </summary>
	protected float _descentSpeed = -10f;
	protected float _ascentSpeed = 20f;
	private float _fastRetractSpeed = -60f;

	protected virtual void Awake() {
		// For a level 480 high and spikesHeight 40, the spikes rest at y = -280 and rise to y =
		// -240.
		_lowestPosition = new Vector3(0, -GlobalConstants.LevelHeightInPixels / 2 - spikesHeight, 0);
		_highestPosition = new Vector3(0, -GlobalConstants.LevelHeightInPixels / 2, 0);

		GameObject spikesContainer = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Spikes"), _lowestPosition, Quaternion.identity);
		_spikes = spikesContainer.transform;
		_spikes.parent = this.gameObject.transform;
		state = SuddenDeathState.Inactive;
	}

	protected virtual void FixedUpdate() {
		switch (state) {
		case SuddenDeathState.Descending:
			MoveDown(_descentSpeed);
			break;
		case SuddenDeathState.FastRetracting:
			MoveDown(_fastRetractSpeed);
			break;
		case SuddenDeathState.Ascending:
			_spikes.position += new Vector3(0, _ascentSpeed, 0) * Time.fixedDeltaTime;
			// Snapping to the highest position keeps the last step from overshooting it.
			if (_spikes.position.y >= _highestPosition.y) {
				_spikes.position = _highestPosition;
				state = SuddenDeathState.Stationary;
			}
			break;
		}
	}

	private void MoveDown(float speed) {
		_spikes.position += new Vector3(0, speed, 0) * Time.fixedDeltaTime;
		if (_spikes.position.y <= _lowestPosition.y) {
			_spikes.position = _lowestPosition;
			state = SuddenDeathState.Inactive;
		}
	}

	public void Invoke() {
		// Spikes already at the top go straight to Stationary, so no ascent runs.
		if (_spikes.position.y < _highestPosition.y) {
			state = SuddenDeathState.Ascending;
		} else {
			state = SuddenDeathState.Stationary;
		}
	}

	public void Retract(bool fastRetract) {
		// Retracting spikes that are already down leaves them Inactive.
		if (state != SuddenDeathState.Inactive) {
			state = fastRetract ? SuddenDeathState.FastRetracting : SuddenDeathState.Descending;
		}
	}

	/// <summary>
	/// Stop freezes the spikes wherever they are, even partway, since FixedUpdate moves nothing
	/// while Stationary.
	/// </summary>
	public void Stop() {
		state = SuddenDeathState.Stationary;
	}

	public void Reset() {
		_spikes.position = _lowestPosition;
		state = SuddenDeathState.Inactive;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		List<Vector3> freePositions = new List<Vector3>();
		foreach (Vector3 pos in positions) {
			bool free = true;
			foreach (Collider2D other in Physics2D.OverlapCircleAll((Vector2)pos, spawnClearance)) {
				// IsChildOf is also true for _spikes itself, so a collider on the container or on
				// any spike under it makes the position not free.
				if (other.transform.IsChildOf(_spikes)) {
					free = false;
					break;
				}
			}
			if (free) {
				freePositions.Add(pos);
			}
		}
		return freePositions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Spikes;
	}
}
