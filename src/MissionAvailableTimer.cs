/*
 * While enabled, checks the player's state every 0.2 seconds of real time, unaffected by
 * Time.timeScale. It shows the timer while the player is waiting for a new level and the
 * notification otherwise. Disabling stops the loop.
 */
using UnityEngine;
using System.Collections;

public class MissionAvailableTimer : MonoBehaviour {

	public GameObject timer;
	public GameObject notification;

	void OnEnable()
	{
		StartCoroutine( UpdateTimer() );
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator UpdateTimer()
	{
		while (true) {

			//force this to update in case mission is changed
			GameManager.Instance.UpdateDailySportsChallenge();

			if (GameManager.Instance.PlayerData.waitingForNewLevel)
			{
				// Each SetActive call is guarded by an activeSelf check, so it runs only when the
				// state actually changes.
				if(timer.activeSelf == false)
				{
					timer.SetActive(true);
				}

				if(notification.activeSelf == true)
				{
					notification.SetActive(false);
				}
			}
			else
			{
				if(timer.activeSelf == true)
				{
					timer.SetActive(false);
				}
				
				if(notification.activeSelf == false)
				{
					notification.SetActive(true);
				}
			}

			yield return new WaitForSecondsRealtime (.2f);
		}
	}

}
