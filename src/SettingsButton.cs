/*
 * Opens the settings view through the game manager's UI controller when clicked.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
	protected void OnClick()
	{
		GameManager.Instance.UIContoller.ShowSettings();
	}
}
