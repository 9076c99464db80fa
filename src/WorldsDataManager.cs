/*
 * Keeps per-level progress (high score, leaderboard score and stars) in two lists, one read from a
 * local settings file and one from a cloud save slot, and merges them field by field so each side
 * keeps the higher value. The local list is the working copy: every query and update reads or
 * changes it, and a level counts as unlocked only when it has an entry there. Init reads the file,
 * then requests the cloud slot; the success handler merges, writes both stores and then calls the
 * completion callback. IsProcessing blocks overlapping cloud requests until a load handler clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

public class WorldsDataManager {

    /// <summary>
    /// Adds the three progress values to the world/level key. Every constructor chains to the
    /// five-argument one, defaulting scores to 0 and stars to ZeroStars; the parameterless one keys
    /// the entry as None/None.
    /// </summary>
    [Serializable]
    public class WorldLevelData : LevelSequence.WorldLevel
    {
        public int HighScore { get; set; }
        public int LeaderboardScore { get; set; }
        public LevelStars LevelStars { get; set; }

        public WorldLevelData()
            : this(LevelSequence.Worlds.None, LevelSequence.Levels.None, 0, 0, LevelStars.ZeroStars)
        {
        }

        public WorldLevelData(LevelSequence.WorldLevel worldLevel)
            : this(worldLevel.World, worldLevel.Level, 0, 0, LevelStars.ZeroStars)
        {
        }

        public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore)
            : this(worldLevel.World, worldLevel.Level, highScore, 0, LevelStars.ZeroStars)
        {
        }

		public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore, int leaderboardScore)
            : this(worldLevel.World, worldLevel.Level, highScore, leaderboardScore, LevelStars.ZeroStars)
        {
        }

		public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore, int leaderboardScore, LevelStars levelStars)
            : this(worldLevel.World, worldLevel.Level, highScore, leaderboardScore, levelStars)
        {
        }

		public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level)
            : this(world, level, 0, 0, LevelStars.ZeroStars)
        {
        }

		public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore)
            : this(world, level, highScore, 0, LevelStars.ZeroStars)
        {
        }

		public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore, int leaderboardScore)
            : this(world, level, highScore, leaderboardScore, LevelStars.ZeroStars)
        {
        }

		public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore, int leaderboardScore, LevelStars levelStars)
			: base(world, level)
        {
            HighScore = highScore;
            LeaderboardScore = leaderboardScore;
			LevelStars = levelStars;
        }
    }

	/// <summary>
	/// The explicit integer values let ReconcileData and UpdateStars compare ratings with &gt; and
	/// &lt;.
	/// </summary>
	public enum LevelStars
	{
		ZeroStars = 0,
		OneStars = 1,
		TwoStars = 2,
		ThreeStars = 3,
	}

    private const string WORLDS_FILE_NAME = "WORLDSDATA.settings";

	/// <summary>
	/// Stored by Init and invoked once the first cloud load succeeds or fails.
	/// </summary>
	private Action _onDone;
	
	private GoogleGameServicesDataHandler _googleHandler;
	private LocalDataHandler _localHandler;

    private List<WorldLevelData> _cloudData;
    private List<WorldLevelData> _localData;
    
    public WorldsDataManager()
    {
        _googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.WorldSettings);
        _localHandler = new LocalDataHandler(WORLDS_FILE_NAME);

        _cloudData = new List<WorldLevelData>();
        _localData = new List<WorldLevelData>();
    }

    /// <summary>
    /// Set by LoadFromCloud and cleared only by the two general load handlers. While it is true,
    /// Save refuses to run and LoadFromCloud returns early.
    /// </summary>
    public bool IsProcessing { get; private set; }

	public void Init(Action onDone)
	{
		_onDone = onDone;

		// Local data is read first so that the merge in the cloud callback includes the file's
		// entries. This first cloud request does not set IsProcessing, although its success path
		// clears it.
		LoadFromLocal();
		_googleHandler.LoadSlot(OnInitLoadSuccess, OnInitLoadFailed);
	} 

    public void Load(DataProcessType loadType)
    {
		switch(loadType){

        case DataProcessType.CloudOnly:
	        LoadFromCloud();
        break;

        case DataProcessType.LocalOnly:
	        LoadFromLocal();
        break;

            // Covers Both and any other value: local first, then cloud, and the cloud load later
            // merges into the freshly read local list.
            default:
            	LoadFromLocal();
                LoadFromCloud();
            break;
        }
    }

    private void LoadFromCloud()
    {
        // A request made while another is pending is dropped, not queued.
        if (IsProcessing)
        {
            return;
        }

        IsProcessing = true;

        _googleHandler.LoadSlot(OnGoogleHandlerLoadSuccess, OnGoogleHandlerLoadFailed);
    }

    private void SaveToCloud()
    {
        string jsonData = JsonWriter.Serialize(_cloudData.ToArray());
        _googleHandler.SaveSlot(jsonData);
    }

    public void LoadFromLocal()
    {
        // A null result, such as when no file exists, leaves an empty list, meaning no level is
        // unlocked. Either way the in-memory list is replaced, discarding unsaved changes.
        var loadedWorldsLevelData = _localHandler.LoadFile<WorldLevelData[]>();
        if (loadedWorldsLevelData == null)
        {
            _localData = new List<WorldLevelData>();
            return;
        }

		_localData = new List<WorldLevelData>(loadedWorldsLevelData);
    }

    private void SaveToLocal()
    {
        _localHandler.SaveFile(_localData.ToArray());
    }

    public void Save(DataProcessType saveType)
    {
        if (IsProcessing)
        {
            Debug.LogError("WorldsDataManager is still processing!");
            return;
        }

        switch (saveType)
        {
            case DataProcessType.LocalOnly:
                SaveToLocal();
                break;
            
            // A cloud save is done as load, merge, then write, so the cloud copy is merged with
            // local progress before being overwritten; Both also writes the file first. Because
            // the cloud request completes through a callback, this returns before the cloud write
            // happens.
            default:
                if (saveType == DataProcessType.Both)
                    SaveToLocal();
                Load(DataProcessType.CloudOnly);
                break;
        }
    }

    /// <summary>
    /// Only the local file is removed, for LocalOnly and Both; CloudOnly does nothing, and the
    /// in-memory lists are left as they are.
    /// </summary>
    public void Delete(DataProcessType deleteType)
    {
        switch (deleteType)
        {
            case DataProcessType.LocalOnly:
            case DataProcessType.Both:
                DeleteLocalFile();
                break;

        }
    }

    private void DeleteLocalFile()
    {
        _localHandler.DeleteFile();
    }

    /// <summary>
    /// Makes both lists hold the same world/level keys, each with the larger value of every field.
    /// Local entries missing from the cloud are copied there. Matching entries take the maximum of
    /// each field on both sides: local 1200 points with TwoStars against cloud 900 with ThreeStars
    /// leaves both at 1200 and ThreeStars. Cloud entries missing locally are then copied into the
    /// local list. New entries are copies, so merging never makes the lists share an instance. Find
    /// returns only the first entry with a key, so any duplicates after it are not merged.
    /// </summary>
    private void ReconcileData()
    {
        foreach (var worldsLevel in _localData)
        {
            WorldLevelData localWorld = worldsLevel;
            WorldLevelData cloudWorld =
                _cloudData.Find(ws => ws.World == localWorld.World && ws.Level == localWorld.Level);

            if (cloudWorld == null)
            {
                _cloudData.Add(new WorldLevelData(localWorld.World, localWorld.Level, localWorld.HighScore, localWorld.LeaderboardScore, localWorld.LevelStars));
				
            }
            else
            {
                if (localWorld.HighScore > cloudWorld.HighScore)
                {
                    cloudWorld.HighScore = localWorld.HighScore;
					
                }
                else
                {
                    localWorld.HighScore = cloudWorld.HighScore;
					
                }

                if (localWorld.LeaderboardScore > cloudWorld.LeaderboardScore)
                    cloudWorld.LeaderboardScore = localWorld.LeaderboardScore;
                else
                    localWorld.LeaderboardScore = cloudWorld.LeaderboardScore;

                if (localWorld.LevelStars > cloudWorld.LevelStars)
                    cloudWorld.LevelStars = localWorld.LevelStars;
                else
                    localWorld.LevelStars = cloudWorld.LevelStars;
            }
        }

        foreach (var worldsLevel in _cloudData)
        {
            var local = GetWorldLevel(worldsLevel);

			if (local == null)
			{
				_localData.Add(new WorldLevelData(worldsLevel.World, worldsLevel.Level, worldsLevel.HighScore, worldsLevel.LeaderboardScore, worldsLevel.LevelStars));
				
			}
        }
    }

    /// <summary>
    /// Whether an entry exists in the local list is the unlock state; no field is checked.
    /// </summary>
    public bool IsLevelUnlocked(LevelSequence.WorldLevel worldLevel)
    {
        var worldLevelData = GetWorldLevel(worldLevel);
        if (worldLevelData == null)
        {
            return false;
        }

        return true;
    }

    public bool IsWorldUnlocked(LevelSequence.Worlds world)
    {
        // A world's unlock is recorded as an entry whose level is None.
        return IsLevelUnlocked(new LevelSequence.WorldLevel(world, LevelSequence.Levels.None));
    }

    public void UnlockWorldLevel(LevelSequence.WorldLevel worldLevel)
    {
        UnlockWorldLevel(worldLevel, 0);
    }

    /// <summary>
    /// Adds an entry only when none exists, so an existing entry's scores are never reset. The
    /// change stays in memory until Save or a cloud merge writes it.
    /// </summary>
    public void UnlockWorldLevel(LevelSequence.WorldLevel worldLevel, int score)
    {
        WorldLevelData world = GetWorldLevel(worldLevel);

        if (world == null)
        {
            _localData.Add(new WorldLevelData(worldLevel, score));
			
        }
    }

    public bool UpdateHighscore(LevelSequence.WorldLevel worldLevel, int score)
    {
        return UpdateHighscore(worldLevel, score, false);
    }

    /// <summary>
    /// Rejects locked levels with an error log. A lower score is refused unless forceValue is set,
    /// while an equal one is accepted: with 500 stored, 400 returns false, 500 returns true, and a
    /// forced 400 stores 400. Only the local list changes.
    /// </summary>
    public bool UpdateHighscore(LevelSequence.WorldLevel worldLevel, int score, bool forceValue)
    {
        WorldLevelData world = GetWorldLevel(worldLevel);

        if (world == null)
        {
            Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        if (world.HighScore > score && !forceValue)
        {
            return false;
        }

        world.HighScore = score;
		
        return true;
    }

	public bool UpdateLeaderboardScore(LevelSequence.WorldLevel worldLevel, int score)
    {
		return UpdateLeaderboardScore(worldLevel, score, false);
    }

	/// <summary>
	/// Same rules as UpdateHighscore, applied to LeaderboardScore.
	/// </summary>
	public bool UpdateLeaderboardScore(LevelSequence.WorldLevel worldLevel, int score, bool forceValue)
    {
        WorldLevelData world = GetWorldLevel(worldLevel);

        if (world == null)
        {
            Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        if (world.LeaderboardScore > score && !forceValue)
        {
            return false;
        }

        world.LeaderboardScore = score;
		
        return true;
    }

	public int GetLeaderboardTotalScore()
    {
		int totalScore = 0;
		foreach(var worldsLevel in _localData)
		{
			totalScore += worldsLevel.LeaderboardScore;
		}

		// Integer division truncates: a sum of 100 across all local entries gives 3.
		totalScore /= 30;

		return totalScore;
    }

	public bool UpdateStars(LevelSequence.WorldLevel worldLevel, LevelStars levelStars)
    {
        WorldLevelData world = GetWorldLevel(worldLevel);

        if (world == null)
        {
            Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        // There is no force option: fewer stars than stored are refused, and equal stars succeed.
        if (world.LevelStars > levelStars)
        {
            return false;
        }

        world.LevelStars = levelStars;
		
        return true;
    }

    /// <summary>
    /// Every lookup searches only the local list and returns the first entry with a matching world
    /// and level, or null.
    /// </summary>
    private WorldLevelData GetWorldLevel(LevelSequence.WorldLevel worldLevel)
    {
        return _localData.Find(ws => ws.World == worldLevel.World && ws.Level == worldLevel.Level);
    }

    /// <summary>
    /// Locked levels report 0 rather than an error; the other getters do the same with their own
    /// defaults.
    /// </summary>
    public int GetHighscore(LevelSequence.WorldLevel worldLevel)
    {
        var worldLevelData = GetWorldLevel(worldLevel);
        if (worldLevelData == null)
        {
            return 0;
        }

        return worldLevelData.HighScore;
    }

	public int GetLeaderboardScore(LevelSequence.WorldLevel worldLevel)
    {
        var worldLevelData = GetWorldLevel(worldLevel);
        if (worldLevelData == null)
        {
            return 0;
        }

        return worldLevelData.LeaderboardScore;
    }

	public LevelStars GetStars(LevelSequence.WorldLevel worldLevel)
    {
        var worldLevelData = GetWorldLevel(worldLevel);
        if (worldLevelData == null)
        {
            return LevelStars.ZeroStars;
        }

        return worldLevelData.LevelStars;
    }

	/// <summary>
	/// Counts the three-star entries for the world, then increments an achievement only when the
	/// count is exactly 5, 10 or 15, so it fires only on calls that land on a threshold. Worlds
	/// other than Temple and RockyCaves are ignored.
	/// </summary>
	public void NumberOfThreeStarsInWorldAchievement(LevelSequence.Worlds world)
    {
		int perfectedLevels = 0;

		foreach(var worldsLevel in _localData)
		{
			if(worldsLevel.World == world && worldsLevel.LevelStars == LevelStars.ThreeStars)
			{
				perfectedLevels++;
			}
		}

		if(world == LevelSequence.Worlds.Temple)
		{
			if(perfectedLevels == 5)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid1, null);
			}
			else if(perfectedLevels == 10)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid2, null);
			}
			else if(perfectedLevels == 15)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid3, null);
			}
		}
		else if(world == LevelSequence.Worlds.RockyCaves)
		{
			if(perfectedLevels == 5)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine1, null);
			}
			else if(perfectedLevels == 10)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine2, null);
			}
			else if(perfectedLevels == 15)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine3, null);
			}
		}
    }

    private int NumberOfThreeStarsInCave()
    {
        return 0;
    }

    private void OnInitLoadSuccess(string jsonData)
    {
        // Runs the normal merge-and-save path, which also clears IsProcessing, before signalling
        // completion.
        OnGoogleHandlerLoadSuccess(jsonData);

		if(_onDone != null)
		{
			_onDone();
		}
    }

    private void OnInitLoadFailed(string error)
    {
        Debug.Log(string.Format("Worlds data failed to load: {0}", error));

        // Only a missing slot is handled here. The cloud is treated as empty, so the merge copies
        // every local entry and the write creates the slot. Other errors skip merging and leave
        // the cloud list as it was.
        if (error.Contains(GoogleGameServicesDataHandler.SLOT_NOT_FOUND))
        {
            _cloudData = new List<WorldLevelData>();
            ReconcileData();
            SaveToCloud();
        }

		// Completion is signalled even on failure, so startup does not wait on the cloud.
		if(_onDone != null)
		{
			_onDone();
		}
    }

	private void OnGoogleHandlerLoadSuccess(string jsonData)
    {
		var worldsLevelReader = new JsonReader(jsonData);
		var loadedWorldsLevelData = worldsLevelReader.Deserialize<WorldLevelData[]>();

		// The cloud list is replaced wholesale; the merge result is then written to both the file
		// and the slot so the two stores match.
		_cloudData = new List<WorldLevelData>(loadedWorldsLevelData);

		ReconcileData();

        SaveToLocal();
        SaveToCloud();
		
        IsProcessing = false;
    }

    private void OnGoogleHandlerLoadFailed(string error)
    {
        Debug.LogError(string.Format("An Error has occured when getting Worlds data from the Cloud: {0}", error));

        // The cloud copy is discarded without merging, local data stays as it is, and clearing the
        // flag lets later requests run.
        _cloudData = new List<WorldLevelData>();

        IsProcessing = false;
    }
}
