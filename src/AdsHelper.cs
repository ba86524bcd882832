/*
 * Picks one primary ad network per player, places all four network singletons behind it as
 * fallbacks, shows a video from the first one that reports ready, and pays the stored reward when
 * a network calls back. The primary id is kept in PlayerData. Initialize draws that id on first
 * use and fills the priority array. Both show methods call IsAdReady first, which sets
 * activeNetwork. ShowRewardedAd stores the reward type, coins, source and callback in fields that
 * RewardPlayer reads later, so only one pending reward is tracked at a time. Audio is muted when
 * an ad starts and is restored only in RewardPlayer.
 */
using UnityEngine;
using Utils;
using System.Collections.Generic;

public class AdsHelper : SingletonBase<AdsHelper> {
    /// <summary>
    /// These values are the ids stored in PlayerData.adNetworkId. A stored value outside
    /// 1..networkCount, including 0, makes Initialize draw a new one.
    /// </summary>
    public enum AdNetworkIds{
        NoNetwork = 0,
        UnityAds = 1,
        Vungle = 2,
        Chartboost = 3,
        AdMob = 4
    }
	public delegate void adDelegate();
	/// <summary>
	/// Reward kind for the pending ad, set by ShowAd or ShowRewardedAd and read by RewardPlayer.
	/// </summary>
	AdRewardType _currentAdRewardType;
	public ParticleSystem flyingCoinsParticle;
	bool _flyingCoinsNeeded;
	bool _interstitialReady;
	/// <summary>
	/// Coins requested by ShowRewardedAd, before RewardPlayer applies the reward multiplier.
	/// </summary>
	int _coinReward;
	/// <summary>
	/// Source tag sent with the "Ad Finished" analytics event and compared against "IAP Menu" in
	/// RewardPlayer.
	/// </summary>
	private string _from = string.Empty;
	private string _interstitialFrom = string.Empty;
	/// <summary>
	/// Lets Start and IsAdReady call Initialize lazily, whichever runs first.
	/// </summary>
	private bool isInitialized;

	void Start(){
		if (!isInitialized)
			Initialize ();
	}

	void Initialize(){
		networkCount = 4;
		allNetworks = new IAdNetwork[networkCount];
		if (GameManager.Instance.PlayerData.adNetworkId <= 0 || GameManager.Instance.PlayerData.adNetworkId > networkCount) {
			// Range with int bounds excludes the maximum, so rand is 1..100. 96-100 gives Vungle,
			// 91-95 Chartboost, 86-90 AdMob and 1-85 UnityAds, so for example rand 93 picks
			// Chartboost.
			int rand = UnityEngine.Random.Range (1, 101);
			if (rand>95) {
				GameManager.Instance.PlayerData.adNetworkId = (int)AdNetworkIds.Vungle;
			} else if(rand>90){
				GameManager.Instance.PlayerData.adNetworkId = (int)AdNetworkIds.Chartboost;
			} else if(rand>85){
				GameManager.Instance.PlayerData.adNetworkId = (int)AdNetworkIds.AdMob;
			} else {
				GameManager.Instance.PlayerData.adNetworkId = (int)AdNetworkIds.UnityAds;
			}
            // Saving right away keeps the same primary network in later sessions.
            GameManager.Instance.SaveGame();
		}

		// The id is now 1..4, so exactly one branch fills all four slots with the chosen network
		// first. The Initialize loop below depends on every slot being set.
		if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.Vungle) {
			allNetworks[0] = VungleAdNetwork.Instance;
			allNetworks[1] = ChartboostAdNetwork.Instance;
			allNetworks[2] = UnityAdNetwork.Instance;
			allNetworks[3] = NewAdMobAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.UnityAds) {
			allNetworks[0] = UnityAdNetwork.Instance;
			allNetworks[1] = NewAdMobAdNetwork.Instance;
			allNetworks[2] = VungleAdNetwork.Instance;
			allNetworks[3] = ChartboostAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.Chartboost) {
			allNetworks[0] = ChartboostAdNetwork.Instance;
			allNetworks[1] = UnityAdNetwork.Instance;
			allNetworks[2] = NewAdMobAdNetwork.Instance;
			allNetworks[3] = VungleAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.AdMob) {
			allNetworks[0] = NewAdMobAdNetwork.Instance;
			allNetworks[1] = VungleAdNetwork.Instance;
			allNetworks[2] = ChartboostAdNetwork.Instance;
			allNetworks[3] = UnityAdNetwork.Instance;
		}

		// Every network is initialized, not just the primary, so any fallback can become ready.
		for(int i = 0; i < allNetworks.Length; i++) {
			allNetworks [i].Initialize ();
		}

		isInitialized = true;
	}

	/// <summary>
	/// Rebuilds the priority order after adNetworkId has changed, without initializing networks
	/// again. It needs allNetworks to have been allocated by Initialize.
	/// </summary>
	public void UpdateNetworkOrder(){
		if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.Vungle) {
			allNetworks[0] = VungleAdNetwork.Instance;
			allNetworks[1] = ChartboostAdNetwork.Instance;
			allNetworks[2] = UnityAdNetwork.Instance;
			allNetworks[3] = NewAdMobAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.UnityAds) {
			allNetworks[0] = UnityAdNetwork.Instance;
			allNetworks[1] = NewAdMobAdNetwork.Instance;
			allNetworks[2] = VungleAdNetwork.Instance;
			allNetworks[3] = ChartboostAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.Chartboost) {
			allNetworks[0] = ChartboostAdNetwork.Instance;
			allNetworks[1] = UnityAdNetwork.Instance;
			allNetworks[2] = NewAdMobAdNetwork.Instance;
			allNetworks[3] = VungleAdNetwork.Instance;
		} else if (GameManager.Instance.PlayerData.adNetworkId == (int)AdNetworkIds.AdMob) {
			allNetworks[0] = NewAdMobAdNetwork.Instance;
			allNetworks[1] = VungleAdNetwork.Instance;
			allNetworks[2] = ChartboostAdNetwork.Instance;
			allNetworks[3] = UnityAdNetwork.Instance;
		}
	}

    /// <summary>
    /// Clears the stored reward type and delegate, so RewardPlayer pays nothing for a plain ad.
    /// </summary>
    public void ShowAd()
    {
		if (IsAdReady()) {
			_del = null;
			_currentAdRewardType = AdRewardType.None;
			activeNetwork.Show ();
            // Both channels stay muted until RewardPlayer runs.
            SingletonBase<AudioManager>.Instance.MuteFX();
            SingletonBase<AudioManager>.Instance.MuteMusic();
		}

    }

	private int networkCount;
	private IAdNetwork[] allNetworks;
	private IAdNetwork activeNetwork;

	/// <summary>
	/// Scans networks in priority order and makes the first ready one activeNetwork. When none is
	/// ready it returns false and leaves activeNetwork as it was. Chartboost's check also requests
	/// a cached video as a side effect.
	/// </summary>
	public bool IsAdReady(){
		if (!isInitialized)
			Initialize ();
		for (int i = 0; i < allNetworks.Length; i++) {
			if (allNetworks [i].IsAdReady ()) {
				activeNetwork = allNetworks [i];
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// All four fields are overwritten on success, replacing any earlier pending reward. When no ad
    /// is ready nothing is stored and adDel is never called.
    /// </summary>
    public void ShowRewardedAd(AdRewardType adRewardType, string from, int coinAmount = 0, AdsHelper.adDelegate adDel = null){
		if (IsAdReady ()) {
			_del = adDel;
			_coinReward = coinAmount;
			_from = from;
			_currentAdRewardType = adRewardType;
			activeNetwork.Show ();
			SingletonBase<AudioManager>.Instance.MuteFX();
			SingletonBase<AudioManager>.Instance.MuteMusic();
		} else {
			Debug.Log ("Ad not available");
		}
	}
	private AdsHelper.adDelegate _del;

	/// <summary>
	/// Network callbacks call this. With adFinished false no reward or callback is given, but audio
	/// is still restored.
	/// </summary>
	public void RewardPlayer(bool adFinished){
		if (adFinished) {
			AnalyticsController.Event ("Ad Finished", new string[]{"Ad"}, new Dictionary<string, string>{ {"from", _from} });
			GameManager gam = GameManager.Instance;
			switch(_currentAdRewardType){
			case AdRewardType.None:
				break;
			case AdRewardType.Coins:
				// For example, 50 coins with a multiplier of 2 becomes 100, and that total is what
				// is added, logged and passed to AddCoins.
				_coinReward = _coinReward * gam.GetRewardMultiplier();
				gam.PlayerData.coins += _coinReward;
                gam.GotIncomeFromSource(_coinReward, "ad");
				_flyingCoinsNeeded = true;
				gam.SaveGame();
                GameManager.instance.AddCoins (_coinReward);
                // Purchases screen rewards skip the mission or match analytics event.
                if (_from == "IAP Menu")
                    break;
				if(GameManager.Instance.matchSettings.gameMode == GameMode.FootballMission)
                    SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionModeRewardUpgraded);
				else
                    SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MatchModeRewardUpgraded);
				break;
			case AdRewardType.TwoVsTwo:
				FindObjectOfType<GameUI> ().StartTwoVsTwo (true);
                GameManager.Instance.currentGameType = GameManager.GameType.TwoVSTwo;
				SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.TwoVsTwoClicked);
				break;
			case AdRewardType.SkipMission:
				GameManager.instance.RemoveAdSkip ();
				break;
			}
			if (_del != null) {
				_del ();
			}

			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("af_currency", "USD");
			dict.Add("af_revenue", "0.01");
			dict.Add("af_quantity", "1");
			dict.Add("af_content_type", "ad");
		}
		// PlayerPrefs.GetInt returns 0 for a missing key, so audio stays muted unless the
		// preference was saved as 1.
		int fxEnabled = PlayerPrefs.GetInt ("SoundFXEnabled");
		if (fxEnabled == 1) {
			SingletonBase<AudioManager>.Instance.UnMuteFX();
		}
		int musicEnabled = PlayerPrefs.GetInt ("MusicEnabled");
		if (musicEnabled == 1) {
			SingletonBase<AudioManager>.Instance.UnMuteMusic();
		}
	}

}
