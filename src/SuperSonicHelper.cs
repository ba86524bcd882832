/*
 * Singleton that holds only fields for ad reward state, source tags, language and UTC offset, and
 * declares no methods.
 */
using UnityEngine;
using Utils;
using System.Security.Cryptography;

public class SuperSonicHelper : SingletonBase<SuperSonicHelper> {
	AdRewardType _currentAdRewardType;
	public ParticleSystem flyingCoinsParticle;
	bool _flyingCoinsNeeded;
	bool _interstitialReady;
	string language;
	string utcOffset;
	int _coinReward;
	private string _from = string.Empty;
	private string _interstitialFrom = string.Empty;

}
