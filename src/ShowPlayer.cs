/*
 * Shows or hides the player by enabling or disabling every renderer and light on this object and
 * its active children.
 */
using UnityEngine;

public class ShowPlayer : MonoBehaviour {

	//--------------------------------------------------
	// Public Methods
	//--------------------------------------------------
	
	public void Show(bool show) {

		Renderer[] rends = this.GetComponentsInChildren<Renderer>();
		Light[] lights = this.GetComponentsInChildren<Light>();

		foreach(Renderer rend in rends) {
			rend.enabled = show;
		}

		foreach (Light light in lights) {

			light.enabled = show;

		}

	}
}
