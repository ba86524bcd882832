/*
 * Sets a trail's start width from how far its parent Rigidbody2D moves off the parent's right
 * axis, recomputed each physics step; below speed 70 it stays at 12.
 */
using UnityEngine;

public class TrailWidthBehaviour : MonoBehaviour
{
	TrailRenderer trail;
	Rigidbody2D parentBody;
	float twentyByNinety = (float)2/(float)9;
	float velocityMagnitude;
	float width;
	Vector3 normalizedVector = Vector3.zero;
	Vector3 right = Vector3.right;

	void Start ()
	{
		trail = this.transform.GetComponent<TrailRenderer>();
		parentBody = this.transform.parent.GetComponent<Rigidbody2D>();
	}
	
	void FixedUpdate ()
	{
		velocityMagnitude = parentBody.velocity.magnitude;
		if(velocityMagnitude < 70f){
			trail.startWidth = 12f;
		}
		else{
			normalizedVector = parentBody.velocity.normalized;
			right = this.transform.parent.right;

			float angle = Vector2.Angle(right, normalizedVector);
			// Angle runs 0 to 180 and is folded so both directions along the axis give 12; 45 or
			// 135 degrees gives 12 + 45 * 2/9 = 22, and 90 gives 32.
			if(angle >= 0 && angle <= 90){
				width = 12 + angle * twentyByNinety;
			}
			else{
				width = 12 + (180 - angle) * twentyByNinety;	
			}

			trail.startWidth = width;
		}
	}
}
