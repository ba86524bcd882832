/*
 * Tutorial drone actions that look up the game UI and the drone handler in the scene on each call.
 */
using UnityEngine;
using System.Collections;

public class DroneCowBall : MonoBehaviour {

	public void HideTutorial()
	{
		// Toggles the tutorial through the UI and sends all drones away. This object deactivates
		// half a second later.
		GameObject _menuObj = GameObject.FindObjectOfType<GameUI>().gameObject;
		GameUI gameUI = (GameUI)_menuObj.GetComponent(typeof(GameUI));
		gameUI.OnTutorialButtonClick();

		DroneMenuHandler menuHandler = GameObject.FindObjectOfType<DroneMenuHandler>();
		menuHandler.HideAllMenuItems();

		StartCoroutine (DelayDisable ());
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void UseCowBall()
	{
		// Requests the cow ball rewarded ad, then hides the drones, toggles the tutorial and
		// pauses.
		AdsHelper.Instance.ShowRewardedAd (Utils.AdRewardType.UseCowBall, "CowBall");

		DroneMenuHandler menuHandler = GameObject.FindObjectOfType<DroneMenuHandler>();
		menuHandler.HideAllMenuItems();

		GameObject _menuObj = GameObject.FindObjectOfType<GameUI>().gameObject;
		GameUI gameUI = (GameUI)_menuObj.GetComponent(typeof(GameUI));

		gameUI.OnTutorialButtonClick();

		gameUI.OnClickPause();
	}

	IEnumerator DelayDisable()
	{
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
	}
}
