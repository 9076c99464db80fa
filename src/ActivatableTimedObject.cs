/*
 * Counts a per-object timer down in whole seconds, shows the remaining time on a set of labels,
 * and destroys the object when the countdown ends. Activate copies Time into the base deactivation
 * delay and starts UpdateTimerCoroutine, which ticks once per second and then hands off to
 * DestroyObject. Time must be set before Activate, as the spawner does, because the countdown
 * reads _time directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class ActivatableTimedObject : ActivatableObject
{
    public List<UILabel> _timerLabels;
    public Transform _destroyEffectPrefab;

    /// <summary>
    /// Remaining seconds, decremented in place by the countdown, so reading Time mid-run gives what
    /// is left.
    /// </summary>
    private float _time;

    public float Time
    {
        get { return _time; }
        set { _time = value; }
    }

    public override void Activate()
    {
        IsActivated = true;
        _deactivationDelay = Time;

        StartCoroutine(UpdateTimerCoroutine());

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    private string ErrorChecks()
    {
        return string.Empty;
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
    }

    private IEnumerator DestroyObject()
    {
        _destroyEffectPrefab.particleSystem.Play();
        // Freezing physics and disabling colliders and renderers makes the object vanish at once,
        // while the destroy effect keeps playing through the half-second wait before the real
        // Destroy.
        rigidbody.isKinematic = true;

        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }

        // A bandage attached to this object is detached before destruction so the bandage manager
        // no longer refers to it.
        Bandage pickUpBandage = GameManager.Instance.ActionManager.BandageManager.PickupBandage;
        if (pickUpBandage != null && pickUpBandage.AttachedTo == gameObject)
        {
            GameManager.Instance.ActionManager.BandageManager.Detach(pickUpBandage);
        }

        List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
        enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());

        foreach (Renderer rend in enemyRenderers)
        {
            rend.enabled = false;
        }

        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }

    private IEnumerator UpdateTimerCoroutine()
    {
        // The loop ends when the object is deactivated or when _time reaches zero; both paths then
        // hide the labels and destroy the object.
        while (IsActivated && _time > 0)
        {
            yield return new WaitForSeconds(1);
           _time--;

            foreach (UILabel timer in _timerLabels)
            {
                timer.text = ConvertSecondsToMinutes(_time);
            }
        }

        foreach (UILabel timer in _timerLabels)
        {
            timer.gameObject.SetActive(false);
        }

        StartCoroutine(DestroyObject());
    }

    private string ConvertSecondsToMinutes(float timeInSeconds)
    {
        // Formats minutes and zero-padded seconds: 125 seconds gives minutes 2 and seconds 5,
        // shown as 2:05. Only the minutes component is used, so hours are not shown.
        TimeSpan t = TimeSpan.FromSeconds(timeInSeconds);
        string answer = string.Empty;

        string seconds = t.Seconds.ToString();
        if (t.Seconds.ToString().Length <= 1)
        {
            seconds = string.Format("0{0}", t.Seconds.ToString());
        }

        answer = string.Format("{0}:{1}", t.Minutes, seconds);

        return answer;
    }

    protected void OnEnable()
    {
        if (ErrorChecks().Length > 0)
        {
            Debug.LogError(ErrorChecks());
        }

        // Labels show the starting time on enable, before any tick has happened.
        foreach (UILabel timer in _timerLabels)
        {
            timer.text = ConvertSecondsToMinutes(_time);
        }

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
