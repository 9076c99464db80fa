using UnityEngine;

public class DetachButton : MonoBehaviour
{
    public SoundEffectManager   _buttonClickSound;

    protected void OnEnable()
    {
        if(_buttonClickSound == null)
        {
            Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
            return;
        }
    }

    /// <summary>
    /// Retracts the bungee and detaches player from all bandages
    /// </summary>
    protected void OnClick()
    {
        _buttonClickSound.Play();
        GameManager.Instance.ActionManager.BandageManager.DetachAll();
    }
}
