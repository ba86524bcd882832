/*
 * Flies a Rigidbody2D through the ordered children of FlightPointContainer. Start may reverse the
 * waypoint order at random and gathers every Rigidbody2D in the plane's hierarchy. StartMoving
 * picks the first waypoint and starts MoveThroughFlightPaths, which polls the distance, advances
 * waypoints and notifies IWaypointTrigger listeners. Update turns the current waypoint into a
 * steering force and a corrective torque, and FixedUpdate applies them with lift that offsets the
 * weight of all gathered bodies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Plane : MonoBehaviour
{
    [Header("Required components")]
    public Rigidbody2D PlaneBody;
    public GameObject FlightPointContainer;
    public bool UseStartingPoint;
    public Vector3 StartingPoint;

    [Header("Basic settings")]
    public bool LoopFlightPoints = true;
    public bool StartImmidiately = true;

    [Header("Plane speed and waypoint trigger settings")]
    public float Speed = 30.0f;
    public float VerticalForceMultiplier = 1.0f;
    public float HorizontalForceMultiplier = 1.0f;
    public float TriggerDistance = 5.0f;
    public float TriggerCheckFrequencyInSeconds = 1.0f;

    [Header("Brake settings")]
    public float BrakeForceMultiplier = 1.2f;
    public float SpeedWhenBrakeShouldBeUsed = 4.0f;
    public float BrakeStartingDistanceMultiplier = 4.0f;

    [Header("Rotation stabilizer settings")]
    public bool AutoRotateToZero = true;
    public float AutoRotationForceMultiplier = 1.0f;
    public float AutoRotationSpeed = 1.0f;
    public float AutoTorqueFactor = 1;

    [Header("Gizmo settings")]
    public Vector3 IdleSize     = new Vector3(10, 10, 10);
    public Color IdleColor      = Color.grey;
    public Vector3 SelectedSize = new Vector3(10, 10, 10);
    public Color SelectedColor  = Color.green;

    // Plane state being held for the state machinery
    private float currentSpeed      = 30.0f;
    private bool planeIsActive      = true;
    /// <summary>
    /// -1 before the first waypoint, so the +1 in SetNextFlightPoint selects child 0.
    /// </summary>
    private int currentFlightPoint  = -1;
    private int nextFlightPoint     = -1;

    // Fligt direction physics
    private Vector2 direction       = Vector2.zero;
    private Vector2 currentVelocity = Vector2.zero;
    private Vector2 push            = Vector2.zero;

    [HeaderAttribute("Current target, for debugging mainly")]
    public Vector3 target;
    public bool RandomizeDirection;

    [HeaderAttribute("Debug forces")]
    public bool logForce;

    private bool suspended;
    private bool moveTowardsTarget;
    private Vector3 gravity;

    private bool slowDown;

    private Vector2 minSpeed;
    public float targetRot;
    private float rotateThisMuch;
    private float slowRotation;
    private float lastRotation;
   
    private bool hoverCurrentPoint;
   
    private bool hover;

    /// <summary>
    /// Filled once in Start; FixedUpdate sums their masses every physics step.
    /// </summary>
    private List<Rigidbody2D> allBodies;

    public void Start()
    {
        if (RandomizeDirection)
        {
            // The integer overload excludes the upper bound, so this yields 0 or 1 and reverses
            // the order half the time.
            int randInt = Random.Range(0, 2);
            if (randInt == 0)//reverse directions
            {
                //use a temporary holder to remove one at a time, reparent it, then push it back to the stack
                Stack<Transform> revStack = new Stack<Transform>();
                // Taking child 0 each time empties the container; children A, B, C end with C on
                // top, so popping reattaches them as C, B, A. Meanwhile they sit under the
                // container's parent.
                while (FlightPointContainer.transform.childCount > 0)
                {

                    revStack.Push(FlightPointContainer.transform.GetChild(0));
                    revStack.Peek().parent = revStack.Peek().parent.parent;
                }
                while (revStack.Count > 0)
                {
                    revStack.Pop().parent = FlightPointContainer.transform;
                }
            }
        }
        currentSpeed = Speed * PlaneBody.mass;
        gravity = Physics2D.gravity;
        if (StartImmidiately) StartMoving();

        minSpeed = new Vector2(currentSpeed, currentSpeed);


        //accumulate all the bodies in children (for gameobjects with multiple rigidbodies
        allBodies = new List<Rigidbody2D>();
        recursiveBodies(transform);
    }

    /// <summary>
    /// Depth-first walk that includes the plane's own Rigidbody2D and nested ones.
    /// </summary>
    private void recursiveBodies(Transform ob)
    {
       
        Rigidbody2D rb = ob.GetComponent<Rigidbody2D>();
        if (rb != null)
            allBodies.Add(rb);
        foreach (Transform child in ob.transform)
        {
            recursiveBodies(child);
        }
    }

    public void Update()
    {
        // Stays false until MoveThroughFlightPaths starts, so nothing here touches
        // currentFlightPoint while it is -1.
        if (moveTowardsTarget)
        {
            // Rebuilt from zero each frame, so FixedUpdate applies only the latest value.
            push = Vector2.zero;
            currentVelocity = PlaneBody.velocity;
            //get direction
            direction = FlightPointContainer.transform.GetChild(currentFlightPoint).position - transform.position;
            direction.Normalize();

            //Cache distance so this doesn't get calculated 3x
            float distance = Vector2.Distance(FlightPointContainer.transform.GetChild(currentFlightPoint).position, transform.position);

            //push the right way
            if ((direction.x > 0) != (currentVelocity.x > 0))//change direction
            {
                if (currentVelocity.x < 0)
                {
                    push.x += currentSpeed * HorizontalForceMultiplier * 2;
                }
                else
                {
                    push.x -= currentSpeed * HorizontalForceMultiplier * 2;
                }
            }
            else
            {
                push.x += direction.x * currentSpeed * HorizontalForceMultiplier;
            }

            if ((direction.y > 0) != (currentVelocity.y > 0))//change direction
            {
                if (currentVelocity.y < 0)
                {
                    push.y += currentSpeed * VerticalForceMultiplier * 2;
                }
                else
                {
                    push.y -= currentSpeed * VerticalForceMultiplier * 2;
                }
            }
            else
            {
                push.y += direction.y * VerticalForceMultiplier * currentSpeed;
            }


            if (distance < 5) //!!!修改飞机大小后，根据情况调整此值
            {
                // Within 5 units the steering force is dropped, so the plane coasts while
                // FixedUpdate still holds it up.
                push *= 0;
            }


            if (AutoRotateToZero)
            {
                // Strips whole turns: 725 becomes 5 and -400 becomes -40.
                if (Mathf.Abs(PlaneBody.rotation) >= 360)
                {
                    //snap it to something close to zero, then retarget
                    PlaneBody.rotation = PlaneBody.rotation + (int)(PlaneBody.rotation / 360) * -360;
                }
                // Reset each frame, so no torque is applied once the rotation equals targetRot.
                slowRotation = 0;
                if (PlaneBody.rotation != targetRot)
                {
                    // The magnitude scales with the absolute rotation, not with the gap to
                    // targetRot. Rotation 30 with angularVelocity -5 and targetRot 0 gives 80000 *
                    // 30 = 2,400,000 times the multiplier, made negative below.
                    if ((PlaneBody.rotation > targetRot) == (PlaneBody.angularVelocity < 0))
                    {
                        //rotating in the right direction, less force
                        slowRotation = AutoRotationForceMultiplier * 80000 * Mathf.Abs(PlaneBody.rotation);
                    }
                    else
                    {
                        // More than 10 degrees off and turning slower than 10 selects the largest
                        // factor, 100000.
                        if (Mathf.Abs(Mathf.Abs(PlaneBody.rotation) - targetRot) > 10 && Mathf.Abs(PlaneBody.angularVelocity) < 10)
                        {
                            //rotating away, and the angular velocity isn't super fast yet, use more force
                            slowRotation = AutoRotationForceMultiplier * 100000 * Mathf.Abs(PlaneBody.rotation);
                        }
                        else if (Mathf.Abs(Mathf.Abs(PlaneBody.rotation) - targetRot) < 1 && Mathf.Abs(PlaneBody.angularVelocity) < 0.1f)
                        {
                            //snap it once it is close enough and the velocity is low enough
                            PlaneBody.rotation = 0;
                            PlaneBody.angularVelocity = 0;
                            slowRotation = 0 ;
                        }
                        else if (Mathf.Abs(PlaneBody.angularVelocity) < 10)
                        {
                            //close but not close enough, less force than far away, and if it is moving too fast, stop applying force

                            slowRotation = AutoRotationForceMultiplier * 20000 * Mathf.Abs(PlaneBody.rotation);

                        }   

                    }
                    // Points the torque toward targetRot: above it the torque turns negative.
                    if (PlaneBody.rotation > targetRot)
                    {
                        slowRotation *= -1;
                    }
                }

            }
        }
    }

    public void FixedUpdate()
    {
        float totalMass = 0;
        foreach (Rigidbody2D rb in allBodies)
        {
            totalMass += rb.mass;
        }

        // The lift equals the summed mass times |gravity.y| but acts on PlaneBody alone; masses 2
        // and 0.5 under gravity -9.81 give 24.525 upward.
        PlaneBody.AddForce(push + Vector2.up * totalMass * Mathf.Abs(gravity.y));

        if (AutoRotateToZero && slowRotation != 0)
        {
            
            // AutoTorqueFactor scales the torque computed in Update, which only updates while
            // moveTowardsTarget is set.
            PlaneBody.AddTorque(slowRotation * AutoTorqueFactor);
        }
    }

    /// <summary>
    /// Needs a Renderer on this object when UseStartingPoint is set and at least one child in the
    /// container. Restarting from -1 makes child 0 the first target.
    /// </summary>
    public void StartMoving()
    {
        if (FlightPointContainer == null)
        {
            Debug.LogWarning("Flight Point Container for plane not set");
            return;
        }

        if (UseStartingPoint)
        {
            gameObject.GetComponent<Renderer>().enabled = false;
            gameObject.transform.position = StartingPoint;
            gameObject.GetComponent<Renderer>().enabled = true;
        }

        currentFlightPoint = -1;
        planeIsActive = true;
        SetNextFlightPoint();
        StartCoroutine(MoveThroughFlightPaths());
    }

    public void OnDisable()
    {
        // Clearing planeIsActive ends the flight loop at its next check, and suspended records
        // that the loop needs a restart.
        planeIsActive = false;
        suspended = true;
    }

    public void OnEnable()
    {
        // The loop restarts only after a disable, so the first enable before Start does not add a
        // second one.
        planeIsActive = true;
        if (suspended)
        {
            StartCoroutine(MoveThroughFlightPaths());
        }
        suspended = false;
    }

    /// <summary>
    /// With 3 children and current 2, next becomes 3 and wraps to 0 when looping. Otherwise it
    /// stays at 2, and hoverCurrentPoint makes every later call return at once.
    /// </summary>
    private void SetNextFlightPoint()
    {
        if (hoverCurrentPoint) return;

        nextFlightPoint = currentFlightPoint + 1;
        if (FlightPointContainer.transform.childCount <= nextFlightPoint)
        {
            if (LoopFlightPoints)
            {
                nextFlightPoint = 0;
            }
            else
            {
                hoverCurrentPoint = true;
                nextFlightPoint = currentFlightPoint;
            }
        }
        target = FlightPointContainer.transform.GetChild(nextFlightPoint).position;
        currentFlightPoint = nextFlightPoint;

        return;
    }

    /// <summary>
    /// Notified in list order each time a waypoint is reached, before the next one is chosen.
    /// </summary>
    public IList<IWaypointTrigger> triggers = new List<IWaypointTrigger>();

    public void InformTriggers()
    {
        foreach (IWaypointTrigger trigger in triggers)
        {
            trigger.OnWaypointReached();
        }
    }

    /// <summary>
    /// Distances are checked once per TriggerCheckFrequencyInSeconds and include z. With
    /// TriggerDistance 5 and multiplier 4, under 0.5 or under 5 notifies and advances, and under 20
    /// sets slowDown.
    /// </summary>
    private IEnumerator MoveThroughFlightPaths()
    {
       
        moveTowardsTarget = true;
        
        while (planeIsActive)
        {
            if ((target - transform.position).magnitude < TriggerDistance / 10)
            {
                //need big tolerance if the brakes are on - but at most speeds, want to go straight to the next spot
                InformTriggers();
                SetNextFlightPoint();
                hover = true;
            }
            else if ((target - transform.position).magnitude < TriggerDistance)
            {
                //need big tolerance if the brakes are on - but at most speeds, want to go straight to the next spot
                InformTriggers();
                SetNextFlightPoint();
                hover = false;
            }
            else if ((target - transform.position).magnitude < TriggerDistance * BrakeStartingDistanceMultiplier)
            {
                //begin slowing down (not actually on brakes)
                slowDown = true;
                moveTowardsTarget = true;
                hover = false;
            }
            else
            {
                //otherwise, go like normal
                moveTowardsTarget = true;
                slowDown = false;
                hover = false;
            }

            yield return new WaitForSeconds(TriggerCheckFrequencyInSeconds);
        }

        // Reached once planeIsActive is false.
        yield break;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = IdleColor;
        Gizmos.DrawCube(gameObject.transform.position, IdleSize);
        // The wire cube's full edge length is TriggerDistance, centred on the plane.
        Gizmos.DrawWireCube(gameObject.transform.position, new Vector3(TriggerDistance, TriggerDistance, TriggerDistance));
    }
    
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = SelectedColor;
        Gizmos.DrawCube(gameObject.transform.position, SelectedSize);
    }
}
