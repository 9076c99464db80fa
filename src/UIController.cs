/*
 * Spawns each game screen on demand from an assigned prefab and attaches it under this object.
 * Every Show method instantiates its prefab and may configure the handler component on it. It then
 * parents the screen here, sets its scale to _uiSize and moves it to this object's position. Only
 * the loading screen and the activity indicator guard against duplicates; every other screen gets
 * a new instance on each call. Awake caches the powerup bar and scarab controller found in the
 * scene, and the refresh methods forward to them.
 */
using UnityEngine;
using System;

/// <summary>
/// This class controls the user interface for the game. It shows and hides a variety of screens and provides methods used by other classes to show UI.
/// </summary>
public class UIController : MonoBehaviour {

    /// <summary>
    /// Prefabs are assigned in the Inspector. OnEnable checks only the dialog box, settings and
    /// message prefabs; the rest are not checked here.
    /// </summary>
    public GameObject _dialogBoxPrefab;
    public GameObject _storePrefab;
    public GameObject _settingsPrefab;
    public GameObject _messagePrefab;
    public GameObject _endLevelPrefab;
    public GameObject _tutorialPrefab;
    public GameObject _tutorialChooserPrefab;
    public GameObject _leaderboardPrefab;
	public GameObject _loadingScreenPrefab;
    public GameObject _achievementsPrefab;
	public GameObject _saveMeScreenPrefab;
    public GameObject _signUpScreenPrefab;
	public GameObject _activityIndicatorPrefab;

    private PowerupBarUI _powerupBarUIHandler;
    private UIScarabController _scarabController;

    /// <summary>
    /// Holds the single spawned activity indicator. ShowActivityIndicator returns early while it is
    /// non-null, and HideActivityIndicator destroys its GameObject.
    /// </summary>
    private Transform _activityIndicatorInstance;
    /// <summary>
    /// Uniform local scale applied to every spawned screen, so each appears at 85% of this
    /// controller's scale.
    /// </summary>
    private Vector3 _uiSize = new Vector3(0.85f, 0.85f, 0.85f);
	
	/// <summary>
	/// Builds a dialog from the prefab and configures its handler before parenting it. An empty
	/// cancelButtonText, which is the default, gives the single-button layout; any non-empty text
	/// shows OK and Cancel. Callbacks are added to the handler's delegates, so a null callback adds
	/// nothing and the handler skips invoking it.
	/// </summary>
	public void ShowDialog(string titleText, string bodyText, string okButtonText, string cancelButtonText = "", bool pauseGame = false, Action onOkPress = null, Action onCancelPress = null)
	{
        GameObject dialogGameObject = Instantiate(_dialogBoxPrefab) as GameObject;
		Transform dialogBox = dialogGameObject.transform;
		
		UIDialogBoxHandler dialogBoxHandler = dialogBox.GetComponent<UIDialogBoxHandler>();
		dialogBoxHandler.SetTitleText(titleText);
		dialogBoxHandler.SetBodyText(bodyText);
		dialogBoxHandler.SetButtonsText(okButtonText, cancelButtonText);
		// With pauseGame true, the handler pauses only if the game is not already paused, and it
		// undoes that pause itself when the dialog closes.
		dialogBoxHandler.SetPause(pauseGame);
        dialogBoxHandler.OkPressed += onOkPress;
        dialogBoxHandler.CancelPressed += onCancelPress;
		
		// The parent is set first so that the localScale below is relative to this controller. The
		// position then centres the dialog on the controller.
		dialogBox.parent = transform;
		dialogBox.localScale = _uiSize;
		dialogBox.position = dialogBox.parent.position;
	}

    public void ShowStore()
    {
        GameObject storePowerupUIGameObject = Instantiate(_storePrefab) as GameObject;
		Transform storePowerupUI = storePowerupUIGameObject.transform;
		
		storePowerupUI.parent = transform;
		storePowerupUI.localScale = _uiSize;
		storePowerupUI.position = storePowerupUI.parent.position;
    }

    public void ShowSettings()
    {
        GameObject settingsGameObject = Instantiate(_settingsPrefab) as GameObject;
		Transform settingsScreen = settingsGameObject.transform;
		
		settingsScreen.parent = transform;
		settingsScreen.localScale = _uiSize;
		settingsScreen.position = settingsScreen.parent.position;
    }

    public void ShowMessage(string message)
    {
        GameObject messageGameObject = Instantiate(_messagePrefab) as GameObject;
		Transform messageBox = messageGameObject.transform;
		
		UIMessageHandler messageHandler = messageBox.GetComponent<UIMessageHandler>();
		messageHandler.SetMessage(message);
		
		messageBox.parent = transform;
		messageBox.localScale = _uiSize;
		messageBox.position = messageBox.parent.position;
    }

    public void ShowEndLevel()
    {
        GameObject endLevelGameObject = Instantiate(_endLevelPrefab) as GameObject;
		Transform endLevelScreen = endLevelGameObject.transform;
		
		endLevelScreen.parent = transform;
		endLevelScreen.localScale = _uiSize;
		endLevelScreen.position = endLevelScreen.parent.position;
    }

    public void ShowTutorial(UITutorialHandler.Tutorial tutorial, bool pauseGame)
    {
        // Asks the tutorial handler whether this tutorial should be shown. If not, nothing is
        // instantiated and pauseGame has no effect.
        if (!UITutorialHandler.CheckTutorialDisplay(tutorial))
        {
            return;
        }

        GameObject tutorialGameObject = Instantiate(_tutorialPrefab) as GameObject;
        Transform tutorialPanel = tutorialGameObject.transform;

        UITutorialHandler tutorialHandler = tutorialPanel.GetComponent<UITutorialHandler>();
		tutorialHandler.ShowTutorial(tutorial, pauseGame);

		tutorialPanel.parent = transform;
		tutorialPanel.localScale = _uiSize;
		tutorialPanel.position = tutorialPanel.parent.position;
    }

    public void ShowLeaderboard()
    {
        GameObject leaderboardGameObject = Instantiate(_leaderboardPrefab) as GameObject;
        Transform leaderboardPanel = leaderboardGameObject.transform;
		
		leaderboardPanel.parent = transform;
		leaderboardPanel.localScale = _uiSize;
		leaderboardPanel.position = leaderboardPanel.parent.position;
    }
	
	/// <summary>
	/// Convenience overload that allows adverts and shows the start button.
	/// </summary>
	public void ShowLoadingScreen(LevelSequence levelSequence)
	{
		ShowLoadingScreen(true, true, levelSequence);
	}
	
	public void ShowLoadingScreen(bool allowAdverts, bool showStartButton, LevelSequence levelSequence)
	{
        // Only one loading screen may exist. If any UILoadingScreenHandler is already in the
        // scene, the call is ignored along with its arguments.
        if (FindObjectOfType<UILoadingScreenHandler>() != null)
        {
            return;
        }

		GameObject loadingScreenGameObject = Instantiate(_loadingScreenPrefab) as GameObject;
        Transform loadingScreen = loadingScreenGameObject.transform;
        UILoadingScreenHandler loadingScreenHandler = loadingScreen.GetComponent<UILoadingScreenHandler>();

        loadingScreen.parent = transform;
		loadingScreen.localScale = _uiSize;
		loadingScreen.position = loadingScreen.parent.position;

        // Initialization runs only after the screen has been parented, scaled and positioned.
        loadingScreenHandler.InitializeLoadingScreen(allowAdverts, showStartButton, levelSequence);
    }

    public void ShowAchievements()
    {
        GameObject achievementsGameObject = Instantiate(_achievementsPrefab) as GameObject;
        Transform achievementsPanel = achievementsGameObject.transform;

        achievementsPanel.parent = transform;
        achievementsPanel.localScale = _uiSize;
        achievementsPanel.position = achievementsPanel.parent.position;
    }
	
	public void ShowSaveMeDialog()
	{
		GameObject saveMeGameObject = Instantiate(_saveMeScreenPrefab) as GameObject;
        Transform saveMeScreen = saveMeGameObject.transform;
		
		saveMeScreen.parent = transform;
		saveMeScreen.localScale = _uiSize;
		saveMeScreen.position = saveMeScreen.parent.position;
	}

    public void ShowSignUp()
    {
        GameObject signUpGameObject = Instantiate(_signUpScreenPrefab) as GameObject;
        Transform signUpScreen = signUpGameObject.transform;

        signUpScreen.parent = transform;
        signUpScreen.localScale = _uiSize;
        signUpScreen.position = signUpScreen.parent.position;
    }

    public void ShowActivityIndicator()
    {
        // Repeated calls reuse the existing indicator rather than stacking several.
        if (_activityIndicatorInstance != null)
        {
            return;
        }

        GameObject activityIndicatorGameObject = Instantiate(_activityIndicatorPrefab) as GameObject;
        _activityIndicatorInstance = activityIndicatorGameObject.transform;

        _activityIndicatorInstance.parent = transform;
        _activityIndicatorInstance.localScale = _uiSize;
        _activityIndicatorInstance.position = _activityIndicatorInstance.parent.position;
    }

    public void HideActivityIndicator()
    {
        // Destroying the GameObject leaves the field referring to a destroyed object. Unity's
        // overloaded equality treats that object as null once destruction completes, so a later
        // ShowActivityIndicator can create a fresh indicator.
        if (_activityIndicatorInstance != null)
        {
            Destroy(_activityIndicatorInstance.gameObject);
        }
    }

    /// <summary>
    /// Does nothing when Awake found no PowerupBarUI, and the lookup is not retried here.
    /// </summary>
    public void RefreshPowerupBarUI()
    {
        if (_powerupBarUIHandler != null)
        {
            _powerupBarUIHandler.RefreshPowerupBar();
        }
    }

    public void UpdateScarabCount()
    {
        // Unlike the powerup bar, the scarab controller is looked up again if Awake found none or
        // if it has since been destroyed.
        if (_scarabController == null)
        {
            _scarabController = FindObjectOfType<UIScarabController>();
        }
        _scarabController.UpdateScarab();
    }

    /// <summary>
    /// Caches scene-wide UI components once. Either may be null if it is not present when this
    /// object awakes.
    /// </summary>
    protected void Awake()
    {
        _scarabController = FindObjectOfType<UIScarabController>();
        _powerupBarUIHandler = FindObjectOfType<PowerupBarUI>();
    }

    /// <summary>
    /// Logs an error for each of the three prefabs that is unassigned. It does not disable the
    /// component or stop later Show calls.
    /// </summary>
    protected void OnEnable()
    {
        if (_dialogBoxPrefab == null)
        {
            Debug.LogError("UIController: Dialog Box prefab cannot be null.");
        }

        if (_settingsPrefab == null)
        {
            Debug.LogError("UIController: Settings prefab cannot be null.");
        }

        if (_messagePrefab == null)
        {
            Debug.LogError("UIController: Message prefab cannot be null.");
        }
    }
}
