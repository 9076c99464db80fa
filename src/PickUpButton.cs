/*
 * Keeps the pick-up button in step with the player's bandage pickups. In Awake it subscribes to
 * the BandageManager on GameManager's player, and each pickup shows the drop-off button and hides
 * this one. A click only plays the sound.
 */
using UnityEngine;

public class PickUpButton : MonoBehaviour
{
    #region Public Variables
    public GameObject               _dropOffButton;
    public SoundEffectManager       _buttonClickSound;

    Transform                       _pickUpButton;
    #endregion Public Variables
    
    /// <summary>
    /// Assigns necessary objects at awake
    /// </summary>
    protected void Awake()
    {
        _pickUpButton = transform;
        // This needs GameManager.Instance and its player, with a BandageManager component, to
        // exist by the time this button awakes.
        GameManager.Instance.Player.GetComponent<BandageManager>().OnBandagePickup += OnBandagePickup;
    }

    protected void OnEnable()
    {
        if(_dropOffButton == null)
        {
            Debug.LogError(string.Format("Drop Off button is not assigned in gameObject {0}!", this.gameObject.name));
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
    }

    private void OnBandagePickup(Bandage bandage)
    {
        // The drop-off button is shown before this one is hidden, so the swap uses the transform
        // cached above.
        _dropOffButton.SetActive(true);
        _pickUpButton.gameObject.SetActive(false);
    }
}
