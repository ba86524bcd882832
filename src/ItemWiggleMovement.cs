/*
 * Makes an object drift and rock around its starting local pose. X and Y each ease toward a random
 * target inside a square of side rectSize centred on the start, taking movementTime per leg. Y
 * starts half a leg ahead, so the two axes change targets at different moments. Rotation swings
 * between the start angle plus and minus maxRotation, using curve on a ping-pong over
 * rotationTime. Reset records the start pose and first targets, and Update relies on them.
 */
using System;
using UnityEngine;

public class ItemWiggleMovement : MonoBehaviour
{
    public float rectSize = 10;

    public float maxRotation = 3;

    public float movementTime = 3;

    public float rotationTime = 3.5f;

    public AnimationCurve curve;

    private float _startRotation;
    private Vector2 _startPosition;

    private float _timer1, _timer2;
    private float _rotationTimer;

    private float _move1Target, _move2Target;

    private float _previous1Target, _previous2Target;

    private Transform _rt;

    // Use this for initialization
    void Start()
    {
        this.Reset();
    }

    public void Reset()
    {
        _timer1 = 0;
        // The half-period offsets put Y movement and rotation out of phase with X from the first
        // frame.
        _timer2 = (movementTime / 2f);
        _rotationTimer = rotationTime / 2f;
        _rt = this.GetComponent<Transform>();

        _startRotation = _rt.localEulerAngles.z;
        _startPosition = _rt.localPosition;

        // NewMovementTarget copies the old target into the previous one. The two lines after it
        // then replace those with the start position, so the first leg begins where the object
        // already is.
        NewMovementTarget(1);
        NewMovementTarget(2);

        _previous1Target = _startPosition.x;
        _previous2Target = _startPosition.y;
    }

    void Update ()
    {
        float deltaTime;

        // When the game is paused (timeScale 0), unscaled time capped at 0.02 s keeps the wiggle
        // moving without large jumps.
        if(Time.deltaTime <= 0f)
            deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.02f);      
        else
            deltaTime = Time.deltaTime;
            
        // Set time
        _timer1 += deltaTime;
        _timer2 += deltaTime;

        // Rotation
        _rotationTimer += deltaTime;

        // Check for movement limit
        if (_timer1 > movementTime)
        {
            // Subtracting instead of zeroing keeps the overshoot. For example, a timer of 3.1 with
            // movementTime 3 starts the next leg at 0.1.
            _timer1 -= movementTime;
            this.NewMovementTarget(1);
        }

        if (_timer2 > movementTime)
        {
            _timer2 -= movementTime;
            this.NewMovementTarget(2);
        }

        // Calculate new position
        float new1Pos = _previous1Target + ((_move1Target - _previous1Target) * curve.Evaluate(_timer1 / movementTime));
        // Each axis goes from its previous target to its new one, weighted by curve at the leg's
        // progress from 0 to 1.
        float new2Pos = _previous2Target + ((_move2Target - _previous2Target) * curve.Evaluate(_timer2 / movementTime));

        // Move
        _rt.localPosition = new Vector2(new1Pos, new2Pos);

        // Calculate new rotation    
        this._rt.localEulerAngles = new Vector3(0, 0, this._startRotation - this.maxRotation + ((this.maxRotation * 2) * curve.Evaluate(Mathf.PingPong((_rotationTimer / rotationTime), 1))));
    }

    void NewMovementTarget(int direction)
    {
        if (direction == 1)
        {
            _previous1Target = _move1Target;
            // For example, rectSize 10 and start x 0 give a target between -5 and 5.
            _move1Target = _startPosition.x - rectSize / 2f + (rectSize * UnityEngine.Random.Range(0f, 1f));
        }

        if (direction == 2)
        {
            _previous2Target = _move2Target;
            _move2Target = _startPosition.y - rectSize / 2f + (rectSize * UnityEngine.Random.Range(0f, 1f));
        }
    }
}
