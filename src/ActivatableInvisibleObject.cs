/*
 * Activatable with no effect of its own: activating and deactivating only change IsActivated, and
 * OnEnable applies whatever state was serialized.
 */
using UnityEngine;

[RequireComponent(typeof(ActivatableObject), typeof(Collider))]
public class ActivatableInvisibleObject : ActivatableObject
{
    public override void Activate()
    {
        IsActivated = true;

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
    }

    protected void OnEnable()
    {
        if (IsActivated)
        {
            Activate();
        }
        else
        {
            DeactivateNow();
        }
    }
}
