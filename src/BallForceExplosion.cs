using UnityEngine;

/// <summary>
/// The energy ball's blast: pushes every other body within the radius straight away from the ball,
/// the more the nearer it is. The ball itself stays where it is.
/// </summary>
public class BallForceExplosion : MonoBehaviour {

	public float radius = 100f;

	public void ForceExplode(float force) {
		Vector2 center = transform.position;
		Rigidbody2D ownBody = GetComponent<Rigidbody2D>();

		foreach (Collider2D other in Physics2D.OverlapCircleAll(center, radius)) {
			Rigidbody2D body = other.attachedRigidbody;
			if (body == null || body == ownBody) {
				continue;
			}
			Vector2 direction = body.position - center;
			float falloff = 1f - direction.magnitude / radius;
			if (falloff > 0f) {
				body.AddForce(direction.normalized * force * falloff, ForceMode2D.Impulse);
			}
		}
	}
}
