/*
 * Reports whether an Android package is installed by asking the current activity's package manager
 * for a launch intent. A null intent or an exception yields false, so an installed package without
 * a launch intent also reads as absent.
 */
using System;
using UnityEngine;

namespace Utils {
	public class AndroidSpecific {
		public AndroidSpecific () {}
		
		public static bool IsAndroidPackageInstalled (string packageName) {
			var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var ca = up.GetStatic<AndroidJavaObject>("currentActivity");
			var packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject launchIntent = null;
			try {
				launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
			} catch (Exception e) {
				Debug.Log("getLaunchIntentForPackage Exception: " + e.Message);
			}
			if (launchIntent == null) {
				return false;
			} else {
				return true;
			}
		}
	}
}
