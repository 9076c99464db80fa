/*
 * Shows one of three kinds of UI, a dialog, a message or a tutorial, through GameManager's UI
 * controller when Activate runs, chosen by _uiElementToActivate. Each kind has its own
 * requirements check. The check returns an empty string when the inspector fields suit that kind,
 * or an error naming the game object when they do not. The same checks run in OnEnable to report
 * problems early, and again inside each Show method to stop a misconfigured UI from appearing.
 * When a check passes and _destroy is set, the game object is destroyed right after the controller
 * call.
 */
using System;
using UnityEngine;

public class ActivatableUI : ActivatableObject
{
    /// <summary>
    /// Passed to the dialog as its OK callback only at the moment the dialog is shown, so it must
    /// be assigned before Activate; messages and tutorials ignore it.
    /// </summary>
    public System.Action OnOkPress;
    public System.Action OnCancelPress;

    public enum UIElement
    {
        None,
        Dialog,
        Message,
        Tutorial
    }

    /// <summary>
    /// Picks which Show method Activate runs; None makes Activate do nothing, and OnEnable warns
    /// about it.
    /// </summary>
    public UIElement _uiElementToActivate;

    public UITutorialHandler.Tutorial   _tutorialToShow = UITutorialHandler.Tutorial.None;
    /// <summary>
    /// The kinds need opposite values: a message fails its check when this is true, a tutorial
    /// fails when it is false, and a dialog accepts either and passes it on to the controller.
    /// </summary>
    public bool     _pause;

    /// <summary>
    /// Destroys the object upon successfully activating UI object.
    /// </summary>
    public bool     _destroy       = false;
    // Variables for Dialog
    public string   _titleText     = null;
    /// <summary>
    /// Required by both Dialog and Message; the title, OK and cancel texts matter only for Dialog.
    /// </summary>
    public string   _message       = null;
    public string   _okText        = null;
    public string   _cancelText    = null;

    #region Override Functions
    public override void Activate()
    {
        switch(_uiElementToActivate)
        {
            case UIElement.Dialog:
                ShowDialog();
                break;
            
            case UIElement.Message:
                ShowMessage();
                break;

            case UIElement.Tutorial:
                ShowTutorial();
                break;

            case UIElement.None:
            default:
                break;
        }
    }
    protected override void DeactivateNow()
    {
        throw new System.NotImplementedException("UI Elements will deactivate depending on their own functionality");
    }
    #endregion Override Functions

    #region Functions
    /// <summary>
    /// Checks whether the values for the Dialog is correct
    /// </summary>
    /// <returns></returns>
    private string CheckDialogRequirements()
    {
        // The checks stop at the first missing value, so only one error is reported per call. For
        // example, a dialog missing both its title and its OK text reports only the title.
        if(string.IsNullOrEmpty(_titleText))
        {
            return string.Format("Title text was not specified for {0}! This is required for Dialog.", gameObject.name);
        }

        if (string.IsNullOrEmpty(_message))
        {
            return string.Format("Message was not specified for {0}! This is required for Dialog.", gameObject.name);
        }

        if (string.IsNullOrEmpty(_okText))
        {
            return string.Format("OK text was not specified for {0}! This is required for Dialog.", gameObject.name);
        }

        if (string.IsNullOrEmpty(_cancelText))
        {
            return string.Format("Cancel text was not specified for {0}! This is required for Dialog.", gameObject.name);
        }

        // An empty result means every requirement held; the callers test Length > 0 to tell the
        // two cases apart.
        return string.Empty;
    }

    /// <summary>
    /// Checks whether the values for the Message is correct
    /// </summary>
    /// <returns></returns>
    private string CheckMessageRequirements()
    {
        if(string.IsNullOrEmpty(_message))
        {
            return string.Format("Message was not specified for {0}! This is required for Message.", gameObject.name);
        }

        if(_pause)
        {
            return string.Format("Cannot pause game when showing message in gameObject {0}! This is required for Message.", gameObject.name);
        }

        return string.Empty;
    }

    /// <summary>
    /// Checks whether the values for the Tutorial is correct
    /// </summary>
    /// <returns></returns>
    private string CheckTutorialRequirements()
    {
        if(_tutorialToShow == UITutorialHandler.Tutorial.None)
        {
            return string.Format("Tutorial enum was not specified for {0}! This is required for the Tutorial.", gameObject.name);
        }

        if(!_pause)
        {
            return string.Format("In order to show a tutorial for {0}, the game must be paused. Please set variable Pause to true.", gameObject.name);
        }

        return string.Empty;
    }

    /// <summary>
    /// Shows the Dialog
    /// </summary>
    private void ShowDialog()
    {
        string errorMessage = CheckDialogRequirements();

        // On a failed check nothing is shown and the object is not destroyed, so a misconfigured
        // trigger stays in place and logs again on each activation.
        if (errorMessage.Length > 0)
        {
            Debug.LogError(errorMessage);
            return;
        }

        GameManager.Instance.UIContoller.ShowDialog(_titleText, _message, _okText, _cancelText, _pause, OnOkPress, OnCancelPress);

        // Destruction follows the controller call, so the UI has already been requested before
        // this trigger disappears. That makes it a one-shot trigger.
        if(_destroy)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Shows the Message
    /// </summary>
    private void ShowMessage()
    {
        string errorMessage = CheckMessageRequirements();
        if(errorMessage.Length > 0)
        {
            Debug.LogError(errorMessage);
            return;
        }

        GameManager.Instance.UIContoller.ShowMessage(_message);

        if (_destroy)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Shows the tutorial
    /// </summary>
    private void ShowTutorial()
    {
        string errorMessage = CheckTutorialRequirements();
        if (errorMessage.Length > 0)
        {
            Debug.LogError(errorMessage);
            return;
        }
        GameManager.Instance.UIContoller.ShowTutorial(_tutorialToShow, _pause);

        if (_destroy)
        {
            Destroy(this.gameObject);
        }
    }
    #endregion Functions

    #region Unity Functions
    protected void OnEnable()
    {
        // This warning does not stop the checks below; none of them matches None, so nothing else
        // is logged.
        if(_uiElementToActivate == UIElement.None)
        {
            Debug.LogWarning(string.Format("{0} UI Element To Activate is set to none. Nothing will show.", gameObject.name));
        }

        // The checks here only log; they change no field and do not disable the object, so the
        // Show methods must repeat the same check before displaying anything.
        string errorMessage;
        if(_uiElementToActivate == UIElement.Dialog)
        {
            errorMessage = CheckDialogRequirements();
            if (errorMessage.Length > 0)
            {
                Debug.LogError(errorMessage);
            }
        }
        
        if(_uiElementToActivate == UIElement.Message)
        {
            errorMessage = CheckMessageRequirements();
            if (errorMessage.Length > 0)
            {
                Debug.LogError(errorMessage);
            }
        }
        
        if(_uiElementToActivate == UIElement.Tutorial)
        {
            errorMessage = CheckTutorialRequirements();
            if (errorMessage.Length > 0)
            {
                Debug.LogError(errorMessage);
            }
        }
    }
    #endregion

}
