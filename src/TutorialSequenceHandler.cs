/*
 * Runs a chain of tutorial steps, started by the first matching object that enters the OnTrigger
 * on the same GameObject. Each step gets OnTutorialStepComplete as its completion callback, which
 * advances _count and starts the next step; after the last step, Step does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(OnTrigger))]
public class TutorialSequenceHandler : MonoBehaviour
{
    public List<TutorialStepHandler> _tutorialSteps = null;
    public LayerMask _collideWith = -1;

    private int _count = 0;
    private bool _initialized = false;

    public void Step()
    {
        if (_count >= _tutorialSteps.Count)
        {
            return;
        }

        _tutorialSteps[_count].OnStepCompleted = OnTutorialStepComplete;
        _tutorialSteps[_count].ActivateStep();
    }

    #region Unity Events
    protected void OnEnable()
    {
        // With no steps the trigger handler is never attached, so the sequence cannot start.
        if(_tutorialSteps.Count == 0)
        {
            Debug.LogError(string.Format("Tutorial steps cannot be 0!! in {0}", gameObject.name)); 
            return;
        }

        OnTrigger trigger = GetComponent<OnTrigger>();
        trigger.OnEnter += OnTriggerEnter;
    }

    void OnTriggerEnter(Collider collision)
    {
        int layerMask = 1 << collision.gameObject.layer;
        if (_collideWith == -1 || (layerMask & _collideWith) != 0)
        {
            if (_initialized)
            {
                return;
            }
            
            // The collider is destroyed and _initialized is set so that the sequence starts only
            // once.
            Destroy(gameObject.collider);
            Step();
            _initialized = true;
        }
    }
    #endregion Unity Events

    void OnTutorialStepComplete()
    {
        ++_count;
        Step();
    }
}
