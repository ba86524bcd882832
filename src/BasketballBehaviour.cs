/*
 * Keeps a bouncing ball lively and bounded. It adds an upward impulse on touching the ground or a
 * player's helmet, body or tyre, and it damps the speed whenever it is over maxSpeed.
 */
using UnityEngine;

public class BasketballBehaviour : MonoBehaviour {
	public float groundForce;
	public float hitForce;
	public float maxSpeed;
	public TrailRenderer trail;
	private Rigidbody2D rb2d;

	// Use this for initialization
	void Start () {
		rb2d = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {
		if(rb2d.velocity.magnitude > maxSpeed) {
			// Scales the velocity by 0.9 on each frame it stays above maxSpeed, so the slowdown is
			// gradual and happens per frame rather than per second.
			rb2d.velocity = new Vector2(rb2d.velocity.x * 0.9f, rb2d.velocity.y * 0.9f);
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if(coll.collider.tag == "Ground") {
			rb2d.AddForce(Vector3.up * groundForce, ForceMode2D.Impulse);
		}
		else if(coll.collider.tag == "Helmet" || coll.collider.tag == "Body"  || coll.collider.tag == "Tyre") {
			rb2d.AddForce (Vector3.up * hitForce, ForceMode2D.Impulse);
		}
	}

	public void SetTrailColor(Color c1, Color c2) {
		var gradient = new Gradient();
        var colorKeys = new GradientColorKey[2];
        colorKeys[0].color = c1;
        colorKeys[0].time = 0.0f;
        colorKeys[1].color = c2;
        colorKeys[1].time = 1.0f;
        var alphaKeys = new GradientAlphaKey[2];
        // Both alpha keys are 1, so the trail is fully opaque along its length while fading in
        // colour from c1 to c2.
        alphaKeys[0].alpha = 1.0f;
        alphaKeys[0].time = 0.0f;
        alphaKeys[1].alpha = 1.0f;
        alphaKeys[1].time = 1.0f;
        gradient.SetKeys(colorKeys, alphaKeys);
        trail.colorGradient = gradient;
	}
}
