/*
 * Swaps this drop-off button for the pick-up button on click, playing the click sound first. The
 * transform cached in Awake is used to hide this button's own game object. OnEnable only logs
 * missing references and does not stop a later click from using them.
 */
using UnityEngine;

public class DropOffButton : MonoBehaviour
{
    public GameObject               _pickUpButton;
    public SoundEffectManager       _buttonClickSound;

    Transform                       _dropOffButton;

    protected void Awake()
    {
        _dropOffButton = transform;
    }

    protected void OnEnable()
    {
        if(_pickUpButton == null)
        {
            Debug.LogError(string.Format("Pick Up button is not assigned in gameObject {0}!", this.gameObject.name));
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
        _dropOffButton.gameObject.SetActive(false);
        _pickUpButton.SetActive(true);
    }
}
