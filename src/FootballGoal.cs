/*
 * Detects balls entering a goal trigger and reports the goal to ScoreCounter, taking the scorer
 * from the last toucher for golf and street basketball balls. A golf score also plays the flag
 * animation, applauds and tints the hole glow. On its first Update the goal finds the nearest
 * ancestor Animator and sets its "State" to goalType. OnTriggerEnter2D only raises flags, and
 * Update then runs the goal-effect flashing and the grow, hold and shrink of the hole glow frame
 * by frame.
 */
using UnityEngine;

/// <summary>
/// Football script for goals
/// </summary>
public class FootballGoal : MonoBehaviour {

    public ScoreCounter game;
    /// <summary>
    /// Default scorer; golf and street basketball balls overwrite it with their last toucher, and
    /// that value then stays for later goals.
    /// </summary>
    public int scoringPlayer = 1;
    /// <summary>
    /// Sent once to the ancestor Animator's "State" integer.
    /// </summary>
    public int goalType;

    public GameObject golfPole;
    public GameObject golfHoleGlow;
    /// <summary>
    /// Set by a golf score only when the glow is fully shrunk; Update then grows the glow.
    /// </summary>
    private bool scaleGlowEffect = false;
    private float glowTimer = 0;
    public GameObject goalEffect;
    private bool flashGoalEffect = false;
    /// <summary>
    /// Number of fades to zero alpha the goal effect shows before it is hidden; reset to 5
    /// afterwards.
    /// </summary>
    private int flashTimes = 5;
    /// <summary>
    /// Per-frame alpha step for goalEffect; its sign flips whenever alpha reaches 0 or 1.
    /// </summary>
    private float addition = -0.08f;
    private bool init = false;

    public BasketballHoopCollider ColliderN = null;
    Animator animator;

    void Start()
    {
        // The glow's frame animation stays paused until the glow reaches full width.
        if (golfHoleGlow != null)
        {
            SimpleFrameAnimation anim = golfHoleGlow.GetComponentInChildren<SimpleFrameAnimation>();
            anim.Pause();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Football"))
        {
            if (other.gameObject.GetComponent <GolfBall>() != null)
            {
                scoringPlayer = other.gameObject.GetComponent<GolfBall>().lastTouchedPlayer;

                if (golfPole != null)
                {
                    golfPole.GetComponent<GolfFlag>().PlayPoleAnimation();
                }

                if (golfHoleGlow != null)
                {
                    // Only a glow at zero width starts a new grow, so a ball entering while the
                    // glow still shows does not repeat the applause or change the tint.
                    if (!scaleGlowEffect && golfHoleGlow.transform.localScale.x <= 0)
                    {
                        SingletonBase<AudioManager>.Instance.FXPlayOneShot("clapping", 1.5f);
                        scaleGlowEffect = true;
                        if (scoringPlayer == 1)
                        {
                            golfHoleGlow.transform.GetComponent<SpriteRenderer>().color = new Color(0.2f, 1.25f, 1, 163f / 255f);
                        }
                        else
                        {
                            golfHoleGlow.transform.GetComponent<SpriteRenderer>().color = new Color(1, 109f / 255f, 99f / 255f, 163f / 255f);
                        }
                    }
                }
            }

            else if (other.gameObject.GetComponent<BasketballBehaviour>() != null) //Play shooting sound when scoring
            {
                SingletonBase<AudioManager>.Instance.FXPlayOneShot("Basketball_goal_Sukkana1", 1.5f);
            } 

            if(other.gameObject.GetComponent<StreetBasketballBehaviour>() != null)
            {
                scoringPlayer = other.gameObject.GetComponent<StreetBasketballBehaviour>().lastTouchedPlayer;
            }

            // With a hoop collider assigned, only balls it tracks can score, and only when the
            // ball is not rising faster than the goal's body. With none assigned, every tagged
            // ball scores.
            if ((ColliderN != null) && (ColliderN.balls.Contains(other))) 
            {
                if (other.attachedRigidbody.velocity.y > GetComponent<BoxCollider2D>().attachedRigidbody.velocity.y)
                {
                    return;
                }
            }
            else if (ColliderN != null && !ColliderN.balls.Contains(other)) 
            {
                return;
            }

            if (goalEffect != null)
            {
                flashGoalEffect = true;
            }
            game.ScoreForPlayer(scoringPlayer, false, other);
        }
    }

    void Update()
    {
        // Climbs from the parent upward until a transform with an Animator is found; this runs
        // only once.
        if (!init)
        {
            Transform currentAnimation = transform.parent;
            animator = null;

            while (animator == null)
            {
                animator = currentAnimation.GetComponent<Animator>();
                if (animator == null)
                {
                    currentAnimation = currentAnimation.parent;
                }
            }
            animator.SetInteger("State", goalType);

            init = true;
        }
        if (flashGoalEffect)
        {
            goalEffect.SetActive(true);
            // Starting from alpha 1, steps of 0.08 reach 0 or below after 13 frames (1 - 13 × 0.08
            // = -0.04), where the direction flips and flashTimes drops; five such fades end the
            // flashing.
            goalEffect.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, goalEffect.GetComponent<SpriteRenderer>().color.a + addition);

            if (goalEffect.GetComponent<SpriteRenderer>().color.a <= 0 || goalEffect.GetComponent<SpriteRenderer>().color.a >= 1)
            {
                addition *= -1;
                if (goalEffect.GetComponent<SpriteRenderer>().color.a <= 0)
                {
                    flashTimes -= 1;
                }
            }
            if (flashTimes <= 0)
            {
                flashGoalEffect = false;
                flashTimes = 5;
                goalEffect.SetActive(false);
            }
        }
        if (golfHoleGlow != null)
        {
            if (scaleGlowEffect)
            {
                if (golfHoleGlow.transform.localScale.x < 1)
                {
                    // Starting at width 0, steps of 0.05 reach 1 in about 20 frames, after which
                    // the width snaps to exactly one and the frame animation plays once.
                    golfHoleGlow.transform.localScale = new Vector3(golfHoleGlow.transform.localScale.x + 0.05f, golfHoleGlow.transform.localScale.y, golfHoleGlow.transform.localScale.z);
                    if (golfHoleGlow.transform.localScale.x >= 1)
                    {
                        golfHoleGlow.transform.localScale = Vector3.one;
                        scaleGlowEffect = false;

                        SimpleFrameAnimation anim = golfHoleGlow.GetComponentInChildren<SimpleFrameAnimation>();
                        anim.PlayOnce();
                    }
                }
            }
            // glowTimer counts time at full width. Once past 1 second it stays above 1 during the
            // whole shrink, because it is reset only when the width falls below 0.1.
            if (golfHoleGlow.transform.localScale.x >= 1)
            {
                glowTimer += Time.deltaTime;
            }
            if (glowTimer > 1)
            {
                golfHoleGlow.transform.localScale = new Vector3(golfHoleGlow.transform.localScale.x - 0.05f, golfHoleGlow.transform.localScale.y, golfHoleGlow.transform.localScale.z);
                if (golfHoleGlow.transform.localScale.x < 0.1f)
                {
                    // Zero width lets the next golf score start the glow again.
                    golfHoleGlow.transform.localScale = new Vector3(0, 1, 1);
                    glowTimer = 0;
                }
            }
        }
    }
}
