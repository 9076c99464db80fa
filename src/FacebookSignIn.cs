/*
 * Signs in to Facebook with a fixed permission set, initialising the SDK first when it is not yet
 * initialised; the outcome is handled in OnLoginDone.
 */
using System;

using UnityEngine;

public class FacebookSignIn
{
    #region FIELDS
    private const string PERMISSIONS = "public_profile,email,user_friends";

    private Action _onSignInSuccess;
    private Action _onSignInFailed;
    #endregion

    #region PROPERTIES
    public bool IsSignedIn
    {
        get { return FB.IsLoggedIn; }
    }
    #endregion

    #region SIGN IN METHODS
    public void SignIn(Action onSuccess, Action onFailed)
    {
        // Only the latest pair of callbacks is kept, so a second SignIn before the first finishes
        // replaces them.
        _onSignInSuccess = onSuccess;
        _onSignInFailed = onFailed;

        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
            return;
        }

        Login();
    }

    public void SignOut()
    {
        FB.Logout();
    }

    private void Login()
    {
        FB.Login(PERMISSIONS, OnLoginDone);
    }
    #endregion

    #region EVENT HANDLERS
    private void OnInitComplete()
    {
        Login();
    }

    private void OnLoginDone(FBResult result)
    {
        // A result without an error still counts as failed when the SDK reports no logged-in user.
        if (result.Error != null || !FB.IsLoggedIn)
        {
            Debug.LogError(String.Format("Facebook sign in failed: {0}", result.Error));

            if (_onSignInFailed != null)
                _onSignInFailed();
            return;
        }

        Debug.Log("Signed in to Facebook: " + FB.UserId);

        if (_onSignInSuccess != null)
            _onSignInSuccess();
    }
    #endregion
}
