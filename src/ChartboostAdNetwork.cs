/*
 * Wraps the Chartboost SDK's rewarded video at the main-menu location behind the IAdNetwork calls
 * that AdsHelper makes. A failed readiness check asks the SDK to cache a video. A completed video
 * reaches AdsHelper.RewardPlayer through an event that is subscribed only while the component is
 * enabled.
 */
using UnityEngine;
using System.IO;
using ChartboostSDK;

public class ChartboostAdNetwork : SingletonBase<ChartboostAdNetwork>, IAdNetwork {
	public void Initialize(){
		Chartboost.Create ();
	}

	void OnEnable(){
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	public void Show (){
		if (Chartboost.hasRewardedVideo (CBLocation.MainMenu)) {
			Chartboost.showRewardedVideo(CBLocation.MainMenu);
		} else {
			Debug.Log ("Chartboost Ad not ready");
			// Nothing is shown on this call; the cached video can only be used by a later Show.
			Chartboost.cacheRewardedVideo (CBLocation.MainMenu);
		}
	}

	public bool IsAdReady(){
		if (Chartboost.hasRewardedVideo (CBLocation.MainMenu)) {
			return true;
		} else {
			Chartboost.cacheRewardedVideo (CBLocation.MainMenu);
		}
		return false;
	}

	/// <summary>
	/// The SDK's reward amount is ignored; AdsHelper pays its own stored reward.
	/// </summary>
	private void didCompleteRewardedVideo(CBLocation location, int reward) {
		AdsHelper.Instance.RewardPlayer (true);
	}

	void OnDisable(){
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}
}
