/*
 * Handles the pause bar's restart, store, world map and settings buttons; each one plays the click
 * sound and then calls into GameManager.
 */
using UnityEngine;

public class PauseBarUI : MonoBehaviour
{
    public SoundEffectManager       _buttonClickSound;

    protected void OnEnable()
    {
        if(_buttonClickSound == null)
        {
            Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
            return;
        }
    }

    public void RestartLevel()
    {
        _buttonClickSound.Play();

        // The game is unpaused only if it is currently paused, and this happens before the level
        // load starts.
        if (GameManager.Instance.PauseGame.IsPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
        }

        // The restart reloads the level that LevelSequence reports as current.
        GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.CurrentLevel);
    }

    public void ShowStore()
    {
        _buttonClickSound.Play();
        GameManager.Instance.UIContoller.ShowStore();
    }

    public void ReturnToWorldMap()
    {
        _buttonClickSound.Play();
        if (GameManager.Instance.PauseGame.IsPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
        }

        // CurrentMenu is set to WorldMap before LoadMainMenu runs, so the choice is already
        // recorded when the main menu loads.
        GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
        GameManager.Instance.LevelSequence.LoadMainMenu();
    }

    public void ShowSettings()
    {
        _buttonClickSound.Play();
        GameManager.Instance.UIContoller.ShowSettings();
    }
}
