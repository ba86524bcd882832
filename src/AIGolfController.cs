/*
 * Steers an AI car toward either a ball or its first opponent, chosen anew on each call, and
 * requests jumps through the one-shot GetJump flag. Opponents come from the constructor's car list
 * and the scene's car events, which Destroy detaches. GetControl runs a stuck check that can
 * invert steering, then flip recovery. After that, it steers by which side of the target the car
 * is on while grounded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIGolfController : ICarController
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
    public AIGolfController(GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
    {
        myGameObject = owner;
        myCarBehaviour = owner.GetComponent<CarBehavior>();
        myHead = myCarBehaviour.Helmet;
        myBody = myCarBehaviour.Body;


        this.levelType = levelType;

        // GetControl reads index 0 of this list, so at least one opponent must be registered
        // before it is called.
        opponentCarBehaviours = new List<CarBehavior>(1);

        for(int i = 0; i < cars.Count; i++)
        {
            CarAdded(cars[i]);
        }

        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;

        scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
    }

    public int GetMinAIDifficulty() { return minAIDifficulty; }

    public float GetJump(GameUI ui)
    {
        if (jump)
        {
            // Cleared on read, so each request yields a single 1.
            jump = false;
            return 1.0f;
        }
        return 0.0f;
    }
    BallLauncher _ballLauncher;
    public float GetControl()
    {
        samples--;
        if(samples<=0)
        {
            // After each window, movement under 10 units turns inverted steering on and an active
            // inversion off; the first window is 80 calls, and later ones are 120.
            if (delta.magnitude < 10 && invertMovementDirection == false)
            {
                invertMovementDirection = true;
            }else if(invertMovementDirection == true)
            {
                invertMovementDirection = false;
            }
            samples = 120;
            delta = Vector2.zero;
            wentAround = false;
        }
        Vector3 myPosition = myHead.position;
        Vector3 enemyPosition = new Vector3(10000.0f, 10000.0f, 0.0f);

        // The first call seeds lastPosition so the first movement sample is zero.
        if (lastPosition == Vector2.zero)
            lastPosition = myPosition;

        Vector2 newPosition = myPosition;
        newPosition = lastPosition - newPosition;
        newPosition.x = Mathf.Abs(newPosition.x);
        newPosition.y = Mathf.Abs(newPosition.y);
        delta += newPosition;
        pwmPosition++;

        if (pwmPosition >= pwmWidth)
            pwmPosition = 0;

        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 blueGoalPosition = scoreCounter.redGoal.transform.position;
        if (_ballLauncher == null)
        {
            _ballLauncher = scoreCounter.ballLauncher.GetComponent<BallLauncher>();
        }
        
        // The opponent becomes the target when it is to the right of this car and the ball's
        // lastTouchedPlayer is not 1. It also does when it is to the left, the ball is to the
        // right and lastTouchedPlayer is 2. Example: opponent at x 50, car at x 0 and
        // lastTouchedPlayer 2 gives a chase.
        bool chaseOpponent = opponentCarBehaviours[0].Helmet.position.x>myPosition.x && scoreCounter.ball.GetComponent<GolfBall>().lastTouchedPlayer!=1;
        chaseOpponent = chaseOpponent || (opponentCarBehaviours[0].Helmet.position.x<myPosition.x && ballPosition.x>myPosition.x && scoreCounter.ball.GetComponent<GolfBall>().lastTouchedPlayer==2);
        if (chaseOpponent)
        {
            enemyPosition = opponentCarBehaviours[0].Helmet.position;
        }
        else { 
        // Otherwise the nearest of the main ball and any non-null sudden death ball is taken,
        // starting from a far-off placeholder.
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
        }

        // Once flipped for takeDownTime, the car steers one fixed way each call until rotation
        // returns within levelAngle of level, which resets the timer.
        if (takeDownTimer >= takeDownTime)
        {
            if(takeDownDirection >= 0)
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

        // Rotation of 90 or more counts toward recovery even on the ground; rotation below -90
        // mirrors it.
        if (myBody.rotation >= flippingAngle + flippingTolerance)
        {
            takeDownTimer += Time.deltaTime;
            takeDownDirection = -1;

            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return -1;
            else
                return 1;
        }
        else if (myBody.rotation < -flippingAngle - flippingTolerance)
        {
            takeDownTimer += Time.deltaTime;
            takeDownDirection = 1;

            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return 1;
            else
                return -1;
        }
        else if (myPosition.x > enemyPosition.x && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
        {
            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return -1;
            else
                return 1;
        }
        else if (myPosition.x <= enemyPosition.x && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
        {
            // Grounded, not tipped past 80, and at or left of the target, the car returns -1 (1
            // inverted). It also requests a jump when within 20 units sideways and moving faster
            // than 20 units per second horizontally.
            if (Mathf.Abs(enemyPosition.x - myPosition.x) < 20.0f)
            {
                if (Mathf.Abs(myBody.velocity.x) > 20.0f)
                    jump = true;
            }

            lastPosition = myPosition;

            if (invertMovementDirection == true)
                return 1;
            else
                return -1;
        }

        // Reached when the car is airborne or tilted past the 80-degree limits checked above.
        lastPosition = myPosition;

        if (invertMovementDirection == true)
            return -1;
        else
            return 1;
    }

    public void Destroy()
    {
        // Must run when the controller is dropped, or the static events keep calling it.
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
        // Returns 1 while pwmPosition is at most pwmWidth times speed, floored. Example: speed
        // 0.25 gives 10, so 11 of every 40 calls return 1.
        int compVal = (int)(Mathf.Floor(pwmWidth * speed));

        if (pwmPosition <= compVal)
            return 1;
        else
            return 0;
    }
}
