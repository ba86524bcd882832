/*
 * Steers an AI car by its body angle and speed rather than toward a target. GetControl returns a
 * steering value, and GetJump returns a jump request once. The constructor gathers opponents and
 * subscribes to the scene's car events until Destroy detaches them. GetControl also updates the
 * movement-sample and pulse counters and reads the ball and goal from the scene's ScoreCounter. It
 * then folds rotation into 0 to 360 degrees to choose the output.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIMotorSportsController : ICarController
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

    float flippingAngle = 40.0f;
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
    public AIMotorSportsController(GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
    {
        myGameObject = owner;
        myCarBehaviour = owner.GetComponent<CarBehavior>();
        myHead = myCarBehaviour.Helmet;
        myBody = myCarBehaviour.Body;


        this.levelType = levelType;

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
            // Summed movement under 10 units at the end of a window turns invertMovementDirection
            // on, and an active inversion off.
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

        // Throws unless the scene's ScoreCounter has its ball and redGoal set.
        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 blueGoalPosition = scoreCounter.redGoal.transform.position;
        
        float rotation = myBody.rotation;
        // Folds rotation into 0 to 360 by whole turns. Example: -45 becomes 315, and 725 becomes
        // 365 and then 5.
        while (rotation > 360)
            rotation -= 360;
        while (rotation < 0)
            rotation += 360;
        // Between 300 and 330 degrees with horizontal speed above 150, a jump is requested without
        // returning, so the checks below still set steering.
        if (rotation > 300 && rotation < 330)
        {
            if (myBody.velocity.x > 150)
            {
                jump = true;
            }
        }
        if (!myCarBehaviour.IsOnGround()) {
            // When airborne, under 60 or over 320 degrees, and faster than 150 sideways in either
            // direction, the car returns 1.
            if (rotation < 60 || rotation > 320)
            {
                if (Mathf.Abs(myBody.velocity.x) > 150)
                {
                    return 1;
                }
            }
            
        }

        // Between 180 and 300 degrees returns -1 on or off the ground, and airborne between 40 and
        // 180 returns 1.
        if (rotation < 300 && rotation > 180) {
            return -1;
        }


        if (rotation > 40 && rotation <= 180 && !myCarBehaviour.IsOnGround())
        {
            return 1;
        }

        // Everything else returns -1. Example: airborne at 315 degrees moving at 200 requests a
        // jump, misses the 320 cutoff and the ranges above, and so returns -1.
        return -1;
    }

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
        // Returns 1 while pwmPosition is at most floor(pwmWidth times speed); speed 1 gives 40,
        // which every position from 0 to 39 meets.
        int compVal = (int)(Mathf.Floor(pwmWidth * speed));

        if (pwmPosition <= compVal)
            return 1;
        else
            return 0;
    }
}
