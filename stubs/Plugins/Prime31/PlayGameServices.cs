// Stand-in for the Prime31 Google Play Games plug-in's PlayGameServices: the sign-in service is not here,
// so no player is ever signed in; a sign-in attempt fails at once (GPGManager.authenticationFailedEvent).
// In the global namespace: the project calls it with and without `using Prime31`.

using Prime31;

public static class PlayGameServices
{
	public static bool isSignedIn ()
	{
		return false;
	}

	/// <summary>
	/// Try to sign in: there is no service, so it fails at once.
	/// </summary>

	public static void authenticate ()
	{
		GPGManager.OnAuthenticationFailed("Google Play Games is not available");
	}

	/// <summary>
	/// The signed-in player, or null: nobody is signed in.
	/// </summary>

	public static GPGPlayerInfo getLocalPlayerInfo ()
	{
		return null;
	}

	/// <summary>
	/// The invitation the app was launched from, or null: it never is.
	/// </summary>

	public static string getLaunchInvitation ()
	{
		return null;
	}

	/// <summary>
	/// Where the "welcome back" toast shows: no toast is ever shown here.
	/// </summary>

	public static void setWelcomeBackToastSettings (GPGToastPlacement placement, int offset)
	{
	}

	/// <summary>
	/// Unlock an achievement of the signed-in player: nobody is signed in, so there is none to unlock.
	/// </summary>

	public static void unlockAchievement (string achievementId, bool showsCompletionNotification)
	{
	}
}
