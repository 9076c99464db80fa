/*
 * Logs clicks and, on start, opens a two-button dialog whose callbacks only log which button was
 * pressed.
 */
using UnityEngine;

public class NGUITest : MonoBehaviour 
{
	protected void OnClick ()
	{
		Debug.Log ("Clicked");
	}

	protected void Start ()
	{
		GameManager.Instance.UIContoller.ShowDialog ("Hello", "Hello1", "Yes", "No", false, OnOk, OnCancel);
	}

	private void OnOk ()
	{
		Debug.Log ("Ok pressed");
	}

	private void OnCancel ()
	{
		Debug.Log ("Cancel pressed");
	}
}
