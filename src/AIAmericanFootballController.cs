/*
 * Drives an AI car in a ball-and-goal mode. GetControl returns a steering value of -1, 0 or 1 each
 * time it is polled, and GetJump reports a one-shot jump. The constructor collects opposing cars
 * from the given list and keeps that list current through BaseScene's static CarAdded and
 * CarRemoved events, which Destroy unhooks. GetControl waits for the ball launcher, picks a target
 * point from the ball, any sudden-death balls and the red goal, then steers toward it with
 * flip-recovery rules. It also sums the head's movement over sampling windows and flips its output
 * sign for one window when the car barely moved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.ImageEffects;
using EZObjectPools;
using Facebook.Unity;
using UnityEngine.UI;

public class AIAmericanFootballController : ICarController
{
	private GameObject myGameObject;
	private Rigidbody2D myHead;
	private CarBehavior myCarBehaviour;
	private Rigidbody2D myBody;
	private List<CarBehavior> opponentCarBehaviours;
    	private float startMovingDelay;
	private Utils.LevelTheme levelType;
	private float _timer1;
	private float _timer2;
    	public int minAIDifficulty = 15;
	private ScoreCounter scoreCounter;

	/// <summary>
	/// Tilt limits in degrees for myBody.rotation: ground steering is allowed within
	/// ±flippingAngle, and past ±(flippingAngle + flippingTolerance) = ±90 the take-down timer
	/// runs. After takeDownTime seconds the recovery branch steers until the body is within
	/// levelAngle of flat.
	/// </summary>
	float flippingAngle = 80;
	float flippingTolerance = 10;
	float takeDownDirection;
	float takeDownTimer;
	float onAirStabilizeAngle = 20;
	float levelAngle = 2;
	float opponentCloseDistanceSq = 60 * 60;
	float takeDownTime = 0.5f;
	int controlFrame = 0;
	public AIAmericanFootballController (GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
	{
		myGameObject = owner;
		myCarBehaviour = owner.GetComponent<CarBehavior> ();
		myHead = myCarBehaviour.Helmet;
		myBody = myCarBehaviour.Body;
		this.levelType = levelType;
		opponentCarBehaviours = new List<CarBehavior> (1);
        
		for (int i = 0; i < cars.Count; i++)
		{
			CarAdded (cars [i]);
		}

		// These handlers stay attached to static events, which keep this controller reachable and
		// notified until Destroy removes them.
		BaseScene.CarAdded += CarAdded;
		BaseScene.CarRemoved += CarRemoved;
		// GetControl reads ball, redGoal and ballLauncher from this on every call, so a
		// ScoreCounter must exist in the scene when the controller is built.
		this.scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
	}

    public int GetMinAIDifficulty()
    {
        return this.minAIDifficulty;
    }

    /// <summary>
    /// pwmPosition cycles from 0 to pwmWidth - 1, one step per GetControl call, and PwmControl
    /// compares against it.
    /// </summary>
    private int framesPerControl = 2;
    int pwmOneFrames = 1;
    int pwmWidth = 40;
    int pwmPosition = 0;
    bool wentAround = false;
    Vector2 lastPosition = Vector2.zero;
    Vector2 delta = Vector2.zero;
    /// <summary>
    /// Calls left in the current movement-sampling window; the first window is 80 calls, later ones
    /// 120.
    /// </summary>
    int samples = 80;
    
    bool jump = false;

    /// <summary>
    /// Returns 1 once after GetControl set the jump flag, clearing it so each jump is reported a
    /// single time.
    /// </summary>
    public float GetJump(GameUI ui)
    {
	    if (jump)
	    {
		    jump = false;
		    return 1;
	    }
	    return 0;
    }

    int tries = 0;
    bool invertMovementDirection = false;
    BallLauncher _ballLauncher;
    int startMovingCounter = 0;
	public float GetControl()
	{	samples --;
        if(samples <= 0)
        {
            if(delta.magnitude < 10 && !invertMovementDirection)
            {
                this.invertMovementDirection = true;
            }
            else if (this.invertMovementDirection)
            {
                this.invertMovementDirection = false;
            }
            samples = 120;
            delta = Vector3.zero;
            wentAround = false;
        }


		Vector3 position = myHead.position;
		Vector3 endPoint = Vector3.zero;
		float closestEnemySquare = float.MaxValue;
		CarBehavior enemyCar = null;
        // Seeding on the first call makes the first sampled movement zero rather than the distance
        // from the origin.
        if (lastPosition == Vector2.zero)
        {
            lastPosition = position;
        }
        // Adds the absolute x and y change since lastPosition; lastPosition is refreshed only on
        // the steering branches below.
        Vector2 thisDelta = position;
		thisDelta = lastPosition - thisDelta;
        thisDelta.x = Mathf.Abs(thisDelta.x);
        thisDelta.y = Mathf.Abs(thisDelta.y);
        delta += thisDelta;
        pwmPosition++;
        if(pwmPosition >= pwmWidth)
            pwmPosition = 0;


        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 goalPosition = scoreCounter.redGoal.transform.position;

        // Looked up once and cached for later calls.
        if(_ballLauncher == null)
        {
            _ballLauncher = scoreCounter.ballLauncher.GetComponent<BallLauncher>();
        }

        // Before launch the car returns 0 for the first 120 calls and 1 after that; the counter is
        // never reset, so any later wait returns 1 at once.
        if(!_ballLauncher.ballLaunched)
        {
            startMovingCounter++;
            if(startMovingCounter > 120)
                return 1;
            return 0;
        }

        // On this level, cars past x = ±275 steer back toward the middle. Cars with id 6 or 3
        // instead return 1 once per sampling window via wentAround, and otherwise fall through to
        // normal targeting.
        if(SingletonBase<GameManager>.Instance.matchSettings.level == 110)
        {
            if(position.x < -275)
            {
                if(this.myCarBehaviour.id != 6 && this.myCarBehaviour.id != 3)
                {
                    return 1;
                }
                if(!wentAround)
                {
                    wentAround = true;
                    return 1;
                }
            }
            else if(position.x > 275)
            {
                if(this.myCarBehaviour.id != 6 && this.myCarBehaviour.id != 3)
                {
                    return -1;
                }
                if(!wentAround)
                {
                    wentAround = true;
                    return 1;
                }
            }
        }

        // Target choice: the main ball if the car is right of it; else the first non-null
        // sudden-death ball lying left of the car; else the ball when it is right of the red goal,
        // otherwise the goal.
        if(position.x > ballPosition.x)
        {
            endPoint = ballPosition;
        }
        else if(this.scoreCounter.spawnedSuddenDeathBalls != null && this.scoreCounter.spawnedSuddenDeathBalls.Count > 0)
        {
            if(this.scoreCounter.spawnedSuddenDeathBalls.Count > 0)
            {
                var ballPlaced = false;
                for(int i=0;i<this.scoreCounter.spawnedSuddenDeathBalls.Count;i++)
                {
                    if(this.scoreCounter.spawnedSuddenDeathBalls[i] != null)
                        if(position.x > this.scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x)
                        {
                            endPoint = this.scoreCounter.spawnedSuddenDeathBalls[i].transform.position;
                            ballPlaced = true;
                            break;
                        }
                }
                if(!ballPlaced)
                {
                    if(ballPosition.x > goalPosition.x)
                    {
                        endPoint = ballPosition;
                    }
                    else
                    {
                        endPoint = goalPosition;
                    }
                }
            }
        }
        else if(ballPosition.x > goalPosition.x)
        {
            endPoint = ballPosition;
        }
        else
        {
            endPoint = goalPosition;
        }

        float distanceX = Mathf.Abs(position.x - endPoint.x);
        float distanceY = Mathf.Abs(position.y - endPoint.y);

        // Jumps when just right of the target (under 30 on x and under 50 on y) while moving left;
        // the next GetJump consumes the flag.
        if(position.x > endPoint.x && distanceX < 30)
        {
            if(this.myBody.velocity.x < 0)
            {
                if(distanceY < 50)
                {
                    this.jump = true;
                }
            }
        }

        // Branch order matters: recovery comes first, then ground steering, so the take-down timer
        // only runs when neither ground branch applies. Example at 60 fps: about 30 calls with
        // rotation at 95 reach 0.5 s with direction -1. This branch then returns 1 until rotation
        // drops below 2, where the timer resets; inversion swaps the sign.
        if (takeDownTimer >= takeDownTime)
		{
			if (takeDownDirection >= 0)
			{
					if (myBody.rotation > -levelAngle)
						takeDownTimer = 0;

                    lastPosition = position;
                    if (invertMovementDirection)
						return 1;
					return -1; 
			}
			if (myBody.rotation < levelAngle)
				takeDownTimer = 0;
            lastPosition = position;
            if (invertMovementDirection)
				return -1;
			return 1; 
		}
		else if (position.x > endPoint.x && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
		{
            // On the ground right of the target, drive with 1 unless tilted below -flippingAngle;
            // the next branch mirrors this with -1. invertMovementDirection swaps each sign.
            lastPosition = position;
            if (invertMovementDirection)
				return -1;
			return 1; 
		}
		else if (position.x <= endPoint.x && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
        {
            lastPosition = position;
            if (invertMovementDirection)
				return 1;
			return -1; 
		}
		else if(myBody.rotation >= flippingAngle +flippingTolerance)
		{
			// Past +90 degrees, accumulate take-down time and store direction -1 for the recovery
			// branch; the next branch mirrors this below -90.
			takeDownTimer += Time.deltaTime;
			takeDownDirection = -1;
            lastPosition = position;
            if (invertMovementDirection)
				return -1;
			return 1; 
		}
		else if(myBody.rotation < -flippingAngle - flippingTolerance)
		{
			takeDownTimer += Time.deltaTime;
			takeDownDirection = 1;
            lastPosition = position;
            if (invertMovementDirection)
				return 1;
			return -1; 
		}
        // Any remaining state, such as airborne within ±90 degrees, defaults to 1.
        lastPosition = position;
        if (invertMovementDirection)
			return -1;
		return 1;
    }

    public void Destroy()
    {
	    BaseScene.CarAdded -= CarAdded;
	    BaseScene.CarRemoved -= CarRemoved;
    }

    /// <summary>
    /// Registers every car of a different player, skipping its own object. There is no duplicate
    /// check, so a car that is both in the constructor list and raised through CarAdded is listed
    /// twice.
    /// </summary>
    void CarAdded(CarBehavior carScript)
    {
	    if (carScript.gameObject == myGameObject)
	    {
		    return;
	    }

	    if(carScript.GetPlayer() != myCarBehaviour.GetPlayer())
	    {
		    opponentCarBehaviours.Add(carScript);
	    }
    }

    /// <summary>
    /// Drops the first listed entry for a car of another player; List.Remove does nothing if the
    /// car is absent.
    /// </summary>
    void CarRemoved(CarBehavior carScript)
    {
	    if (carScript == myGameObject)
		    return;

	    if(carScript.GetPlayer() != myCarBehaviour.GetPlayer())
	    {
		    opponentCarBehaviours.Remove(carScript);
	    }
    }

    /// <summary>
    /// Duty-cycle helper: with pwmWidth 40 and speed 0.5, pwmControl is 20, so it returns 1 for
    /// pwmPosition 0 to 20 (21 of every 40 calls) and 0 otherwise.
    /// </summary>
    private float PwmControl(float speed)
        {
            int pwmControl = (int)Mathf.Floor(pwmWidth * speed);
            if(pwmPosition <= pwmControl)
                return 1f;
            return 0f;
        }
}
