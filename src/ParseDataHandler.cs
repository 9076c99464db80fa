/*
 * Wraps Parse backend calls for the game: building access control lists for a user, overwriting a
 * leaderboard score, querying leaderboard entries ordered by score, and saving transactions and
 * then linking them to the signed-in user. The two saving methods first check SignInManager's
 * Parse sign-in state. When the user is not signed in, they report through onFailed, or log an
 * error when no callback is given. Each backend call runs asynchronously, and its continuation
 * passes the task to ParseHelpers.CheckUserCancelledOrFaultedProcess. It invokes onSuccess only
 * when that check returns false.
 */
using System;

using System.Collections;
using System.Collections.Generic;


using Parse;

using UnityEngine;

public class ParseDataHandler
{
    /// <summary>
    /// Field name that every leaderboard query filters and orders on.
    /// </summary>
    const string PARSE_LEADERBOARD_SCORE = "Score";
    
    // PARSE ACL
    public ParseACL GetACL(ParseSignIn.GameUser user, bool read, bool write, bool publicRead, bool publicWrite)
    {
        // The user's own flags are set after the public ones, so read=true, write=false,
        // publicRead=true gives everyone read access and nobody write access.
        var tempACL = new ParseACL(user);

        tempACL.PublicReadAccess = publicRead;
        tempACL.PublicWriteAccess = publicWrite;
        tempACL.SetReadAccess(user, read);
        tempACL.SetWriteAccess(user, write);

        return tempACL;
    }

    public void SaveHighscore(string playerLeaderboardFieldID, int score, Action onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        if (!SignInManager.Instance.Parse.IsSignedIn)
        {
            if (onFailed != null)
                onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "Parse cannot submit new highscore to Leaderboard. User is not signed in!");
            else
                Debug.LogError("Parse cannot submit new highscore to Leaderboard. User is not signed in!");

            return;
        }

        // References an existing leaderboard object by id without fetching it, so only Score is
        // sent. There is no comparison, so a lower score still replaces a higher one.
        LeaderboardDataManager.Leaderboard score2save = ParseObject.CreateWithoutData<LeaderboardDataManager.Leaderboard>(playerLeaderboardFieldID);
        score2save.Score = score;

        score2save.SaveAsync().ContinueWith(saveHighscore =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(saveHighscore, onFailed))
                return;

            if (onSuccess != null)
                onSuccess();
        });
    }

    public void LoadHighscores(Action<IEnumerable<LeaderboardDataManager.Leaderboard>> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        // Passing -1 for both limits selects the unbounded top-50 query.
        LoadHighscores(-1, -1, 0, onSuccess, onFailed);
    }

    public void LoadHighscores(int lowerLimit, int upperLimit, Action<IEnumerable<LeaderboardDataManager.Leaderboard>> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        LoadHighscores(lowerLimit, upperLimit, 0, onSuccess, onFailed);
    }

    public void LoadHighscores(int lowerLimit, int upperLimit, int skipValue, Action<IEnumerable<LeaderboardDataManager.Leaderboard>> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        ParseQuery<LeaderboardDataManager.Leaderboard> query;

        try
        {
            Debug.Log("Assigning Query");

            // Only the exact pair -1, -1 means no range. For example, 100 and 200 returns scores
            // from 100 up to but not including 200, highest first, at most 1000 after skipping
            // skipValue.
            if (lowerLimit == -1 && upperLimit == -1)
            {
                query = new ParseQuery<LeaderboardDataManager.Leaderboard>().OrderByDescending(PARSE_LEADERBOARD_SCORE).Skip(skipValue).Limit(50);
            }
            else
            {
                query = new ParseQuery<LeaderboardDataManager.Leaderboard>()
                    .WhereGreaterThanOrEqualTo(PARSE_LEADERBOARD_SCORE, lowerLimit)
                    .WhereLessThan(PARSE_LEADERBOARD_SCORE, upperLimit)
                    .OrderByDescending(PARSE_LEADERBOARD_SCORE).Skip(skipValue).Limit(1000);
            }
        }
        catch (System.ArgumentNullException)
        {
            // The query is only built inside the try, so this reports a construction failure and
            // returns before any FindAsync call.
            Debug.Log("Exception..");
            if (onFailed != null)
                onFailed(ParseHelpers.ParseError.UnspecifiedError, "ERROR: No Transactions Yet!");
            return;
        }

        query.FindAsync().ContinueWith(retreiveLeaderboardData =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(retreiveLeaderboardData, onFailed))
                return;

            if (onSuccess != null)
                onSuccess(retreiveLeaderboardData.Result);
        });

    }

    public void AddTransactions(ScarabTransactionsDataManager.ScarabTransaction[] scarabTransactions, Action onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        if (!SignInManager.Instance.Parse.IsSignedIn)
        {
            if (onFailed != null)
                onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "Parse cannot add Transactions. User is not signed in!");
            else
                Debug.LogError("Parse cannot add Transactions. User is not signed in!");

            return;
        }

        // Transactions are saved first so they exist on the server before the user's relation
        // refers to them. If this save fails, the user object is never touched.
        ParseObject.SaveAllAsync(scarabTransactions).ContinueWith(saveTransactions =>
        {
            // Failed to save All Transactions
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(saveTransactions, onFailed))
                return;

            var currentPlayer = SignInManager.Instance.Parse.CurrentUser;
            foreach (var transaction in scarabTransactions)
                currentPlayer.ScarabTransactions.Add(transaction);

            // A second save persists the new relation entries. If it fails, the transactions stay
            // saved but unlinked.
            currentPlayer.SaveAsync().ContinueWith(saveTransactionRelation =>
            {
                // Failed to save Transactions
                if (ParseHelpers.CheckUserCancelledOrFaultedProcess(saveTransactionRelation, onFailed))
                    return;

                if (onSuccess != null)
                    onSuccess();
            });
        });
    }
}
