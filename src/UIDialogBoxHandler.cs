/*
 * Drives one dialog box instance created by UIController.ShowDialog. Awake finds the labels, the
 * three buttons and the main UI camera, and raises that camera. The Set methods then fill in the
 * text, choose the one- or two-button layout and optionally pause the game. A button press invokes
 * the matching callback; DestroyDialog then hides the contents, plays the close sound, waits,
 * undoes this dialog's own pause and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This class is responsible for creating the required number of buttons for messages within the game and defining their behaviour.
/// </summary>
public class UIDialogBoxHandler : MonoBehaviour {

    private const string OK = "OK";
    private const string OK_ONLY = "OKOnly";
    private const string CANCEL = "Cancel";
    private const string TITLE_TEXT = "TitleText";
    private const string BODY_TEXT = "BodyText";

    private UIButton _bpOk;
    private UIButton _bpOkOnly;
    private UIButton _bpCancel;
    private UILabel _title;
    private UILabel _body;

    private Transform _dialogBox;
    private bool _isPaused;
    private Camera _mainUICamera;

    /// <summary>
    /// Callers combine handlers into these public delegates with +=. Each press invokes the current
    /// list before the dialog starts closing.
    /// </summary>
    public Action OkPressed;
    public Action CancelPressed;

    public void SetTitleText(string titleText)
	{
		_title.text = titleText;
	}

	public void SetBodyText(string bodyText)
	{
		_body.text = bodyText;
	}
	
	public void SetPause(bool pause)
	{
		// _isPaused records whether this dialog caused the pause, so DestroyDialog never unpauses
		// a pause that it did not start.
		_isPaused = pause && !GameManager.Instance.PauseGame.IsPaused;
		if (_isPaused)
		{
			GameManager.Instance.PauseGame.Pause(false);
		}
	}

    public void SetButtonsText(string okButtonText, string cancelButtonText)
    {
        // Empty cancel text selects the OKOnly button and hides OK and Cancel; otherwise OKOnly is
        // hidden and the other two keep their labels.
        if (cancelButtonText.Length == 0)
        {
            _bpOkOnly.GetComponentInChildren<UILabel>().text = okButtonText;
            _bpOk.gameObject.SetActive(false);
            _bpCancel.gameObject.SetActive(false);
        }
        else
        {
            _bpOk.GetComponentInChildren<UILabel>().text = okButtonText;
            _bpCancel.GetComponentInChildren<UILabel>().text = cancelButtonText;
            _bpOkOnly.gameObject.SetActive(false);
        }
    }

    public void OnOkButtonPress()
    {
        if (OkPressed != null)
        {
            OkPressed();
        }

        StartCoroutine(DestroyDialog());
    }

    public void OnCancelButtonPress()
    {
        if (CancelPressed != null)
        {
            CancelPressed();
        }

        StartCoroutine(DestroyDialog());
    }

    private IEnumerator DestroyDialog()
    {
        // Returns the UI camera to depth 0, undoing the depth of 5 set in Awake.
        _mainUICamera.depth = 0.0f;
        
        SoundEffectManager sound = GetComponent<SoundEffectManager>();
        sound.Play();

        // Children are hidden at once so the dialog disappears while the close sound plays. The
        // object itself stays alive until the wait ends.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        // Waits the sound's duration plus 0.1 seconds through GameManager's real-seconds wait.
        // Only then does it unpause, and only if SetPause paused the game.
        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(sound.SoundDuration + 0.1f));
        
        if (_isPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
        }
		
        Destroy(gameObject);
    }

    protected void Awake()
    {
        _mainUICamera = GameObject.FindGameObjectWithTag("MainUICamera").camera;
        _mainUICamera.depth = 5.0f; //bring the camera to the front

        _dialogBox = transform;

        // Labels are matched by GameObject name, including inactive ones. A missing name leaves
        // the field null.
        List<UILabel> labels = new List<UILabel>(_dialogBox.GetComponentsInChildren<UILabel>(true));
        _title = labels.Find(label => label.name == TITLE_TEXT);
        _body = labels.Find(label => label.name == BODY_TEXT);

        UIGrid[] buttonGrids = _dialogBox.GetComponentsInChildren<UIGrid>(true);
        // Buttons are looked up by name only within the first UIGrid found.
        List<UIButton> buttons = new List<UIButton>(buttonGrids[0].GetComponentsInChildren<UIButton>(true));
        _bpOk = buttons.Find(button => button.name == OK);
        _bpOkOnly = buttons.Find(button => button.name == OK_ONLY);
        _bpCancel = buttons.Find(button => button.name == CANCEL);
    }
}
