/*
 * Activation makes each listed boulder rigidbody dynamic, activates the gravity well and starts a
 * coroutine that darkens the lights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class L15FinalSection : ActivatableObject
{
    public List<Rigidbody> _fallingBoulders;
    public List<Light> _lights;
    public GravityWell _gravityWell;
    
        
    public override void Activate()
    {
        foreach (var item in _fallingBoulders)
        {
            Debug.Log(item.name);
            item.isKinematic = false;
            item.WakeUp();
        }

        _gravityWell.Activate();
        StartCoroutine(FadeOutLights());
    }

    IEnumerator FadeOutLights()
    {
        while(enabled)
        {
            foreach (var light in _lights)
            {
                // Each frame moves every light 10% of the remaining way toward black. For example,
                // a channel at 1.0 goes to 0.9 and then 0.81. It never reaches exact black, so the
                // loop runs until the component is disabled.
                light.color = Color.Lerp(light.color, Color.black, 0.1f);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    protected override void DeactivateNow()
    {
    }
}
