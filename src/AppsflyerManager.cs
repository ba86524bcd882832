using UnityEngine;

/// <summary>
/// Sets up AppsFlyer. Conversion results go by name to the AppsFlyerTrackerCallbacks methods.
/// </summary>
public class AppsflyerManager
{
	public void Initialize()
	{
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("com.pribevik.driveaheadsports"); // Required for iOS only

		// For detecting install time, and at the same time detect referral campaign
		AppsFlyer.loadConversionData(
			"AppsFlyerTrackerCallbacks",
			"didReceiveConversionData",
			"didReceiveConversionDataWithError"
			);
	}
}
