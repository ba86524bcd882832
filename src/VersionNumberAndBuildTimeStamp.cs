/*
 * This file is being overriden when building the development versions of the game. 
 * DO NOT CHANGE THIS FILE. Chnages to versioning info will not be reflected in builds.
 * Change in layout pls.
 */

public class VersionNumberAndBuildTimeStamp {
	/// <summary>
	/// This constant is replaced in development builds, so editing it has no effect on them.
	/// </summary>
	public const string VERSION_NUMBER = "v1.13.0 26-06-2017 11:59";
}
