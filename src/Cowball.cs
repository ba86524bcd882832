/*
 * A football shaped like a cow that starts kicking its legs once no car part has touched it for
 * TimeBeforeMoving seconds. Update counts the idle time and calls StartMoving, which enables the
 * leg colliders and runs MoveLegs. MoveLegs pushes the ball and swings the legs while
 * movementActive is true. Any hit from a car's body, tyres or helmet, on the ball or forwarded
 * from the head through HeadCollision, resets the timer and stops the movement. Collisions also
 * play kick, goal and bounce sounds with the same thresholds and cooldown timers as the base ball,
 * but without volume scaling.
 */
using UnityEngine;
using System.Collections;

public class Cowball : Football {

    public GameObject[] legs;

    private PolygonCollider2D[] legColliders;
    private Rigidbody2D[] legRigidBodies;

    public float TimeBeforeMoving = 5f;       // time to idle before movement
    private float timeSinceLastHit = 0;
    private bool movementActive = false;

    private Rigidbody2D ballRigidbody;
    private bool activeBall = true;

    private float moveSpeed = 40;

    void Start()
    {
        base.Start();

        // The collider and rigidbody arrays match legs index for index, so legColliders[i] and
        // legRigidBodies[i] belong to legs[i].
        legColliders = new PolygonCollider2D[legs.Length];
        legRigidBodies = new Rigidbody2D[legs.Length];

        for (int i = 0; i < legs.Length; i++)
        {
            legColliders[i] = legs[i].GetComponent<PolygonCollider2D>();
            legRigidBodies[i] = legs[i].GetComponent<Rigidbody2D>();
        }

        ballRigidbody = GetComponent<Rigidbody2D>();

    }

    void Update()
    {

        base.Update();

        timeSinceLastHit += Time.deltaTime;
        // After the idle time passes, this starts the movement once; it does not start again until
        // a car hit has stopped it and the idle time has passed again.
        if (movementActive == false && timeSinceLastHit > TimeBeforeMoving)
        {
            StartMoving();
        }

    }

    void OnEnable()
    {

        base.OnEnable();

        movementActive = false;
    }

    void OnDisable()
    {

        base.OnDisable();

        movementActive = false;
    }

    void OnDestroy()
    {
    }

    public void HeadCollision(Collision2D collision)
    {
        // Handles a hit on the head child as if it hit the ball itself, so head contacts also
        // reset the idle timer.
        OnCollisionEnter2D(collision);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject other = collision.gameObject;
        Rigidbody2D theirRigidBody = other.GetComponent<Rigidbody2D>();

        // The timer resets before the Rigidbody2D check below, so car contacts count even when the
        // other object has no rigidbody.
        if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet") || other.CompareTag("Tyre"))
        {
            timeSinceLastHit = 0;  // reset time to movement

            if (movementActive)
            {
                StopMoving();
            }
        }

        if (theirRigidBody == null)
            return;

        Vector2 theirVelocity = Vector2.zero;
        Vector2 ourVelocity = Vector2.zero;

        theirVelocity = theirRigidBody.velocity;
        ourVelocity = _rigidBody2D.velocity;

        Vector2 relativeVelocity = theirVelocity - ourVelocity;

        // impactForce is the squared relative speed times the summed mass. For example, speed 1000
        // with masses adding to 2 gives 2e6, enough for the kick sound (over 1e6) but not for the
        // bounce sound (over 1e8).
        float ourVelocitySquared = relativeVelocity.magnitude * relativeVelocity.magnitude;

        float combinedMass = theirRigidBody.mass + _rigidBody2D.mass;

        // Kinetic energy
        float impactForce = ourVelocitySquared * combinedMass;

        if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet"))
        { // the ball hits a player
            if (_shoeTimer <= 0.0f && impactForce > 1000 * 1000)
            {

                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Football_Kick1", "Football_Kick2" });
                _shoeTimer = 0.2f;

            }
        }

        if (other.CompareTag("FootballGoal") && _poleTimer <= 0.0f)
        {


            AudioManager.Instance.FXPlayOneShot("Ylarima");
            AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Crowd_Miss_01", "Crowd_Miss_02" });
            _poleTimer = 0.2f;

        }
        else if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
        {
            AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Football_Bounce1", "Football_Bounce2" });
            _groundTimer = 0.2f;
        }
    }

    void ShowBallOnClient()
    {
        base.ShowBallOnClient();
    }

    void HideBallOnClient()
    {
        base.HideBallOnClient();
    }

    private void StartMoving()
    {
        movementActive = true;
        // Leg colliders are on only while moving, so resting legs do not collide.
        foreach (PolygonCollider2D col in legColliders)
            col.enabled = true;

        StartCoroutine(MoveLegs());
    }

    private void StopMoving()
    {
        movementActive = false;

        // Clearing the flag does not end MoveLegs at once; the coroutine finishes its current pass
        // over the legs and then exits at the loop check.
        foreach (PolygonCollider2D col in legColliders)
            col.enabled = false;
    }

    private IEnumerator MoveLegs()
    {
        while (movementActive)
        {
            Debug.Log("Move");
            // Each pass gives the ball a fixed impulse in its own local frame, then flips
            // moveSpeed between 40 and -40 so the legs swing back and forth. There is a 0.1 s wait
            // after each leg, so with 4 legs a pass and its impulse repeat every 0.4 s.
            ballRigidbody.AddRelativeForce(new Vector2(5000, 3500), ForceMode2D.Impulse);

            moveSpeed *= -1;
            foreach (Rigidbody2D leg in legRigidBodies)
            {
                leg.MoveRotation(leg.rotation + moveSpeed);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
