// Stand-in for the Prime31 Google Play Games plug-in's GPGManager: the sign-in events.

using System;

namespace Prime31
{
	public static class GPGManager
	{
		/// <summary>A player signed in: the player's id.</summary>
		public static event Action<string> authenticationSucceededEvent;

		/// <summary>Signing in failed: the error.</summary>
		public static event Action<string> authenticationFailedEvent;

		internal static void OnAuthenticationFailed (string error)
		{
			if (authenticationFailedEvent != null) authenticationFailedEvent(error);
		}
	}
}
