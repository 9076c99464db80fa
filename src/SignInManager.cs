/*
 * A lazily created singleton that chains sign-ins. SignIn first signs in to Google's game service
 * and then, only if the player has already created a Parse account, signs in to Parse with the
 * stored username. The caller's callbacks are kept in fields for the Google handlers, so a second
 * SignIn before the first answers replaces them. Parse sign-in and sign-up run as coroutines
 * through the game manager, checking callbacks and tasks once per frame. Sign-up also creates the
 * player's leaderboard record and stores the account in player data and game settings.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

using UnityEngine;

public class SignInManager
{
    #region FIELDS
    /// <summary>
    /// Parse passwords are made by formatting the username into this string, so the player never
    /// types one and a username always maps to the same password.
    /// </summary>
    private const string PASSWORD_FORMAT = "{0}PASSWORD_SUFFIX_PLACEHOLDER";
    private const string PLAYER_EMAIL_ADDRESS = "PlayerEmailAddress";

    private static SignInManager _instance;

    // EVENT HANDLERS
    private Action _onSignInSuccess;
    private Action _onSignInFailed;
    #endregion

    #region PROPERTIES
    public static SignInManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SignInManager();
            }

            return _instance;
        }
    }

    public GoogleGameServiceSignIn GoogleGameService { get; private set; }
    public FacebookSignIn Facebook { get; private set; }
    public ParseSignIn Parse { get; private set; }
    #endregion

    #region CONSTRUCTOR
    private SignInManager()
    {
        GoogleGameService = new GoogleGameServiceSignIn();
        Facebook = new FacebookSignIn();
        Parse = new ParseSignIn();
    }
    #endregion

    #region SIGN IN METHODS
    public void SignIn(Action onSuccess, Action onFailed)
    {
        _onSignInSuccess = onSuccess;
        _onSignInFailed = onFailed;

        // The outcome continues in OnGoogleSignInSuccess or OnGoogleSignInFailed, which use the
        // callbacks stored above.
        GoogleGameService.SignIn(OnGoogleSignInSuccess, OnGoogleSignInFailed);
    }

    public void SignOut()
    {
        GoogleGameService.SignOut();
        Parse.SignOut();
    }

    public void ParseSignUp(string username, string visualUsername, string email, Action onSuccess, Action<ParseHelpers.ParseError> onFailed)
    {
        GameManager.Instance.CoroutineProvider(ParseSignUpCoroutine(username, visualUsername, email, onSuccess, onFailed));
    }

    private string GetPassword(string username)
    {
        return string.Format(PASSWORD_FORMAT, username);
    }
    #endregion

    #region COROUTINES
    private IEnumerator ParseSignInCoroutine(string username, Action onSuccess, Action onFailed)
    {
        bool isDone = false;
        bool isSignedIn = false;

        Parse.SignIn(username, GetPassword(username),
            () =>
            {
                isSignedIn = true;
                isDone = true;
            },
            (errorType, error) =>
            {
                Debug.LogError(String.Format("Parse sign in failed. {0}, {1}", errorType.ToString(), error));
                isDone = true;
            });

        // Waits a frame at a time until one of the Parse callbacks sets isDone.
        while (!isDone)
        {
            yield return null;
        }

        if (!isSignedIn)
        {
            if (onFailed != null)
                onFailed();
            yield break;
        }

        if (onSuccess != null)
            onSuccess();
    }

    private IEnumerator ParseSignUpCoroutine(string username, string visualUsername, string email, Action onSuccess, Action<ParseHelpers.ParseError> onFailed)
    {
        bool isDone = false;
        bool isSignedUp = false;
        ParseHelpers.ParseError signUpError = ParseHelpers.ParseError.UnspecifiedError;

        // Create the Parse User
        Parse.SignUp(username, GetPassword(username), email, visualUsername,
            () =>
            {
                isSignedUp = true;
                isDone = true;
            },
            (errorType, error) =>
            {
                Debug.LogError(String.Format("Parse sign up failed. {0}, {1}", errorType.ToString(), error));
                signUpError = errorType;
                isDone = true;
            });

        while (!isDone)
        {
            yield return null;
        }

        // Any failure of the sign-up call ends the coroutine here with the error type that Parse
        // reported.
        if (!isSignedUp)
        {
            if (onFailed != null)
                onFailed(signUpError);
            yield break;
        }

        // Create the Player's Leaderboard field
        var leaderboard = new LeaderboardDataManager.Leaderboard();
        leaderboard.Username = username;
        leaderboard.Score = DataManager.Instance.PlayerData.Highscore;
        // The leaderboard record carries the player's current highscore and an ACL built from the
        // new Parse user.
        leaderboard.ACL = new ParseDataHandler().GetACL(Parse.CurrentUser, true, true, true, false);

        Task saveLeaderboard = leaderboard.SaveAsync();
        while (!saveLeaderboard.IsCompleted)
        {
            yield return null;
        }

        // A failed save is reported as FaultedProcess, even though the Parse user from the step
        // above already exists.
        if (saveLeaderboard.IsFaulted || saveLeaderboard.IsCanceled)
        {
            Debug.LogError(String.Format("Parse failed to create the Leaderboard field. {0}", saveLeaderboard.Exception));
            if (onFailed != null)
                onFailed(ParseHelpers.ParseError.FaultedProcess);
            yield break;
        }

        // Keep the account in the Player's data
        DataManager.Instance.PlayerData.SetUsername(username);
        DataManager.Instance.PlayerData.SetLeaderboardFieldID(leaderboard.ObjectId);
        DataManager.Instance.PlayerData.SetParseAccountCreated(true);
        // The same player data is saved twice, once locally and once to the cloud.
        DataManager.Instance.PlayerData.Save(DataProcessType.LocalOnly);
        DataManager.Instance.PlayerData.Save(DataProcessType.CloudOnly);

        DataManager.Instance.Leaderboard.SetUsername(username);

        // The email is kept in game settings, separate from the player data.
        DataManager.Instance.GameSettings.Set<string>(PLAYER_EMAIL_ADDRESS, email);
        DataManager.Instance.GameSettings.Save();

        if (onSuccess != null)
            onSuccess();
    }
    #endregion

    #region EVENT HANDLERS
    private void OnGoogleSignInSuccess(string playerID)
    {
        // With no Parse account created yet, the Google sign-in alone counts as success.
        if (!DataManager.Instance.PlayerData.ParseAccountCreated)
        {
            if (_onSignInSuccess != null)
                _onSignInSuccess();
            return;
        }

        // Signs in with the username saved at sign-up and the password derived from it.
        GameManager.Instance.CoroutineProvider(ParseSignInCoroutine(DataManager.Instance.PlayerData.Username, _onSignInSuccess, _onSignInFailed));
    }

    /// <summary>
    /// Google's error text is not passed on; the caller only learns that sign-in failed.
    /// </summary>
    private void OnGoogleSignInFailed(string error)
    {
        if (_onSignInFailed != null)
            _onSignInFailed();
    }
    #endregion
}
