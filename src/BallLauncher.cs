/*
 * Holds a queue of balls parked under the launch position and fires them, one at a time, from a
 * cannon that sweeps back and forth. A shot starts either when a waypoint is reached or, in timer
 * mode, when the timer runs out. StartBallShooting sets the shooting flag and the animator "arm"
 * trigger. OnShoot then fires the front ball along the cannon's current angle, applies recoil and
 * sends "end" once the queue is empty. Sudden death follows a countdown on the base screen, aims
 * the cannon at a fixed target, and ends by itself in Update when the queue runs dry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class BallLauncher : MonoBehaviour, IWaypointTrigger
{
	public float CannonShootForce = 250f;
    public float CannonMinRotation = -20f;
    public float CannonMaxRotation = 20f;
    public bool UseRecoil = true;

    [Header("Base settings")]
    public GameObject point;
    public GameObject LaunchPositionObject;
    /// <summary>
    /// When true, Update calls OnTimerEnd whenever timer reaches zero, and OnWaypointReached is
    /// ignored.
    /// </summary>
    public bool UseTimerInsteadOfWaypoints;           // Wether to use a waypoint or a timer to trigger the ball shooting
    public float TimeBetweenShots;
    public bool UseRestrictedArcOnSuddenDeath;
    private float timer;

    [Header("SuddenDeath settings")] 
    public Vector3 SuddenDeathTarget = Vector3.zero;
    public float CannonShootForceSuddenDeath = 250f;
    public float CannonMinRotationSuddenDeath = -20f;
    public float CannonMaxRotationSuddenDeath = 20f;
    public Color SuddenDeathColor = new Color (1, 0.40784314f, 0.16862746f);
    public Color NormalColor = new Color (0.39607844f, 0.60784316f, 0.8980392f);
    public Color StandBy = new Color (0.9411765f, 0.73333335f, 0.28235295f);
    public Color NormalScreenColor = new Color(0.6627451f, 0.7490196f, 0.91764706f);

    private bool rotateNeg = true;
    private Vector2 direction = Vector2.zero;

    /// <summary>
    /// Front ball is the next one fired; balls behind it are drawn at sorting order -1 until
    /// ShowBall raises the front one.
    /// </summary>
    private Queue<GameObject> Balls = new Queue<GameObject>();          // Ball queue management
    public bool sportIsGolf;
    public bool sportIsStreetBasketball;
    /// <summary>
    /// True from StartBallShooting until OnShoot finishes; it blocks new shots, and outside sudden
    /// death it also stops the cannon sweep.
    /// </summary>
    private bool shooting;                                  // Keep track of ball launcher shooting event
    public bool ballLaunched;
    /// <summary>
    /// Copy of TimeBetweenShots taken in Start, restored by ResetTimer.
    /// </summary>
    private float maxTime;
    private float tempCannonMinRotation;
    private float tempCannonMaxRotation;
    private bool isSuddenDeath;
    private Vector3 rotationPoint;
    private Vector3 target = Vector3.zero;
    private float rotation;
    private SpriteRenderer currentScreenImage;
	private Animator animator;
	private SpriteRenderer[] screenImages;
	/// <summary>
	/// Set during the sudden-death countdown; it blocks timer shots and hides the ball icon.
	/// </summary>
	private bool wait;
    /// <summary>
    /// Remembers that waypoint mode was configured, so that ClearQueue and SuddenDeathStart know to
    /// switch to timer mode.
    /// </summary>
    private bool wasUsingWaypoints;
    private SpriteRenderer[] leds;
    private SpriteRenderer Screen;
    private SpriteRenderer cannonGlow;
	public void Start () {
        if(animator == null) {
			animator = GetComponent<Animator>();
		}
		if(screenImages == null) {
			// Each child of base/Screen is one screen image: indices 0 to 3 are used by the
			// countdown, and index 5 is the ball icon.
			Transform screen = transform.Find("base/Screen");
            Screen = screen.GetComponent<SpriteRenderer>();
			screenImages = new SpriteRenderer[screen.childCount];
			for(int i = 0; i < screen.childCount; i++) {
				screenImages[i] = screen.GetChild(i).GetComponent<SpriteRenderer>();
			}
            currentScreenImage = null;
		}
        if(leds == null) {
            int counter = 0;
            Transform baseGo = transform.Find("base");
            // Children named "Led" are stored in child order in this four-slot array.
            leds = new SpriteRenderer[4];
            for (int i = 0; i < baseGo.childCount; i++) {
                if(baseGo.GetChild(i).name == "Led") {
                    leds[counter] = baseGo.GetChild(i).GetComponent<SpriteRenderer>();
                    counter ++;
                }
            }
        }
        if(cannonGlow == null) {
            cannonGlow = point.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>();
        }
        rotationPoint = point.transform.position;
        maxTime = TimeBetweenShots;
        // Adds itself to the triggers list of the Plane component on the same object.
        GetComponent<Plane>().triggers.Add(this);

        rotateNeg = Random.Range(0, 2) == 0;
        rotation = Random.Range(CannonMinRotation, CannonMaxRotation);
		// Random.Range with ints excludes the upper bound, so the first timer is 0/10 to 14/10,
		// that is 0.0 to 1.4 seconds. This staggers the first shot.
		timer = Random.Range(0,15)/10f;
        if(!UseTimerInsteadOfWaypoints) {
            wasUsingWaypoints = true;
        }
	}

	public void Update () {
		if(timer > 0) {
			timer -= Time.deltaTime;
		}
        // Once the sudden-death queue is empty, SuddenDeathEnd clears isSuddenDeath, so this runs
        // only once.
        if(isSuddenDeath && Balls.Count <= 0) {
            SuddenDeathEnd();
        }
        if(UseTimerInsteadOfWaypoints && timer <= 0) {
            OnTimerEnd();
        }
        if(!isSuddenDeath && Balls.Count > 0 && !wait) {
			ShowBallIcon(true);
		}
		else {
			ShowBallIcon(false);
		}
        if(point == null) {
            return;
        }
		// In sudden death the cannon keeps tracking the target even while shooting.
		if(!shooting || isSuddenDeath) {
			RotateCannon();
		}
	}

    public void SpeedUpSuddenDeath() {
        animator.speed = 2;
        // Each call multiplies the force by 1.5 again, so repeated calls compound.
        CannonShootForce *= 1.5f;
    }

    public void AddToLaunchQueue(GameObject ball) {
        // The ball stays without physics and on the NoFootball layer until LaunchBall and
        // DelayedColliderOn restore it.
        ball.GetComponent<Collider2D>().enabled = false;
        ball.layer = LayerMask.NameToLayer("NoFootball");
        ball.GetComponent<Rigidbody2D>().isKinematic = true;
        Vector3 newPos = Vector3.zero;
        // Parks the ball 25 units below LaunchPositionObject in local space.
        newPos.y -= 25f;
        ball.transform.parent = LaunchPositionObject.transform;
        ball.transform.localPosition = newPos;
        if(Balls.Count > 0) {
            ball.GetComponent<Football>().SetSortingOrder(-1);
        }
        Balls.Enqueue(ball);
    }

    public void OnWaypointReached() {
        if(Balls.Count > 0 && !shooting && !UseTimerInsteadOfWaypoints) {
            StartBallShooting();
        }
    }

    public void OnTimerEnd() {
        if(Balls.Count > 0 && !shooting && !wait) {
            // Restarts the countdown before shooting, so the next shot comes TimeBetweenShots
            // seconds later.
            timer = TimeBetweenShots;
            StartBallShooting();
        }
    }

	// Current ball queue image
	private void ShowBallIcon(bool show) {
		if(screenImages != null && screenImages.Length > 5) {
			screenImages[5].enabled = show;
		}
	}

    // Takes care of the sequence that follows a valid trigger
    private void StartBallShooting() {
        shooting = true;
        animator.SetTrigger("arm");

    }

    private void LaunchBall() {
        if(Balls.Count > 0) {
            
            GameObject ball = Balls.Dequeue();
            ball.transform.parent = null;
            ball.GetComponent<Rigidbody2D>().isKinematic = false;
            // direction must already be set by OnShoot; LaunchBall itself does not compute it.
            ball.GetComponent<Rigidbody2D>().velocity = direction * CannonShootForce;
            ball.GetComponent<Collider2D>().enabled = true;
            // The ball is moved to a playable layer only after it has left the cannon; see
            // DelayedColliderOn.
            StartCoroutine(DelayedColliderOn(ball.GetComponent<Collider2D>()));
            ball.GetComponent<Football>().OnLaunchBall();
        }
    }

    public void ClearQueue() {
        Balls.Clear();
        SuddenDeathEnd();
        shooting = false;
        ballLaunched = false;
        wait = false;
        // Leaves the launcher in timer mode from here on, matching SuddenDeathStart.
        if(wasUsingWaypoints) {
            UseTimerInsteadOfWaypoints = true;
        }
        if(animator == null) {
			animator = GetComponent<Animator>();
		}
        // Outside Idle the "end" trigger returns the animator to its resting state. In both
        // branches pending "arm" and "fire" are cleared, so a queued shot does not play later.
        if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            animator.SetTrigger("end");
            animator.ResetTrigger("arm");
            animator.ResetTrigger("fire");
        }
        else {
            animator.ResetTrigger("end");
            animator.ResetTrigger("arm");
            animator.ResetTrigger("fire");
        }
        if(ShootingCoroutineStarted) {
            // Clearing this flag makes a pending OnShoot stop after its random delay.
            ShootingCoroutineStarted = false;
        }
    }

    public void ResetTimer () {
        TimeBetweenShots = maxTime;
    }

    bool ShootingCoroutineStarted = false;
    /// <summary>
    /// Outside sudden death the shot waits a random 0 to 0.5 seconds, and it is cancelled if
    /// ClearQueue clears ShootingCoroutineStarted during that wait. In sudden death it fires at
    /// once.
    /// </summary>
    public IEnumerator OnShoot() {
        if(!isSuddenDeath) {
            ShootingCoroutineStarted = true;
            yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));
            if(!ShootingCoroutineStarted) {
                yield break;
            }
            ShootingCoroutineStarted = false;
        }
        if(Balls.Count > 0) {
            animator.SetTrigger("fire");
            // Undoes the +90 offset used for the rotation. For example, rotation 0 gives the angle
            // -90°, which is (0, -1), straight down.
            direction = Vector2FromAngle(rotation - 90);
            direction.Normalize();
            if(UseRecoil) {
                // Pushes the launcher's own body opposite to the shot, at 50 units of velocity.
                GetComponent<Rigidbody2D>().velocity += -direction * 50;
            }
            LaunchBall();
            shooting = false;
            if(Balls.Count <= 0) {
                animator.SetTrigger("end");
            }
            ballLaunched = true;
        }
        else {
            shooting = false;
            animator.SetTrigger("end");
        }
        yield break;
    }
    
    private void RotateCannon() {
        if(isSuddenDeath) {
            // The offset matches the inverse one in OnShoot: a target straight below gives atan2 =
            // -90°, so the rotation is 0.
            Vector3 dir = target - new Vector3(point.transform.parent.position.x, point.transform.parent.position.y, 0.0f);
            rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90;
            if(UseRestrictedArcOnSuddenDeath) {
                if(rotation > CannonMaxRotationSuddenDeath) {
                    rotation = CannonMaxRotationSuddenDeath;
                }
                else if(rotation < CannonMinRotationSuddenDeath) {
                    rotation = CannonMinRotationSuddenDeath;
                }
            }
        }
        else {
            // The sweep moves 0.2 degrees per frame and turns around only after it passes a bound,
            // so the rotation can overshoot a bound by up to 0.2. A range of -20 to 20 takes about
            // 200 frames per pass.
            if(rotation > CannonMaxRotation) {
                rotateNeg = true;
            }
            else if(rotation < CannonMinRotation) {
                rotateNeg = false;
            }
            if(rotateNeg) {
                rotation -= 0.2f;
            }
            else {
                rotation += 0.2f;
            }
        }
        // The rotation is applied as an absolute Z angle, in degrees.
        point.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
    }

    // ****************
    // Helpers
    // ****************
	// Returns a directional vector from an angle
	// a - The angle in question
	public Vector2 Vector2FromAngle(float a) {
		a *= Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
	}

    public void HideBall() {
    }
    public void ShowBall() {
        if(Balls.Count > 0) {
            // Brings the front ball in front of its -1 sorted followers.
            Balls.Peek().GetComponent<Football>().SetSortingOrder(2);
        }
    }

    public void StartDelayedSuddenDeath(float seconds) {
        if (gameObject.activeInHierarchy) {
            StartCoroutine(DelayedSuddenDeath(seconds));
        }
    }

    IEnumerator DelayedSuddenDeath(float seconds) {
        wait = true;
        float time = seconds;
        int interval = -1;
        // Starts at a value no truncated countdown reaches, so the first frame always updates the
        // screen.
        int lastInterval = 100;
        while(time > 0) {
            time -= Time.deltaTime;
            // The cast truncates toward zero. With seconds = 4.5, the frames show nothing while
            // the value is 4, then images 2, 1 and 0 for 3, 2 and 1, and image 3 for 0. Small
            // negative times also truncate to 0, so nothing changes on the final frame.
            interval = (int) time;
            if (lastInterval != interval) {
                lastInterval = interval;
                if(currentScreenImage != null) {
                    currentScreenImage.enabled = false;
                }
                currentScreenImage = null;
                if(interval == 3) {
                    Screen.color = StandBy;
                    SetLedColor(StandBy);
                    cannonGlow.color = StandBy;
                    currentScreenImage = screenImages[2];
                }
                else if(interval == 2) {
                    currentScreenImage = screenImages[1];
                }
                else if(interval == 1) {
                    currentScreenImage = screenImages[0];
                }
                else if(interval == 0) {
                    currentScreenImage = screenImages[3];
                    Screen.color = SuddenDeathColor;
                    SetLedColor(SuddenDeathColor);
                    cannonGlow.color = SuddenDeathColor;
                }
                if(currentScreenImage != null) {
                    currentScreenImage.enabled = true;
                }
            }
            yield return null;
        }
        // Uses SuddenDeathTarget and clears wait, which lets timer shots resume.
        SuddenDeathStart();
        yield return null;
    }

    public void SuddenDeathStart(Vector3 target) {
        if(wasUsingWaypoints) {
            // Sudden death is always timer-driven; a waypoint launcher is switched over
            // permanently.
            UseTimerInsteadOfWaypoints = true;
        }
        isSuddenDeath = true;
        this.target = target;
        wait = false;
    }

    public void SuddenDeathStart() {
        SuddenDeathStart(SuddenDeathTarget);
    }

    private void SuddenDeathEnd() {
        isSuddenDeath = false;
        if(screenImages != null ) {
            foreach(SpriteRenderer image in screenImages) {
                image.enabled = false;
            }
        }
        currentScreenImage = null;
        SetLedColor(NormalColor);
        if(Screen != null ) {
            Screen.color = NormalScreenColor;
        }
        if (cannonGlow != null) {
            Color tempColor = NormalColor;
            tempColor.a = 0;
            cannonGlow.color = tempColor;
            // Alpha is set to zero as well as disabling the renderer, so re-enabling it alone will
            // not show a glow.
            cannonGlow.enabled = false;
        }

    }

    private void SetLedColor(Color color) {
        if (leds == null || leds.Length == 0) {
            return;
        }
        for (int i = 0; i < leds.Length; i++) {
            leds[i].color = color;
        }
    }

    IEnumerator DelayedColliderOn(Collider2D collider) {
        // Waits, one frame at a time, until the ball is at least 40 units from the launcher before
        // its sport-specific layer, tag or colours are set.
        while (Vector2.Distance(collider.transform.position, transform.position) < 40) {
            yield return null;
        }
        if (sportIsStreetBasketball) {
            collider.gameObject.GetComponent<StreetBasketballBehaviour>().SetTrailColor(Color.white, Color.white);
            collider.gameObject.GetComponent<StreetBasketballBehaviour>().lastTouchedPlayer = 0;
            collider.gameObject.GetComponent<StreetBasketballBehaviour>().ballBg.color = Color.white;
			collider.gameObject.GetComponent<StreetBasketballBehaviour>().glow.color = Color.white;
            collider.gameObject.tag = "UntaggedBall";
        }
        else if (sportIsGolf) {
            collider.gameObject.layer = LayerMask.NameToLayer("GolfBall");
			collider.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
			collider.gameObject.GetComponent<GolfBall>().SetTrailColor(Color.white, Color.white);
        }
        else {
            collider.gameObject.layer = LayerMask.NameToLayer("Football");
        }
        yield return new WaitForSeconds(0.1f);
        // After a further 0.1 seconds, the ball gets sorting order 2.
        collider.GetComponent<Football>().SetSortingOrder(2);
    }

    public void LightsOn() {
        // The first two children of LaunchPositionObject are treated as the lights.
        LaunchPositionObject.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        LaunchPositionObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
    }

    public void LightsOff() {
        LaunchPositionObject.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        LaunchPositionObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
    }
}
