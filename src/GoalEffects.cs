/*
 * Moves two effect objects up and down together between MinY and MaxY for a limited time, then
 * hides them again. StartEffect records their base positions and starts GoalEffect, which adds the
 * same vertical offset to both each frame. SetSpeedTo moves the per-frame step toward a new value
 * gradually through ChangeSpeed. Start hides both effects and runs the effect once for 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class GoalEffects: MonoBehaviour {

	public GameObject Effect1;
	public GameObject Effect2;

    public float Speed = 2;

	public float MaxY = 7;
	public float MinY = 1;

	public bool UseEffect = true;

	private float currentSpeed;
	private float currentY;
	private Vector3 position1;
	private Vector3 position2;

	private bool goingUp = true;

	private float timer;

	void Start() {
		Effect1.SetActive(false);
		Effect2.SetActive(false);
		StartEffect(2);
	}

	public void StartEffect(float time) {
		timer = time;
		currentSpeed = Speed;

		// Base positions are captured once per run, and each frame's offset is added to them
		// rather than accumulated on the moved transforms.
		position1 = Effect1.transform.position;
		position2 = Effect2.transform.position;

		StartCoroutine(GoalEffect());
	}

    public void SetSpeedTo(float speed)
    {
        Speed = speed;
        StartCoroutine(ChangeSpeed());
    }

    IEnumerator ChangeSpeed()
    {
        // Steps currentSpeed toward Speed by 1 per frame and clamps on overshoot: going from 2 to
        // 4.5 gives 3, 4, 4.5.
        while (currentSpeed != Speed)
        {
            if (currentSpeed < Speed)
            {
                currentSpeed += 1;

                if (currentSpeed > Speed)
                {
                    currentSpeed = Speed;
                }
            }
            else
            {
                currentSpeed -= 1;

                if (currentSpeed < Speed)
                {
                    currentSpeed = Speed;
                }
            }

            yield return null;
        }
    }

	IEnumerator GoalEffect() {
		Effect1.SetActive(true);
		Effect2.SetActive(true);

		// currentY and goingUp persist between runs, so a new run resumes the bounce where the
		// last one stopped. The offset moves per frame, while the timer counts seconds. With Speed
		// 2, MaxY 7 and MinY 1, starting from 0 it goes 2, 4, 6, then 8 is clamped to 7, then 5,
		// 3, 1, and then upward again.
		while(UseEffect) {
			if(goingUp) {
				currentY += currentSpeed;
				if(currentY >= MaxY) {
					goingUp = false;
					currentY = MaxY;
				}
			} else {
				currentY -= currentSpeed;
				if(currentY <= MinY) {
					goingUp = true;
					currentY = MinY;
				}
			}

			Effect1.transform.position = position1 + new Vector3(0, currentY, 0);
			Effect2.transform.position = position2 + new Vector3(0, currentY, 0);

			timer -= Time.deltaTime;

			if(timer < 0)
				break;

			yield return null;
		}

		Effect1.SetActive(false);
		Effect2.SetActive(false);
	}
}
