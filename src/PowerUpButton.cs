/*
 * Plays the click sound when the power-up button is clicked. OnEnable only logs an error when no
 * sound is assigned, and the click does nothing beyond the sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpButton : MonoBehaviour
{
    #region Variables
    public List<UIButton>           _disabledButtons;
    public SoundEffectManager       _buttonClickSound;    
    #endregion Variables
    #region Unity Functions
    protected void OnEnable()
    {
        if(_buttonClickSound == null)
        {
            Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
            return;
        }
    }
    protected void OnClick()
    {
        _buttonClickSound.Play();
    }
    #endregion Unity Functions
}
