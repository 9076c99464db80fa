/*
 * Pauses the game from its button. On click it plays the sound, hides itself, shows the resume
 * button and writes the current world and level names into the label on two lines. It then
 * disables the listed buttons and calls Pause last. Awake caches the transform used to hide this
 * button, and OnEnable only logs missing references.
 */
using UnityEngine;
using System.Collections.Generic;


public class PauseButton : MonoBehaviour
{
    #region Private Variables
    public GameObject               _resumeButton;                  // Buttons that should enble when paused and disable when unpaused
    public List<UIButton>           _disabledButtons;
    public UILabel                  _worldLevelText;
    public SoundEffectManager       _buttonClickSound;

    Transform                       _pauseButton;
    #endregion Private Variables
    
    /// <summary>
    /// Assigns necessary objects at awake
    /// </summary>
    protected void Awake()
    {
        _pauseButton = transform;
    }
    protected void OnEnable()
    {
        if(_resumeButton == null)
        {
            Debug.LogError(string.Format("Resume button is not assigned in gameObject {0}!", this.gameObject.name));
        }

        if(_buttonClickSound == null)
        {
            Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
            return;
        }
    }
    protected void OnClick()
    {
        _buttonClickSound.Play();
        _pauseButton.gameObject.SetActive(false);
        _resumeButton.SetActive(true);
        _worldLevelText.text = string.Format("{0}\n{1}", 
                                                GameManager.Instance.LevelSequence.CurrentLevel.FriendlyWorldName(),
                                                GameManager.Instance.LevelSequence.CurrentLevel.FriendlyLevelName());

        foreach (UIButton button in _disabledButtons)
        {
            TweenAlpha tweenAlpha = button.GetComponent<TweenAlpha>();
            // A button is disabled only when it has no TweenAlpha or its tween value is exactly 1.
            // For example, a button mid-tween at value 0.5 stays enabled.
            if (tweenAlpha == null || tweenAlpha.value == 1)
            {
                button.isEnabled = false;
            }
        }

        // Pause is called only after the label and the buttons have been updated.
        GameManager.Instance.PauseGame.Pause(false);
    }
}
