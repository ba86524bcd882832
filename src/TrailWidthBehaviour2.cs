/*
 * Sets a trail's start width from the angle between its parent Rigidbody2D's velocity and a fixed
 * comparison direction, using MinWidth below speed 20. In debug builds a coroutine refreshes the
 * cached MaxWidth / 90 whenever MaxWidth changes.
 */
using UnityEngine;
using System.Collections;

public class TrailWidthBehaviour2 : MonoBehaviour {
	public float MinWidth = 5f;
	public float MaxWidth = 25f;
	public Vector2 DirectionToCompaire = Vector2.right;

	TrailRenderer trail;
	Rigidbody2D parentBody;
	float MaxWidthBy90;
	float MaxWithPrivate;
	Vector3 normalizedVector = Vector3.zero;
	Vector3 right = Vector3.right;
	float angle;
	float velocityMagnitude;
	float width;
	void Start ()
	{
		MaxWidthBy90 = (MaxWidth / 90f);
		trail = this.transform.GetComponent<TrailRenderer>();
		parentBody = this.transform.parent.GetComponent<Rigidbody2D>();
		if(Debug.isDebugBuild){
			StartCoroutine(CalculateMaxWithContinuously());
		}
	}
	
	void FixedUpdate ()
	{
		velocityMagnitude = parentBody.velocity.magnitude;
		if(velocityMagnitude < 20f){
			trail.startWidth = MinWidth;
		}
		else{
			normalizedVector = parentBody.velocity.normalized;

			angle = Vector2.Angle(DirectionToCompaire, normalizedVector);
			// With defaults 5 and 25, an angle of 45 or 135 gives 5 + 45 * 25/90 = 17.5, and 90
			// gives 30.
			if(angle >= 0 && angle <= 90){
				width = MinWidth + angle * MaxWidthBy90;
			}
			else{
				width =  MinWidth + (180 - angle) * MaxWidthBy90;	
			}

			trail.startWidth = width;
		}
	}

	IEnumerator CalculateMaxWithContinuously(){
		while(true){
			// MaxWithPrivate starts at 0, so the first pass refreshes unless MaxWidth is 0.
			if(MaxWithPrivate != MaxWidth){
				MaxWithPrivate = MaxWidth;
				MaxWidthBy90 = MaxWidth / 90.0f;
			}
			yield return null;
		}
	}
}
