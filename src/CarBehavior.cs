/*
 * Drives a two-dimensional physics car whose direct children are its body, tyres, helmet and
 * parts. Init must run first: it collects those children by tag, wires wheel joints and finds the
 * scene script that InitCar, SetPlayer and Start all read. InitCar picks a controller, then turns
 * saved upgrade levels and AI difficulty into speed, density, friction, torque and jump values;
 * Start scales them by global ratios and sets up sound and effects. Each frame Update reads the
 * controller for engine sound, the airborne ramp, jump cooldown and tyre tint, while FixedUpdate
 * turns the same input into tyre spin, body torque, a ground glue force and water push. Tyres
 * report ground and water contact through the Tyre* methods, which fill the two hash sets both
 * loops read.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Sits on the car's root object and only looks at direct children when collecting parts, so
/// physics pieces must not be nested deeper to be found.
/// </summary>
public class CarBehavior : MonoBehaviour
{
    /* The car´s id. Has to be set in the inspector! */
    public int id = -1;

    /* Key for car name and description */
    public string nameKey = string.Empty;
    public string localizationKey = string.Empty;

    /* The default helmet */
    public int defaultHelmet = 1;

    public int missionDifficulty;
    public UnlockedBy unlockedBy;

    // jump stuff
    [HideInInspector]
    public float JumpForce = 250f;
    /// <summary>
    /// InitCar sets JumpForce from the handling level, moving from min toward max, then scales it
    /// by half the difficulty deviation.
    /// </summary>
    public float JumpForceMin = 250f;
    public float JumpForceMax = 280f;
    /// <summary>
    /// GetCurrentJumpFrequencyValue starts from this value and shrinks it by the speed upgrade
    /// level.
    /// </summary>
    public float JumpFrequencyMax = 3f; // how many seconds between jump
    public float JumpFrequencyGrowthFactor = .02f;
    /// <summary>
    /// Start switches this off on every map whose theme is not Icehockey, so it must be assigned.
    /// </summary>
    public GameObject HeadLights;

    /* Parameters that describe wheels' smallest and highest velocity */
    public float tyreAngularVelocityMin = 20f;
    /// <summary>
    /// On MotorSports maps GetCurrentVelocityValue multiplies both bounds in place by a per-id
    /// factor before interpolating, and the scaled bounds stay in these fields.
    /// </summary>
    public float tyreAngularVelocityMax = 40f;
    [HideInInspector]
    public float tyreAngularVelocity = 30f;

    /* Parameters that describe car mass - higher value means car is heavier */
    public float densityMin = 1f;
    /// <summary>
    /// These are multipliers on each collider's own density in InitCar, not absolute densities.
    /// </summary>
    public float densityMax = 3f;

    [HideInInspector]
    public float totalMass;

    /* Stickiness for the ground when in motion in air. Higher value, more the car will stay on ground if spinning in air */
    public float glueForce = 5f;
    /// <summary>
    /// Update resets _glueForceTimer to 0 on every change of input direction, and FixedUpdate
    /// applies glue only after the timer has counted back up to this many seconds.
    /// </summary>
    private float fullGlueForceTime = .3f;

    /* Wheel joint settings used when joints are added automatically */
    public bool autoAddJoints = true;
    /// <summary>
    /// Init copies these three into each joint it creates. SetPlayer later mirrors the angle to the
    /// absolute value of 180 - angle for player 2, so 90 stays 90.
    /// </summary>
    public float suspensionDamping = 0.95f;
    public float suspensionFrequency = 10f;
    public float suspensionAngle = 90f;

    /* Parameters that describe how fast the car will rotate when wheels are spinning */
    public float rotationSpeedMin = 1f;
    /// <summary>
    /// FixedUpdate uses the handling-derived rotationSpeed as a cap: torque is only added while the
    /// body's angular velocity is below it in the pushing direction.
    /// </summary>
    public float rotationSpeedMax = 3f;
    [HideInInspector]
    public float rotationSpeed = 2f;

    /// <summary>
    /// Torque is applied per unit of body mass. FixedUpdate blends the ground value, used with
    /// wheels down, into the air value, used once fully airborne, by _groundAirRatio.
    /// </summary>
    public float bodyTorqueFactorGround = 100f;
    public float bodyTorqueFactorAirMin = 3000f;
    public float bodyTorqueFactorAirMax = 8000f;

    /* Friction on wheels */
    public float tyreFrictionMin = .3f;
    /// <summary>
    /// InitCar interpolates friction by handling level and writes it, times the difficulty
    /// multiplier, into each circle collider's own material copy.
    /// </summary>
    public float tyreFrictionMax = 1.7f;

    /* Determines the upgrade scale. Higher value should mean smaller rate of increase of characteristics */
    public float speedGrowthFactor = .02f;
    /// <summary>
    /// Each upgrade level closes this fraction of the remaining gap to the max, so every level
    /// gains a little less than the one before.
    /// </summary>
    public float densityGrowthFactor = .02f;
    public float handlingGrowthFactor = .02f;

    [HideInInspector]
    public float bodyTorqueFactorAir = 7000f;

    /* How long it takes for car to go into full air state (no wheels on ground) */
    public float timeToReachFullAir = .3f;

    /* Name of the sound file to play for engine */
    public string engineSoundName = "engine2";

    /* As more cars are added to the choice of 2P and Arcade mode, size is used when instantiating the cars to set them in different positions */
    public int size = 1;

    /* Maximum upgrade levels */
    public int maxDensityLevel = 100;
    /// <summary>
    /// InitCar compares a human car's saved levels with half of these to pick upgraded sprites;
    /// velocity level 45 against 90 adds the speed_ prefix.
    /// </summary>
    public int maxVelocityLevel = 90;
    public int maxHandlingLevel = 80;

    /* Order of cars in the selection list */
    public int zOrder = 5;

    public bool availableInSlotmachine = true;

    /// <summary>
    /// A set, so repeated touch reports for one tyre count once. An empty set starts the airborne
    /// ramp, and a non-empty one lets a jump re-arm.
    /// </summary>
    private System.Collections.Generic.HashSet<GameObject> _onGroundTyres = new System.Collections.Generic.HashSet<GameObject>();
    /// <summary>
    /// While non-empty, the water slowdown factor applies, and water vehicles switch to fixed
    /// torque and a horizontal push in FixedUpdate.
    /// </summary>
    private System.Collections.Generic.HashSet<GameObject> _inWaterTyres = new System.Collections.Generic.HashSet<GameObject>();

    /// <summary>
    /// Set by GameObject.Find in Init; InitCar, SetPlayer, Start and InitTyreDust dereference its
    /// mapScript, so Init has to come first.
    /// </summary>
    private BaseScene _sceneScript;

    /// <summary>
    /// Supplies drive and jump input. On a server or offline, Update and FixedUpdate skip all
    /// driving while it is null, and OnDestroy hands destruction on to it.
    /// </summary>
    private ICarController _controller;

    /// <summary>
    /// Player number. It chooses which GameManager jump flag is set, whether rank effects show in
    /// Start, whether SetPlayer mirrors the car, and which networked input Input reads.
    /// </summary>
    private int _player;

    // This variable is used to know if car is accelearting and if so at which direction
    public float Input
    {
        get
        {
            // Offline or on the server this is the last controller value read by Update or
            // FixedUpdate. On a client that is not the server, player 1 reads the host player's
            // networked input and player 2 reads Multiplayer.input negated; with neither available
            // it is 0.
            float returnValue = _input;
            if (NetworkClient.active && !NetworkServer.active)
            {
                if (GetPlayer() == 1 && MyNetworkManager.HostPlayer != null)
                {
                    returnValue = MyNetworkManager.HostPlayer.input;
                }
                else if (GetPlayer() == 2 && Multiplayer != null)
                {
                    returnValue = -Multiplayer.input;
                }
                else
                {
                    returnValue = 0f;
                }
            }
            return returnValue;
        }
    }

    public float GroundAirRatio
    {
        // 0 whenever any tyre touches ground, rising to 1 after timeToReachFullAir seconds fully
        // airborne.
        get { return _groundAirRatio; }
    }

    private float _groundAirRatio;

    private float _fullAirTimer;

    /// <summary>
    /// Linear speed cap for the glue force, set in Start from the tyre angular velocity before
    /// global scaling, times the largest tyre radius.
    /// </summary>
    private float _maxGroundVelocity;

    private float _glueForceTimer = 0f;

    /// <summary>
    /// Previous frame's input, compared with the new one to spot a direction change that restarts
    /// the glue timer.
    /// </summary>
    private float _previousInput;

    private float _input;

    private bool _inputActive;

    // Is this car controlled by AI
    public bool AIControlled { get; private set; }

    /* A list of physic-enabled gameobjects that build up the car */
    private List<GameObject> _tyres = new List<GameObject>();
    private List<GameObject> _parts = new List<GameObject>();

    /* Reference for physic-enabled partent object of the car */
    public Rigidbody2D Body { get; private set; }
    /* Actual helmet of the car */
    public Rigidbody2D Helmet { get; private set; }

    private List<GameObject> _turrets = new List<GameObject>();

    /* Has the car been blown apart? */
    [HideInInspector]
    public bool alive = true;

    /// <summary>
    /// Set when a jump fires and cleared only after the cooldown ends with a tyre on the ground, so
    /// a second jump cannot start mid-air.
    /// </summary>
    private bool haveJumped = false;
    /// <summary>
    /// Jump cooldown in seconds: set to 1 by each jump and counted down in Update. While it is
    /// positive the tyre effects stay grey; when it reaches zero they flash white once.
    /// </summary>
    public float _jumpTimer = 0;
    /// <summary>
    /// InitCar sets this from the speed level through GetCurrentJumpFrequencyValue.
    /// </summary>
    private float _timeBetweenJumps = 2f;

    /// <summary>
    /// Found once in Start and passed to the controller's GetJump every frame.
    /// </summary>
    private GameUI ui;

    /* This specifies how long it takes until enemy ai starts playing */
    private float _timeUntilAiStarts = .6f;

    /// <summary>
    /// Multipliers on tyre speed and body torque in FixedUpdate: the default applies on land, and
    /// the water one applies while any tyre is in water.
    /// </summary>
    private float _defaultSlowdownFactor = 1f;
    private float _waterSlowdownFactor = .95f;

    private float _substanceSlowdownFactor;

    /// <summary>
    /// Found lazily on the first jump, and its stream colour is set at that moment from
    /// playerColor.
    /// </summary>
    private JumpController jumpController;

    /// <summary>
    /// The playerSprite value from SetPlayer: 1 gives blue sprites and a non-red jump stream,
    /// anything else red.
    /// </summary>
    private int playerColor;

    /// <summary>
    /// Input from the previous HandleEngineSound call, used to snap pitch back to 1 when direction
    /// flips.
    /// </summary>
    private float lastInput;

    /// <summary>
    /// Pitch change per second, with pitch held between 1 and 2, so at 0.5 a full climb from idle
    /// takes two seconds.
    /// </summary>
    public float pitchSpeed = 0.5f;

    /// <summary>
    /// Walks only direct children. One child can match several tags, and any child with a
    /// Rigidbody2D adds its mass. With autoAddJoints, each tyre either gets a new WheelJoint2D on
    /// the body or is matched to an existing joint. The joint is then stored on its TyreBehaviour
    /// for RemoveTyre.
    /// </summary>
    public void Init()
    {
        // If no object has this name, Find returns null and the GetComponent call throws.
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        foreach (Transform child in transform)
        {
            Rigidbody2D childBody = child.gameObject.GetComponent<Rigidbody2D>();
            // InvisibleTyre children are collected and driven exactly like visible tyres.
            if (child.CompareTag("Tyre") || child.CompareTag("InvisibleTyre"))
            {
                _tyres.Add(child.gameObject);
            }
            if (child.CompareTag("Body"))
            {
                Body = childBody;
            }
            if (child.CompareTag("Helmet"))
            {
                Helmet = childBody;
            }
            if (child.CompareTag("Part"))
            {
                _parts.Add(child.gameObject);
            }
            if (childBody != null)
            {
                totalMass += childBody.mass;
            }
        }

        if (autoAddJoints)
        {
            foreach (GameObject tyre in _tyres)
            {
                // Every tyre child needs a TyreBehaviour, since it is dereferenced without a null
                // check.
                TyreBehaviour behaviour = tyre.GetComponent<TyreBehaviour>();
                if (behaviour.addWheelJointAutomatically)
                {
                    Transform tyreTransform = tyre.transform;
                    WheelJoint2D joint = Body.gameObject.AddComponent<WheelJoint2D>();
                    // The tyre's position relative to the car root becomes an anchor in the body's
                    // local space. The two line up only when the body sits at the root origin
                    // unrotated and unscaled. A zero connectedAnchor attaches at the tyre's
                    // centre.
                    joint.anchor = new Vector2(tyreTransform.localPosition.x, tyreTransform.localPosition.y);
                    joint.connectedAnchor = Vector2.zero;
                    JointSuspension2D suspension = new JointSuspension2D();
                    suspension.dampingRatio = suspensionDamping;
                    suspension.frequency = suspensionFrequency;
                    suspension.angle = suspensionAngle;
                    // JointSuspension2D is a struct, so it is filled in full and then assigned
                    // back to the joint.
                    joint.suspension = suspension;
                    joint.connectedBody = tyre.GetComponent<Rigidbody2D>();
                    tyre.GetComponent<TyreBehaviour>().wheelJoint = joint;
                }
                else
                {
                    // Searches the whole hierarchy, including the root. The first joint whose
                    // connectedBody is this tyre wins; a tyre with no match keeps a null
                    // wheelJoint, which RemoveTyre then ignores.
                    WheelJoint2D[] joints = GetComponentsInChildren<WheelJoint2D>();
                    foreach (WheelJoint2D joint in joints)
                    {
                        if (joint.connectedBody == tyre.GetComponent<Rigidbody2D>())
                        {
                            tyre.GetComponent<TyreBehaviour>().wheelJoint = joint;
                            break;
                        }
                    }
                }
            }

            if (Helmet != null)
            {
                HelmetBehavior behaviour = Helmet.GetComponent<HelmetBehavior>();
            }
        }
    }

    private void Start()
    {
        InitAudioSource();
        // The unscaled value feeds _maxGroundVelocity: 30 times a largest radius of 0.5 gives a
        // cap of 15.
        float originalAngularVelocity = tyreAngularVelocity;

        // Scales whatever values the car holds when Start runs, so these ratios stack on top of
        // the upgrade and difficulty scaling if InitCar ran earlier.
        tyreAngularVelocity *= GlobalConstants.TyreVelocityRatio;
        rotationSpeed *= GlobalConstants.BodyRotationSpeedRatio;
        bodyTorqueFactorGround *= GlobalConstants.BodyTorqueRatio;
        bodyTorqueFactorAir *= GlobalConstants.BodyTorqueRatio;

        float tyreRadius = 0f;

        // Every tyre must have a CircleCollider2D; only the largest radius counts.
        foreach (GameObject tyre in _tyres)
        {
            float newRadius = tyre.GetComponent<CircleCollider2D>().radius;
            if (newRadius > tyreRadius)
            {
                tyreRadius = newRadius;
            }
        }

        _maxGroundVelocity = originalAngularVelocity * tyreRadius;

        _substanceSlowdownFactor = _defaultSlowdownFactor;

        InitTyreDust();

        ui = FindObjectOfType<GameUI>();

        if (_sceneScript.mapScript.theme != LevelTheme.Icehockey)
        {
            HeadLights.SetActive(false);
        }

        // Rank 5 shows the star effect and trail and rank 6 the super-star ones, only for player
        // 1.
        if (SingletonBase<LeagueManager>.Instance.GetRank(-1) == 5 && _player == 1)
        {
            if (starEffect != null)
            {
                starEffect.SetActive(true);
                starTrail.SetActive(true);
            }
        }
        else if (SingletonBase<LeagueManager>.Instance.GetRank(-1) == 6 && _player == 1 && superStarEffect != null)
        {
            superStarEffect.SetActive(true);
            superStarTrail.SetActive(true);
        }
    }

    public GameObject starEffect;
    public GameObject superStarEffect;

    public GameObject starTrail;
    public GameObject superStarTrail;

    public SpriteRenderer[] tyreEffects;
    private bool fadeTyreEffects;
    private bool grayTyreEffectsOn;
    /// <summary>
    /// Sets every tyre effect to opaque white and starts the fade that Update runs. Clearing
    /// grayTyreEffectsOn lets the next cooldown grey them again.
    /// </summary>
    private void FlashTyreEffectsWhite()
    {
        for (int i = 0; i < tyreEffects.Length; i++)
        {
            tyreEffects[i].color = Color.white;
        }
        fadeTyreEffects = true;
        grayTyreEffectsOn = false;
    }

    /// <summary>
    /// Runs input, airborne tracking, sound, tyre tint and jumping. Drive forces are left to
    /// FixedUpdate, which reads the controller again.
    /// </summary>
    private void Update()
    {
        // A client that is not also the server only updates engine pitch, from the networked Input
        // property, and never touches the controller.
        if (!NetworkServer.active && NetworkClient.active)
        {
            HandleEngineSound(Input);
            return;
        }
        
        if (_controller == null)
        {
            return;
        }

        // At timeScale 0 everything stops, including the AI start countdown.
        if (UnityEngine.Time.timeScale == 0)
        {
            return;
        }

        // The AI delay counts unscaled time, so slow motion does not stretch it. Until it runs
        // out, the AI car neither drives nor jumps.
        if (AIControlled && _timeUntilAiStarts > 0f)
        {
            _timeUntilAiStarts -= Time.unscaledDeltaTime;
            return;
        }

        // With no tyre down, the timer grows toward timeToReachFullAir: 0.15 s into a 0.3 s ramp
        // gives ratio 0.5. Any ground contact zeroes both at once.
        if (_onGroundTyres.Count <= 0 && _fullAirTimer < timeToReachFullAir)
        {
            _fullAirTimer += Time.deltaTime;
            _groundAirRatio = Mathf.Min(_fullAirTimer / timeToReachFullAir, 1f);
        }
        else if (_onGroundTyres.Count > 0 && _fullAirTimer > 0)
        {
            _fullAirTimer = 0f;
            _groundAirRatio = 0f;
        }

        if (_glueForceTimer < fullGlueForceTime)
        {
            _glueForceTimer += Time.deltaTime;
        }

        if (_controller != null)
        {
            _input = _controller.GetControl();
        } else {
            _input = 0;
        }

        HandleEngineSound(_input);

        // A sign change, including a move from non-zero to zero, restarts the glue timer, so glue
        // pauses for fullGlueForceTime after each change of throttle direction.
        if ((_input >= 0f && _previousInput < 0f) || (_input <= 0f && _previousInput > 0f))
        {
            _glueForceTimer = 0f;
        }

        _previousInput = _input;

        // grayTyreEffectsOn makes each transition happen once: grey when a cooldown starts, white
        // flash and load sound when it ends.
        if (_jumpTimer <= 0 && grayTyreEffectsOn)
        {
            FlashTyreEffectsWhite();
            SingletonBase<AudioManager>.Instance.FXPlayOneShot("Rocket_Jump_Load", 0.4f, 1f, 0f, false);
        }
        else if (_jumpTimer > 0 && !grayTyreEffectsOn)
        {
            for (int i = 0; i < tyreEffects.Length; i++)
            {
                tyreEffects[i].color = new Color(0.8f, 0.8f, 0.8f);
            }
            grayTyreEffectsOn = true;
        }

        // Alpha drops by 0.05 per frame, so from 1 it takes 18 frames to reach the 0.1 cutoff.
        // Once any renderer hits it, fading stops after that frame.
        if (fadeTyreEffects)
        {
            for (int i = 0; i < tyreEffects.Length; i++)
            {
                tyreEffects[i].color = new Color(1f, 1f, 1f, tyreEffects[i].color.a - 0.05f);
                if (tyreEffects[i].color.a <= 0.1f)
                {
                    tyreEffects[i].color = new Color(1f, 1f, 1f, 0f);
                    fadeTyreEffects = false;
                }
            }
        }

        // Strictly for imitating Jump
        if (_jumpTimer > 0f)
        {
            _jumpTimer -= Time.deltaTime;
        }

        // A jump needs a non-zero GetJump, an expired cooldown and haveJumped clear. It starts a 1
        // s cooldown and, for human cars only, sets that player's GameManager flag.
        if (_controller.GetJump(ui) != 0 && _jumpTimer <= 0 && !haveJumped)
        {
            jump();

            haveJumped = true;

            _jumpTimer = 1;  // FOR cool down
            if (!AIControlled)
            {
                if (_player == 1)
                {
                    SingletonBase<GameManager>.Instance.Player1Jumped = true;
                }
                else
                {
                    SingletonBase<GameManager>.Instance.Player2Jumped = true;
                }
            }
        }
        else if (haveJumped && _onGroundTyres.Count > 0 && _jumpTimer <= 0)
        {
            // Re-arms only after the cooldown with a tyre on the ground. Unlike the jump branch,
            // this clears the GameManager flag for AI cars too.
            haveJumped = false;
            if (_player == 1)
            {
                SingletonBase<GameManager>.Instance.Player1Jumped = false;
            }
            else
            {
                SingletonBase<GameManager>.Instance.Player2Jumped = false;
            }
        }
    }

    /// <summary>
    /// Gives every direct child with a Rigidbody2D an impulse of JumpForce times its own mass, so
    /// each part gets the same change in velocity along the car's up direction.
    /// </summary>
    private void jump()
    {
        // The first child must carry a Rigidbody2D, whose angle rotates (0, JumpForce); at 90
        // degrees the push points along negative x.
        Vector2 final = ((Quaternion.AngleAxis(gameObject.transform.GetChild(0).GetComponent<Rigidbody2D>().rotation, Vector3.forward) * new Vector2(0, JumpForce)));


        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            Rigidbody2D RBTemp = gameObject.transform.GetChild(i).GetComponent<Rigidbody2D>();
            if (RBTemp != null)
                RBTemp.AddForce(final * RBTemp.mass, ForceMode2D.Impulse);
        }
        // The stream colour is set only when the controller is first found: playerColor 1 calls
        // SetRedStream(false), any other value true.
        if (jumpController == null)
        {
            jumpController = GetComponentInChildren<JumpController>();
            if (jumpController != null)
            {
                if (playerColor == 1) {
                    jumpController.SetRedStream(false);
                } else {
                    jumpController.SetRedStream(true);
                }
            }
        }
        if (jumpController != null)
        {
            jumpController.ShowJumpAnimation();
            SingletonBase<AudioManager>.Instance.FXPlayOneShot("Rocket_Jump", .6f, 1f, 0f, false);
        }
    }

    public void setController(ICarController controller)
    {
        _controller = controller;
    }

    /// <summary>
    /// Applies drive forces only while alive, after the AI start delay and with a controller. Input
    /// magnitude is ignored: any positive value drives as hard as 1.
    /// </summary>
    private void FixedUpdate()
    {
        if (UnityEngine.Time.timeScale == 0)
        {
            return;
        }

        if (alive)
        {
            if (AIControlled && _timeUntilAiStarts > 0f)
            {
                return;
            }

            if (_controller == null)
            {
                return;
            }

            _input = _controller.GetControl();

            if (_input != 0f)
            {
                // The sign of input picks the sign of the tyre velocity. The water factor then
                // scales it, so 30 becomes 28.5 while any tyre is in water.
                float newAngularVelocity = _input > 0f ? tyreAngularVelocity : -tyreAngularVelocity;
                newAngularVelocity *= _substanceSlowdownFactor;

                foreach (GameObject tyre in _tyres)
                {
                    tyre.GetComponent<TyreBehaviour>().SetVelocity(newAngularVelocity);
                }

                // The spin cap blends from half of rotationSpeed on the ground to all of it in the
                // air: rotationSpeed 2 at ratio 0.5 gives 1.5.
                float speed = rotationSpeed * 0.5f + _groundAirRatio * rotationSpeed * 0.5f;
                // Torque blends linearly: ground 100 and air 7000 at ratio 0.5 give 3550, before
                // the water factor.
                float torque = bodyTorqueFactorGround * (1f - _groundAirRatio) + bodyTorqueFactorAir * _groundAirRatio;
                torque *= _substanceSlowdownFactor;

                // Water vehicles with a tyre in water use a fixed 2000, regardless of upgrades and
                // slowdown.
                if (isWaterVehicle && _inWaterTyres.Count > 0)
                {
                    torque = 2000f;
                }

                // Torque opposes the sign of the tyre velocity and is added only while the body
                // has not yet reached the cap in that direction. It is scaled by body mass.
                if (newAngularVelocity < 0f && Body.angularVelocity < speed)
                {
                    Body.AddTorque(Body.mass * torque);
                }
                else if (newAngularVelocity > 0f && Body.angularVelocity > -speed)
                {
                    Body.AddTorque(Body.mass * -torque);
                }


                // Converts degrees to radians (pi / 180). carRight is the body's local x axis, and
                // velocity is the body's speed along it.
                float rotationDegree = 0.017453292f * Body.rotation;
                Vector2 carRight = new Vector2(Mathf.Cos(rotationDegree), Mathf.Sin(rotationDegree));
                float velocity = Vector2.Dot(Body.velocity, carRight);

                // Glue acts only once the timer has run, during the first half of the air ramp
                // (ratio above 0 and below 0.5), and below _maxGroundVelocity along carRight.
                if (_glueForceTimer >= fullGlueForceTime && _groundAirRatio > 0 && _groundAirRatio < 0.5f && velocity < _maxGroundVelocity)
                {
                    // Subtracting pi / 2 turns the direction to the body's local down axis,
                    // pressing the car back toward the surface under it.
                    float glueForceRotationDegree = -1.5707964f + rotationDegree;
                    Vector2 glueForceDir = new Vector2(Mathf.Cos(glueForceRotationDegree), Mathf.Sin(glueForceRotationDegree));
                    Body.AddForce(glueForceDir * Body.mass * glueForce);
                }

                if (isWaterVehicle && _inWaterTyres.Count > 0)
                {
                    // Pushes along world x, opposite the sign of the tyre velocity and ignoring
                    // body rotation: a velocity of 30 gives a force of (-3000, 0).
                    Body.AddForce(-newAngularVelocity * Vector2.right * 100f, ForceMode2D.Force);
                }
            }
        }
    }

    /// <summary>
    /// Adds or reuses a SpriteRendererAlphaFade on each direct child and grandchild that has a
    /// SpriteRenderer. Grandchildren get 90% of both times, so 2 s and 1 s become 1.8 s and 0.9 s;
    /// deeper descendants are left alone.
    /// </summary>
    public void FadeOut(float waitTime, float fadeTime)
    {
        foreach (Transform child in transform)
        {
            foreach (Transform _child in child)
            {
                if (_child.GetComponent<SpriteRenderer>() == null)
                    continue;
                
                SpriteRendererAlphaFade alphaFade = _child.GetComponent<SpriteRendererAlphaFade>();
                if (alphaFade == null)
                {
                    alphaFade = _child.gameObject.AddComponent<SpriteRendererAlphaFade>();
                }
                alphaFade.waitTime = waitTime*0.9f;
                alphaFade.fadeTime = fadeTime*0.9f;
                alphaFade.FadeMode = SpriteRendererAlphaFade.Mode.FadeOut;
            }

            if (child.GetComponent<SpriteRenderer>() == null)
                continue;
            SpriteRendererAlphaFade fade = child.GetComponent<SpriteRendererAlphaFade>();
            if (fade == null)
            {
                fade = child.gameObject.AddComponent<SpriteRendererAlphaFade>();
            }
            fade.waitTime = waitTime;
            fade.fadeTime = fadeTime;
            fade.FadeMode = SpriteRendererAlphaFade.Mode.FadeOut;
        }
    }

    private void OnDestroy()
    {
        if (_controller != null)
        {
            _controller.Destroy();
        }
    }

    /// <summary>
    /// Skipped in the menu scene, which leaves _engineSound null so HandleEngineSound returns
    /// early. The mixer must have a group matching CarEngine, and volume follows AIControlled as it
    /// stands when Start runs.
    /// </summary>
    private void InitAudioSource()
    {
        if (SingletonBase<GameManager>.Instance.activeScene == Utils.Scenes.Menu)
            return;
        
        _engineSound = GetComponent<AudioSource>();
        if (_engineSound == null)
        {
            gameObject.AddComponent<AudioSource>();
            _engineSound = GetComponent<AudioSource>();
        }

        _engineSound.clip = SingletonBase<AudioManager>.Instance.GetAudioClip(engineSoundName);
        _engineSound.loop = true;
        _engineSound.playOnAwake = false;
        _engineSound.outputAudioMixerGroup = SingletonBase<AudioManager>.Instance.audioMixer.FindMatchingGroups("CarEngine")[0];

        if (AIControlled)
        {
            _engineSound.volume = 0.4f;
        }
        else
        {
            _engineSound.volume = 0.7f;
        }

        _engineSound.Play();
    }

    private AudioSource _engineSound;
    /// <summary>
    /// Pitch snaps to 1 on a direction flip, rises by pitchSpeed per second while input exceeds 0.2
    /// in either direction, falls otherwise, and is clamped to [1, 2]. At pitchSpeed 0.5 and 60 fps
    /// it rises about 0.0083 per frame.
    /// </summary>
    private void HandleEngineSound(float input)
    {
        if (SingletonBase<GameManager>.Instance.activeScene == Utils.Scenes.Menu || _engineSound == null) return;

        if ((input > 0 && lastInput < 0) ||
            (input < 0 && lastInput > 0))
        {
            _engineSound.pitch = 1;
        }
        else if (input > .2f)
        {
            _engineSound.pitch += pitchSpeed * Time.deltaTime;
        }
        else if (input < -.2f)
        {
            _engineSound.pitch += pitchSpeed * Time.deltaTime;
        }
        else
        {
            _engineSound.pitch -= pitchSpeed * Time.deltaTime;
        }

        if (_engineSound.pitch < 1)
        {
            _engineSound.pitch = 1;
        }
        
        else if (_engineSound.pitch > 2)
        {
            _engineSound.pitch = 2;
        }

        lastInput = input;
    }

    private int _helmetId;

    /// <summary>
    /// Needs Init first, because it reads _sceneScript. It picks a controller, works out an AI
    /// difficulty multiplier, and converts saved upgrade levels into tyre speed, collider density,
    /// friction, rotation cap, air torque, jump force and jump interval. It then swaps in upgraded
    /// sprites.
    /// </summary>
    public void InitCar(int player, int helmetID, bool ai, Multiplayer multiplayer)
    {
        this.Multiplayer = multiplayer;

        // Passes the player number as the sprite colour too, so player 2 is also recoloured red.
        SetPlayer(player, helmetID, player);

        
        AIControlled = ai;

        float difficultyMultiplier = 1f;

        // A multiplayer object takes precedence over ai. AI controllers are created only in the
        // three football modes; in other modes an AI car keeps its previous controller, null on a
        // fresh car, and so does not drive.
        if (multiplayer != null)
        {
            _controller = new MultiplayerController(multiplayer);
        }
        else if (ai)
        {
            if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Football || SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission || SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth)
            {
                if (_sceneScript.mapScript.GetLevelType() == LevelTheme.AmericanFootball)
                {
                    _controller = new AIAmericanFootballController(gameObject, _sceneScript.cars, _sceneScript.mapScript.GetLevelType());
                }
                else if (_sceneScript.mapScript.GetLevelType() == LevelTheme.Golf)
                {
                    _controller = new AIGolfController(gameObject, _sceneScript.cars, _sceneScript.mapScript.GetLevelType());
                }
                else if (_sceneScript.mapScript.GetLevelType() == LevelTheme.Basketball || _sceneScript.mapScript.GetLevelType() == LevelTheme.StreetBasketball)
                {
                    _controller = new AIBasketballController(gameObject, _sceneScript.cars, _sceneScript.mapScript.GetLevelType());
                }
                else if (_sceneScript.mapScript.GetLevelType() == LevelTheme.MotorSports)
                {
                    _controller = new AIMotorSportsController(gameObject, _sceneScript.cars, _sceneScript.mapScript.GetLevelType());
                }
                else
                {
                    _controller = new AIFootballController(gameObject, _sceneScript.cars, _sceneScript.mapScript.GetLevelType());
                }
            }
        }
        else
        {
            _controller = new HumanController(_player);
        }

        // Initialize AI difficulty correctly
        if (ai)
        {
            // The multiplier is 0.5 + difficulty / 30, so 15 gives 1.0 and 30 gives 1.5. Missions
            // use the challenges difficulty, a map raises a lower player difficulty to its
            // minimum, and otherwise map id 1 uses exactly 1.0.
            if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
            {
                difficultyMultiplier = 0.5f + ((float) SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges / 30f);
            }
            else if (SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty < _sceneScript.mapScript.aiMinDifficulty)
            {
                difficultyMultiplier = 0.5f + ((float) _sceneScript.mapScript.aiMinDifficulty / 30f);
            }
            // tutorial track
            else if (_sceneScript.mapScript.id == 1)
            {
                difficultyMultiplier = 1.0f;
            }
            else 
            {
                difficultyMultiplier = 0.5f + ((float) SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty / 30f);
            }
        }

        int upgradeLevel = 0;
        // TryGetValue leaves 0 when the car has no entry, so a car with no upgrades gets the min
        // values.
        SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.TryGetValue(id - 1, out upgradeLevel);
        tyreAngularVelocity = GetCurrentVelocityValue(upgradeLevel);

        int massLevel = 0;
        SingletonBase<GameManager>.Instance.PlayerData.massLevels.TryGetValue(id - 1, out massLevel);

        // Only one collider per child is scaled, checked in the order polygon, box, circle. At
        // level 0 with densityMin 1 and difficulty 1 the density is unchanged.
        foreach (Transform child in transform)
        {
            PolygonCollider2D polyCol = child.gameObject.GetComponent<PolygonCollider2D>();
            BoxCollider2D boxCol = child.gameObject.GetComponent<BoxCollider2D>();
            CircleCollider2D circleCol = child.gameObject.GetComponent<CircleCollider2D>();

            if (polyCol != null)
            {
                polyCol.density *= difficultyMultiplier * GetCurrentDensityValue(massLevel);
            }
            else if (boxCol != null)
            {
                boxCol.density *= difficultyMultiplier * GetCurrentDensityValue(massLevel);
            }
            else if (circleCol != null)
            {
                circleCol.density *= difficultyMultiplier * GetCurrentDensityValue(massLevel);
            }
        }

        int handlingLevel = 0;
        SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.TryGetValue(id - 1, out handlingLevel);

        bodyTorqueFactorAir = GetCurrentAirTorqueValue(handlingLevel);
        float tyreFriction = GetCurrentTyreFrictionValue(handlingLevel);

        foreach (Transform child in transform)
        {
            CircleCollider2D circleCol = child.gameObject.GetComponent<CircleCollider2D>();

            if (circleCol != null)
            {
                // Each tyre gets its own copy of the physics material, so this friction applies
                // only to this car's collider.
                circleCol.sharedMaterial = Instantiate(circleCol.sharedMaterial);
                // Friction is set outright rather than multiplied: level 0 at difficulty 1.5 gives
                // 0.3 × 1.5 = 0.45.
                circleCol.sharedMaterial.friction = difficultyMultiplier * tyreFriction;
            }
        }

        // Get Rotation speed
        rotationSpeed = difficultyMultiplier * GetCurrentRotationSpeedValue(handlingLevel);

        // Ground torque is multiplied rather than recomputed, so it scales whatever value the
        // field holds when InitCar runs.
        tyreAngularVelocity *= difficultyMultiplier;
        bodyTorqueFactorAir *= difficultyMultiplier;
        bodyTorqueFactorGround *= difficultyMultiplier;

        JumpForce = GetCurrentJumpForceValue(handlingLevel);

        // Jump force moves half as far as the other values: a multiplier of 1.5 gives ×1.25, and
        // 0.5 gives ×0.75.
        if (difficultyMultiplier != 1)
        {
            JumpForce *= 0.5f + difficultyMultiplier / 2;
        }

        // The jump interval follows the speed level, not the handling level.
        _timeBetweenJumps = GetCurrentJumpFrequencyValue(upgradeLevel);

        List<string> fileNames = new List<string>();
        // A human car earns each upgraded look at half the max level. An AI car gets up to three
        // distinct looks at random, one more for each difficulty threshold passed: above 12, 18
        // and 22.
        if (!ai)
        {
            if (massLevel >= maxDensityLevel * .5f)
            {
                fileNames.Add("mass_");
            }
            if (upgradeLevel >= maxVelocityLevel * .5f)
            {
                fileNames.Add("speed_");
            }
            if (handlingLevel >= maxHandlingLevel * .5f)
            {
                fileNames.Add("handling_");
            }
        }
        else
        {
            int difficulty = -1;
            if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
            {
                difficulty = SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges;
            }
            else
            {
                difficulty = SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty;
            }
            
            int randomStats = 0;

            if (difficulty > 12)
            {
                randomStats++;

                if (difficulty > 18)
                {
                    randomStats++;

                    if (difficulty > 22)
                    {
                        randomStats++;
                    }
                }
            }

            List<string> temp = new List<string>() { "mass_", "speed_", "handling_" };

            // Removing each pick from temp keeps the chosen prefixes distinct.
            for (; randomStats > 0; randomStats--)
            {
                int index = UnityEngine.Random.Range(0, temp.Count);
                fileNames.Add(temp[index]);
                temp.RemoveAt(index);
            }


        }

        // Each prefix is tried on the renderer's current sprite name, so after a match a later
        // prefix stacks on it: speed_ after mass_ looks up speed_mass_ plus the base name.
        if (fileNames.Count > 0)
        {
            SpriteRenderer[] renderers = gameObject.transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                for (int i = 0; i < fileNames.Count; i++)
                {
                    string currentSpriteName = fileNames[i] + renderer.sprite.name;
                    Sprite currentSpriteAssetBundle = SingletonBase<AssetManager>.Instance.GetSprite(currentSpriteName, true);
                    if (currentSpriteAssetBundle != null)
                    {
                        renderer.sprite = currentSpriteAssetBundle;

                        // Car id 6 also swaps the first two frames of its track animation for the
                        // prefixed versions.
                        if (id == 6 && currentSpriteAssetBundle.name.Contains("tank_track"))
                        {
                            SimpleFrameAnimation anim = renderer.gameObject.GetComponent<SimpleFrameAnimation>();
                            anim.animationFrames[0] = SingletonBase<AssetManager>.Instance.GetSprite(fileNames[i] + anim.animationFrames[0].name, false);
                            anim.animationFrames[1] = SingletonBase<AssetManager>.Instance.GetSprite(fileNames[i] + anim.animationFrames[1].name, false);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Starts at the min and, per level, closes speedGrowthFactor of the remaining gap, giving max
    /// - (max - min)(1 - gf)^level. For 20 to 40 with 0.02 that is 20.4 at level 1 and about 26.7
    /// at level 20.
    /// </summary>
    public float GetCurrentVelocityValue(int upgradeLevel)
    {

        if (_sceneScript != null && _sceneScript.mapScript != null && _sceneScript.mapScript.GetLevelType() == LevelTheme.MotorSports)
        {
            if (id == 1)
            {
                tyreAngularVelocityMin *= 1f;
                tyreAngularVelocityMax *= 1f;
            }
            if (id == 2)
            {
                tyreAngularVelocityMin *= 0.95f;
                tyreAngularVelocityMax *= 0.95f;
            }
            if (id == 3)
            {
                tyreAngularVelocityMin *= 1.3f;
                tyreAngularVelocityMax *= 1.3f;
            }
            if (id == 4)
            {
                tyreAngularVelocityMin *= 1.1f;
                tyreAngularVelocityMax *= 1.1f;
            }
            if (id == 5)
            {
                tyreAngularVelocityMin *= 1f;
                tyreAngularVelocityMax *= 1f;
            }
            if (id == 6)
            {
                tyreAngularVelocityMin *= 1.4f;
                tyreAngularVelocityMax *= 1.4f;
            }
            if (id == 7)
            {
                tyreAngularVelocityMin *= 1.1f;
                tyreAngularVelocityMax *= 1.1f;
            }
            if (id == 8)
            {
                tyreAngularVelocityMin *= 1.2f;
                tyreAngularVelocityMax *= 1.2f;
            }
            if (id == 9)
            {
                tyreAngularVelocityMin *= 1.35f;
                tyreAngularVelocityMax *= 1.35f;
            }
            if (id == 10)
            {
                tyreAngularVelocityMin *= 0.85f;
                tyreAngularVelocityMax *= 0.85f;
            }
            if (id == 11)
            {
                tyreAngularVelocityMin *= 0.7f;
                tyreAngularVelocityMax *= 0.7f;
            }
            if (id == 12)
            {
                tyreAngularVelocityMin *= 1f;
                tyreAngularVelocityMax *= 1f;
            }

        }

        float gf = speedGrowthFactor;
        float a = tyreAngularVelocityMax;
        float b = tyreAngularVelocityMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Same curve for density: 1 to 3 with 0.02 gives about 2.27 at level 50.
    /// </summary>
    public float GetCurrentDensityValue(int upgradeLevel)
    {
        float gf = densityGrowthFactor;
        float a = densityMax;
        float b = densityMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Same curve with handlingGrowthFactor: 3000 to 8000 gives about 7007 at level 80.
    /// </summary>
    public float GetCurrentAirTorqueValue(int upgradeLevel)
    {
        float gf = handlingGrowthFactor;
        float a = bodyTorqueFactorAirMax;
        float b = bodyTorqueFactorAirMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Same handling curve between JumpForceMin and JumpForceMax; 250 to 280 gives about 255 at
    /// level 10.
    /// </summary>
    public float GetCurrentJumpForceValue(int upgradeLevel)
    {
        float gf = handlingGrowthFactor;
        float a = JumpForceMax;
        float b = JumpForceMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Shrinks from JumpFrequencyMax toward 0 as max (1 - gf)^level: 3 at level 0 and about 1.21 at
    /// level 45 with 0.02.
    /// </summary>
    public float GetCurrentJumpFrequencyValue(int upgradeLevel)
    {
        float gf = JumpFrequencyGrowthFactor;
        float max = JumpFrequencyMax;
        float result = 0;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (max - result));
        }
        return max - result;
    }

    /// <summary>
    /// Same handling curve for tyre friction; 0.3 to 1.7 gives about 0.58 at level 10.
    /// </summary>
    private float GetCurrentTyreFrictionValue(int upgradeLevel)
    {
        float gf = handlingGrowthFactor;
        float a = tyreFrictionMax;
        float b = tyreFrictionMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Same handling curve for the body spin cap used in FixedUpdate.
    /// </summary>
    private float GetCurrentRotationSpeedValue(int upgradeLevel)
    {
        float gf = handlingGrowthFactor;
        float a = rotationSpeedMax;
        float b = rotationSpeedMin;
        float result = b;
        for (int i = 0; i < upgradeLevel; i++)
        {
            result += (gf * (a - result));
        }

        return result;
    }

    /// <summary>
    /// Writes the ground-type material onto the loaded prefab itself before each tyre receives it;
    /// ground types not listed use the stone material.
    /// </summary>
    private void InitTyreDust()
    {
        GameObject tyreDustPrefab = Resources.Load<GameObject>("Effects/TyreDust");
        ParticleSystem tyreDustParticle = tyreDustPrefab.GetComponent<ParticleSystem>();

        Material tyreDustMaterial = null;

        switch (_sceneScript.mapScript.groundType)
        {
            case GroundType.Sand:
                tyreDustMaterial = Resources.Load<Material>("Materials/DustSand");
                break;
            case GroundType.Stone:
                tyreDustMaterial = Resources.Load<Material>("Materials/DustStone");
                break;
            case GroundType.Snow:
                tyreDustMaterial = Resources.Load<Material>("Materials/DustSnow");
                break;
            default:
                tyreDustMaterial = Resources.Load<Material>("Materials/DustStone");
                break;
        }

        tyreDustParticle.GetComponent<Renderer>().sharedMaterial = tyreDustMaterial;

        for (int i = 0; i < _tyres.Count; i++)
        {
            _tyres[i].GetComponent<TyreBehaviour>().InitTyreDust(tyreDustPrefab);
        }
    }

    /**
   * Set the car's player. Player 1 is the human, Player 2 is in 2P mode and enemy in 1P mode.
   * Player 2 reverses all variations on relevant values
   */
    public void SetPlayer(int player, int helmetID, int playerSprite)
    {
        _helmetId = helmetID;
        _player = player;
        playerColor = playerSprite;

        // The helmet sprite name is helmet plus the id plus Blue for playerSprite 1 or Red
        // otherwise, such as helmet3Red. A direct child named Helmet with a SpriteRenderer must
        // exist.
        StringBuilder sb = new StringBuilder();
        sb.Append("helmet");
        sb.Append(helmetID.ToString());

        if (playerSprite == 1)
        {
            sb.Append("Blue");
        }
        else
        {
            sb.Append("Red");
        }

        Sprite spriteToUse = SingletonBase<AssetManager>.Instance.GetSprite(sb.ToString(), false);

        transform.Find("Helmet").GetComponent<SpriteRenderer>().sprite = spriteToUse;


        // Only playerSprite 2 recolours: each non-helmet sprite is replaced by the one named with
        // blue changed to red. Replace is case-sensitive, so only lowercase blue is matched.
        if (playerSprite == 2)
        {
            SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < sprites.Length; i++)
            {
                string spriteName = sprites[i].sprite.name;
                if (spriteName.Contains("helmet"))
                {
                    continue;
                }
                string newSpriteName = sprites[i].sprite.name;
                newSpriteName = newSpriteName.Replace("blue", "red");
                sprites[i].sprite = SingletonBase<AssetManager>.Instance.GetSprite(newSpriteName, false);
            }
        }

        // Mirroring skips MotorSports maps and DontFlip children. Prop children keep their scale
        // and rotation but still have their x position negated.
        if (player == 2 && _sceneScript.mapScript.theme != LevelTheme.MotorSports)
        {
            foreach (Transform child in transform)
            {
                if (child.CompareTag("DontFlip"))
                {
                    continue;
                }

                if (!child.CompareTag("Prop"))
                {
                    // Negating x scale flips the sprite, and negating the quaternion's y and z
                    // mirrors its rotation, so +30 degrees about z becomes -30.
                    child.transform.localScale = new Vector3(-child.transform.localScale.x, child.transform.localScale.y, 1);
                    child.transform.localRotation = new Quaternion(child.transform.localRotation.x, -child.transform.localRotation.y, -child.transform.localRotation.z, child.transform.localRotation.w);
                }
                Vector3 pos1 = child.transform.localPosition;
                child.transform.localPosition = new Vector3(-pos1.x, pos1.y, pos1.z);

                foreach (Transform grandChild in child)
                {
                    // GetComponentsInChildren includes grandChild itself, so every descendant
                    // under the child is flipped. Turret-tagged ones keep their position.
                    Transform[] grandedChildren = grandChild.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < grandedChildren.Length; i++)
                    {
                        grandedChildren[i].localScale = new Vector3(-grandedChildren[i].localScale.x, child.transform.localScale.y, 1);
                        grandedChildren[i].localRotation = new Quaternion(grandedChildren[i].localRotation.x, -grandedChildren[i].localRotation.y, -grandedChildren[i].localRotation.z, grandedChildren[i].localRotation.w);
                        if (!grandedChildren[i].CompareTag("Turret"))
                        {
                            Vector3 pos2 = grandedChildren[i].localPosition;
                            grandedChildren[i].localPosition = new Vector3(-pos2.x, pos2.y, pos2.z);
                        }
                    }
                }
            }

            WheelJoint2D[] wheelJoints = GetComponentsInChildren<WheelJoint2D>();
            for (int i = 0; i < wheelJoints.Length; i++)
            {
                JointSuspension2D s = wheelJoints[i].suspension;
                // Mirrors the suspension direction about vertical: 90 stays 90 and 60 becomes 120.
                s.angle = Mathf.Abs(180 - s.angle);
                wheelJoints[i].suspension = s;
            }

            HingeJoint2D[] hingeJoints = GetComponentsInChildren<HingeJoint2D>();
            for (int i = 0; i < hingeJoints.Length; i++)
            {
                if (hingeJoints[i].isActiveAndEnabled == true)
                {
                    if (hingeJoints[i].useLimits == true)
                    {
                        JointAngleLimits2D l = hingeJoints[i].limits;

                        // Only enabled joints with limits change. With a zero reference angle both
                        // limits are negated; otherwise each becomes referenceAngle + 180 minus
                        // the old limit.
                        if (hingeJoints[i].referenceAngle != 0)
                        {
                            l.min = hingeJoints[i].referenceAngle + 180 - l.min;
                            l.max = hingeJoints[i].referenceAngle + 180 - l.max;
                        }
                        else
                        {
                            l.min = -l.min;
                            l.max = -l.max;
                        }

                        hingeJoints[i].limits = l;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detaches the tyre from its joint and drops it from _tyres, so FixedUpdate stops driving it.
    /// A tyre with no recorded joint is left entirely as it was.
    /// </summary>
    public void RemoveTyre(TyreBehaviour tyre)
    {
        if (tyre == null || tyre.wheelJoint == null)
        {
            return;
        }

        tyre.wheelJoint.connectedBody = null;

        // Remove the tyre from the list so we can logically detect destruction
        _tyres.Remove(tyre.gameObject);
    }

    /// <summary>
    /// True until the air ramp completes, so a car still counts as grounded for timeToReachFullAir
    /// seconds after leaving the ground.
    /// </summary>
    public bool IsOnGround()
    {
        return (_groundAirRatio < 1f);
    }

    public int GetPlayer()
    {
        return _player;
    }

    public void TyreTouchedGround(GameObject tyre)
    {
        // Called by tyres on contact; the set ignores a repeat report from the same tyre.
        _onGroundTyres.Add(tyre);
    }

    public void TyreLeftGround(GameObject tyre)
    {
        _onGroundTyres.Remove(tyre);
    }

    public void TyreEnteredWater(GameObject tyre)
    {
        // Any tyre entering water applies the water slowdown, and only the last one leaving
        // restores the default.
        _inWaterTyres.Add(tyre);
        _substanceSlowdownFactor = _waterSlowdownFactor;
    }

    public void TyreExitedWater(GameObject tyre)
    {
        _inWaterTyres.Remove(tyre);
        if (_inWaterTyres.Count == 0)
        {
            _substanceSlowdownFactor = _defaultSlowdownFactor;
        }
    }

    public int GetHelmetId()
    {
        return _helmetId;
    }

    /// <summary>
    /// Set by InitCar, and read by Input on network clients for player 2.
    /// </summary>
    public Multiplayer Multiplayer { get; set; }

    public GameObject smokeParticleSystem;
    public float smokeIntensity;

    public LevelTheme theme;
    /// <summary>
    /// While any tyre is in water, FixedUpdate switches to a fixed torque and a horizontal push for
    /// this car.
    /// </summary>
    public bool isWaterVehicle;

    public bool leavesSmoke;
}
