/*
 * Asset holding Unity Ads game ids plus test-mode and log-level flags; the constructor copies the
 * default id constants into the editable fields, so each new instance starts with them.
 */
using UnityEngine;
 
 public class UnityAdsSettings  : ScriptableObject
 {
	public const string defaultIosGameId = "YOUR_IOS_GAME_ID";
	public const string defaultAndroidGameId = "YOUR_ANDROID_GAME_ID";
 
 	public string iosGameId;
 	public string androidGameId;
 	
 	public bool overrideAdsServiceInit = true;
 
 	public bool enableTestMode = true;
 
 	public bool showWarningLogs = true;
 	public bool showInfoLogs = false;
 	public bool showDebugLogs = false;
 	public bool showErrorLogs = true;
 	 
 	public UnityAdsSettings()
 	{
 		iosGameId = defaultIosGameId;
 		androidGameId = defaultAndroidGameId;
 	}
}
