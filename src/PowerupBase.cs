/*
 * Base class for powerups that run for a set time. StartPowerup runs a coroutine that gets the
 * lifetime from the subclass, applies the effect and waits. It then calls DestroyPowerup, which
 * undoes the effect and removes the component.
 */
using System.Collections;
using UnityEngine;

public abstract class PowerupBase : MonoBehaviour
{
    #region Properties
    public bool IsInfinite
    {
        get;
        protected set;
    }

    public float LifeTimeSeconds
    {
        get;
        protected set;
    }
    #endregion

    #region Protected Methods
    protected abstract void SetPowerupLifeTime();

    protected abstract void ApplyPowerup();

    protected abstract void RemovePowerup();
    #endregion

    #region Private Methods
    IEnumerator PowerupLifeTime()
    {
        // This runs first so the subclass has set IsInfinite and LifeTimeSeconds before they are
        // read below.
        SetPowerupLifeTime();

        ApplyPowerup();

        // if the powerup is infinite, stop the coroutine
        if (IsInfinite) yield break;

        if (LifeTimeSeconds == 0)
        {
            Debug.LogError("Powerup LifeTimeSeconds was not set! The Powerup will be removed immediately!");
        }

        yield return new WaitForSeconds(LifeTimeSeconds);

        // remove the powerup
        DestroyPowerup();
    }
    #endregion

    #region Public Methods
    public void StartPowerup()
    {
        StartCoroutine(PowerupLifeTime());
    }

    public void DestroyPowerup()
    {
        RemovePowerup();
        // This destroys only this component, not the GameObject it sits on.
        Destroy(this);
    }
    #endregion
}
