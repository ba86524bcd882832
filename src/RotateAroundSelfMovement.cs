/*
 * Spins the object around its local z axis, by speed degrees per frame in Update, or by speed
 * degrees per second in FixedUpdate when useFixedUpdate is set. With UseLimits, speed flips sign
 * when the angle passes maxAngle or minAngle, which makes it swing. smoothingForAngles eases the
 * speed from half to full over time seconds after each flip.
 */
using UnityEngine;

public class RotateAroundSelfMovement : MonoBehaviour {
	public float speed = 5f;
	public bool rotateWhenPaused = true;
	public bool randomizeDirection = false;
	public bool useFixedUpdate = false;
	public bool UseLimits = false;
	public float minAngle = 0f;
	public float maxAngle = 0f;
	public bool smoothingForAngles;
	public float time;
	private float currentTime;

	private Transform _transform;

	void Awake()
	{
		// The direction is randomized only when no network client is active.
		if(!UnityEngine.Networking.NetworkClient.active && randomizeDirection && UnityEngine.Random.Range(0,2) == 0)
			speed = -speed;

		// The first swing starts halfway through the easing.
		currentTime = time/2f;

		_transform = GetComponent<Transform>();
	}

	void Update () 
	{
		if(UseLimits)
		{
			if(speed > 0f)
			{
				// Quaternion z is positive for angles between 0 and 180. Euler z is 0..360, so an
				// angle of -10 reads 350, and subtracting 360 below gives -10 to compare with
				// minAngle.
				if(_transform.localRotation.z > 0f)
				{
					if(_transform.localEulerAngles.z > maxAngle)
					{
						currentTime = 0f;
						speed = -speed;
					}
				}
			}
			else
			{
				if(_transform.localRotation.z < 0f)
				{
					if(_transform.localEulerAngles.z - 360f < minAngle)
					{
						currentTime = 0f;
						speed = -speed;
					}
				}
			}
		}
		
		if (!useFixedUpdate && (Time.timeScale != 0 || rotateWhenPaused))
		{
			_transform.Rotate(0, 0, speed);
		}
	}

	void FixedUpdate () {
		// && binds tighter than ||, so this returns when fixed update is off, or when the game is
		// paused and rotateWhenPaused is false.
		if(!useFixedUpdate || Time.timeScale == 0 && !rotateWhenPaused)
			return;

		if(smoothingForAngles && UseLimits && time > 0f)
		{
			currentTime += Time.fixedDeltaTime;
			if(speed > 0f)
				_transform.Rotate(0, 0, Mathf.Lerp(speed * 0.5f, speed, currentTime/time) * Time.fixedDeltaTime);
			else
				_transform.Rotate(0, 0, -Mathf.Lerp(-speed * 0.5f, -speed, currentTime/time) * Time.fixedDeltaTime);
		}
		else
			_transform.Rotate(0, 0, speed * Time.fixedDeltaTime);

	}
}
