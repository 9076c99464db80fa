/*
 * Wraps Parse user accounts: sign-up with an extra display-name field, log-in and log-out through
 * the Parse SDK's current user, and counting the users that already hold a given display name or
 * email. Each asynchronous call goes to onFailed when ParseHelpers finds the task cancelled or
 * faulted. Otherwise it goes to onSuccess, if one was given. The constructor registers GameUser
 * with Parse, so that users come back typed as GameUser.
 */
using System;

using Parse;

public class ParseSignIn
{
    /// <summary>
    /// Maps onto Parse's built-in user class, adding the VisualUsername column and a relation to
    /// the user's scarab transactions.
    /// </summary>
    [ParseClassName("_User")]
    public class GameUser : ParseUser
    {
        [ParseFieldName("VisualUsername")]
        public string VisualUsername
        {
            get { return GetProperty<string>("VisualUsername"); }
            set { SetProperty<string>(value, "VisualUsername"); }
        }

        [ParseFieldName("ScarabTransactions")]
        public ParseRelation<ScarabTransactionsDataManager.ScarabTransaction> ScarabTransactions
        {
            get { return GetRelation<ScarabTransactionsDataManager.ScarabTransaction>("ScarabTransactions"); }
        }
    }

    #region FIELDS
    const string PARSE_USER_VISUAL_USERNAME = "VisualUsername";
    const string PARSE_USER_EMAIL = "email";
    #endregion

    #region CONSTRUCTOR
    public ParseSignIn()
    {
        ParseObject.RegisterSubclass<GameUser>();
    }
    #endregion

    #region PROPERTIES
    public bool IsSignedIn
    {
        get { return ParseUser.CurrentUser != null; }
    }

    public GameUser CurrentUser
    {
        // The as-cast gives null when no user is signed in, or when the current user is not a
        // GameUser.
        get { return ParseUser.CurrentUser as GameUser; }
    }
    #endregion

    #region SIGN IN METHODS
    /// <summary>
    /// The account is only built locally here; it exists on the server once SignUpAsync completes
    /// without fault.
    /// </summary>
    public void SignUp(string username, string password, string email, string visualUsername, Action onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        var user = new GameUser();
        user.Username = username;
        user.Password = password;
        user.Email = email;
        user.VisualUsername = visualUsername;

        user.SignUpAsync().ContinueWith(signUp =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(signUp, onFailed))
                return;

            if (onSuccess != null)
                onSuccess();
        });
    }

    public void SignIn(string username, string password, Action onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        ParseUser.LogInAsync(username, password).ContinueWith(logIn =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(logIn, onFailed))
                return;

            if (onSuccess != null)
                onSuccess();
        });
    }

    public void SignOut()
    {
        ParseUser.LogOut();
    }
    #endregion

    #region CHECK METHODS
    /// <summary>
    /// Counts the users whose display name equals the given value; a count of zero means no user
    /// has it yet.
    /// </summary>
    public void CheckUsername(string username, Action<string, int> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        CountUsers(PARSE_USER_VISUAL_USERNAME, username, onSuccess, onFailed);
    }

    public void CheckEmail(string email, Action<string, int> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        // Same as CheckUsername, but matched on the email column.
        CountUsers(PARSE_USER_EMAIL, email, onSuccess, onFailed);
    }

    private void CountUsers(string key, string value, Action<string, int> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        // onSuccess receives the queried value together with the count, so a caller running
        // several checks can tell which one answered.
        ParseUser.Query.WhereEqualTo(key, value).CountAsync().ContinueWith(countUsers =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(countUsers, onFailed))
                return;

            if (onSuccess != null)
                onSuccess(value, countUsers.Result);
        });
    }
    #endregion
}
