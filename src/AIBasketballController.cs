/*
 * Steers an AI car toward the nearest ball. GetControl returns a steering value on each call, and
 * GetJump returns a jump request once. The constructor gathers opponent cars and subscribes to the
 * scene's car events, which Destroy detaches. On each GetControl call, the car updates a stuck
 * check that can invert steering. It may reverse at the start or wait for the ball launch, then
 * recovers from flips, then chases or jumps at its target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIBasketballController : ICarController
{
    GameObject myGameObject;
    Rigidbody2D myHead;
    CarBehavior myCarBehaviour;
    Rigidbody2D myBody;
    ScoreCounter scoreCounter;
    List<CarBehavior> opponentCarBehaviours;
    public int minAIDifficulty = 1;

    float startMovingDelay;

    Utils.LevelTheme levelType;

    float _timer1 = 0.0f;
    float _timer2 = 0.0f;

    float flippingAngle = 80.0f;
    float flippingTolerance = 10.0f;
    float onAirStabilizeAngle = 20.0f;
    float levelAngle = 2.0f;
    float takeDownDirection = 0.0f;
    float opponentCloseDistanceSq = 3600.0f; // 60^2
    float takeDownTimer = 0.0f;
    /// <summary>
    /// Seconds a car must stay flipped in the air before the fixed recovery steering starts.
    /// </summary>
    float takeDownTime = 0.5f;
    int controlFrame = 0;
    int framesPerControl = 2;
    int pwmPosition = 0;
    int pwmOneFrames = 1;
    int pwmWidth = 40;
    bool wentAround = false;
    Vector2 lastPosition = Vector2.zero;
    Vector2 delta = Vector2.zero;
    bool jump = false;
    int tries = 0;
    bool invertMovementDirection = false;
    int samples = 80;
    public AIBasketballController(GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
    {
        myGameObject = owner;
        myCarBehaviour = owner.GetComponent<CarBehavior>();
        myHead = myCarBehaviour.Helmet;
        myBody = myCarBehaviour.Body;


        this.levelType = levelType;

        opponentCarBehaviours = new List<CarBehavior>(1);

        for (int i = 0; i < cars.Count; i++)
        {
            CarAdded(cars[i]);
        }

        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;

        scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
       // Random.Range with ints excludes the upper bound, so values 0 to 2 out of 0 to 9 give a 3
       // in 10 chance of reversing at the start.
       if(UnityEngine.Random.Range(0,10)<3)
        {
            reverseOnStart = true;
        }
    }

    public int GetMinAIDifficulty() { return minAIDifficulty; }

    public float GetJump(GameUI ui)
    {
        if (jump)
        {
            // Cleared on read, so each jump request from GetControl yields a single 1.
            jump = false;
            return 1.0f;
        }
        return 0.0f;
    }
    float waitTimer = 0;
    bool reverseOnStart = false;
    float reverseTimer = 0;
    BallLauncher _ballLauncher;
    public float GetControl()
    {
        samples--;
        if (samples <= 0)
        {
            // When the countdown ends, summed movement under 10 units turns inverted steering on,
            // and an active inversion is turned off, so an inversion lasts one 120-call window.
            if (delta.magnitude < 10 && invertMovementDirection == false)
            {
                invertMovementDirection = true;
            }
            else if (invertMovementDirection == true)
            {
                invertMovementDirection = false;
            }
            samples = 120;
            delta = Vector2.zero;
            wentAround = false;
        }
        Vector3 myPosition = myHead.position;
        Vector3 enemyPosition = new Vector3(10000.0f, 10000.0f, 0.0f);

        // Seeds lastPosition on the first call so the first movement sample is zero, not the
        // distance from the origin.
        if (lastPosition == Vector2.zero)
            lastPosition = myPosition;

        Vector2 newPosition = myPosition;
        newPosition = lastPosition - newPosition;
        newPosition.x = Mathf.Abs(newPosition.x);
        newPosition.y = Mathf.Abs(newPosition.y);
        // delta sums the absolute x and y change since lastPosition, which only some return paths
        // refresh.
        delta += newPosition;
        pwmPosition++;

        if (pwmPosition >= pwmWidth)
            pwmPosition = 0;

        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 blueGoalPosition = scoreCounter.redGoal.transform.position;
        if(_ballLauncher==null)
        {
            _ballLauncher = scoreCounter.ballLauncher.GetComponent<BallLauncher>();
        }
        // With reverseOnStart the car returns -1 for its first 4 seconds, counted in fixed
        // timesteps, and never waits for the ball launch.
        if(reverseOnStart)
        {
            // reverse on start if the probabilities are on
            waitTimer += Time.fixedDeltaTime;
            reverseTimer += Time.fixedDeltaTime;
            if(reverseTimer<4)
            {
                return -1f;
            }
        }
        else
        {
            // wait for the ball to launch
            if (_ballLauncher.ballLaunched)
            {
                waitTimer += Time.fixedDeltaTime;
            }
            // Otherwise steering stays 0 until 0.3 seconds have been counted after the launcher
            // reports the ball launched.
            if (waitTimer < 0.3f)
            {
                return 0f;
            }
        }
        // enemyPosition starts far away, so the main ball is taken unless it is even farther; each
        // non-null sudden death ball replaces it when nearer.
        if (Vector2.Distance(myPosition, ballPosition) < Vector2.Distance(myPosition, enemyPosition))
            enemyPosition = ballPosition;

        if (scoreCounter.spawnedSuddenDeathBalls == null || scoreCounter.spawnedSuddenDeathBalls.Count <= 0)
        {
        }
        else
        {
            for (int i = 0; i < scoreCounter.spawnedSuddenDeathBalls.Count; i++)
            {
                if (scoreCounter.spawnedSuddenDeathBalls[i] != null)
                {
                    if (Vector2.Distance(myPosition, scoreCounter.spawnedSuddenDeathBalls[i].transform.position) < Vector2.Distance(myPosition, enemyPosition))
                    {
                        enemyPosition = scoreCounter.spawnedSuddenDeathBalls[i].transform.position;
                    }
                }
            }
        }

        // After takeDownTime flipped in the air, the car steers one fixed way each call until
        // rotation comes within levelAngle of level, which resets the timer. Example: a flip below
        // -90 sets direction 1, and the car returns -1 (1 if inverted) until rotation rises above
        // -2.
        if (takeDownTimer >= takeDownTime)
        {
            if (takeDownDirection >= 0)
            {
                if (myBody.rotation > -levelAngle)
                    takeDownTimer = 0.0f;

                lastPosition = myPosition;

                if (invertMovementDirection == true)
                    return 1;
                else
                    return -1;
            }
            else
            {
                if (myBody.rotation < levelAngle)
                    takeDownTimer = 0.0f;

                lastPosition = myPosition;

                if (invertMovementDirection == true)
                    return -1;
                else
                    return 1;
            }
        }

        // Rotation of 90 or more while airborne adds time toward recovery; rotation below -90
        // mirrors it.
        if (myBody.rotation >= flippingAngle + flippingTolerance && !myCarBehaviour.IsOnGround())
        {
            takeDownTimer += Time.deltaTime;
            takeDownDirection = -1;

            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return -1;
            else
                return 1;
        }
        else if (myBody.rotation < -flippingAngle - flippingTolerance && !myCarBehaviour.IsOnGround())
        {
            takeDownTimer += Time.deltaTime;
            takeDownDirection = 1;

            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return 1;
            else
                return -1;
        }


        // A target less than 60 units sideways and less than 70 units above requests a jump and
        // falls through to the default steering. Otherwise the car returns -1 when the target's x
        // is greater and 1 when it is smaller.
        if (Mathf.Abs(enemyPosition.x - myPosition.x)<60.0f && enemyPosition.y > myPosition.y && Mathf.Abs(enemyPosition.y - myPosition.y)<70.0f)
        {
            jump = true;
        }
        else {
            if (enemyPosition.x > myPosition.x)
                return -1;
            else if (enemyPosition.x < myPosition.x)
                return 1;

           
        }

        lastPosition = myPosition;

        if (invertMovementDirection == true)
            return -1;
        else
            return 1;
    }

    /// <summary>
    /// Must be called when the controller is dropped, so the static scene events stop calling it.
    /// </summary>
    public void Destroy()
    {
        BaseScene.CarAdded -= CarAdded;
        BaseScene.CarRemoved -= CarRemoved;
    }

    private void CarAdded(CarBehavior carScript)
    {
        if (carScript.gameObject == myGameObject)
            return;

        if (carScript.GetPlayer() != myCarBehaviour.GetPlayer())
        {
            opponentCarBehaviours.Add(carScript);
        }
    }

    private void CarRemoved(CarBehavior carScript)
    {
        if (carScript == myGameObject)
            return;

        if (carScript.GetPlayer() != myCarBehaviour.GetPlayer())
        {
            opponentCarBehaviours.Remove(carScript);
        }
    }

    private float PwmControl(float speed)
    {
        // Returns 1 while pwmPosition is at or below pwmWidth times speed, floored. Example: speed
        // 0.5 gives 20, so positions 0 to 20 return 1, which is 21 of every 40 calls.
        int compVal = (int)(Mathf.Floor(pwmWidth * speed));

        if (pwmPosition <= compVal)
            return 1;
        else
            return 0;
    }
}
