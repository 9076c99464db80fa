/*
 * Runs one tutorial step: it activates its element and waits for the element's completion
 * callback. It then unhooks and deactivates the element before raising OnStepCompleted.
 */
using System;
using UnityEngine;

public class TutorialStepHandler : MonoBehaviour
{
    public Action OnStepCompleted = null;

    public TutorialElementBase _tutorialElement = null;

    public void ActivateStep()
    {
        if (_tutorialElement == null)
        {
            Debug.LogError(string.Format("TutorialStepHandler: Tutorial element is not set in {0}!", gameObject.name));
            return;
        }

        _tutorialElement.OnStepCompleted = OnElementCompleted;
        _tutorialElement.Activate();
    }

    private void OnElementCompleted()
    {
        // The callback is cleared first, so a later completion from the element no longer reaches
        // this step.
        _tutorialElement.OnStepCompleted = null;
        _tutorialElement.Deactivate();

        if (OnStepCompleted != null)
        {
            OnStepCompleted();
        }
    }
}
