/*
 * Fires pooled bullets from a car turret on a repeating timer and can steer the gun toward the
 * current ball. Start chooses blue or red bullet and impact prefabs by the sign of the turret's x
 * scale. It starts the firing coroutine, and the aiming one if autoAim is set, then derives bullet
 * speed and shot interval from this car's upgrade levels. Both coroutines loop while the owning
 * car is alive. On a running server each bullet is also spawned over the network, and every shot
 * raises OnTurretShoot.
 */
using System.Collections;
using UnityEngine;

public class TurretBehaviour : MonoBehaviour {
	public delegate void DoOnTurretShoot();
	/// <summary>
	/// Starts with an empty delegate, so it can be invoked with no subscriber.
	/// </summary>
	public event DoOnTurretShoot OnTurretShoot = delegate {};
	
	public GameObject blueBulletPrefab;
	public GameObject blueBulletImpactSmokePrefab;
	public ParticleSystem turretSmoke;
	public GameObject bulletSmokePrefab;
	[HideInInspector]
	public float bulletVelocity;
	public string cannonSoundName;

	public float initialDelay = 1f;
	
	[HideInInspector]
	public float timeBetweenShots = 0.5f;
	public float timeBetweenShotsMax = 2f;

	public float shootingSpeedGrowthFactor = 0.02f;
	public float bulletVelocityMin = 200f;
	public float bulletVelocityMax = 400f;

	public float recoilForce;
	public bool        randomizeFireDir;
	public Transform[] randomFireDirections;

	public bool autoAim;
	public Rigidbody2D gun;

	private Utils.DynamicGameObjectPool _bulletPool;
	private Utils.DynamicGameObjectPool _bulletSmokePool;
	public Utils.DynamicGameObjectPool _bulletImpactSmokePool;

	private Transform             _transform;
	private CarBehavior           _carBehavior;
	private Rigidbody2D           _parentRigidBody2D;
	
	private void Start() {
		_transform = GetComponent<Transform>();
		_carBehavior = gameObject.GetComponentInParent<CarBehavior>();
	    _parentRigidBody2D = GetComponentInParent<Rigidbody2D>();

		var parentTransform = GetComponentInParent<CarBehavior>().gameObject.transform;
		//for some reason turrets on the right don't FLIP!! so they're actually facing the wrong direction.
		if(_transform.localScale.x > 0) {
			_bulletPool = new Utils.DynamicGameObjectPool(blueBulletPrefab, 10, 1, _transform);
			_bulletImpactSmokePool   = new Utils.DynamicGameObjectPool(blueBulletImpactSmokePrefab, 5, 1, parentTransform);
		} else {

			// Red assets are found by name, so every prefab whose name contains "Blue" needs a
			// "Red" twin under Resources/Car Prefab Parts.
			var redBulletPrefabName = blueBulletPrefab.name.Replace("Blue", "Red");
			var redBulletPrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redBulletPrefabName);
			_bulletPool = new Utils.DynamicGameObjectPool(redBulletPrefab, 5, 1, _transform);
			var redBulletImpactSmokePrefabName = blueBulletImpactSmokePrefab.name.Replace("Blue", "Red");

			var redBulletImpactSmokePrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redBulletImpactSmokePrefabName);
			_bulletImpactSmokePool   = new Utils.DynamicGameObjectPool(redBulletImpactSmokePrefab, 5, 1, parentTransform);
		}
		// The coroutines start before speed and interval are set below, but FireBullet waits at
		// least initialDelay first, so the first shot already uses the computed values.
		StartCoroutine(this.FireBullet());
		if(autoAim) {
			StartCoroutine(AutoAim(_transform.localScale.x > 0 ? true : false));
		}
		int upgradeLevel = 0;
		// Keys are the car id minus one. A missing entry makes TryGetValue output 0, which gives
		// the base values. Mass levels set bullet speed and acceleration levels set the shot
		// interval.
		SingletonBase<GameManager>.Instance.PlayerData.massLevels.TryGetValue(_carBehavior.id - 1, out upgradeLevel);
		bulletVelocity = this.GetCurrentBulletVelocityValue(upgradeLevel);
		SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.TryGetValue(_carBehavior.id - 1, out upgradeLevel);
		timeBetweenShots = this.GetCurrentShootFrequencyValue(upgradeLevel);
	}

	private IEnumerator FireBullet() {
		// Adds up to one random second to the first wait.
		yield return new WaitForSeconds(this.initialDelay + Random.Range(0f, 1f));
		while(_carBehavior.alive){
			// recoil: push the car opposite to the firing direction
			_parentRigidBody2D.AddForce(-(_transform.localScale.x * _transform.right) * recoilForce, ForceMode2D.Impulse);
		    if(turretSmoke != null) {
		        turretSmoke.Play();
		    }
			GameObject t_bullet = _bulletPool.AcquireObject();
			var t_bulletScript = t_bullet.GetComponent<BulletBehaviour>();
			t_bullet.GetComponent<BulletBehaviour>().owner = _carBehavior;
			Vector3 t_velocity;
			if(randomizeFireDir) {
				Transform t_firingDirection = randomFireDirections[Random.Range(0, randomFireDirections.Length)];
				t_bullet.transform.position = t_firingDirection.position;
				// A random marker sets the bullet's start point and direction, the marker's x
				// scale sign flips it, and the car's velocity is added; the plain branch adds no
				// car velocity.
				t_velocity = t_firingDirection.localScale.x * t_firingDirection.right * bulletVelocity + new Vector3(_parentRigidBody2D.velocity.x, _parentRigidBody2D.velocity.y, 0);
				t_bulletScript.SetBulletVelocity(t_velocity);
			} else {
				t_bullet.transform.position = _transform.position;
				t_velocity = (_transform.localScale.x) * _transform.right * bulletVelocity;
				t_bulletScript.SetBulletVelocity(t_velocity);
			}
			if(!SingletonBase<GameManager>.Instance.matchSettings.demoMode) {
				SingletonBase<AudioManager>.Instance.FXPlayOneShot(cannonSoundName, .7f);
			}

			if(UnityEngine.Networking.NetworkServer.active) {
				t_bulletScript.NetworkoriginalPosition = t_bullet.transform.position;
				t_bulletScript.NetworkoriginalRotation = t_bullet.transform.rotation.z;
				t_bulletScript.NetworkoriginalVelocity = t_velocity;
				UnityEngine.Networking.ClientScene.RegisterPrefab(t_bullet, UnityEngine.Networking.NetworkHash128.Parse("BlueBullet"));
				UnityEngine.Networking.NetworkServer.Spawn(t_bullet);
			}
			if(OnTurretShoot != null) {
				OnTurretShoot();
			}
			// Read on every loop, so a changed timeBetweenShots applies from the next shot.
			yield return new WaitForSeconds(this.timeBetweenShots);
		}
	}

	/// <summary>
	/// Each level closes 2% of the remaining gap to bulletVelocityMax, so speed approaches the max
	/// ever more slowly: with 200 and 400, level 1 gives 204 and level 2 gives 207.92.
	/// </summary>
	private float GetCurrentBulletVelocityValue(int upgradeLevel) {
		float score = 0.02f;
		float max = this.bulletVelocityMax ;
		float min =  this.bulletVelocityMin;
		float result = min;
		for(int i = 0; i < upgradeLevel; i++) {
			result = result + score * (max - result);
		}
		return result;
	}
	
	/// <summary>
	/// Same geometric growth used as a reduction: result climbs toward timeBetweenShotsMax and the
	/// interval is max minus result. With 2 and 0.02, level 0 gives 2 s, level 1 gives 1.96 s and
	/// level 2 gives 1.9208 s.
	/// </summary>
	private float GetCurrentShootFrequencyValue(int upgradeLevel) {
		float score = this.shootingSpeedGrowthFactor;
		float max = this.timeBetweenShotsMax;
		float result = 0;
		for(int i = 0; i < upgradeLevel; i++) {
			result = result + score * (max - result);
		}
		return max - result;
	}

	/// <summary>
	/// Every 0.1 s, turns the gun by a step chosen from how far the ball lies above or below the
	/// gun's aiming line at the ball's x. A miss of more than 32 units gives 32 degrees, then 16, 8
	/// and 4, and 1 degree within 4 units. Red turrets mirror the reference direction and the turn
	/// sign.
	/// </summary>
	private IEnumerator AutoAim(bool isBlue) {
		bool isBlueCar = isBlue;
			
		yield return new WaitForSeconds(this.initialDelay);
		
		while(_carBehavior.alive){
			if(ScoreCounter.currentBall != null){
				Vector2 gunPos = gun.transform.position;
				float gunRotation = gun.rotation;
				/*
					use the direction of the line in a point and slope equation:
					y = mx + k
				*/
				float x0 = gunPos.x;
				float y0 = gunPos.y;
				float ballX = ScoreCounter.currentBall.transform.position.x;
				float ballY = ScoreCounter.currentBall.transform.position.y;
					
				// the gun's own coordinate system won't do, construct our own
				Vector2 reference = new Vector2(Mathf.Cos(Mathf.Deg2Rad * gunRotation), Mathf.Sin(Mathf.Deg2Rad * gunRotation));
				if(!isBlueCar) {
					reference *= -1;
				}
				// Equals reference.y / reference.x, the slope of the gun's direction; negating
				// reference for red turrets leaves it unchanged.
				float slope = - (reference.y / -reference.x);
		
				//y = mx + k, solve for K
				//y0 = mx0 + k,
				//y0 - mx0 = k;
				float k = slope * (ballX - x0) + y0;
				float rotationDirection = 0;
				
				float distance = Mathf.Abs(ballY - k);
				if(distance > 32) {
					if(ballY > k) {
						rotationDirection = 32;
					} else {
						rotationDirection = -32;
					}
				} else if(distance > 16) {
					if(ballY > k) {
						rotationDirection = 16;
					} else {
						rotationDirection = -16;
					}
				} else if(distance > 8) {
					if(ballY > k) {
						rotationDirection = 8;
					} else {
						rotationDirection = -8;
					}
				} else if(distance > 4) {
					if(ballY > k) {
						rotationDirection = 4;
					} else {
						rotationDirection = -4;
					}
				} else {
					if(ballY > k) {
						rotationDirection = 1;
					} else {
						rotationDirection = -1;
					}
				}
				// Mirrored turrets turn the opposite way for the same miss.
				if(!isBlueCar) {
					rotationDirection *= -1;
				}
				gun.rotation += rotationDirection;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
