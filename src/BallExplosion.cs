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
		Vector2 center = transform.position;
		Rigidbody2D ownBody = GetComponent<Rigidbody2D>();

		foreach (Collider2D other in Physics2D.OverlapCircleAll(center, radius)) {
			Rigidbody2D body = other.attachedRigidbody;
			if (body == null || body == ownBody) {
				continue;
			}
			Vector2 direction = body.position - center;
			// The push falls off linearly from the full force at the centre to nothing at the
			// radius.
			float falloff = 1f - direction.magnitude / radius;
			if (falloff > 0f) {
				body.AddForce(direction.normalized * force * falloff, ForceMode2D.Impulse);
			}
		}

		if (explosionEffect != null) {
			Instantiate(explosionEffect, transform.position, Quaternion.identity);
		}
	}
}
