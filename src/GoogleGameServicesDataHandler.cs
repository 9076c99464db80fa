/*
 * Loads and saves one Google Play Game Services cloud save slot, whose enum value is the integer
 * key passed to the library. LoadSlot attaches handlers for the load events, and the first result
 * removes them and reports the data or the error string. SaveSlot sets the slot's state data and
 * then asks for that key to be updated in the cloud; when the player is not signed in, it only
 * logs a warning.
 */
using System;

using UnityEngine;

public class GoogleGameServicesDataHandler
{
    public enum Slots
    {
        PlayerData = 0,
        WorldSettings = 1,
        Inventory = 2
    }

    // The status a load fails with when the slot holds nothing yet
    public const string SLOT_NOT_FOUND = "STATUS_STATE_KEY_NOT_FOUND";

    #region FIELDS
    private Slots _slot;

    // EVENT HANDLERS
    private Action<string> _onLoadSuccess;
    private Action<string> _onLoadFailed;
    #endregion

    #region CONSTRUCTOR
    public GoogleGameServicesDataHandler(Slots slot)
    {
        _slot = slot;
    }
    #endregion

    #region LOAD METHODS
    public void LoadSlot(Action<string> onSuccess, Action<string> onFailed)
    {
        _onLoadSuccess = onSuccess;
        _onLoadFailed = onFailed;

        GPGManager.loadCloudDataForKeySucceededEvent += OnLoadCloudDataSucceeded;
        GPGManager.loadCloudDataForKeyFailedEvent += OnLoadCloudDataFailed;

        PlayGameServices.loadCloudDataForKey((int)_slot, true);
    }

    private void RemoveLoadListeners()
    {
        GPGManager.loadCloudDataForKeySucceededEvent -= OnLoadCloudDataSucceeded;
        GPGManager.loadCloudDataForKeyFailedEvent -= OnLoadCloudDataFailed;
    }
    #endregion

    #region SAVE METHODS
    public void SaveSlot(string data)
    {
        if (!PlayGameServices.isSignedIn())
        {
            Debug.LogWarning(String.Format("Cannot save {0} to the Cloud. User is not signed in!", _slot));
            return;
        }

        PlayGameServices.setStateData(data, (int)_slot);
        PlayGameServices.updateCloudDataForKey((int)_slot, true);
    }
    #endregion

    #region EVENT HANDLERS
    private void OnLoadCloudDataSucceeded(int key, string data)
    {
        // Every handler instance hears every slot's load, so each one ignores successes for other
        // keys; for example, the Inventory handler (key 2) skips data for key 0.
        if (key != (int)_slot)
            return;

        RemoveLoadListeners();

        if (_onLoadSuccess != null)
            _onLoadSuccess(data);
    }

    private void OnLoadCloudDataFailed(string error)
    {
        // The failure event carries no key, so any load failure ends this request.
        RemoveLoadListeners();

        if (_onLoadFailed != null)
            _onLoadFailed(error);
    }
    #endregion
}
