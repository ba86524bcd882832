/*
 * Makes a UI element drift and sway around its starting pose. Its x and y each ease toward random
 * targets inside a square of side rectSize, and its z rotation swings within plus or minus
 * maxRotation. One animation curve shapes all three motions.
 */
using UnityEngine;

public class ConstantWiggleMovement : MonoBehaviour {
	public float rectSize = 10f;
	public AnimationCurve curve;
	public float maxRotation = 3f;
	public float movementTime = 3f;
	public float rotationTime = 3.5f;

	private float _startRotation;
	private Vector2 _startPosition;
	
	private float _timer1;
	private float _timer2;
	private float _rotationTimer;
	private float _move1Target;
	private float _move2Target;
	private float _previous1Target;
	private float _previous2Target;
	private RectTransform _rt;
	// Use this for initialization
	void Start () {
		Reset();
	}

	public void Reset() {
		_timer1 = 0f;
		// Half-period offsets keep the x target, the y target and the rotation from changing at
		// the same moment.
		_timer2 = movementTime/2;
		_rotationTimer = rotationTime/2;
		_rt = this.GetComponent<RectTransform>();
		_startRotation = _rt.localEulerAngles.z;
		_startPosition = _rt.localPosition;
		NewMovementTarget(1);
		NewMovementTarget(2);
		// Overwriting the previous targets that NewMovementTarget just set makes the first move
		// start from the rest position.
		_previous1Target = _startPosition.x;
		_previous2Target = _startPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		float dt = Time.deltaTime;
		_timer1 += dt;
		_timer2 += dt;
		_rotationTimer += dt;
		
		if (_timer1 > movementTime) {
			// Subtracting instead of zeroing keeps the overshoot, so the timing does not drift.
			_timer1 -= movementTime;
			NewMovementTarget(1);
		}
		if (_timer2 > movementTime) {
			_timer2 -= movementTime;
			NewMovementTarget(2);
		}
		
		float movement1 = _previous1Target + ((_move1Target - _previous1Target) * curve.Evaluate(_timer1/movementTime));
		float movement2 = _previous2Target + ((_move2Target - _previous2Target) * curve.Evaluate(_timer2/movementTime));
		
		_rt.localPosition = new Vector2(movement1, movement2);
		_rt.localEulerAngles = new Vector3(0f, 0f, _startRotation - maxRotation + (maxRotation * 2f * curve.Evaluate(Mathf.PingPong(_rotationTimer/rotationTime, 1f))));
	}
	
	private void NewMovementTarget(int direction) {
		if (direction == 1) {
			_previous1Target = _move1Target;
			// With rectSize 10 and a start x of 0, targets fall in -5..5.
			_move1Target = _startPosition.x - rectSize/2 + rectSize * UnityEngine.Random.Range(0f, 1f);
		}
		if (direction == 2) {
			_previous2Target = _move2Target;
			_move2Target = _startPosition.y - rectSize/2 + rectSize * UnityEngine.Random.Range(0f, 1f);
		}
	}
}
