/*
 * Signs in to Google Play Game Services and passes the player ID or the error string to the
 * caller. The authentication event handlers are attached on each SignIn call and removed by
 * whichever result arrives first.
 */
using System;

using UnityEngine;

public class GoogleGameServiceSignIn
{
    #region FIELDS
    private Action<string> _onSignInSuccess;
    private Action<string> _onSignInFailed;
    #endregion

    #region PROPERTIES
    public bool IsSignedIn
    {
        get { return PlayGameServices.isSignedIn(); }
    }

    public string PlayerID
    {
        // Reads the local player's info again on every access.
        get { return PlayGameServices.getLocalPlayerInfo().playerId; }
    }
    #endregion

    #region SIGN IN METHODS
    /// <summary>
    /// The callbacks stay stored after use and are replaced by the next call.
    /// </summary>
    public void SignIn(Action<string> onSuccess, Action<string> onFailed)
    {
        _onSignInSuccess = onSuccess;
        _onSignInFailed = onFailed;

        GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent += OnAuthenticationFailed;

        PlayGameServices.authenticate();
    }

    public void SignOut()
    {
        PlayGameServices.signOut();
    }

    private void RemoveListeners()
    {
        GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
    }
    #endregion

    #region EVENT HANDLERS
    private void OnAuthenticationSucceeded(string playerID)
    {
        // The handlers are removed before the callback runs, so a SignIn started from the callback
        // attaches a fresh set.
        RemoveListeners();
        Debug.Log("Signed in to Google Play Game Services: " + playerID);

        if (_onSignInSuccess != null)
            _onSignInSuccess(playerID);
    }

    private void OnAuthenticationFailed(string error)
    {
        RemoveListeners();
        Debug.LogError(String.Format("Google Play Game Services sign in failed: {0}", error));

        if (_onSignInFailed != null)
            _onSignInFailed(error);
    }
    #endregion
}
