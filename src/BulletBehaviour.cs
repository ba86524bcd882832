using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A turret's bullet, taken from the turret's pool. It flies at the velocity it is given and, on
/// its first hit, leaves impact smoke from the turret's pool and goes back to its own pool. On a
/// client the spawned copy starts from the pose and velocity the server recorded.
/// </summary>
public class BulletBehaviour : NetworkBehaviour {

	[SyncVar]
	public Vector3 originalPosition;
	[SyncVar]
	public float originalRotation;
	[SyncVar]
	public Vector3 originalVelocity;

	public CarBehavior owner;

	public Vector3 NetworkoriginalPosition { get { return originalPosition; } set { originalPosition = value; } }
	public float NetworkoriginalRotation { get { return originalRotation; } set { originalRotation = value; } }
	public Vector3 NetworkoriginalVelocity { get { return originalVelocity; } set { originalVelocity = value; } }

	void Start() {
		if (NetworkClient.active && !NetworkServer.active) {
			transform.position = originalPosition;
			// The turret records the z component of the rotation quaternion, not an angle.
			transform.rotation = new Quaternion(0, 0, originalRotation, Mathf.Sqrt(Mathf.Max(0f, 1f - originalRotation * originalRotation)));
			SetBulletVelocity(originalVelocity);
		}
	}

	public void SetBulletVelocity(Vector3 velocity) {
		GetComponent<Rigidbody2D>().velocity = velocity;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		TurretBehaviour turret = GetComponentInParent<TurretBehaviour>();
		if (turret != null && turret._bulletImpactSmokePool != null) {
			GameObject smoke = turret._bulletImpactSmokePool.AcquireObject();
			smoke.transform.position = transform.position;
		}
		// Deactivating the bullet hands it back to the pool.
		gameObject.SetActive(false);
	}
}
