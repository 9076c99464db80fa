/*
 * Unlocks and increments Google Play Game Services achievements and routes each result to the
 * callbacks stored for that achievement ID. The four GPGManager result events are attached when
 * the first request becomes pending and detached when the last one is resolved, so no handlers
 * stay attached while idle. Unlock and increment results share the same two handlers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GoogleGameServicesAchievementsHandler
{
    #region FIELDS
    // EVENT HANDLERS (by Achievement ID)
    private Dictionary<string, Action<string>> _onSuccess = new Dictionary<string, Action<string>>();
    private Dictionary<string, Action<string>> _onFailed = new Dictionary<string, Action<string>>();
    #endregion

    #region ACHIEVEMENTS METHODS
    public List<GPGAchievementMetadata> GetAllAchievementMetadata()
    {
        return PlayGameServices.getAllAchievementMetadata();
    }

    public void ReloadAchievements()
    {
        PlayGameServices.reloadAchievementAndLeaderboardData();
    }

    public void UnlockAchievement(string achievementId, Action<string> onSuccess, Action<string> onFailed)
    {
        AddPending(achievementId, onSuccess, onFailed);
        PlayGameServices.unlockAchievement(achievementId, true);
    }

    public void IncrementAchievement(string achievementId, int numSteps, Action<string> onSuccess, Action<string> onFailed)
    {
        AddPending(achievementId, onSuccess, onFailed);
        PlayGameServices.incrementAchievement(achievementId, numSteps);
    }

    private void AddPending(string achievementId, Action<string> onSuccess, Action<string> onFailed)
    {
        // An empty success map means nothing is pending and no handlers are attached. A second
        // request for an ID that is already waiting replaces its callbacks without attaching the
        // handlers again.
        if (_onSuccess.Count == 0)
        {
            GPGManager.unlockAchievementSucceededEvent += OnAchievementSucceeded;
            GPGManager.unlockAchievementFailedEvent += OnAchievementFailed;
            GPGManager.incrementAchievementSucceededEvent += OnAchievementSucceeded;
            GPGManager.incrementAchievementFailedEvent += OnAchievementFailed;
        }

        _onSuccess[achievementId] = onSuccess;
        _onFailed[achievementId] = onFailed;
    }

    private void Done(string achievementId, Action<string> callback)
    {
        // Both entries are removed before the count check and the callback, so the callback may
        // start a new request and attach the handlers again.
        _onSuccess.Remove(achievementId);
        _onFailed.Remove(achievementId);

        if (_onSuccess.Count == 0)
        {
            GPGManager.unlockAchievementSucceededEvent -= OnAchievementSucceeded;
            GPGManager.unlockAchievementFailedEvent -= OnAchievementFailed;
            GPGManager.incrementAchievementSucceededEvent -= OnAchievementSucceeded;
            GPGManager.incrementAchievementFailedEvent -= OnAchievementFailed;
        }

        if (callback != null)
            callback(achievementId);
    }
    #endregion

    #region EVENT HANDLERS
    private void OnAchievementSucceeded(string achievementId, bool newlyUnlocked)
    {
        // Results for IDs with no pending request are ignored.
        if (!_onSuccess.ContainsKey(achievementId))
            return;

        // For example, unlocking "a" and then incrementing "b" attaches the handlers once. The
        // result for "a" leaves "b" pending and the handlers attached, and the result for "b"
        // detaches them.
        Done(achievementId, _onSuccess[achievementId]);
    }

    private void OnAchievementFailed(string achievementId, string error)
    {
        if (!_onFailed.ContainsKey(achievementId))
            return;

        Debug.LogError(String.Format("Google Play Game Services failed to update achievement {0}: {1}", achievementId, error));
        Done(achievementId, _onFailed[achievementId]);
    }
    #endregion
}
