/*
 * Chooses a steering value of -1, 0 or 1 each time GetControl is polled, based on the nearest
 * opposing car. The constructor fills the opponent list and keeps it current through BaseScene's
 * static CarAdded and CarRemoved events until Destroy unhooks them. GetControl finds the closest
 * opponent helmet and levels the car while airborne. On the ground it picks among backing off when
 * an opponent is close above, escaping from larger cars, backing off after long close contact, and
 * chasing with flip recovery. Jumping is never requested, and the minimum AI difficulty is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.ImageEffects;
using EZObjectPools;
using Facebook.Unity;
using UnityEngine.UI;

public class AIController : ICarController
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

	/// <summary>
	/// Ground steering is allowed within ±40 degrees here; take-down time accumulates past ±50.
	/// </summary>
	float flippingAngle = 40;
	float flippingTolerance = 10;
	float takeDownDirection;
	float takeDownTimer;
	float onAirStabilizeAngle = 20;
	float levelAngle = 2;
	float opponentCloseDistanceSq = 60 * 60;
	float takeDownTime = 0.5f;
	int controlFrame = 0;
	public AIController (GameObject owner, List<CarBehavior> cars, Utils.LevelTheme levelType)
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

	}

    int framesPerControl = 2;
    public float GetJump(GameUI ui)
    {
        return 0;
    }

    public int GetMinAIDifficulty()
    {
        return 0;
    }

    public float GetControl()
	{
		Vector3 position = myHead.position;
		Vector3 opponentPosition = Vector3.zero;
		float closestEnemySquare = float.MaxValue;
		CarBehavior enemyCar = null;
		// Finds the nearest opponent by squared helmet distance. With no opponents, enemyCar stays
		// null and opponentPosition stays at the origin.
		for (int i = 0; i < opponentCarBehaviours.Count; i++) 
		{
			Vector3 opponentHeadPosition = opponentCarBehaviours[i].Helmet.position;
			float opponentSqDistance = Vector3.SqrMagnitude(opponentHeadPosition - position);
			if (opponentSqDistance < closestEnemySquare)
			{
				closestEnemySquare = opponentSqDistance;
				opponentPosition = opponentHeadPosition;
				enemyCar = opponentCarBehaviours [i];
			}
		}

		
		if(levelType.Equals("Circuit"))
		{
			opponentCloseDistanceSq = 22500;
		}

		 // _timer1 counts seconds spent within 40 units of the nearest opponent and is only reset
		 // in the _timer1 >= 5 branch below.
		 if (closestEnemySquare < 40 * 40) //opponent is close
		{ 
		    _timer1 += Time.deltaTime;
		}

		// Airborne: a rotation below -20 returns -1 and one above 20 returns 1. Within that band
		// it returns 1 when right of the opponent and -1 otherwise, as the ground chase does.
		if (myCarBehaviour.GroundAirRatio >= 1.0) //we are mid air. Keep flat
		{
			if (myBody.rotation < -onAirStabilizeAngle)
				return -1;

			if (myBody.rotation > onAirStabilizeAngle)
				return 1;

             if(position.x > opponentPosition.x)
                return 1;
            if(position.x <= opponentPosition.x)
                return -1;
		}
        else
        {
            if(enemyCar == null)
            {
                return 0;
            }
		    // With the opponent within opponentCloseDistanceSq (60 units) and more than 10 units
		    // higher, the signs are the reverse of the chase branch. If the car is off the ground
		    // or tilted past flippingAngle, nothing here returns and the method ends with 0.
		    if(closestEnemySquare < opponentCloseDistanceSq && opponentPosition.y > position.y + 10 && !levelType.Equals("Tower") && !levelType.Equals("Outside"))
		    {
			    if(position.x > opponentPosition.x&&myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
				    return -1;
                if(position.x <= opponentPosition.x&&myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
                    return 1;
            }
            else if(enemyCar.size > myCarBehaviour.size && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround() && opponentPosition.y > position.y && closestEnemySquare < 100 * 100 && position.x > opponentPosition.x && !levelType.Equals("Tower") && !levelType.Equals("Outside")) //escape from attack from bigger car
            {
				// A larger opponent above and within 100 units while this car is to its right
				// gives -1; the next branch returns 1 for the left side.
				return -1;
            }
            else if(enemyCar.size > myCarBehaviour.size && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround() && opponentPosition.y > position.y && closestEnemySquare < 100 * 100 && position.x < opponentPosition.x)
            {
					return 1;
            }
            else if(_timer1 >= 5)
            {
                // After 5 s of close contact, steer with the same reversed signs as the
                // close-above branch. Only when neither applies does _timer2 run, and after 2 s of
                // that both timers reset.
                if(position.x > opponentPosition.x&&myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
				    return -1;
                if(position.x <= opponentPosition.x&&myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
                    return 1;

				_timer2 += Time.deltaTime;

				if (_timer2 >= 2)
				{
					_timer1 = 0;
					_timer2 = 0;
				}
            }
            else
            {
			    // Chase with take-down recovery. Example: with rotation at 55 and no ground branch
			    // applicable for 0.5 s, direction is -1, so 1 is returned until rotation falls
			    // below 2 and the timer resets.
			    if (takeDownTimer >= takeDownTime)
			    {
				    if (takeDownDirection >= 0)
				    {
					    if (myBody.rotation > -levelAngle)
						    takeDownTimer = 0;

					    return -1; 
				    }
				    if (myBody.rotation < levelAngle)
					    takeDownTimer = 0;

				    return 1; 
			    }
			    else if (position.x > opponentPosition.x && myBody.rotation >= -flippingAngle && myCarBehaviour.IsOnGround())
			    {
				    return 1; 
			    }
			    else if (position.x <= opponentPosition.x && myBody.rotation <= flippingAngle && myCarBehaviour.IsOnGround())
			    {
				    return -1; 
			    }
			    else if(myBody.rotation >= flippingAngle +flippingTolerance)
			    {
				    takeDownTimer += Time.deltaTime;
				    takeDownDirection = -1;

				    return 1; 
			    }
			    else if(myBody.rotation < -flippingAngle - flippingTolerance)
			    {
				    takeDownTimer += Time.deltaTime;
				    takeDownDirection = 1;

				    return -1; 
			    }
            }
        }
        // Reached when a branch above matched but none of its inner conditions returned.
        return 0;
    }

    public void Destroy()
    {
	    BaseScene.CarAdded -= CarAdded;
	    BaseScene.CarRemoved -= CarRemoved;
    }

    /// <summary>
    /// Same filter as the constructor loop: its own object is skipped and cars of other players are
    /// added with no duplicate check.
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
}
