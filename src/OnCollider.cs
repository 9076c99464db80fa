using System;
using UnityEngine;

/// <summary>
/// Delegate firing methods dependant on the collision type. This script should be attached to the objects with Colliders that 
/// need collision behavior that differs from the standard OnCollisionEnter.
/// </summary>
public class OnCollider : MonoBehaviour
{
    public Action<Collision> OnEnter = null;
    public Action<Collision> OnStay = null;
    public Action<Collision> OnExit = null;

    protected void OnCollisionEnter(Collision collision)
    {
        if (OnEnter != null)
        {
            OnEnter(collision);
        }
    }

    protected void OnCollisionStay(Collision collision)
    {
        if (OnStay != null)
        {
            OnStay(collision);
        }
    }

    protected void OnCollisionExit(Collision collision)
    {
        if (OnExit != null)
        {
            OnExit(collision);
        }
    }
}
