// Stand-in for Prime31 Play Game Services: PlayGameServices (sign-in, the player's cloud slots and achievements, kept in memory; achievement definitions from achievements.json).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// This stub keeps the sign-in flag, each player's cloud slots and copies of the achievements in
/// memory. Achievement definitions are read once from achievements.json in a PlayGameServices
/// folder beside the assembly. The plugin itself works with Google's servers and answers later
/// through GPGManager, but here every GPGManager callback runs before the calling method returns.
/// </summary>
public static class PlayGameServices
{
	private class PlayerRecord
	{
		public readonly Dictionary<int, string> StateData = new Dictionary<int, string>();
		public readonly Dictionary<int, string> CloudData = new Dictionary<int, string>();
		public List<GPGAchievementMetadata> Achievements;
	}

	private const int CLOUD_KEY_COUNT = 4;
	private const string ACHIEVEMENTS_FILE = "achievements.json";
	private const string DEFAULT_PLAYER_ID = "112233445566778899001";

	private static readonly object _sync = new object();
	private static readonly Dictionary<string, PlayerRecord> _players = new Dictionary<string, PlayerRecord>();
	private static List<GPGAchievementMetadata> _definitions;
	private static List<GPGAchievementMetadata> _loadedMetadata = new List<GPGAchievementMetadata>();
	private static string _playerId = DEFAULT_PLAYER_ID;
	private static bool _signedIn;
	private static bool _reachable = true;

	/// <summary>
	/// Sign-in here always succeeds at once, with the same fixed player id and no Google account
	/// prompt.
	/// </summary>
	public static void authenticate()
	{
		string playerId;
		lock (_sync)
		{
			_signedIn = true;
			playerId = _playerId;
			ReloadMetadata();
		}
		GPGManager.OnAuthenticationSucceeded(playerId);
	}

	public static void signOut()
	{
		lock (_sync)
		{
			_signedIn = false;
			_loadedMetadata = new List<GPGAchievementMetadata>();
		}
	}

	public static bool isSignedIn()
	{
		lock (_sync)
			return _signedIn;
	}

	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		lock (_sync)
		{
			if (!_signedIn)
				return new GPGPlayerInfo();

			return new GPGPlayerInfo { playerId = _playerId };
		}
	}

	/// <summary>
	/// The conflict-resolution flag is ignored here and in the update and delete calls, because
	/// this stub keeps only one copy of each slot.
	/// </summary>
	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string error;
		string data = null;
		lock (_sync)
		{
			error = CheckCloudKey(key);
			if (error == null)
			{
				var player = CurrentPlayer();
				if (!_reachable)
					error = "STATUS_NETWORK_ERROR_NO_DATA: the cloud cannot be reached";
				else if (player.CloudData.TryGetValue(key, out data))
					player.StateData[key] = data;
				else
					error = string.Format("STATUS_STATE_KEY_NOT_FOUND: no data for key {0}", key);
			}
		}

		if (error != null)
			GPGManager.OnLoadCloudDataForKeyFailed(error);
		else
			GPGManager.OnLoadCloudDataForKeySucceeded(key, data);
	}

	public static void setStateData(string data, int key)
	{
		lock (_sync)
		{
			if (_signedIn && key >= 0 && key < CLOUD_KEY_COUNT)
				CurrentPlayer().StateData[key] = data;
		}
	}

	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		lock (_sync)
		{
			if (CheckCloudKey(key) != null)
				return;

			var player = CurrentPlayer();
			string data;
			if (player.StateData.TryGetValue(key, out data))
				player.CloudData[key] = data;
		}
	}

	public static void deleteCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		lock (_sync)
		{
			if (CheckCloudKey(key) != null)
				return;

			var player = CurrentPlayer();
			player.StateData.Remove(key);
			player.CloudData.Remove(key);
		}
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		lock (_sync)
			return _loadedMetadata.ConvertAll(metadata => metadata.Clone());
	}

	public static void reloadAchievementAndLeaderboardData()
	{
		lock (_sync)
		{
			if (_signedIn)
				ReloadMetadata();
		}
	}

	/// <summary>
	/// This body is empty, so no achievements screen opens, unlike the plugin, which shows the
	/// native one.
	/// </summary>
	public static void showAchievements()
	{
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
	{
		string error = null;
		bool newlyUnlocked = false;
		lock (_sync)
		{
			var achievement = FindAchievement(achievementId, out error);
			if (achievement != null)
			{
				newlyUnlocked = achievement.state != 0;
				achievement.state = 0;
				if (achievement.type == 1)
					achievement.completedSteps = achievement.numberOfSteps;
			}
		}

		if (error != null)
			GPGManager.OnUnlockAchievementFailed(achievementId, error);
		else
			GPGManager.OnUnlockAchievementSucceeded(achievementId, newlyUnlocked);
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		string error = null;
		bool newlyUnlocked = false;
		lock (_sync)
		{
			var achievement = FindAchievement(achievementId, out error);
			if (achievement != null && achievement.type != 1)
			{
				error = string.Format("Achievement {0} is not incremental", achievementId);
			}
			else if (achievement != null && numSteps <= 0)
			{
				error = string.Format("Number of steps must be greater than 0: {0}", numSteps);
			}
			else if (achievement != null)
			{
				achievement.completedSteps = Math.Min(achievement.completedSteps + numSteps, achievement.numberOfSteps);
				if (achievement.completedSteps == achievement.numberOfSteps && achievement.state != 0)
				{
					achievement.state = 0;
					newlyUnlocked = true;
				}
			}
		}

		if (error != null)
			GPGManager.OnIncrementAchievementFailed(achievementId, error);
		else
			GPGManager.OnIncrementAchievementSucceeded(achievementId, newlyUnlocked);
	}

	public static void SetServerReachable(bool reachable)
	{
		lock (_sync)
			_reachable = reachable;
	}

	public static void ResetStandIn()
	{
		lock (_sync)
		{
			_reachable = true;
			_players.Clear();
			_playerId = DEFAULT_PLAYER_ID;
			_signedIn = false;
			_loadedMetadata = new List<GPGAchievementMetadata>();
		}
	}

	private static PlayerRecord CurrentPlayer()
	{
		PlayerRecord player;
		if (!_players.TryGetValue(_playerId, out player))
		{
			player = new PlayerRecord();
			player.Achievements = Definitions().ConvertAll(metadata => metadata.Clone());
			_players[_playerId] = player;
		}
		return player;
	}

	private static void ReloadMetadata()
	{
		_loadedMetadata = CurrentPlayer().Achievements.ConvertAll(metadata => metadata.Clone());
	}

	private static string CheckCloudKey(int key)
	{
		if (!_signedIn)
			return "Not signed in";
		if (key < 0 || key >= CLOUD_KEY_COUNT)
			return string.Format("Invalid key {0}: keys go from 0 to {1}", key, CLOUD_KEY_COUNT - 1);
		return null;
	}

	private static GPGAchievementMetadata FindAchievement(string achievementId, out string error)
	{
		error = null;
		if (!_signedIn)
		{
			error = "Not signed in";
			return null;
		}
		if (!_reachable)
		{
			error = "Network error: the server cannot be reached";
			return null;
		}

		var achievement = CurrentPlayer().Achievements.Find(metadata => metadata.achievementId == achievementId);
		if (achievement == null)
			error = string.Format("Achievement {0} not found", achievementId);
		return achievement;
	}

	private static List<GPGAchievementMetadata> Definitions()
	{
		if (_definitions == null)
		{
			string folder = Path.GetDirectoryName(typeof(PlayGameServices).Assembly.Location);
			string path = Path.Combine(folder, "PlayGameServices", ACHIEVEMENTS_FILE);
			_definitions = JsonConvert.DeserializeObject<List<GPGAchievementMetadata>>(File.ReadAllText(path));
		}
		return _definitions;
	}
}
