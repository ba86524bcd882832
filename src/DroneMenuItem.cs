/*
 * Drone base that eases from its current position to a target along moveCurve. MoveToPosition and
 * MoveToHide set the end point, and Update advances the flight each frame until _moveTime is
 * reached.
 */
using UnityEngine;

public class DroneMenuItem : MonoBehaviour {

	public enum Direction {Up, Down, Left, Right};

	/// <summary>
	/// Hides the inherited Object name, so name on a DroneMenuItem reference reads this field.
	/// </summary>
	public new string name;

	[HideInInspector]
	public int positionIndex;

	protected float _moveTimePosition;
	protected Vector2 _moveStartPosition;
	protected Vector2 _moveEndPosition;
	protected int _movingDirection;
	protected RectTransform _rectTransform;

	public Direction hideDirection;
	public AnimationCurve moveCurve;

	protected float _moveTime = 1f;

	[HideInInspector]
	public DroneMenuHandler Handler {
		get;
		set;
	}

	void Start () {
		_rectTransform = GetComponent<RectTransform>();
	}

	void Update () {
		if (_movingDirection != 0) {
			// Unscaled time keeps drones moving while the time scale is 0.
			UpdateFlight(Time.unscaledDeltaTime * Handler.MoveSpeedMultiplier);
		}
	}

	public virtual float MoveToPosition(int positionIndex) {
		// Fetched again because EnterMenuItem can call this right after instantiation, before
		// Start runs.
		_rectTransform = GetComponent<RectTransform>();
		_moveStartPosition = _rectTransform.position;
		_moveEndPosition = Handler.PositionVector(positionIndex);
		_movingDirection = -1;
		_moveTimePosition = 0f;
		this.positionIndex = positionIndex;
		return _moveTime * Handler.MoveSpeedMultiplier;
	}

	public float MoveToHide() {
		return MoveToHide(hideDirection);
	}

	public virtual float MoveToHide(Direction direction) {
		_rectTransform = GetComponent<RectTransform>();
		_moveStartPosition = _rectTransform.position;
		_moveEndPosition = _moveStartPosition + Handler.OffsetVector(this);
		_movingDirection = -1;
		_moveTimePosition = 0f;
		return _moveTime * Handler.MoveSpeedMultiplier;
	}

	public virtual void UpdateFlight(float dt) {
		bool finished = false;
		// Each frame adds at most 0.05. With multiplier 3 at 60 frames a second, 3/60 is exactly
		// 0.05, and slower frames slow the flight.
		dt = Mathf.Min(dt, 0.05f);
		_moveTimePosition += dt;
		if (_moveTimePosition >= _moveTime) {
			_moveTimePosition = _moveTime;
			finished = true;
		}

		// Only -1 is set here, which gives elapsed time over _moveTime. A positive direction runs
		// the curve backward.
		float progress = _movingDirection > 0 ? _moveTime - _moveTimePosition : _moveTimePosition;
		progress /= _moveTime;

		Vector2 newPosition = _moveStartPosition + (_moveEndPosition - _moveStartPosition) * moveCurve.Evaluate(progress);
		_rectTransform.position = newPosition;

		if (finished) {
			_movingDirection = 0;
		}
	}

	public void SetHandler(DroneMenuHandler handler) {
		Handler = handler;
	}
}
