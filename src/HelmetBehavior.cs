using UnityEngine;

/// <summary>
/// The weak spot of a car. Anything but its own car and the balls breaks it: another car, the
/// ground, a hazard or a liquid. The first such hit is reported to the scene; the car then lives
/// no longer than the round.
/// </summary>
public class HelmetBehavior : MonoBehaviour {

	private CarBehavior _car;
	private bool _hit;

	/// <summary>
	/// The helmet the car was given, which is also the one drawn on it.
	/// </summary>
	public int helmetID {
		get { return GetComponentInParent<CarBehavior>().GetHelmetId(); }
	}

	void Start() {
		_car = GetComponentInParent<CarBehavior>();
	}

	void OnCollisionEnter2D(Collision2D collision) {
		HitBy(collision.gameObject);
	}

	void OnTriggerEnter2D(Collider2D other) {
		// Of the triggers, only liquids break a helmet.
		if (other.gameObject.layer == LayerMask.NameToLayer("Water")) {
			HitBy(other.gameObject);
		}
	}

	private void HitBy(GameObject other) {
		if (_hit || _car == null) {
			return;
		}
		if (other.CompareTag("Football") || other.CompareTag("UntaggedBall")) {
			return;
		}
		if (other.GetComponentInParent<CarBehavior>() == _car) {
			return;
		}
		_hit = true;
		GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>().HelmetHit(_car.GetPlayer(), _car.AIControlled, gameObject);
	}
}
