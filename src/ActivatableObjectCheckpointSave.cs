/*
 * Checkpoint hook for an ActivatableObject on the same GameObject: it records IsActivated in
 * StorePropertiesOnActivate and reapplies it in LoadProperties. Deactivation takes the delayed
 * Deactivate path.
 */
using UnityEngine;

public class ActivatableObjectCheckpointSave : CheckpointSaveBase
{
    private ActivatableObject _activatableObj;

    private bool _wasActivated;

    protected override void StorePropertiesOnAwake()
    {
        _activatableObj = GetComponent<ActivatableObject>();
    }

    protected override void StorePropertiesOnActivate()
    {
        _wasActivated = _activatableObj.IsActivated;
    }

    protected override void LoadProperties()
    {
        if (_wasActivated)
        {
            _activatableObj.Activate();
        }
        else
        {
            _activatableObj.Deactivate();
        }
    }
}
