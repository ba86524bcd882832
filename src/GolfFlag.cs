using System.Collections;
using UnityEngine;

/// <summary>
/// The pole in the golf hole. When a ball drops in, the pole sways from side to side and settles
/// back upright within swayTime seconds.
/// </summary>
public class GolfFlag : MonoBehaviour {

	public float swayAngle = 15f;
	public float swayTime = 1f;
	public float swaysPerSecond = 3f;

	public void PlayPoleAnimation() {
		StopCoroutine("Sway");
		StartCoroutine("Sway");
	}

	private IEnumerator Sway() {
		float time = 0f;
		while (time < swayTime) {
			// A sine swing whose size shrinks linearly to zero over swayTime.
			float angle = swayAngle * (1f - time / swayTime) * Mathf.Sin(time * swaysPerSecond * 2f * Mathf.PI);
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			yield return null;
			time += Time.deltaTime;
		}
		transform.localRotation = Quaternion.identity;
	}
}
