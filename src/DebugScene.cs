/*
 * Draws an immediate-mode debug menu inset 50 pixels from each screen edge, showing the persistent
 * data folder and buttons that each load a named scene.
 */
using UnityEngine;

public class DebugScene : MonoBehaviour 
{
	protected void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (50, 50, Screen.width - 100, Screen.height - 100), "Tangled Tut Debug Screen");
		GUILayout.Space (20);

		GUILayout.Label ("Local file saved in " + Application.persistentDataPath);
		GUILayout.Space (20);

		// Button returns true only on the frame it is clicked, so each click triggers one scene
		// load.
		if(GUILayout.Button ("Alex's Playground", GUILayout.Height (50)))
		{
			Application.LoadLevel ("AlexsPlayground");
		}
		GUILayout.Space (10);

		if(GUILayout.Button ("Blake's Playground", GUILayout.Height (50)))
		{
			Application.LoadLevel ("BlakesPlayground");
		}
		GUILayout.Space (10);

		if(GUILayout.Button ("Casey's Playground", GUILayout.Height (50)))
		{
			Application.LoadLevel ("CaseysPlayground");
		}

		GUILayout.Space (10);
		if(GUILayout.Button ("Loader", GUILayout.Height (50)))
		{
			Application.LoadLevel ("Loader");
		}

		GUILayout.EndArea ();
	}
}
