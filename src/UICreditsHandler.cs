/*
 * Closes the credits screen. Close saves the inventory, then a coroutine plays the click sound,
 * waits out its duration and destroys the credits object.
 */
using UnityEngine;
using System.Collections;

public class UICreditsHandler : MonoBehaviour 
{
    #region Private Variables
    private SoundEffectManager          _buttonClickSound;
    #endregion Private Variables

    #region Public Functions
    public void Close()
    {
        DataManager.Instance.Inventory.Save(DataProcessType.Both);
        StartCoroutine(DestroyCredits());
    }

    IEnumerator DestroyCredits()
    {
        _buttonClickSound.Play();
        // The wait lasts the sound's duration plus 0.1 seconds, so the object is destroyed only
        // after the click sound has had time to end.
        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
        Destroy(this.gameObject);
    }
    #endregion Public Functions

    #region Unity Functions
    protected void Awake()
    {
        _buttonClickSound = GetComponent<SoundEffectManager>();
    }
    #endregion Unity Functions
}
