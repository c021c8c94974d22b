/*
 * Maps each achievement enum value to a fixed identifier string and unlocks it through
 * PlayGameServices when the player is signed in; both helpers are static, so no instance or setup
 * call is needed first.
 */
using UnityEngine;

public static class AchievementsManager
{
	public enum AchievementKeys
	{
		CompletedTutorial,
		Completed8A,
		Completed8B,
		Completed10A,
		Completed10B,
		Completed12A,
		Completed12B,
	}

	public static void InitAchievements ()
	{}

	public static void ResetAllAchievements()
	{}

	public static void UnlockAchievement(AchievementKeys  key)
	{
		string unlockString = GetUnlockString(key);
		
		// GetUnlockString returns null only for a value outside the seven named members, so such a
		// key is logged here and never passed to the service.
		if( string.IsNullOrEmpty(unlockString) )
		{
			DebugBehaviour.LogWarning("Achievement string is null");
			return;
		}

		// When not signed in, the unlock is dropped and nothing is queued for later.
		if( PlayGameServices.isSignedIn() )
		{
			PlayGameServices.unlockAchievement(unlockString, true);
		}
	}

	private static string GetUnlockString(AchievementKeys  key)
	{
		switch(key)
		{
			case AchievementKeys.CompletedTutorial:
			{
				return "ACHIEVEMENT_ID_COMPLETED_TUTORIAL";
			}

			case AchievementKeys.Completed8A:
			{
				return "ACHIEVEMENT_ID_COMPLETED_8A";
			}

			case AchievementKeys.Completed8B:
			{
				return "ACHIEVEMENT_ID_COMPLETED_8B";
			}

			case AchievementKeys.Completed10A:
			{
				return "ACHIEVEMENT_ID_COMPLETED_10A";
			}

			case AchievementKeys.Completed10B:
			{
				return "ACHIEVEMENT_ID_COMPLETED_10B";
			}

			case AchievementKeys.Completed12A:
			{
				return "ACHIEVEMENT_ID_COMPLETED_12A";
			}

			case AchievementKeys.Completed12B:
			{
				return "ACHIEVEMENT_ID_COMPLETED_12B";
			}

			// Reached only by a value cast into the enum; it logs and then falls through to the
			// final return null.
			default:
			{
				DebugBehaviour.LogWarning("Unknown achievement key detected: " + key);
			}
			break;
		}

		return null;
	}
}
