/*
 * Writes a console message whenever a click message reaches this object.
 */
using UnityEngine;

public class OnClickTest : MonoBehaviour
{
	protected void OnClick ()
	{
		Debug.Log ("Clicked");
	}
}
