/*
 * On each enable, hides the first child during onboarding (gamePhase below 10) or on a failed
 * random roll, and otherwise leaves it as it was.
 */
using UnityEngine;

public class RandomPopup : MonoBehaviour
{
	public float percentage = 25f;
	public bool disableDuringOnboarding = true;

	void OnEnable ()
	{
		if (disableDuringOnboarding && GameManager.Instance.PlayerData.gamePhase < 10) {
			transform.GetChild (0).gameObject.SetActive (false);
		} else if (Random.Range (0, 101) > percentage) {
			transform.GetChild (0).gameObject.SetActive (false);
		}
   
	}
}
