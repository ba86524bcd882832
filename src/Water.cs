/*
 * A liquid trigger volume. Entering bodies get high angular drag and, unless on the
 * floating-vehicle layer, a pooled splash sized by speed times mass. Bodies inside lose 10% of
 * their velocity every physics step. Leaving resets the drag.
 */
using UnityEngine;
using System.Collections;

public class Water : MonoBehaviour {

	public GameObject splashParticleSystemWater;
	public GameObject splashParticleSystemAcid;
	public GameObject splashParticleSystemPumpkinjuice;
	public GameObject splashParticleSystemLava;
	private float _surfacePos;
	private Utils.DynamicGameObjectPool _splashPool;
	private ParticleSystemWrapper _particleSystemWrapper;
	public float maxSplashIntensity = 2f;
	public float minSplashIntensity = 0.4f;
	private float velocityFactor = 0.9f;
	private float angularDragInWater = 10f;
	private float defaultAngularDrag = 0.05f;
	private GameObject _selectedParticleSystem;
	private LayerMask _floatingVehicleLayerMask;

	private void Awake () {
		// The pool clones this container, which holds a ParticleSystemWrapper, under this
		// transform. PlaySplashEffect deactivates each splash when it finishes.
		GameObject splashContainer = new GameObject();
		ParticleSystemWrapper particleSystemWrapper = splashContainer.AddComponent<ParticleSystemWrapper>();
		_splashPool = new Utils.DynamicGameObjectPool(splashContainer, 4, 2, this.transform);
		particleSystemWrapper.transform.parent = this.transform;
		// NameToLayer returns a layer index, not a bit mask. It is compared directly with the
		// entering object's layer.
		_floatingVehicleLayerMask = LayerMask.NameToLayer("FloatingVehicle");
	}

	private void Start () {
		Arena arena = GameObject.FindObjectOfType<Arena>();

		// Picks the splash effect matching the arena's liquid type; any other value falls back to
		// water.
		switch (arena.suddenDeathWaterType) {
		case SuddenDeathWater.WaterType.Water:
			_selectedParticleSystem = splashParticleSystemWater;
			break;
		case SuddenDeathWater.WaterType.Acid:
			_selectedParticleSystem = splashParticleSystemAcid;
			break;
		case SuddenDeathWater.WaterType.PumpkinJuice:
			_selectedParticleSystem = splashParticleSystemPumpkinjuice;
			break;
		case SuddenDeathWater.WaterType.Lava:
			_selectedParticleSystem = splashParticleSystemLava;
			break;

		default:
			_selectedParticleSystem = splashParticleSystemWater;
			break;
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		Rigidbody2D body = other.gameObject.GetComponent<Rigidbody2D>();
		if (body != null) {
			body.angularDrag = angularDragInWater;
			// Intensity is 0.02 × speed × mass, clamped to the min and max (0.4 to 2 by default).
			// Speed 10 with mass 5 gives 1.0. Speed 10 with mass 1 gives 0.2, which is raised to
			// 0.4.
			float intensity = body.velocity.magnitude * body.mass;
			intensity = 0.02f * intensity;

			if (intensity < minSplashIntensity) {
				intensity = minSplashIntensity;
			} else if (intensity > maxSplashIntensity) {
				intensity = maxSplashIntensity;
			}

			if (other.gameObject.layer != _floatingVehicleLayerMask) {
				StartCoroutine(PlaySplashEffect(new Vector3(body.position.x, body.position.y), intensity));
			}

		}
	}
	
	private void OnTriggerExit2D(Collider2D other) {
		Rigidbody2D body = other.gameObject.GetComponent<Rigidbody2D>();
		if (body != null) {
			// Sets the default value of 0.05 no matter what the body's drag was before it entered.
			body.angularDrag = defaultAngularDrag;
		}
	}

	private void OnTriggerStay2D(Collider2D other) {
		Rigidbody2D body = other.gameObject.GetComponent<Rigidbody2D>();
		if (body != null) {
			// Runs every physics step while overlapping, so speed decays geometrically: after 10
			// steps about 35% remains (0.9^10 ≈ 0.35).
			body.velocity = new Vector2(body.velocity.x * velocityFactor, body.velocity.y * velocityFactor);
		}
	}

	private IEnumerator PlaySplashEffect(Vector3 position, float intensity) {

		// Waits frames until Start has picked the effect. Then it plays one splash at the entry
		// point and deactivates the pooled object once it stops playing.
		while (_selectedParticleSystem == null) {
			yield return 0;
		}

		GameObject splash = _splashPool.AcquireObject();
		ParticleSystemWrapper splashWrapper = splash.GetComponent<ParticleSystemWrapper>();
		splashWrapper.Init(_selectedParticleSystem, true, 90f, true, position.y, intensity);
		splashWrapper.Emit(position);
		
		while(splashWrapper.IsPlaying) {
			yield return 0;
		}

		splash.SetActive(false);
	}
}
