/*
 * Drives the Google Mobile Ads rewarded video. It loads one ad on Initialize and records the SDK's
 * reward and close events only as flags. Update acts on those flags in the frame loop. When a
 * close is seen, CloseAds pays through AdsHelper only if a reward event arrived, then requests the
 * next ad.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class NewAdMobAdNetwork : SingletonBase<NewAdMobAdNetwork>, IAdNetwork {
	RewardBasedVideoAd rewardedVideoAd;
	bool rewarded;
	bool adClosed;
	bool invoked;

	public void Initialize(){
		rewardedVideoAd = RewardBasedVideoAd.Instance;
		AdRequest request = new AdRequest.Builder ().Build ();
		rewardedVideoAd.LoadAd (request, "YOUR_ADMOB_REWARDED_AD_UNIT_ID");
		rewardedVideoAd.OnAdRewarded += RewardedVideoAd_OnAdRewarded;
		rewardedVideoAd.OnAdClosed += RewardedVideoAd_OnAdClosed;
	}

	void RewardedVideoAd_OnAdClosed (object sender, System.EventArgs e)
	{
		UnityEngine.Debug.Log ("Ad Closed - " + rewarded);
		adClosed = true;
	}

	void RewardedVideoAd_OnAdRewarded (object sender, Reward e)
	{
		UnityEngine.Debug.Log ("Rewarded! " + e.Amount);
		// The reward is only recorded here; it is paid after the close event is handled in Update.
		rewarded = true;
	}

	public void Show(){
		if (IsAdReady ()) {
			UnityEngine.Debug.Log ("Showing ad");
			if (!invoked)
				rewardedVideoAd.Show ();
		}
		else {
			UnityEngine.Debug.Log ("AdMob not loaded.");
			LoadAnother ();
		}
	}

	public bool IsAdReady(){
		UnityEngine.Debug.Log ("IsAdReady: " + rewardedVideoAd.IsLoaded ());
		return rewardedVideoAd.IsLoaded ();
	}

	void LoadAnother(){
		AdRequest request = new AdRequest.Builder ().Build ();
		rewardedVideoAd.LoadAd (request, "YOUR_ADMOB_REWARDED_AD_UNIT_ID");
	}

	/// <summary>
	/// Each close is handled once, because adClosed is cleared before CloseAds runs.
	/// </summary>
	void Update(){
		if (adClosed) {
			invoked = true;
			adClosed = false;
			CloseAds ();
		}
	}

	void CloseAds(){
		invoked = false;
		if (rewarded) {
			AdsHelper.Instance.RewardPlayer (true);
			rewarded = false;
		}
		// A new ad is requested whether or not the player earned the reward.
		LoadAnother ();
	}
}
