/*
 * Renders the attached camera once whenever this component becomes enabled.
 */
using UnityEngine;

public class CameraReRenderer : MonoBehaviour 
{
	protected void OnEnable () 
	{
        transform.camera.Render();
	}
}
