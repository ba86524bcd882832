/*
 * Adapts Unity Ads to IAdNetwork. When Advertisement reports ready, it shows an ad with a result
 * callback. The callback tells AdsHelper.RewardPlayer whether the result was Finished, so a
 * skipped or failed view restores audio without paying.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdNetwork : SingletonBase<UnityAdNetwork>, IAdNetwork {
	public void Initialize(){

	}

	public void Show(){
		if (Advertisement.IsReady ()) {
			var options = new ShowOptions{ resultCallback = AdCallback };

			Advertisement.Show (null, options);
		} else {
			Debug.Log ("Unity Ad not ready");
		}
	}

	public bool IsAdReady(){
		return Advertisement.IsReady ();
	}

	void AdCallback(ShowResult result){
		AdsHelper.Instance.RewardPlayer (result == ShowResult.Finished);
	}
}
