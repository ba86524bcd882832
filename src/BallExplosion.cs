using UnityEngine;

/// <summary>
/// Blows the ball up: every body around it is pushed away, the more the nearer it is, and the
/// explosion effect, when set, is left in its place, since the ball is hidden or destroyed straight
/// after.
/// </summary>
public class BallExplosion : MonoBehaviour {

	public GameObject explosionEffect;
	public float radius = 100f;

	public void Explode(float force) {
		BallForceExplosion.PushAway(transform.position, radius, force, GetComponent<Rigidbody2D>());

		if (explosionEffect != null) {
			Instantiate(explosionEffect, transform.position, Quaternion.identity);
		}
	}
}
