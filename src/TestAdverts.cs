/*
 * Draws a debug panel on the right half of the screen with two advert buttons, one reporting
 * completion through OnAdvertFinished.
 */
using UnityEngine;

public class TestAdverts : MonoBehaviour 
{
	protected void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (Screen.width / 2, Screen.height / 4, Screen.width / 2, Screen.height - Screen.height / 4));

		if(GUILayout.Button ("Show Advert to gain scarabs"))
		{
			AdvertManager.Instance.AdColony.ShowAdvert (OnAdvertFinished);
		}

		if(GUILayout.Button ("Show Advert"))
		{
			AdvertManager.Instance.AdColony.ShowAdvert (null);
		}
		GUILayout.Space (10);

		GUILayout.EndArea ();
	}

	private void OnAdvertFinished (bool adShown)
	{
		Debug.Log ("Show Advert finished now you can recieve scarabs");
	}
}
