/// <summary>
/// The version of this build of the game. RawVersion tags lobby names and patch notes; the build
/// number is compared with the published one and with the other player's before network play.
/// Both are raised with each release.
/// </summary>
public static class Version
{
	private const string kRawVersion = "1.0.0";
	private const string kBuildNumber = "1";

	public static string RawVersion
	{
		get { return kRawVersion; }
	}

	/// <summary>
	/// A whole number written as a string, so builds can be ordered by parsing it.
	/// </summary>
	public static string BuildNumber
	{
		get { return kBuildNumber; }
	}
}
