/*
 * Base ball controller that gives each ball an id and plays impact sounds chosen by ball type. In
 * every collision it works out the squared relative speed times the summed mass. That value is
 * tested against fixed thresholds, and the relative speed sets the volume. Three timers, counted
 * down in Update and set to 0.2 s after each sound, keep kick, goal and ground sounds from
 * repeating within 0.2 s. Subclasses call these protected methods through their own same-named
 * Unity methods, and on the lowest quality level Start switches the ball to a lighter mode.
 */
using UnityEngine;

//Controller for the football ball
public class Football : MonoBehaviour
{
    public Sprite alternativeBall;

    public enum BallType
    {
        /// <summary>
        /// Sudden-death variants share the sounds of their base type in the collision handler.
        /// </summary>
        Classic = 1,
        Energy = 2,
        Beach = 3,
        Cow = 4,
        SuddenDeath = 5,
        Puck = 6,
        Colored = 7,
        PuckSuddenDeath = 8,
        AmericanFootball = 9,
        AmericanFootballSuddenDeath = 10,
        GolfBall = 11,
        GolfBallSuddenDeath = 12,
        Basketball = 13,
        BasketballSuddenDeath = 14,
        StreetBasketball = 15,
        StreetBasketballSuddenDeath = 16,
    }

    /// <summary>
    /// A negative id means unassigned, and Start replaces it with the next number from the shared
    /// counter.
    /// </summary>
    public long id = -1;
    public GameObject cowBall;

    public BallType _BallType;

    protected float _groundTimer;
    protected float _shoeTimer;
    protected float _poleTimer;

    /// <summary>
    /// One counter is shared by all balls; it starts at 0, so the first id handed out is 1.
    /// </summary>
    private static long uid = 0; //unique number

    protected Rigidbody2D _rigidBody2D;

    protected bool lightWeight = false;

    protected void Start()
    {
        if (id < 0) id = GetNewID();

        _rigidBody2D = GetComponent<Rigidbody2D>();

        // Quality level 0 switches the ball to lightweight mode before play.
        if (SingletonBase<QualitySettingsManager>.Instance.GetQualityLevel() == 0)
        {
            LightWeight();
        }
    }

    protected void Update()
    {
        // The timers keep going below zero; a sound plays only when its timer is at or below zero,
        // and then sets it back to 0.2.
        _groundTimer -= Time.deltaTime;
        _shoeTimer -= Time.deltaTime;
        _poleTimer -= Time.deltaTime;
    }

    protected void OnEnable()
    {
    }

    protected void OnDisable()
    {
        
    }

    protected void OnCollisionEnter2D(Collision2D collision)
    {

        GameObject other = collision.gameObject;
        Rigidbody2D theirRigidBody = other.GetComponent<Rigidbody2D>();

        // Objects without a Rigidbody2D make no sound at all, including goals or ground built that
        // way.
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

        float volume = GetVolumeFromImpactVelocity(relativeVelocity);

        // For puck
        if (_BallType == BallType.Puck || _BallType == BallType.PuckSuddenDeath)
        {           
            if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet"))
            { // the ball hits a player
                if (_shoeTimer <= 0.0f && impactForce > 1000*1000 )
                {
                    AudioManager.Instance.PlayRandomFXOneShot(new string[] { "puckdrop", "puckdrop2", "puckdrop4", "puckdrop5" }
                        , volume );
                    _shoeTimer = 0.2f;
                }
            }

            if (other.CompareTag("FootballGoal") && _poleTimer <= 0.0f)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Goal_metal_rattle", "Goal_metal_rattle2" }, volume );
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Crowd_Miss_01", "Crowd_Miss_02" }, volume );
                _poleTimer = 0.2f;
            }
            else if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "puckdrop3", "puckdrop6" }, volume );
                _groundTimer = 0.2f;
            }
        }
        else if (_BallType == BallType.GolfBall || _BallType == BallType.GolfBallSuddenDeath ){

            if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet"))
            { // the ball hits a player


                if (_shoeTimer <= 0.0f && impactForce > 1000 * 1000)
                {
                    AudioManager.Instance.PlayRandomFXOneShot(new string[] {"golf_ball_hit"}, volume, 0.5f );
                    _shoeTimer = 0.2f;
                }
            }

            if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "golf_ball_hit" }, volume, 0.5f );
                _groundTimer = 0.2f;
            }
        }
        else if (_BallType == BallType.Basketball || _BallType == BallType.BasketballSuddenDeath || 
            _BallType == BallType.StreetBasketball || _BallType == BallType.StreetBasketballSuddenDeath)
        {
            if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet"))
            { // the ball hits a player


                if (_shoeTimer <= 0.0f && impactForce > 1000 * 1000)
                {
                    AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Soft Bounce", "Soft Bounce2", "Soft Bounce3" }, volume );
                    _shoeTimer = 0.2f;
                }
            }

            if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Soft Bounce", "Soft Bounce2", "Soft Bounce3" }, volume );
                _groundTimer = 0.2f;
            }

        }else
        {
            // Every other type, such as Classic or Beach, also counts "Part" objects as player
            // hits.
            if (other.CompareTag("Body") || other.CompareTag("InvisibleTyre") || other.CompareTag("Helmet") || other.CompareTag("Part"))
            { // the ball hits a player
                if (_shoeTimer <= 0.0f && impactForce > 1000*1000 )
                {
                    AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Football_Kick1", "Football_Kick2" }, volume );
                    _shoeTimer = 0.2f;
                }
            }

            if (other.CompareTag("FootballGoal") && _poleTimer <= 0.0f)
            {
                AudioManager.Instance.FXPlayOneShot("Ylarima", volume );
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Crowd_Miss_01", "Crowd_Miss_02" }, volume );
                _poleTimer = 0.2f;
            }
            else if (other.tag.Equals("Ground") && _groundTimer <= 0.0f && impactForce > 1e8)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new string[] { "Bigball2_1", "Bigball2_2" }, volume );
                _groundTimer = 0.2f;
            }

        }
    }

    private float GetVolumeFromImpactVelocity(Vector2 impactVelocty)
    {
        float impactMagnitude = Mathf.Abs(impactVelocty.magnitude);

        // just arbitrary division
        float volume;
        // Example: speed 40 gives 40/80 = 0.5, speed 75 gives 0.5, speed 150 gives 0.75 and speed
        // 300 gives 1.5, clamped to 1.
        if (impactMagnitude < 50)
        {
            volume = impactMagnitude / 80;
        }
        else if (impactMagnitude < 100)
        {
            volume = impactMagnitude / 150;
        }
        else
        {
            volume = impactMagnitude / 200;

        }

        if (volume > 1.0f) volume = 1.0f;

        return volume;
    }

    protected void ShowBallOnClient()
    {
        // The renderer and collider are switched together, so a hidden ball also stops colliding.
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<CircleCollider2D>().enabled = true;
    }

    protected void HideBallOnClient()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<CircleCollider2D>().enabled = false;
    }


    //Get new id for a football
    public static long GetNewID()
    {
        // Increments before returning, so ids are 1, 2, 3 and so on for the whole run.
        uid++;
        return uid;
    }

    //Called from the integration: for adding ball behind the car sprite
    public virtual void SetSortingOrder(int sortOrder)
    {
        // Subclasses with several renderers override this; the base version sets only its own
        // sprite.
        GetComponent<SpriteRenderer>().sortingOrder = sortOrder;
    }

    public virtual void OnLaunchBall(){
        AudioManager.Instance.FXPlayOneShot("ball_launch", 0.75f );
    }

    public virtual void SetNewColor() { }

    public virtual void LightWeight(){
        lightWeight = true;

        if (_BallType == BallType.Puck || _BallType == BallType.PuckSuddenDeath)
        {
            // Puck types turn off their "PuckTrail" child. Other types only set the flag here.
            this.gameObject.transform.Find("PuckTrail").gameObject.SetActive(false);
        }
    }
}
