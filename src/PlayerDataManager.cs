/*
 * Keeps one player's profile in two copies and merges them: one copy comes from a local settings
 * file and the other from a Google Play Games save slot. Init or Load reads the local file first,
 * then asks the slot for its JSON. The success callback deserializes that JSON, merges the two
 * copies in ReconcileData, and writes the merged result back to both stores. The public getters
 * and setters touch only the local copy, so their changes reach the cloud only through a later
 * Save that reloads and re-merges. IsProcessing is set while a cloud load started by Load or Save
 * is pending, and it turns away further cloud loads and saves.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

public class PlayerDataManager
{
    [Serializable]
    public class PlayerData
    {
        public PlayerData()
        {
            // Starts with an empty array so a fresh profile can be read for Length and copied into
            // lists without a null check.
            ClaimedAchievements = new AchievementsManager.Achievement[] { };
        }

        public string Username { get; set; }
        public string LeaderboardFieldID { get; set; }
        public int Highscore { get; set; }
        /// <summary>
        /// Stored as an int (0 or 1 through Convert.ToInt32(bool)) rather than a bool, and as a
        /// public field rather than a property; ReconcileData keeps the larger of the two copies.
        /// </summary>
        public int ParseAccountCreated = 0;
        public AchievementsManager.Achievement[] ClaimedAchievements { get; set; }
    }

    #region FIELDS
    private const string PLAYER_FILE_NAME = "PLAYERDATA.settings";

    // EVENT HANDLERS
    private Action _onLoadSuccess;
    private Action _onLoadFailed;
    /// <summary>
    /// Used only by the Init callbacks, while _onLoadSuccess and _onLoadFailed are set by
    /// LoadFromCloud.
    /// </summary>
    private Action _onDone;

    // DATA HANDLERS
    private GoogleGameServicesDataHandler _googleHandler;
    private LocalDataHandler _localHandler;

    // VARIABLES
    private PlayerData _cloudData;
    private PlayerData _localData;

    #endregion

    #region PROPERTIES
    public bool IsProcessing { get; private set; }

    public int Highscore
    {
        get { return _localData.Highscore; }
    }

    public string Username
    {
        get { return _localData.Username; }
    }

    public string LeaderboardFieldID
    {
        get { return _localData.LeaderboardFieldID; }
    }

    public bool ParseAccountCreated
    {
        // Any nonzero stored value reads as true.
        get { return Convert.ToBoolean(_localData.ParseAccountCreated); }
    }

    public List<AchievementsManager.Achievement> ClaimedAchievementsList
    {
        // Returns a new list on each call, so changing it leaves the stored array untouched; add
        // entries through SetAchievementClaimed.
        get { return new List<AchievementsManager.Achievement>(_localData.ClaimedAchievements); }
    }
    #endregion

    #region CONSTRUCTOR
    public PlayerDataManager()
    {
        _googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.PlayerData);
        _localHandler = new LocalDataHandler(PLAYER_FILE_NAME);

        _cloudData = new PlayerData();
        _localData = new PlayerData();
    }
    #endregion

    #region INITIALIZE METHODS
    /// <summary>
    /// The local read is synchronous and the cloud read is asynchronous, and _onDone fires from
    /// whichever callback answers. IsProcessing is not set here, but the success path still clears
    /// it.
    /// </summary>
    public void Init(Action onDone)
    {
        _onDone = onDone;

        // Load from local...
        LoadFromLocal();


        // Load from the Cloud...
        _googleHandler.LoadSlot(OnInitLoadSuccess, OnInitLoadFailed);
    }
    #endregion

    #region LOAD METHODS
    /// <summary>
    /// LocalOnly only rereads the file and never invokes the callbacks. Both rereads the file and
    /// then loads the cloud copy. CloudOnly keeps the in-memory local copy, so unsaved setter
    /// changes take part in the merge.
    /// </summary>
    public void Load(DataProcessType loadType, Action onSuccess, Action onFailed)
    {
        if (loadType != DataProcessType.CloudOnly)
        {
            LoadFromLocal();
            if (loadType == DataProcessType.LocalOnly)
                return;
        }

        // Load From Cloud
        LoadFromCloud(onSuccess, onFailed);
    }

    private void LoadFromCloud(Action onSuccess, Action onFailed)
    {
        // While a cloud load is pending this returns silently, and the new callbacks are neither
        // stored nor called.
        if (IsProcessing)
            return;

        _onLoadSuccess = onSuccess;
        _onLoadFailed = onFailed;

        IsProcessing = true;
        _googleHandler.LoadSlot(OnGoogleHandlerLoadSuccess, OnGoogleHandlerLoadFailed);
    }

    private void SaveToCloud()
    {
        // Writes the cloud copy, which holds local changes only after ReconcileData has merged
        // them in.
        _googleHandler.SaveSlot(JsonWriter.Serialize(_cloudData));
    }

    private void LoadFromLocal()
    {
        var data = _localHandler.LoadFile<PlayerData>();

        // A missing or unreadable file yields a default profile; either way the in-memory local
        // copy, including any unsaved setter changes, is replaced.
        if (data == null)
        {
            _localData = new PlayerData();
            return;
        }

        _localData = data;
    }

    private void SaveToLocal()
    {
        _localHandler.SaveFile<PlayerData>(_localData);
    }
    #endregion

    #region SAVE METHODS
    /// <summary>
    /// LocalOnly writes the file. Both writes the file and then reloads from the cloud. CloudOnly
    /// only reloads from the cloud. The reload's success handler merges and then writes both
    /// stores, so the slot is never overwritten without a merge.
    /// </summary>
    public void Save(DataProcessType saveType)
    {
        if (IsProcessing)
        {
            Debug.LogError("PlayerDataManager is still processing!");
            return;
        }

        if (saveType != DataProcessType.LocalOnly)
        {
            if (saveType == DataProcessType.Both)
                SaveToLocal();
            Load(DataProcessType.CloudOnly, null, null);
            return;
        }

        SaveToLocal();
    }

    /// <summary>
    /// Only the local file is removed; CloudOnly does nothing, and the in-memory copies stay as
    /// they are.
    /// </summary>
    public void Delete(DataProcessType deleteType)
    {
        if (deleteType != DataProcessType.CloudOnly)
            DeleteLocalFile();
    }

    private void DeleteLocalFile()
    {
        _localHandler.DeleteFile();
    }

    #endregion

    #region DATA METHODS
    private void ReconcileData()
    {
        Debug.Log("Player Cloud Data Highscore: " + _cloudData.Highscore);
        Debug.Log("Player Local Data Highscore: " + _localData.Highscore);

        // LEADERBOARD FIELD ID
        if (String.IsNullOrEmpty(_cloudData.LeaderboardFieldID))
            _cloudData.LeaderboardFieldID = _localData.LeaderboardFieldID;
        else if (String.IsNullOrEmpty(_localData.LeaderboardFieldID))
            _localData.LeaderboardFieldID = _cloudData.LeaderboardFieldID;

        // HIGHSCORE
        if (_cloudData.Highscore > _localData.Highscore)
            _localData.Highscore = _cloudData.Highscore;
        else if (_localData.Highscore > _cloudData.Highscore)
            _cloudData.Highscore = _localData.Highscore;

        // PARSE ACCT
        if (Convert.ToInt32(_cloudData.ParseAccountCreated) > Convert.ToInt32(_localData.ParseAccountCreated))
            _localData.ParseAccountCreated = _cloudData.ParseAccountCreated;
        else
            _cloudData.ParseAccountCreated = _localData.ParseAccountCreated;

        var cloudPlayerClaimedAchievements = new List<AchievementsManager.Achievement>();
        var localPlayerClaimedAchievements = new List<AchievementsManager.Achievement>();

        if (_cloudData.ClaimedAchievements.Length != 0)
            cloudPlayerClaimedAchievements = new List<AchievementsManager.Achievement>(_cloudData.ClaimedAchievements);

        if (_localData.ClaimedAchievements.Length != 0)
            localPlayerClaimedAchievements = new List<AchievementsManager.Achievement>(_localData.ClaimedAchievements);

        // ADD ACHIEVEMENTS THAT WILL BE INVERSELY FOUND
        foreach (var achievement in cloudPlayerClaimedAchievements)
        {
            // Find if Achievement is not in localData
            AchievementsManager.Achievement ach = achievement;
            // List.Find returns the type's default when nothing matches, and that result is
            // compared with Achievement.None. Example: cloud [A, B] and local [B] makes local [B,
            // A].
            if (localPlayerClaimedAchievements.Find(a => a == ach) == AchievementsManager.Achievement.None)
            {
                // Add found achievement and merge to local
                Debug.Log("Adding Achievement from cloud: " + ach.ToString());
                localPlayerClaimedAchievements.Add(ach);
            }
        }

        // Walks the local list after cloud entries were appended, so those entries are found in
        // the cloud list and skipped; both copies end as the union, possibly in different orders.
        foreach (var achievement in localPlayerClaimedAchievements)
        {
            // Find if Achievement is not in cloudData
            AchievementsManager.Achievement ach = achievement;
            if (cloudPlayerClaimedAchievements.Find(a => a == ach) == AchievementsManager.Achievement.None)
            {
                // Add found achievement and merge to cloudData
                Debug.Log("Adding Achievement from local: " + ach.ToString());
                cloudPlayerClaimedAchievements.Add(ach);
            }
        }

        _cloudData.ClaimedAchievements = cloudPlayerClaimedAchievements.ToArray();
        _localData.ClaimedAchievements = localPlayerClaimedAchievements.ToArray();
    }

    public void SetHighscore(int highscore)
    {
        // Overwrites the local score unconditionally; ReconcileData later keeps whichever of the
        // two copies is larger.
        _localData.Highscore = highscore;
    }

    public void SetUsername(string username)
    {
        _localData.Username = username;
    }

    public void SetLeaderboardFieldID(string fieldID)
    {
        Debug.Log("Setting Field ID: " + fieldID);
        _localData.LeaderboardFieldID = fieldID;
    }

    public void SetParseAccountCreated(bool value)
    {
        _localData.ParseAccountCreated = Convert.ToInt32(value);
    }

    public bool IsAchievementClaimed(AchievementsManager.Achievement achievement)
    {
        // Reads through ClaimedAchievementsList, which copies the array on every call.
        if (ClaimedAchievementsList.Find(a => a == achievement) == achievement)
            return true;

        return false;
    }

    public void SetAchievementClaimed(AchievementsManager.Achievement achievement)
    {
        // Get List from Array
        var achievements = new List<AchievementsManager.Achievement>(_localData.ClaimedAchievements);

        // Check if already claimed
        if (achievements.Find(a => a == achievement) == achievement)
        {
            // Duplicates are logged and ignored, which keeps the claimed array free of repeats.
            Debug.LogWarning("Achievement already set as claimed!");
            return;
        }

        // Add new claimed achievement
        achievements.Add(achievement);

        // Set to ClaimedAchievements
        _localData.ClaimedAchievements = achievements.ToArray();
    }
    #endregion

    #region EVENT HANDLERS
    /// <summary>
    /// Runs the full merge and save of the normal load path before signalling that Init is done.
    /// </summary>
    private void OnInitLoadSuccess(string jsonData)
    {
        OnGoogleHandlerLoadSuccess(jsonData);

        if (_onDone != null)
            _onDone();
    }

    /// <summary>
    /// When the error contains the slot-not-found marker, a blank cloud copy is merged with the
    /// local copy and written to the slot. Other errors save nothing. _onDone fires in every case.
    /// </summary>
    private void OnInitLoadFailed(string error)
    {
        Debug.Log(String.Format("Player Data failed to load: {0}", error));

        // Google Play Games couldn't find anything on this Player
        // Assume that this is a new Player
        if (error.Contains(GoogleGameServicesDataHandler.SLOT_NOT_FOUND))
        {
            _cloudData = new PlayerData();
            ReconcileData();

            // Save New PlayerData to Google Play Games
            SaveToCloud();
        }

        if (_onDone != null)
            _onDone();
    }

    /// <summary>
    /// The order is deserialize, replace the cloud copy, reconcile, write both stores, clear
    /// IsProcessing, then call back, so the callback may start another Save or Load.
    /// </summary>
    private void OnGoogleHandlerLoadSuccess(string jsonData)
    {
        Debug.Log("Entered success..");
        // Deserialize from jsonData
        var jsonReader = new JsonReader(jsonData);
        var loadedCloudData = jsonReader.Deserialize<PlayerData>();

        _cloudData = loadedCloudData;

        // Reconcile _localData and _cloudData
        ReconcileData();

        // Save merged... data to Local and Cloud
        SaveToLocal();
        SaveToCloud();

        IsProcessing = false;

        if (_onLoadSuccess != null)
            _onLoadSuccess();
    }

    /// <summary>
    /// The cloud copy is reset to defaults and nothing is written. IsProcessing is cleared only
    /// after the callback, so a Save or Load started inside _onLoadFailed is rejected.
    /// </summary>
    private void OnGoogleHandlerLoadFailed(string error)
    {
        Debug.LogError(String.Format("An Error has occured when getting Player data from the Cloud: {0}", error));

        _cloudData = new PlayerData();

        if (_onLoadFailed != null)
            _onLoadFailed();

        IsProcessing = false;
    }
    #endregion
}
