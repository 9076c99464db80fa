/*
 * Keeps the player's leaderboard score in a local encrypted file and in a Parse "Leaderboard"
 * class. It also fetches two lists from the cloud: the scores in the player's division and the top
 * players. A division is picked from the score by fixed 5000-point bands, and its bounds are
 * passed to ParseDataHandler. Results arrive in the OnLoad callbacks, which page through rows 1000
 * at a time until the signed-in player's entry is found, then merge the cloud and local scores and
 * save locally. One IsProcessing flag is set by every cloud load and save. Timestamps limit each
 * list to one download per REFRESH_RATE seconds and are reset to MinValue on failure so the next
 * request retries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using System.Security.Cryptography;

public class LeaderboardDataManager
{
    /// <summary>
    /// Lower bounds of the division bands, each 5000 below the one above it. GetDivision treats
    /// each bound as inclusive, and GetDivisionLimits uses the next higher constant as a band's
    /// upper limit, so changing one constant moves two bands.
    /// </summary>
    private const int LEADERBOARD_DIVISION_GOLD_1_LIMIT = 75000;
    private const int LEADERBOARD_DIVISION_GOLD_2_LIMIT = 70000;
    private const int LEADERBOARD_DIVISION_GOLD_3_LIMIT = 65000;
    private const int LEADERBOARD_DIVISION_SILVER_1_LIMIT = 60000;
    private const int LEADERBOARD_DIVISION_SILVER_2_LIMIT = 55000;
    private const int LEADERBOARD_DIVISION_SILVER_3_LIMIT = 50000;
    private const int LEADERBOARD_DIVISION_BRONZE_1_LIMIT = 45000;
    private const int LEADERBOARD_DIVISION_BRONZE_2_LIMIT = 40000;
    private const int LEADERBOARD_DIVISION_BRONZE_3_LIMIT = 35000;
    private const int LEADERBOARD_DIVISION_IRON_1_LIMIT = 30000;
    private const int LEADERBOARD_DIVISION_IRON_2_LIMIT = 25000;
    private const int LEADERBOARD_DIVISION_IRON_3_LIMIT = 20000;
    private const int LEADERBOARD_DIVISION_STONE_1_LIMIT = 15000;
    private const int LEADERBOARD_DIVISION_STONE_2_LIMIT = 10000;
    private const int LEADERBOARD_DIVISION_STONE_3_LIMIT = 5000;
    /// <summary>
    /// -1 is the lowest accepted score: GetDivision returns None for anything lower, and the
    /// fallback search in OnLoadScoresSuccess queries with this value so it lands in the Unranked
    /// band.
    /// </summary>
    private const int LEADERBOARD_DIVISION_UNRANKED_LIMIT = -1;

    private const string LEADERBOARD_FILE_NAME = "LEADERBOARDDATA.settings";
    /// <summary>
    /// Compared against the two timestamp fields in GetCurrentPlayerDivisionList and
    /// GetTopPlayersList; each list has its own timestamp.
    /// </summary>
    private const int REFRESH_RATE = 300;        //  5 Minutes

    public bool IsProcessing { get; private set; }
    public List<Leaderboard> LeaderboardPlayerList { get { return _leaderboardPlayerRank; } }
    public List<Leaderboard> LeaderboardTopPlayersList { get { return _leaderboardTopPlayers; } }
    /// <summary>
    /// _playerRank is zero-based and stays -1 until a player is found, so this reads 0 before the
    /// first successful division load.
    /// </summary>
    public int PlayerRank { get { return _playerRank + 1; } }
    public int CurrentPlayerHighscore { get { return _localData.Score; } }
    public string PlayerUsername { get { return _localData.Username; } }
    
    /// <summary>
    /// Ordered from the highest band to the lowest. GetDivision returns None only for scores below
    /// -1, and None has no limits and no display name.
    /// </summary>
    public enum LeaderboardDivisions
    {
        Gold1,
        Gold2,
        Gold3,
        Silver1,
        Silver2,
        Silver3,
        Bronze1,
        Bronze2,
        Bronze3,
        Iron1,
        Iron2,
        Iron3,
        Stone1,
        Stone2,
        Stone3,
        Unranked,
        None
    }

    private ParseDataHandler _parseHandler;
    /// <summary>
    /// Offset of the current page in the division query. It advances by 1000 per page and is added
    /// to the found index to give the rank.
    /// </summary>
    private int _skipValue;
    /// <summary>
    /// Score whose division is being paged, kept so that each later page queries the same bounds.
    /// </summary>
    private int _score;
    private int _playerRank = -1;
    private List<Leaderboard> _leaderboardPlayerRank;
    private List<Leaderboard> _leaderboardTopPlayers;
    private LocalDataHandler _localHandler;
    private LeaderboardData _cloudData;
    private LeaderboardData _localData;
    /// <summary>
    /// Set once the fallback search in the Unranked band has started, so a second miss ends in
    /// failure instead of repeating the search.
    /// </summary>
    private bool _checkLeaderboardReset;
    /// <summary>
    /// DateTime.MinValue means never downloaded or last attempt failed; either way the next
    /// elapsed-time check exceeds REFRESH_RATE and a download starts.
    /// </summary>
    private DateTime _timeFromLastDownloadPlayerDivision;
    private DateTime _timeFromLastDownloadTopPlayers;
    /// <summary>
    /// The Parse callbacks carry no caller context, so the caller's callbacks are stored here. They
    /// are reused for every page and for the fallback query of one load, and a new load overwrites
    /// them.
    /// </summary>
    private Action _onLoadScoresSuccess;
    private Action _onLoadScoresFailed;
    private Action _onLoadTopPlayersSuccess;
    private Action _onLoadTopPlayersFailed;

    public LeaderboardDataManager()
    {
        // Registration lets Parse create query results as Leaderboard instances; it runs before
        // either handler is built.
        ParseObject.RegisterSubclass<Leaderboard>();

        _localHandler = new LocalDataHandler(LEADERBOARD_FILE_NAME);
        _parseHandler = new ParseDataHandler();
        _leaderboardPlayerRank = new List<Leaderboard>();
        _leaderboardTopPlayers = new List<Leaderboard>();
        _timeFromLastDownloadTopPlayers = DateTime.MinValue;
        _timeFromLastDownloadPlayerDivision = DateTime.MinValue;
        _cloudData = new LeaderboardData();
        _localData = new LeaderboardData();
    }

    [ParseClassName("Leaderboard")]
    public class Leaderboard : ParseObject
    {
        public Leaderboard() { }
        
        [ParseFieldName("Username")]
        public string Username
        {
            get { return GetProperty<string>("Username"); }
            set { SetProperty<string>(value, "Username"); }
        }

        [ParseFieldName("Score")]
        public int Score
        {
            get { return GetProperty<int>("Score"); }
            set { SetProperty<int>(value, "Score"); }
        }
    }

    [Serializable]
    public class LeaderboardData
    {
        public string Username { get; set; }

        public int Score { get; set; }

        public LeaderboardData() : this(string.Empty, 0) { }

        public LeaderboardData(string username) : this(username, 0) { }

        public LeaderboardData(string username, int score)
        {
            Username = username;
            Score = score;
        }
    }

    /// <summary>
    /// Score range of one division, filled by GetDivisionLimits; both limits stay 0 for None.
    /// </summary>
    public class DivisionLimits
    {
        public int UpperLimit { get; set; }
        public int LowerLimit { get; set; }

        public DivisionLimits() { }
    }

    /// <summary>
    /// LocalOnly reads the file and stops, CloudOnly skips the file, and any other type reads the
    /// file before starting the cloud division load. The cloud part finishes asynchronously through
    /// the stored callbacks.
    /// </summary>
    public void Load(DataProcessType loadType, int score, Action onSuccess, Action onFailed)
    {
        if(loadType != DataProcessType.CloudOnly)
        {
            LoadFromLocal();

            if (loadType == DataProcessType.LocalOnly)
                return;
        }
        
        LoadFromCloud(score, onSuccess, onFailed);
    }

    /// <summary>
    /// Starts a fresh division load: clears the fallback flag and begins at offset 0.
    /// </summary>
    private void LoadFromCloud(int score, Action onSuccess, Action onFailed)
    {
        if (IsProcessing)
        {
            Debug.LogError("LeaderboardDataManager is still processing!");
            // GetCurrentPlayerDivisionList set this timestamp just before calling; clearing it
            // lets the caller retry at once instead of waiting REFRESH_RATE. Neither callback is
            // invoked on this path.
            _timeFromLastDownloadPlayerDivision = DateTime.MinValue;
            return;
        }

        IsProcessing = true;
        _checkLeaderboardReset = false;
        LoadFromCloud(score, 0, onSuccess, onFailed);
    }

    /// <summary>
    /// Top players load. It shares IsProcessing with the division load and with saves, so it is
    /// refused while either one is running.
    /// </summary>
    private void LoadFromCloud(Action onSuccess, Action onFailed)
    {
        if (IsProcessing)
        {
            Debug.LogError("LeaderboardDataManager is still processing!");
            _timeFromLastDownloadTopPlayers = DateTime.MinValue;
            return;
        }

        IsProcessing = true;
        _onLoadTopPlayersSuccess = onSuccess;
        _onLoadTopPlayersFailed = onFailed;
        _parseHandler.LoadHighscores(OnLoadTopPlayersSuccess, OnLoadTopPlayersFailed);
    }

    private void LoadFromCloud(int score, int skipValue, Action onSuccess, Action onFailed)
    {
        // Offset 0 marks the start of a search, so earlier pages are dropped and the rank offset
        // restarts; later pages append to the same list.
        if (skipValue == 0)
        {
            ResetList(_leaderboardPlayerRank);
            _skipValue = 0;
        }
        _score = score;
        // Example: score 52000 gives Silver3, so the query asks for scores between 50000 and
        // 55000, starting at skipValue.
        DivisionLimits limits = GetDivisionLimits(GetDivision(score));
        _onLoadScoresSuccess = onSuccess;
        _onLoadScoresFailed = onFailed;
        _parseHandler.LoadHighscores(limits.LowerLimit, limits.UpperLimit, skipValue, OnLoadScoresSuccess, OnLoadScoresFailed);
    }

    private void LoadFromLocal()
    {
        LeaderboardData localData = _localHandler.LoadFile<LeaderboardData>();

        // A missing or empty file makes LoadFile return null, which becomes an empty username with
        // score 0.
        if (localData == null)
            _localData = new LeaderboardData();
        else
            _localData = localData;
    }

    private void SaveToCloud(string playerLeaderboardFieldID, int highscore)
    {
        // OnSaveScoreSuccess or OnSaveScoreFailed clears this flag.
        IsProcessing = true;
        _parseHandler.SaveHighscore(playerLeaderboardFieldID, highscore, OnSaveScoreSuccess, OnSaveScoreFailed);
    }

    private void SaveToLocal()
    {
        _localHandler.SaveFile<LeaderboardData>(_localData);
    }

    /// <summary>
    /// The highscore argument goes only to the cloud; the local file receives _localData as set
    /// through SetHighscore and SetUsername. The local write happens at once and does not wait for
    /// the cloud save.
    /// </summary>
    public void Save(DataProcessType saveType, string playerLeaderboardFieldID, int highscore)
    {
        if (IsProcessing)
        {
            Debug.LogError("LeaderboardDataManager is still processing!");
            return;
        }

        if (saveType != DataProcessType.LocalOnly)
        {
            SaveToCloud(playerLeaderboardFieldID, highscore);
            
        }
        SaveToLocal();
    }

    /// <summary>
    /// Only LocalOnly has an effect; any other type does nothing.
    /// </summary>
    public void Delete(DataProcessType deleteType)
    {
        if (deleteType == DataProcessType.LocalOnly)
        {
            DeleteLocalFile();
        }
    }

    private void DeleteLocalFile()
    {
        _localHandler.DeleteFile();
    }

    /// <summary>
    /// Runs after a successful division load, before SaveToLocal. A cloud score of -1 overrides the
    /// local one; otherwise the higher score is copied to the other side. Example: cloud 42000 and
    /// local 40000 leave both at 42000, and equal scores change nothing.
    /// </summary>
    private void ReconcileData()
    {
        Debug.Log("Cloud Leaderboard Highscore: " + _cloudData.Score);
        Debug.Log("Local Leaderboard Highscore: " + _localData.Score);
        if (_cloudData.Score == -1)
        {
            _localData.Score = -1;
        }
        //  Cloud data is bigger
        else if(_cloudData.Score > _localData.Score)
        {
            _localData.Score = _cloudData.Score;
        }
        //  Local data is bigger
        else if (_localData.Score > _cloudData.Score)
        {
            _cloudData.Score = _localData.Score;
        }
    }

    public void SetHighscore(int score)
    {
        _localData.Score = score;
    }

    public void SetUsername(string username)
    {
        _localData.Username = username;
    }

    /// <summary>
    /// Marks the division list as just downloaded, so GetCurrentPlayerDivisionList serves cached
    /// data for the next REFRESH_RATE seconds.
    /// </summary>
    public void SetPlayerDateTime()
    {
        _timeFromLastDownloadPlayerDivision = DateTime.Now;
    }

    private void ResetList(List<Leaderboard> list)
    {
        list.Clear();
    }

    /// <summary>
    /// Example: if the last download was 120 seconds ago, onSuccess runs at once against the cached
    /// LeaderboardPlayerList; after 301 seconds a cloud-only Load starts. The timestamp is updated
    /// before the request, and the failure paths set it back to MinValue.
    /// </summary>
    public void GetCurrentPlayerDivisionList(int highscore, Action onSuccess, Action onFailed)
    {
        double dateDiff = DateTime.Now.Subtract(_timeFromLastDownloadPlayerDivision).TotalSeconds;
        Debug.Log("Date Diff: " + dateDiff);

        if (dateDiff > REFRESH_RATE)
        {
            _timeFromLastDownloadPlayerDivision = DateTime.Now;
            Load(DataProcessType.CloudOnly, highscore, onSuccess, onFailed);
        }
        else if (onSuccess != null)
            onSuccess.Invoke();
    }
    
    /// <summary>
    /// Same throttle as the division list but with its own timestamp; the cached
    /// LeaderboardTopPlayersList is served while it is fresh.
    /// </summary>
    public void GetTopPlayersList(Action onSuccess, Action onFailed)
    {
        double dateDiff = DateTime.Now.Subtract(_timeFromLastDownloadTopPlayers).TotalSeconds;

        if (dateDiff > REFRESH_RATE)
        {
            _timeFromLastDownloadTopPlayers = DateTime.Now;
            LoadFromCloud(onSuccess, onFailed);
        }
        else if (onSuccess != null)
            onSuccess.Invoke();
    }

    /// <summary>
    /// Lower bounds are inclusive and upper bounds exclusive: -1 through 4999 is Unranked, 5000 is
    /// Stone3, 74999 is Gold2, and 75000 or more falls through to Gold1.
    /// </summary>
    public LeaderboardDivisions GetDivision(int score)
    {
        if(score < LEADERBOARD_DIVISION_UNRANKED_LIMIT)
        {
            Debug.LogError(string.Format("Score cannot be below {0}. Score: {1}", LEADERBOARD_DIVISION_UNRANKED_LIMIT, score));
            return LeaderboardDivisions.None;
        }

        if (score >= LEADERBOARD_DIVISION_UNRANKED_LIMIT && score < LEADERBOARD_DIVISION_STONE_3_LIMIT)
            return LeaderboardDivisions.Unranked;

        if (score >= LEADERBOARD_DIVISION_STONE_3_LIMIT && score < LEADERBOARD_DIVISION_STONE_2_LIMIT)
            return LeaderboardDivisions.Stone3;

        if (score >= LEADERBOARD_DIVISION_STONE_2_LIMIT && score < LEADERBOARD_DIVISION_STONE_1_LIMIT)
            return LeaderboardDivisions.Stone2;

        if (score >= LEADERBOARD_DIVISION_STONE_1_LIMIT && score < LEADERBOARD_DIVISION_IRON_3_LIMIT)
            return LeaderboardDivisions.Stone1;

        if (score >= LEADERBOARD_DIVISION_IRON_3_LIMIT && score < LEADERBOARD_DIVISION_IRON_2_LIMIT)
            return LeaderboardDivisions.Iron3;

        if (score >= LEADERBOARD_DIVISION_IRON_2_LIMIT && score < LEADERBOARD_DIVISION_IRON_1_LIMIT)
            return LeaderboardDivisions.Iron2;

        if (score >= LEADERBOARD_DIVISION_IRON_1_LIMIT && score < LEADERBOARD_DIVISION_BRONZE_3_LIMIT)
            return LeaderboardDivisions.Iron1;

        if (score >= LEADERBOARD_DIVISION_BRONZE_3_LIMIT && score < LEADERBOARD_DIVISION_BRONZE_2_LIMIT)
            return LeaderboardDivisions.Bronze3;

        if (score >= LEADERBOARD_DIVISION_BRONZE_2_LIMIT && score < LEADERBOARD_DIVISION_BRONZE_1_LIMIT)
            return LeaderboardDivisions.Bronze2;

        if (score >= LEADERBOARD_DIVISION_BRONZE_1_LIMIT && score < LEADERBOARD_DIVISION_SILVER_3_LIMIT)
            return LeaderboardDivisions.Bronze1;

        if (score >= LEADERBOARD_DIVISION_SILVER_3_LIMIT && score < LEADERBOARD_DIVISION_SILVER_2_LIMIT)
            return LeaderboardDivisions.Silver3;

        if (score >= LEADERBOARD_DIVISION_SILVER_2_LIMIT && score < LEADERBOARD_DIVISION_SILVER_1_LIMIT)
            return LeaderboardDivisions.Silver2;

        if (score >= LEADERBOARD_DIVISION_SILVER_1_LIMIT && score < LEADERBOARD_DIVISION_GOLD_3_LIMIT)
            return LeaderboardDivisions.Silver1;

        if (score >= LEADERBOARD_DIVISION_GOLD_3_LIMIT && score < LEADERBOARD_DIVISION_GOLD_2_LIMIT)
            return LeaderboardDivisions.Gold3;

        if (score >= LEADERBOARD_DIVISION_GOLD_2_LIMIT && score < LEADERBOARD_DIVISION_GOLD_1_LIMIT)
            return LeaderboardDivisions.Gold2;

        Debug.Log("Gold");
        return LeaderboardDivisions.Gold1;
    }

    /// <summary>
    /// Each upper limit is the next band's lower bound, matching the exclusive upper edge in
    /// GetDivision; Gold1 is open-ended with int.MaxValue. None and any unlisted value return 0 and
    /// 0.
    /// </summary>
    public DivisionLimits GetDivisionLimits(LeaderboardDivisions division)
    {
        DivisionLimits limits = new DivisionLimits();
        switch (division)
        {
            case LeaderboardDivisions.Gold1:
                limits.UpperLimit = int.MaxValue;
                limits.LowerLimit = LEADERBOARD_DIVISION_GOLD_1_LIMIT;
                break;
            case LeaderboardDivisions.Gold2:
                limits.UpperLimit = LEADERBOARD_DIVISION_GOLD_1_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_GOLD_2_LIMIT;
                break;
            case LeaderboardDivisions.Gold3:
                limits.UpperLimit = LEADERBOARD_DIVISION_GOLD_2_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_GOLD_3_LIMIT;
                break;
            case LeaderboardDivisions.Silver1:
                limits.UpperLimit = LEADERBOARD_DIVISION_GOLD_3_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_SILVER_1_LIMIT;
                break;
            case LeaderboardDivisions.Silver2:
                limits.UpperLimit = LEADERBOARD_DIVISION_SILVER_1_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_SILVER_2_LIMIT;
                break;
            case LeaderboardDivisions.Silver3:
                limits.UpperLimit = LEADERBOARD_DIVISION_SILVER_2_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_SILVER_3_LIMIT;
                break;
            case LeaderboardDivisions.Bronze1:
                limits.UpperLimit = LEADERBOARD_DIVISION_SILVER_3_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_BRONZE_1_LIMIT;
                break;
            case LeaderboardDivisions.Bronze2:
                limits.UpperLimit = LEADERBOARD_DIVISION_BRONZE_1_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_BRONZE_2_LIMIT;
                break;
            case LeaderboardDivisions.Bronze3:
                limits.UpperLimit = LEADERBOARD_DIVISION_BRONZE_2_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_BRONZE_3_LIMIT;
                break;
            case LeaderboardDivisions.Iron1:
                limits.UpperLimit = LEADERBOARD_DIVISION_BRONZE_3_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_IRON_1_LIMIT;
                break;
            case LeaderboardDivisions.Iron2:
                limits.UpperLimit = LEADERBOARD_DIVISION_IRON_1_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_IRON_2_LIMIT;
                break;
            case LeaderboardDivisions.Iron3:
                limits.UpperLimit = LEADERBOARD_DIVISION_IRON_2_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_IRON_3_LIMIT;
                break;
            case LeaderboardDivisions.Stone1:
                limits.UpperLimit = LEADERBOARD_DIVISION_IRON_3_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_STONE_1_LIMIT;
                break;
            case LeaderboardDivisions.Stone2:
                limits.UpperLimit = LEADERBOARD_DIVISION_STONE_1_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_STONE_2_LIMIT;
                break;
            case LeaderboardDivisions.Stone3:
                limits.UpperLimit = LEADERBOARD_DIVISION_STONE_2_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_STONE_3_LIMIT;
                break;
            case LeaderboardDivisions.Unranked:
                limits.UpperLimit = LEADERBOARD_DIVISION_STONE_3_LIMIT;
                limits.LowerLimit = LEADERBOARD_DIVISION_UNRANKED_LIMIT;
                break;
            case LeaderboardDivisions.None:
                Debug.LogError("Division cannot be none!!");
                break;
            default:
                break;
        }
        return limits;
    }

    /// <summary>
    /// None and any unlisted value return an empty string.
    /// </summary>
    public string ConvertDivisionToString(LeaderboardDivisions division)
    {
        switch (division)
        {
            case LeaderboardDivisions.Gold1:
                return "Gold  I";
            case LeaderboardDivisions.Gold2:
                return "Gold  II";
            case LeaderboardDivisions.Gold3:
                return "Gold  III";
            case LeaderboardDivisions.Silver1:
                return "Silver  I";
            case LeaderboardDivisions.Silver2:
                return "Silver  II";
            case LeaderboardDivisions.Silver3:
                return "Silver  III";
            case LeaderboardDivisions.Bronze1:
                return "Bronze  I";
            case LeaderboardDivisions.Bronze2:
                return "Bronze  II";
            case LeaderboardDivisions.Bronze3:
                return "Bronze  III";
            case LeaderboardDivisions.Iron1:
                return "Iron  I";
            case LeaderboardDivisions.Iron2:
                return "Iron  II";
            case LeaderboardDivisions.Iron3:
                return "Iron  III";
            case LeaderboardDivisions.Stone1:
                return "Stone  I";
            case LeaderboardDivisions.Stone2:
                return "Stone  II";
            case LeaderboardDivisions.Stone3:
                return "Stone  III";
            case LeaderboardDivisions.Unranked:
                return "Unranked";
            case LeaderboardDivisions.None:
                Debug.LogError("Leaderboard Division cannot be None!!");
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Handles one page of the division query. A full page of 1000 without the player requests the
    /// next page. An empty page, or a shorter page without the player, starts a single fallback
    /// search in the Unranked band with score -1. A miss after the fallback fails the load.
    /// </summary>
    private void OnLoadScoresSuccess(IEnumerable<Leaderboard> leaderboard)
    {
        // Copies the results so they can be counted and searched more than once.
        List<Leaderboard> tempList = new List<Leaderboard>(leaderboard);

        Debug.Log("Count: " + tempList.Count);
        if(tempList.Count == 0)
        {
            if (!_checkLeaderboardReset)
            {
                Debug.Log("Player was not found. Checking if leaderboard was reset.");
                _checkLeaderboardReset = true;
                LoadFromCloud(-1, 0, _onLoadScoresSuccess, _onLoadScoresFailed);
            }
            else
            {
                _timeFromLastDownloadPlayerDivision = DateTime.MinValue;
                IsProcessing = false;
                if (_onLoadScoresFailed != null)
                    _onLoadScoresFailed.Invoke();
            }
            
            return;
        }

        // Pages are appended, so LeaderboardPlayerList holds every page read so far in this
        // search.
        _leaderboardPlayerRank.AddRange(tempList);

        //  Search for Username
        Debug.Log("Searching for current Player");
        // The stored Username field is matched against the player ID from the sign-in manager.
        Leaderboard currentPlayer = tempList.Find(field => field.Username == SignInManager.Instance.GoogleGameService.PlayerID);

        if (currentPlayer == null)
        {
            // Advanced before the count check. A full page means more rows may exist, and a
            // shorter page is the end of the band.
            _skipValue += 1000;
            if (tempList.Count == 1000)
            {
                Debug.Log("Loading the next 1000 elements.");
                LoadFromCloud(_score, _skipValue, _onLoadScoresSuccess, _onLoadScoresFailed);
            }
            else
            {
                if (!_checkLeaderboardReset)
                {
                    Debug.Log("Player was not found. Checking if leaderboard was reset.");
                    _checkLeaderboardReset = true;
                    LoadFromCloud(-1, 0, _onLoadScoresSuccess, _onLoadScoresFailed);
                }
                else
                {
                    Debug.Log("Player was not found!");
                    _timeFromLastDownloadPlayerDivision = DateTime.MinValue;
                    IsProcessing = false;
                    if (_onLoadScoresFailed != null)
                        _onLoadScoresFailed.Invoke();
                }
            }
        }
        else
        {
            Debug.Log("Player found!");
            _cloudData = new LeaderboardData(currentPlayer.Username, currentPlayer.Score);
            // Rank is the index on this page plus the rows skipped before it: index 4 on the
            // second page gives 1004, which PlayerRank shows as 1005.
            _playerRank = tempList.IndexOf(currentPlayer) + _skipValue;
            _skipValue = 0;

            Debug.Log("Rank: " + _playerRank + " Username: " + currentPlayer.Username + " Score: " + currentPlayer.Score);

            // Merging before saving makes the file hold the reconciled score. IsProcessing is
            // cleared before onSuccess so the callback can start another request.
            ReconcileData();
            SaveToLocal();
            IsProcessing = false;
            if (_onLoadScoresSuccess != null)
                _onLoadScoresSuccess.Invoke();
            Debug.Log("Loading Leaderboard Scores Success");
        }
    }

    private void OnLoadScoresFailed(ParseHelpers.ParseError parseError, string message)
    {
        // Clearing the timestamp lets the next GetCurrentPlayerDivisionList retry at once.
        _timeFromLastDownloadPlayerDivision = DateTime.MinValue;
        IsProcessing = false;
        if (_onLoadScoresFailed != null)
            _onLoadScoresFailed.Invoke();
        Debug.LogError(string.Format("Loading current player division scores failed, Parse Error: {0}. Message: {1}.", parseError.ToString(), message));
    }

    private void OnLoadTopPlayersSuccess(IEnumerable<Leaderboard> leaderboard)
    {
        // Replaces the list rather than clearing it, so a reference taken earlier from
        // LeaderboardTopPlayersList keeps the old results.
        _leaderboardTopPlayers = new List<Leaderboard>(leaderboard);

        IsProcessing = false;
        if (_onLoadTopPlayersSuccess != null)
            _onLoadTopPlayersSuccess.Invoke();
        Debug.Log("Loading Leaderboard Top Players Success");
    }

    private void OnLoadTopPlayersFailed(ParseHelpers.ParseError parseError, string message)
    {
        // Clears the top players timestamp, the same way as the division failure path, so the next
        // request retries at once.
        _timeFromLastDownloadTopPlayers = DateTime.MinValue;
        IsProcessing = false;
        if (_onLoadTopPlayersFailed != null)
            _onLoadTopPlayersFailed.Invoke();
        Debug.LogError(string.Format("Top Players scores failed to load, Parse Error: {0}. Message: {1}.", parseError.ToString(), message));
    }

    /// <summary>
    /// Save callbacks only clear the busy flag; saves take no caller callbacks.
    /// </summary>
    private void OnSaveScoreSuccess()
    {
        Debug.Log("Saving Leaderboard Score Success");
        IsProcessing = false;
    }

    private void OnSaveScoreFailed(ParseHelpers.ParseError parseError, string message)
    {
        Debug.LogError(string.Format("Parse Error: {0}. Message: {1}.", parseError.ToString(), message));
        IsProcessing = false;
    }
}
