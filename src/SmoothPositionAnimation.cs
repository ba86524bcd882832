/*
 * Moves a RectTransform back and forth from its start position along movementCurve, scaled by
 * movementMagnitude, on the y axis when vertical and otherwise on x.
 */
using UnityEngine;

public class SmoothPositionAnimation : MonoBehaviour
{
	public float movementMagnitude = 10;
	public float movementSpeed = 0.3f;
	public AnimationCurve movementCurve;
	public bool vertical = true;
	
	private float _timer;
	private RectTransform _rt;
	private Vector2 _startPosition;
	
	// Use this for initialization
	void Start ()
	{
		_rt = GetComponent<RectTransform>();
		// The start position is captured once, so moves made elsewhere afterwards are overwritten
		// every frame.
		_startPosition = _rt.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The timer wraps within 0 to 1; at speed 0.3 one cycle takes about 3.3 s.
		_timer += Time.deltaTime * movementSpeed;

		if (_timer > 1)
		{
			_timer -= 1;
		}

		float offset = movementCurve.Evaluate(_timer) * movementMagnitude;
		
		
		if (vertical)
		{
			_rt.localPosition = new Vector2(_startPosition.x, _startPosition.y + offset);
		}
		else
		{
			_rt.localPosition = new Vector2(_startPosition.x + offset, _startPosition.y);
		}



	}
}
