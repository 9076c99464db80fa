// Stand-in for Prime31 Play Game Services: GPGManager (the events the plug-in raises when a request completes).
using System;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	/// <summary>
	/// Nothing in this stub raises this event, unlike the Prime31 plug-in, which fires it when
	/// sign-in fails.
	/// </summary>
	public static event Action<string> authenticationFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;

	internal static void OnAuthenticationSucceeded(string playerId)
	{
		var handler = authenticationSucceededEvent;
		if (handler != null)
			handler(playerId);
	}

	internal static void OnLoadCloudDataForKeySucceeded(int key, string data)
	{
		var handler = loadCloudDataForKeySucceededEvent;
		if (handler != null)
			handler(key, data);
	}

	internal static void OnLoadCloudDataForKeyFailed(string error)
	{
		var handler = loadCloudDataForKeyFailedEvent;
		if (handler != null)
			handler(error);
	}

	internal static void OnUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked)
	{
		var handler = unlockAchievementSucceededEvent;
		if (handler != null)
			handler(achievementId, newlyUnlocked);
	}

	internal static void OnUnlockAchievementFailed(string achievementId, string error)
	{
		var handler = unlockAchievementFailedEvent;
		if (handler != null)
			handler(achievementId, error);
	}

	internal static void OnIncrementAchievementSucceeded(string achievementId, bool newlyUnlocked)
	{
		var handler = incrementAchievementSucceededEvent;
		if (handler != null)
			handler(achievementId, newlyUnlocked);
	}

	internal static void OnIncrementAchievementFailed(string achievementId, string error)
	{
		var handler = incrementAchievementFailedEvent;
		if (handler != null)
			handler(achievementId, error);
	}
}
