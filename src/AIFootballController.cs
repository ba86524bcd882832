/*
 * Steers an AI car in football modes, returning -1, 0 or 1 from GetControl and a one-shot jump
 * from GetJump. Opponents are gathered in the constructor and tracked through BaseScene's static
 * events until Destroy. Each call samples head movement into windows that drive a stall counter, a
 * sign inversion and a jump. It then chooses a target from the ball, sudden-death balls, the red
 * goal or, on one level, the first opponent, and steers toward it with jump triggers and take-down
 * recovery. The ScoreCounter found at construction must exist, since every call reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.ImageEffects;
using EZObjectPools;
using Facebook.Unity;
using UnityEngine.UI;

public class AIFootballController : ICarController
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
	private ScoreCounter scoreCounter;
    public int minAIDifficulty = 1;

	/// <summary>
	/// Ground steering is allowed within ±80 degrees, take-down timing starts past ±90, and
	/// recovery ends within 2 degrees of flat.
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
	public AIFootballController (GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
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

		BaseScene.CarAdded += CarAdded;
		BaseScene.CarRemoved += CarRemoved;
        this.scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
	}

    public int GetMinAIDifficulty()
    {
        return this.minAIDifficulty;
    }

    private int framesPerControl = 2;
    int pwmOneFrames = 1;
    int pwmWidth = 40;
    int pwmPosition = 0;
    bool wentAround = false;
    Vector2 lastPosition = Vector2.zero;
    Vector2 delta = Vector2.zero;
    /// <summary>
    /// Calls left in the current sampling window: 80 for the first window and 120 after each reset.
    /// </summary>
    int samples = 80;
    
    bool jump = false;

    /// <summary>
    /// Reports a pending jump once and clears it.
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
    int didNotMoveCount = 0;
	public float GetControl()
	{	samples --;
        if(samples <= 0)
        {
            if(delta.magnitude < 35)
            {
		    didNotMoveCount++;
		    if(didNotMoveCount > 5 && SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth)
		    {
			    this.scoreCounter.CarOutOfBounds(this.myCarBehaviour.transform);
		    }
            }
            else
            {
		    didNotMoveCount = 0;
            }
            // Under 10 units with inversion off starts a one-window inversion; any other window
            // end that finds inversion on clears it and queues a jump.
            if(delta.magnitude < 10 && !invertMovementDirection)
            {
                this.invertMovementDirection = true;
            }
            else 
            {
                if(this.invertMovementDirection)
                {
                    jump = true;
                }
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
        // The first call seeds lastPosition so its sampled movement is zero.
        if (lastPosition == Vector2.zero)
        {
            lastPosition = position;
        }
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

        if(_ballLauncher == null)
        {
            _ballLauncher = scoreCounter.ballLauncher.GetComponent<BallLauncher>();
        }

        // Before launch the ball is treated as sitting at the car itself, so the right-of-ball
        // test below fails and the target falls to the sudden-death or goal choice.
        if(!_ballLauncher.ballLaunched)
        {
            ballPosition = position;
        }

        // Past x = ±275 on this level most cars steer back inward. Ids 6 and 3 instead return 1
        // with a jump once per window and otherwise use normal targeting.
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
                    this.jump = true;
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
                    this.jump = true;
                    return 1;
                }
            }
        }

        // Targets the main ball only when the car is more than 30 units to its right; for example,
        // a car at x 100 with the ball at 80 does not match, since 100 is not above 110. Otherwise
        // it targets the first non-null sudden-death ball left of the car, else the ball if it is
        // right of the red goal, else the goal.
        if(position.x > ballPosition.x + 30)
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

        // On this level the target is the first listed opponent's helmet, so at least one opponent
        // must be registered.
        if(SingletonBase<GameManager>.Instance.matchSettings.level == 304)
        {
            endPoint = opponentCarBehaviours[0].Helmet.position;
        }

		// Recovery has priority over ground steering, and its timer resets once rotation is within
		// levelAngle of flat; invertMovementDirection swaps every sign below.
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
            
			// Right of the target: jump when the target sits between 40 and 90 units above the
			// head and within 100 units on x.
			if(position.y + 40 < endPoint.y && position.y + 90 > endPoint.y && Mathf.Abs(position.x - endPoint.x) < 100)
            {
                if (myBody.rotation > 0 || myBody.rotation < 180)
                {
                    this.jump = true;
                }
            }
            lastPosition = position;
            if (invertMovementDirection)
			    return -1;
            return 1; 
		}
		else if (position.x <= endPoint.x && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
        {
			// Left of the target: jump when within 20 units on x and moving faster than 20 on x in
			// either direction.
			if(Mathf.Abs(endPoint.x - position.x) < 20)
            {
                if(Mathf.Abs(myBody.velocity.x) > 20)
                {
                    this.jump = true;
                }
            }
            lastPosition = position;
            if (invertMovementDirection)
			    return 1;
            return -1;
		}
		else if(myBody.rotation >= flippingAngle +flippingTolerance)
		{
			// Past +90 degrees, accumulate take-down time with direction -1 so recovery returns 1
			// before inversion; below -90 the mirror branch stores 1.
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
        // Any other state, such as airborne within ±90 degrees, defaults to 1.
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
    /// Adds each car of another player except its own object; there is no duplicate check.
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
    /// Removes the first entry for a car of another player; List.Remove ignores cars that are not
    /// listed.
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
    /// Returns 1 for floor(pwmWidth × speed) + 1 of every pwmWidth positions: speed 0.25 gives 10,
    /// so positions 0 to 10 return 1.
    /// </summary>
    private float PwmControl(float speed)
        {
            int pwmControl = (int)Mathf.Floor(pwmWidth * speed);
            if(pwmPosition <= pwmControl)
                return 1f;
            return 0f;
        }
}
