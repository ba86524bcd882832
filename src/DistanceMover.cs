/*
 * Moves this object along a fixed line, scaling its offset from its own anchor point by the
 * target's distance from the target's anchor point.
 */
using UnityEngine;

public class DistanceMover : MonoBehaviour {

	public Vector2 anchor;
	public Vector2 targetAnchor;
	public GameObject target;

	float _direction;
	float _defaultDistance;
	float _targetDefaultDistance;

	Vector2 _unit;
	Vector2 _anchorLocalPosition;
	Vector2 _targetAnchorLocalPosition;
	// Use this for initialization
	void Start () {

		// At a ratio of 1 the object sits back at its start, because _unit points opposite to
		// anchor.
		Vector2 targetLocalPosition = this.transform.localPosition;

		_direction = Mathf.Atan2(-anchor.y, -anchor.x);
		_defaultDistance = anchor.magnitude;
		_anchorLocalPosition = targetLocalPosition + anchor;
		_targetAnchorLocalPosition = (Vector2)target.transform.localPosition + targetAnchor;
		_targetDefaultDistance = targetAnchor.magnitude;

		_unit = (-anchor).normalized;

	}
	
	// Update is called once per frame
	void Update () {
	    
		float targetDistance = (new Vector2(target.transform.localPosition.x,target.transform.localPosition.y) - _targetAnchorLocalPosition).magnitude;

		// targetAnchor needs non-zero length. For example, anchor (0,-10), targetAnchor (0,20) and
		// a target 10 away give ratio 0.5 and a position of start plus (0,-5).
		float percent = targetDistance / _targetDefaultDistance;

		float modifier = _defaultDistance * percent;

		Vector2 localOffset = _unit * modifier;

		this.transform.localPosition = _anchorLocalPosition + localOffset;
	}
}
