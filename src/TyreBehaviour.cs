/*
 * Drives one wheel of a car and reports its contacts to the CarBehavior on its parent. A speed
 * given through SetVelocity is applied as angular velocity in the next Update and then cleared.
 * Ground and water events go to the parent script. A dust particle system from InitTyreDust
 * follows the wheel's underside and emits while the wheel is grounded and turning.
 * bonusVelocityFactor, set from outside, scales given speeds and decays back to 1 while
 * collidingWithBoostMat is false.
 */
using UnityEngine;

public class TyreBehaviour : MonoBehaviour {

	public WheelJoint2D wheelJoint;
	public PhysicsMaterial2D originalTyreMaterial;

	private static Vector3 smokeEmitterRightRotation = new Vector3(330, 90, 270);
	private static Vector3 smokeEmitterLeftRotation =  new Vector3(330, -90, 90);
	
	private CarBehavior     _carScript;
	private GameObject      _myGameobject;
	private int             _waterLayerMask;
	private bool            _onGround;
	private Transform       _transform;
	private Rigidbody2D     _rigidBody2D;
	private ParticleSystem  _particleSystem;
	private ParticleSystem.EmissionModule _emission;
	private float           _radius;
	private float           _givenVelocity;
	public bool             useCustomSuspensionAngle;
	public float            customSuspensionAngle = 90f;
	public bool             addWheelJointAutomatically = true;
	[HideInInspector]
	public bool             collidingWithBoostMat;
	[HideInInspector]
	public float            bonusVelocityFactor = 1f;
	public int              boostSteps;
	
	// Use this for initialization
	private void Start() {
		_waterLayerMask = LayerMask.NameToLayer("Water");
		
		_transform = transform;
		_radius = _transform.GetComponent<CircleCollider2D>().radius;
		_carScript = transform.parent.GetComponent<CarBehavior>();
		_myGameobject = gameObject;
		_rigidBody2D = GetComponent<Rigidbody2D>();

		if(useCustomSuspensionAngle && wheelJoint != null) {
			var suspension = wheelJoint.suspension;
			// Mirrored wheels reflect the angle: 90 stays 90, while 60 becomes 120.
			if(_transform.localScale.x < 0) {
				customSuspensionAngle = 180f - customSuspensionAngle;
			}
			suspension.angle = customSuspensionAngle;
			wheelJoint.suspension = suspension;
		}
	}
	
	// Update is called once per frame
	private void Update() {
		HandleVelocity(_givenVelocity);

		if(!collidingWithBoostMat) {
			// Decays 0.02 per frame, so a factor of 1.5 returns to 1 after 25 frames off the mat.
			bonusVelocityFactor -= 0.02f;
			if(bonusVelocityFactor < 1f) {
				bonusVelocityFactor = 1f;
			}
		    
		}

		if(_particleSystem != null) {
			if(_onGround) {
				_particleSystem.transform.position = new Vector3(_transform.position.x, _transform.position.y - (_radius * 0.5f));
				// Clients go by the car's negated input, the server by the speed given this frame,
				// which is why the reset comes after this block.
				if (!UnityEngine.Networking.NetworkServer.active) {
					HandleTyreSmokeEmission(-_carScript.Input);
				} else {
					HandleTyreSmokeEmission(_givenVelocity);
				}

			} else {
				HandleTyreSmokeEmission(0f);
			}
		}
		// A given speed lasts one frame, so SetVelocity has to be called every frame to keep
		// driving.
		_givenVelocity = 0;
	}

	private void OnDestroy() {
		if(_particleSystem != null) {
			Destroy(_particleSystem.gameObject);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		GameObject col = collision.gameObject;
		Transform colParent = col.transform.parent;

		// Ground, goals, detached parts and props all count as ground, judged by the other
		// collider's tag.
		if(col.CompareTag("Ground") || collision.gameObject.CompareTag("FootballGoal") || col.CompareTag("DetachedPart") || col.CompareTag("Prop")) {
			_carScript.TyreTouchedGround(_myGameobject);
			_onGround = true;
		}
	}

	private void OnCollisionExit2D(Collision2D collision) {
		if(collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("FootballGoal") || collision.gameObject.CompareTag("DetachedPart") || collision.gameObject.CompareTag("Prop")) {
			_carScript.TyreLeftGround(_myGameobject);
			_onGround = false;
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		// _waterLayerMask holds a layer index, compared directly with the other object's layer.
		if(other.gameObject.layer == _waterLayerMask) {
			_carScript.TyreEnteredWater(_myGameobject);
		}
	}

	private void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == _waterLayerMask) {
			_carScript.TyreExitedWater(_myGameobject);
		}
	}

	public void InitTyreDust(GameObject particleSystem) {
		_particleSystem = Instantiate(particleSystem).GetComponent<ParticleSystem>();
    _emission = _particleSystem.emission;
    _emission.enabled = false;
		// Dust scales against a wheel radius of 5: radius 2.5 halves emission rate, start speed
		// and start size.
		float factor = _radius / 5f;
		_particleSystem.emissionRate *= factor;
		_particleSystem.startSpeed *= factor;
		_particleSystem.startSize *= factor;
	}
	
	public void SetVelocity(float velocity) {
		_givenVelocity = velocity * bonusVelocityFactor;
	}

	private void HandleVelocity(float velocity) {
		// A zero speed leaves the current angular velocity untouched, so the wheel spins freely.
		if(_givenVelocity == 0)
			return;
		_rigidBody2D.angularVelocity = velocity;
	}

	public void BreakJoint() {
		// Invisible tyres stay attached, and so does every wheel in football mode. Otherwise the
		// wheel leaves the car and becomes a DetachedPart, which other tyres treat as ground, with
		// continuous collision detection.
		if(!gameObject.CompareTag("InvisibleTyre") && SingletonBase<GameManager>.Instance.matchSettings.gameMode != Utils.GameMode.Football) {
			_carScript.RemoveTyre(this);
			gameObject.tag = "DetachedPart";
			GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			Invoke("ToggleCollisionDetectionMode", 2);
		}
	}

	private void HandleTyreSmokeEmission(float velocity) {
        // Negative speed points the emitter left, positive right, and zero stops emission.
        if (velocity < 0) {
            _particleSystem.transform.eulerAngles = smokeEmitterLeftRotation;
            _emission.enabled = true;
        } else if (velocity > 0) {
            _particleSystem.transform.eulerAngles = smokeEmitterRightRotation;
            _emission.enabled = true;
        } else {
            _emission.enabled = false;
        }
    }

    private void ToggleCollisionDetectionMode() {
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
    }
}
