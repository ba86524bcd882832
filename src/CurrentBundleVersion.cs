/// <summary>
/// Version of this build. version is at least the newest save version GameManager migrates to
/// (1.13.0), so a save written by this build is not migrated again. build is empty when the build
/// has no build number.
/// </summary>
public static class CurrentBundleVersion
{
    public const string version = "1.13.0";
    public const string build = "";
}
