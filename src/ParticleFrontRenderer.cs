/*
 * On enable, puts the particle renderer on a named sorting layer.
 */
using UnityEngine;

public class ParticleFrontRenderer : MonoBehaviour 
{
	protected void OnEnable () 
	{
		transform.particleSystem.renderer.sortingLayerName = "UIFrontRender";
	}
}
