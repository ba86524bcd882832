/*
 * A football that charges up from hard hits by car parts and then blasts toward a goal. Each
 * strong hit raises currentPowerUpStep and fades the Middle sprite. When the count reaches
 * PowerUpStepsBeforeBlast, StartExplosion freezes the body and runs homing. homing lifts the ball
 * level with the goal chosen from the last hitter, fires it at that goal and starts
 * explosionCooldown. While dontExplode is above zero, new blasts are blocked and the step count is
 * held at zero.
 */
using System.Collections;
using UnityEngine;

public class Energyball : Football {

    protected BallForceExplosion bfe;

    public float BallVelocityAfterBlast = 1000f;
    public float BlastCooldown = 2f;
    public float PreBlastAirHangTime = 0.8f;
    public float EnergyBlastForce = 4000f;
    /// <summary>
    /// This is compared with the squared relative speed times the summed mass, so 1e7 is reached at
    /// a relative speed of about 2236 with a combined mass of 2.
    /// </summary>
    public float RequiredImpactForceToPowerUp = 10 * 1000 * 1000; // This value equals, pretty much exactly, two kinetic hits with a medium speed
    public int PowerUpStepsBeforeBlast = 10;

    /// <summary>
    /// exploding is true while the ball is being lifted before launch. dontExplode is the cooldown
    /// time remaining, and a blast is allowed only when it is zero or less.
    /// </summary>
    protected bool exploding = false;
    protected float dontExplode = 0;

    protected int currentPowerUpStep = 0;
    protected float alphaStep;
    protected SpriteRenderer middleRenderer;

    protected bool lastHitByP1 = false;

    private void Start()
    {
        // Unity calls this Start by name, so the explicit base call is what assigns the id and the
        // rigidbody.
        base.Start();

        // Integer division: with 10 steps, 255/9 gives 28. Each step lowers the Middle sprite's
        // alpha by 28 out of 255.
        alphaStep = 255/(PowerUpStepsBeforeBlast-1);  // steps are zero-index, so minus 1

        bfe = GetComponent<BallForceExplosion>();

        middleRenderer = this.transform.Find("Middle").GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        base.Update();
    }

    void OnEnable()
    {
        base.OnEnable();

        // OnEnable runs before Start on the first activation, when middleRenderer is still unset,
        // so the graphics are refreshed only on later enables.
        if(middleRenderer != null )
            UpdateBallGraphics();

    }

    void OnDisable()
    {
        base.OnDisable();

        // Disabling clears all charge and cooldown, so a re-enabled ball starts uncharged.
        exploding = false;
        currentPowerUpStep = 0;
        dontExplode = 0;
    }

    void OnDestroy()
    {
        exploding = false;
        currentPowerUpStep = 0;
        dontExplode = 0;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject other = collision.gameObject;
        Rigidbody2D theirRigidBody = other.GetComponent<Rigidbody2D>(); ;

        if (theirRigidBody == null)
            return;

        Vector2 theirVelocity = Vector2.zero;
        Vector2 ourVelocity = Vector2.zero;

        theirVelocity = theirRigidBody.velocity;
        ourVelocity = _rigidBody2D.velocity;

        Vector2 relativeVelocity = theirVelocity - ourVelocity;

        float ourVelocitySquared = relativeVelocity.magnitude * relativeVelocity.magnitude;

        float combinedMass = theirRigidBody.mass + _rigidBody2D.mass;

        // Kinetic energy
        float impactForce = ourVelocitySquared * combinedMass;

        if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet") || other.CompareTag("Tyre") || other.CompareTag("Part"))
        {
            // Example with R = 1e7: an impact of 1.5e7 adds one step, 2.5e7 adds two, and anything
            // above R × PowerUpStepsBeforeBlast × 1.5 (1.5e8 with 10 steps) charges the ball fully
            // at once.
            if (impactForce > RequiredImpactForceToPowerUp)
            {
                currentPowerUpStep += 1;

                UpdateBallGraphics();

                GameObject checker = other;
                // Climbs the parents until it reaches an object whose name contains "Car", then
                // reads that car's player number. Player 1 sets lastHitByP1, and any other player
                // clears it.
                while( !checker.name.Contains("Car") ){
                    checker = checker.transform.parent.gameObject;
                }
                int player = checker.GetComponent<CarBehavior>().GetPlayer();
                if( player == 1 ){
                    lastHitByP1 = true;
                }
                else{
                    lastHitByP1 = false;
                }
            }

            if (impactForce > RequiredImpactForceToPowerUp*2 ){
                currentPowerUpStep += 1;
            }

            if (impactForce > RequiredImpactForceToPowerUp * PowerUpStepsBeforeBlast * 1.5f ){
                currentPowerUpStep = PowerUpStepsBeforeBlast;
            }
        }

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
            AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Crowd_Miss_01", "Crowd_Miss_02"});
            _poleTimer = 0.2f;
        }
        else if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
        {
            AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Football_Bounce1", "Football_Bounce2" });
            _groundTimer = 0.2f;
        }

        // This runs on every collision once the charge is full. During cooldown StartExplosion
        // returns at once, and explosionCooldown sets the step back to zero.
        if (currentPowerUpStep >= PowerUpStepsBeforeBlast)
        {
            StartExplosion();
        }

    }

    void StartExplosion()
    {
        if (dontExplode > 0.0f) return; // Enough juice gathered, just doing the cooldown now

        // The charge is reset before the blast, so hits during the homing lift must build it up
        // again from zero.
        currentPowerUpStep = 0;

        // Freezing the body lets homing move the transform directly without physics fighting it.
        // homing releases the constraints before the launch impulse.
        _rigidBody2D.constraints = RigidbodyConstraints2D.FreezeAll;
        _rigidBody2D.angularVelocity = 0;
        _rigidBody2D.velocity = Vector2.zero;

        if (bfe != null)
            bfe.ForceExplode(EnergyBlastForce);

        HomingExplosion(PreBlastAirHangTime);

    }

    void ShowBallOnClient()
    {
        base.ShowBallOnClient();
    }

    void HideBallOnClient()
    {
        base.HideBallOnClient();
    }

    void HomingExplosion(float time)
    {
        exploding = true;

        // lastHitByP1 sends the ball to the object named "Goal1", and otherwise to "Goal2". The
        // goal is looked up by name when the blast happens.
        string which_goal;
        if( lastHitByP1 ){ // go towards p2 goal
            which_goal = "Goal1";
        }
        else{
            which_goal = "Goal2";
        }

        Vector3 target2 = GameObject.Find(which_goal).transform.position;

        StartCoroutine(homing(target2));
    }

    IEnumerator DelayedExplosion(float time)
    {
        exploding = true;

        StartCoroutine(moveBallUp());

        dontExplode = 0;

        yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(time));

        exploding = false;

        _rigidBody2D.velocity = Vector2.zero;

        // The two components are drawn separately from -1 to 1 and are not normalised, so the
        // launch impulse ranges from 0 up to about 1.41 × BallVelocityAfterBlast.
        Vector2 direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));

        direction *= BallVelocityAfterBlast;

        _rigidBody2D.constraints = RigidbodyConstraints2D.None;
        _rigidBody2D.AddRelativeForce(direction, ForceMode2D.Impulse);

        dontExplode = BlastCooldown;

        UpdateBallGraphics();

        StartCoroutine(explosionCooldown());

    }

    IEnumerator explosionCooldown(){
        float lastTime = 0;
        float thisTime = 0.2f;

        // The first pass takes off 0.2; later passes take off the scaled Time.time that passed
        // during each unscaled 0.2 s wait. With BlastCooldown 2 at normal time scale, that is
        // about 10 passes. Each pass also forces the step count to zero so hits cannot build
        // charge.
        while( dontExplode > 0 ){
            dontExplode -= thisTime;
            currentPowerUpStep = 0;
            lastTime = Time.time;
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.2f));
            thisTime = Time.time - lastTime;
        }
    }

    IEnumerator moveBallUp(){

        while( exploding ){
            Vector3 temp = this.gameObject.transform.position;
            // Lifts the ball 1 unit every 0.02 s of real time while exploding stays true.
            temp.y += 1;
            this.gameObject.transform.position = temp;

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.02f));
        }
    }

    IEnumerator homing( Vector3 target ){
        float steps = 0;

        Vector3 ballPosition = this.transform.position;
        float yDiff = Mathf.Abs(ballPosition.y - target.y);

        // With PreBlastAirHangTime 0.8, this gives 40 steps of 0.02 s. Because yDiff is an
        // absolute value, the ball always rises. For example, a gap of 200 gives stepY 5, which
        // brings a ball below the goal level with it after 40 steps.
        steps = PreBlastAirHangTime / 0.02f;

        float stepY;
        stepY = yDiff / steps;

        float rotationSteps = _rigidBody2D.rotation / 0.02f;
        // For any non-zero rotation this works out to 0.02, so 40 steps remove 0.8 degrees.
        // Rotation is then set to exactly 0 after the loop.
        float rotationStep = _rigidBody2D.rotation / rotationSteps;


        while( steps > 0 ){
            steps--;

            Vector3 temp = this.gameObject.transform.position;
            temp.y += stepY;
            this.transform.position = temp;
            _rigidBody2D.rotation -= rotationStep;

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.02f));
        }

        ballPosition = this.transform.position;
        exploding = false;

        _rigidBody2D.velocity = Vector2.zero;
        // Rotation is zeroed before AddRelativeForce, so the local launch direction matches the
        // world direction toward the goal.
        _rigidBody2D.rotation = 0;

        float dist = Vector2.Distance(ballPosition, target);

        // The launch is a unit vector toward the goal's full position, scaled to
        // BallVelocityAfterBlast, so the impulse size does not depend on distance.
        Vector2 direction = target - ballPosition;
        direction.Normalize();

        direction *= BallVelocityAfterBlast;

        _rigidBody2D.constraints = RigidbodyConstraints2D.None;
        _rigidBody2D.AddRelativeForce(direction, ForceMode2D.Impulse);

        dontExplode = BlastCooldown;

        UpdateBallGraphics();

        StartCoroutine(explosionCooldown());

    }

    void UpdateBallGraphics()
    {
        float alpha = alphaStep * currentPowerUpStep;
        Color middleColor = middleRenderer.color;

        // Example with alphaStep 28: step 3 gives alpha 84 and an opacity of 171/255, about 0.67.
        // Step 10 would give 280, which is clamped to 255 for full transparency.
        if (255 - alpha < 0) alpha = 255;
        middleColor.a = (255-alpha) / 255f;

        middleRenderer.color = middleColor;
    }

    public override void SetSortingOrder(int sortingOrder)
    {
        // Child 0 holds the trail, and children 1 to 5 are sprites that all get the same sorting
        // order.
        transform.GetChild(0).GetComponent<TrailRenderer>().sortingOrder = sortingOrder;

        for (int i = 1; i < 6; i++)
        {
            transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        }
    }
}
