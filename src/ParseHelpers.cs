/*
 * Helpers that check a finished Task for cancellation or failure. On either one, they log an error
 * and call the optional onFailed callback with an error code and a message, then return true.
 * Otherwise they return false.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class ParseHelpers
{
    public enum ParseError
    {
        UserCancelled,
        FaultedProcess,
        UserAlreadyExists,
		UserLevelNotUnlocked,
		UserInvalidCredentials,
        UnspecifiedError
    }

    public static bool CheckUserCancelledOrFaultedProcess(Task task, System.Action<ParseError, string> onFailed)
    {
        // Cancellation is checked first. If the task was cancelled, the || operator skips the
        // fault check, so onFailed is called at most once.
        return CheckUserCancelled(task, onFailed) || CheckFaultedProcess(task, onFailed);
    }

	public static bool CheckUserCancelled(Task task, System.Action<ParseError, string> onFailed)
    {
        if (true == task.IsCanceled)
        {
            Debug.LogError("Something went wrong while saving data!");
            if (onFailed != null)
                onFailed(ParseError.UserCancelled, "ERROR: User Cancelled!");
            return true;
        }

        return false;
    }

    public static bool CheckFaultedProcess(Task task, System.Action<ParseError, string> onFailed)
    {
        if (true == task.IsFaulted)
        {
            Debug.LogError("Something went wrong while saving data!");
            if (onFailed != null)
                onFailed(ParseError.FaultedProcess, string.Format("ERROR: {0}", task.Exception.ToString()));
            return true;
        }
        return false;
    }
}
