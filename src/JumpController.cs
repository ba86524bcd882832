using UnityEngine;

/// <summary>
/// The rocket streams under a car: one blue and one red, of which only the car's colour is shown,
/// played on each jump.
/// </summary>
public class JumpController : MonoBehaviour {

	public ParticleSystem blueStream;
	public ParticleSystem redStream;

	private bool _red;

	public void SetRedStream(bool red) {
		_red = red;
		if (blueStream != null) {
			blueStream.gameObject.SetActive(!red);
		}
		if (redStream != null) {
			redStream.gameObject.SetActive(red);
		}
	}

	public void ShowJumpAnimation() {
		ParticleSystem stream = _red ? redStream : blueStream;
		if (stream != null) {
			stream.Play();
		}
	}
}
