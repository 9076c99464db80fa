using System;
using UnityEngine;

public class ButtonPress : MonoBehaviour
{
    #region Public Variables
    public Action   OnPress;
    #endregion Public Variables

    #region Public Functions
    /// <summary>
    /// Hook this function to on_press event on Unity UIButton component.
    /// </summary>
    public void OnPressHandler()
    {
        if(OnPress != null)
        {
            OnPress();
        }
    }
    #endregion Public Functions
}
