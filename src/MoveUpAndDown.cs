/*
 * Bobs the object vertically around its starting local y, moving speed units per frame so the rate
 * depends on frame rate. It flips direction once it passes half of moveLimit above or below the
 * start.
 */
using UnityEngine;

public class MoveUpAndDown : MonoBehaviour
{
	public float moveLimit;
	public float speed;

	float originalPositionY;

	// Use this for initialization
	void Start()
	{
		originalPositionY = transform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (transform.localPosition.y > originalPositionY + moveLimit / 2)
		{
			speed = -Mathf.Abs(speed);
		}
		else if (transform.localPosition.y < originalPositionY - moveLimit / 2)
		{
			speed = Mathf.Abs(speed);
		}

		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + speed, transform.localPosition.z);

	}
}
