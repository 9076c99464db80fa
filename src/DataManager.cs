/*
 * A lazily created singleton that owns every data store and coordinates their startup and saving.
 * Init loads the settings and the local leaderboard at once, then starts the inventory, worlds and
 * player data loads. Achievements start only once player data is done. A countdown of these four
 * asynchronous loads fires the caller's callback after the last one finishes. SaveAll picks local
 * or cloud targets for each store from the Google and Parse sign-in state, while SaveAllLocal
 * writes everything to disk only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;

public class DataManager
{
    #region FIELDS
    private static DataManager _instance;

    // EVENT HANDLERS
    private Action _onInitDone;

    // VARIABLES
    private int _pendingInits;
    private bool _isInitialized;
    #endregion

    #region PROPERTIES
    public static DataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataManager();
            }

            return _instance;
        }
    }

    public GameSettings GameSettings { get; private set; }

    public InventoryDataManager Inventory { get; private set; }

    public WorldsDataManager Worlds { get; private set; }

    public PlayerDataManager PlayerData { get; private set; }

    public AchievementsManager Achievements { get; private set; }

    public LeaderboardDataManager Leaderboard { get; private set; }

    public ScarabTransactionsDataManager ScarabTransactions { get; private set; }
    #endregion

    #region CONSTRUCTOR
    private DataManager()
    {
        GameSettings = new GameSettings();
        Inventory = new InventoryDataManager();
        Worlds = new WorldsDataManager();
        PlayerData = new PlayerDataManager();
        Achievements = new AchievementsManager();
        Leaderboard = new LeaderboardDataManager();
        ScarabTransactions = new ScarabTransactionsDataManager();
    }
    #endregion

    #region INITIALIZE METHODS
    public void Init(Action onDone)
    {
        // Keep what was changed since the last Init before loading again
        if (_isInitialized)
            SaveAllLocal();

        _onInitDone = onDone;
        // One count each for Inventory, Worlds, PlayerData and Achievements. Each completion calls
        // OnManagerInitDone once, taking the count from 4 down to 0.
        _pendingInits = 4;

        GameSettings.Load();
        Leaderboard.Load(DataProcessType.LocalOnly, 0, null, null);

        Inventory.Init(OnManagerInitDone);
        Worlds.Init(OnManagerInitDone);
        PlayerData.Init(OnPlayerDataInitDone);
    }
    #endregion

    #region SAVE METHODS
    public void SaveAll()
    {
        DataProcessType googleSaveType = SignInManager.Instance.GoogleGameService.IsSignedIn ? DataProcessType.Both : DataProcessType.LocalOnly;
        DataProcessType parseSaveType = SignInManager.Instance.Parse.IsSignedIn ? DataProcessType.Both : DataProcessType.LocalOnly;
        // Without a leaderboard field ID, the leaderboard is saved locally only, even when signed
        // in to Parse.
        DataProcessType leaderboardSaveType = String.IsNullOrEmpty(PlayerData.LeaderboardFieldID) ? DataProcessType.LocalOnly : parseSaveType;

        GameSettings.Save();
        Inventory.Save(googleSaveType);
        ScarabTransactions.Save(parseSaveType);
        Leaderboard.Save(leaderboardSaveType, PlayerData.LeaderboardFieldID, Leaderboard.CurrentPlayerHighscore);

        // Worlds and PlayerData are written locally first and then to the cloud in a second call,
        // rather than with Both. For example, when signed in to Google but not to Parse, the
        // inventory saves with Both, the transactions and leaderboard save LocalOnly, and worlds
        // and player data go local and then to the cloud.
        Worlds.Save(DataProcessType.LocalOnly);
        PlayerData.Save(DataProcessType.LocalOnly);

        if (googleSaveType == DataProcessType.LocalOnly)
            return;

        Worlds.Save(DataProcessType.CloudOnly);
        PlayerData.Save(DataProcessType.CloudOnly);
    }

    public void SaveAllLocal()
    {
        GameSettings.Save();
        Inventory.Save(DataProcessType.LocalOnly);
        ScarabTransactions.Save(DataProcessType.LocalOnly);
        Leaderboard.Save(DataProcessType.LocalOnly, PlayerData.LeaderboardFieldID, Leaderboard.CurrentPlayerHighscore);
        Worlds.Save(DataProcessType.LocalOnly);
        PlayerData.Save(DataProcessType.LocalOnly);
    }
    #endregion

    #region CONNECTION METHODS
    public void CheckConnection(Action onAvailable, Action onUnavailable)
    {
        GameManager.Instance.CoroutineProvider(DoCheckConnection(onAvailable, onUnavailable));
    }

    private IEnumerator DoCheckConnection(Action onAvailable, Action onUnavailable)
    {
        // A one-row leaderboard query serves as the reachability probe; its results are not used.
        Task<IEnumerable<LeaderboardDataManager.Leaderboard>> ping = new ParseQuery<LeaderboardDataManager.Leaderboard>().Limit(1).FindAsync();

        // Polls once per frame until the task finishes, so the check never blocks the frame loop.
        while (!ping.IsCompleted)
            yield return null;

        if (ping.IsFaulted || ping.IsCanceled)
        {
            if (onUnavailable != null)
                onUnavailable();
        }
        else if (onAvailable != null)
        {
            onAvailable();
        }
    }
    #endregion

    #region EVENT HANDLERS
    private void OnPlayerDataInitDone()
    {
        // Achievements look up the claimed achievements in the Player data
        Achievements.Init(OnManagerInitDone);

        // This call counts PlayerData itself; Achievements reports separately through its own call
        // to OnManagerInitDone.
        OnManagerInitDone();
    }

    private void OnManagerInitDone()
    {
        _pendingInits--;
        // Every completion before the last returns here. A later Init resets both the count and
        // the callback.
        if (_pendingInits != 0)
            return;

        _isInitialized = true;

        if (_onInitDone != null)
            _onInitDone();
    }
    #endregion
}
