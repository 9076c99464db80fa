/*
 * Base class for toggleable components, where subclasses apply their effects in Activate and
 * DeactivateNow. Deactivate always goes through a coroutine that first waits _deactivationDelay
 * seconds, and Toggle calls whichever of the two the current state calls for.
 */
using UnityEngine;
using System.Collections;

public abstract class ActivatableObject : MonoBehaviour 
{
    public bool _isActivated = false;    
    public bool _autoDeactivate = false;
    public float _deactivationDelay = 0f;
    
    public bool IsActivated
    {
        get { return _isActivated; }
        protected set { _isActivated = value; }
    }

    public abstract void Activate();
    protected abstract void DeactivateNow();

    public void Toggle()
    {
        if (IsActivated)
        {
            Deactivate();
        }
        else
        {
            Activate();
        }
    }

    public void Deactivate()
    {
        StartCoroutine(DeactivateTimer());
    }

    protected IEnumerator DeactivateTimer()
    {
        // Even with a delay of 0, this waits until a later frame before deactivating.
        yield return new WaitForSeconds(_deactivationDelay);
        DeactivateNow();
    }
}
