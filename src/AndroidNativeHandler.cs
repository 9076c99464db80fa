/*
 * Keeps the Android activity in immersive full-screen mode through JNI calls on the window's decor
 * view. The mode is reapplied on enable, on focus and whenever the on-screen keyboard closes. The
 * back key is turned into a quit confirmation dialog. `_dialogShown` stops dialogs stacking, and
 * `_keyboardShown` detects the moment the keyboard hides.
 */
using UnityEngine;
using System;

public class AndroidNativeHandler : MonoBehaviour
{
    private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x1000;
    private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x2;
    private const int SYSTEM_UI_FLAG_FULLSCREEN = 0x4;

    /// <summary>
    /// Java reference owned by this component and reused by every TurnImmersiveModeOn; it is
    /// disposed on re-enable and on destroy.
    /// </summary>
    private AndroidJavaObject decorView;
    private bool _keyboardShown;
    private bool _dialogShown;

    [NonSerialized]
    public Action OnBackButtonClicked;

    //Make Immersive mode work for android Kit Kat
    void TurnImmersiveModeOn()
    {
        // The three flags are OR-ed into one bitmask for a single setSystemUiVisibility call.
        decorView.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_IMMERSIVE_STICKY | SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_HIDE_NAVIGATION);
    }

    protected void OnEnable()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
        // The previous reference is released before being replaced, so repeated enables hold only
        // one.
        if (decorView != null)
        {
            decorView.Dispose();
        }
        decorView = window.Call<AndroidJavaObject>("getDecorView");
        // Only the decor view is kept; the temporary activity, window and class handles are
        // disposed at once.
        window.Dispose();
        activity.Dispose();
        UnityPlayer.Dispose();
        TurnImmersiveModeOn();
    }

    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Stays true until a dialog button callback runs, so further back presses are ignored
            // meanwhile.
            if (!_dialogShown)
            {
                _dialogShown = true;
                GameManager.Instance.UIContoller.ShowDialog(
                    "Bungee Mummy",
                    string.Format("Are you sure you want to quit  {0} ?", "Bungee Mummy"),
                    "Yes", "No", true, OnOkPressed, OnCancelPressed);

                if (OnBackButtonClicked != null)
                {
                    OnBackButtonClicked();
                }
            }
        }
        if (TouchScreenKeyboard.visible)
        {
            // Tracks visibility so that only the visible-to-hidden transition reapplies immersive
            // mode, once per keyboard close.
            if (!_keyboardShown)
            {
                _keyboardShown = true;
            }
        }
        else
        {
            if (_keyboardShown)
            {
                _keyboardShown = false;
                TurnImmersiveModeOn();
            }
        }
    }

    void OnOkPressed()
    {
        // Data is saved before the application quits.
        DataManager.Instance.SaveAll();
        _dialogShown = false;
        Application.Quit();
    }

    void OnCancelPressed()
    {
        // Cancelling resumes a paused game and re-arms the back key.
        if (GameManager.Instance.PauseGame.IsPaused)
        {
            GameManager.Instance.PauseGame.Unpause();
        }

        _dialogShown = false;
    }

    protected void OnApplicationFocus()
    {
        TurnImmersiveModeOn();
    }

    protected void OnDestroy()
    {
        decorView.Dispose();
    }
}
