/*
 * Spins a bumper core up from rest and, when a tagged body touches it, pushes the body away from
 * the bumper with a force scaled by how far the spin had built up. Each hit resets the spin to
 * zero and shows the cooldown sprite fully opaque, which fades as speed returns. Hits are blocked
 * until a 0.1 s timer ends.
 */
using UnityEngine;
using System.Collections;

public class Bumber : MonoBehaviour {

    [Header("Speed when bumper rotates to maximum")]
    public float RotationAccelerationMultiplier = 1f;
    [Header("Force multiplier that affects the force used to bounce the ball")]
    public float BumperForceMultiplierBall = 1f;
    [Header("Force multiplier that affects the force used to bounce the other object except ball")]
    public float BumperForceMultiplierOther = 1f;
    [Header("Bumper is affected by a recoil force when it bounces someone")]
    public bool UseRecoil = true;
    [Header("Recoil force multiplier")]
    public float RecoilMultiplier = 1f;

    public GameObject spinningCore;
    public SpriteRenderer coolDown;

    private float wait;
    /// <summary>
    /// Spin speed in degrees per second, from 0 to maxRotationSpeed; rotate / maxRotationSpeed is
    /// the 0-to-1 strength of a hit.
    /// </summary>
    private float rotate;
    private bool spin = true;

    float maxRotationSpeed = 980f;
    float rotationAccelerationPerUpdate = 20f;

    void Update()
    {
        if (spin && spinningCore != null)
        {
            if (rotate >= maxRotationSpeed)
            {
                rotate = maxRotationSpeed;
                if (coolDown != null)
                {
                    coolDown.enabled = false;
                }
            }
            else
            {
                // Speed is added per frame, not per second: with the defaults, 980 / 20 = 49
                // frames reach full speed.
                rotate += RotationAccelerationMultiplier * rotationAccelerationPerUpdate;
                if (coolDown != null)
                {
                    Color tempColor = coolDown.color;
                    // The sprite fades as speed builds: at rotate 490, alpha is 0.5.
                    tempColor.a = 1f - rotate / maxRotationSpeed;
                    coolDown.color = tempColor;
                }
            }
            spinningCore.transform.Rotate(Vector3.forward * rotate * Time.deltaTime);
        }

    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // wait is above zero only between a hit and the end of StartTimer.
        if (wait <= 0)
        {
            if (other.rigidbody == null)
            {
                return;
            }
            if (other.rigidbody.CompareTag("Body") ||
                other.rigidbody.CompareTag("InvisibleTyre") ||
                other.rigidbody.CompareTag("Helmet") ||
                other.rigidbody.CompareTag("Tyre") ||
                other.rigidbody.CompareTag("Football") ||
				other.rigidbody.CompareTag("UntaggedBall") ||
                other.rigidbody.CompareTag("Part"))
            {
                Vector2 direction = other.transform.position - transform.position;
				direction = direction.normalized;
                float force = 400f * BumperForceMultiplierOther;

                string kaboum = "Bumber1";
                int rnd = Random.Range(0,2);
                if(rnd == 1)
                    kaboum = "Bumber2";
                SingletonBase<AudioManager>.Instance.FXPlayOneShot(kaboum, 0.7f, 1f);
                SingletonBase<AudioManager>.Instance.FXPlayOneShot("BumberCharge", 0.3f, 1f);

				if(other.rigidbody.CompareTag("Football") || other.rigidbody.CompareTag("UntaggedBall"))
				{
					force = 400f * BumperForceMultiplierBall;
					// With rotate 490 and a multiplier of 1, the ball gains 400 * 0.5 = 200 along
					// direction; at rotate 0 it gains nothing.
					other.rigidbody.velocity += direction * force * (rotate/maxRotationSpeed);

					if(UseRecoil)
					{
						GetComponent<Rigidbody2D>().velocity += -direction * (force/10f)  * RecoilMultiplier * (rotate/maxRotationSpeed);
					}
				}
				else
				{
					// Other bodies push every Rigidbody2D under the hit body's parent, so all its
					// parts move together; the hit transform must have a parent.
					for (int i = 0; i < other.transform.parent.childCount; i++)
					{
						Rigidbody2D rb = other.transform.parent.GetChild(i).GetComponent<Rigidbody2D>();
						if (rb != null)
						{
							rb.velocity += direction * force * (rotate/maxRotationSpeed);
						}
					}
					if(UseRecoil)
					{
						GetComponent<Rigidbody2D>().velocity += -direction * force/10f  * RecoilMultiplier * (rotate/maxRotationSpeed);
					}
				}

                // Later hits start weak because the spin restarts from zero, and the spin stays
                // off until StartTimer runs.
                wait = 0.1f;
                spin = false;
                rotate = 0;

                if (coolDown != null)
                {
                    coolDown.enabled = true;
                    Color tempColor = coolDown.color;
                    tempColor.a = 1f;
                    coolDown.color = tempColor;
                }
                GetComponent<Animator>().SetTrigger("Fire");
                StartCoroutine(StartTimer());
            }
        }
    }

	IEnumerator StartTimer()
    {
        // Waits the 0.1 s set above, in scaled time, before hits and spinning resume.
        yield return new WaitForSeconds(wait);
        wait = 0;
        spin = true;
    }
}
