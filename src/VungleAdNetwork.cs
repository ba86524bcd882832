/*
 * Adapts the Vungle SDK to IAdNetwork. Initialize registers the app ids, and Show plays an
 * incentivized ad when one is available. The finished event, subscribed while the component is
 * enabled, calls AdsHelper.RewardPlayer only for completed views.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;

public class VungleAdNetwork : SingletonBase<VungleAdNetwork>, IAdNetwork {
	public void Initialize(){
		Vungle.init ("YOUR_VUNGLE_ANDROID_APP_ID", "YOUR_VUNGLE_IOS_APP_ID", "");
	}

	void OnEnable(){
		Vungle.onAdFinishedEvent += onAdFinishedEvent;
	}
		
	public void Show (){
		if (Vungle.isAdvertAvailable()){
			var options = new Dictionary<string, object> { ["incentivized"] = true };
			Vungle.playAdWithOptions(options);
		} else {
			Debug.Log ("Vungle Ad not ready");
		}
	}

	public bool IsAdReady(){
		return Vungle.isAdvertAvailable ();
	}

	private void onAdFinishedEvent(AdFinishedEventArgs arg) {
		Debug.Log("onAdFinishedEvent. watched: " + arg.TimeWatched + ", length: " + arg.TotalDuration + ", isCompletedView: " + arg.IsCompletedView);
		// An incomplete view makes no call to AdsHelper at all.
		if (arg.IsCompletedView) {
			AdsHelper.Instance.RewardPlayer (true);
		}
	}

	void OnDisable(){
		Vungle.onAdFinishedEvent -= onAdFinishedEvent;
	}
}
