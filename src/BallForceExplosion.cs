using UnityEngine;

/// <summary>
/// The energy ball's blast: pushes every other body within the radius straight away from the ball,
/// the more the nearer it is. The ball itself stays where it is.
/// </summary>
public class BallForceExplosion : MonoBehaviour {

	public float radius = 100f;

	public void ForceExplode(float force) {
		PushAway(transform.position, radius, force, GetComponent<Rigidbody2D>());
	}

	// The push falls off linearly from the full force at the centre to nothing at the radius.
	internal static void PushAway(Vector2 center, float radius, float force, Rigidbody2D ownBody) {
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
