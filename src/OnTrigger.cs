using System;
using UnityEngine;

/// <summary>
/// Delegate firing methods dependant on the trigger type. This script should be attached to the objects with trigger Colliders that 
/// need trigger behavior that differs from the standard OnTriggerEnter.
/// </summary>
public class OnTrigger : MonoBehaviour
{
    public Action<Collider> OnEnter = null;

    protected void OnTriggerEnter(Collider other)
    {
        if (OnEnter != null)
        {
            OnEnter(other);
        }
    }
}
