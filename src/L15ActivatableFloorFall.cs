/*
 * Drives a scripted floor collapse. When activated, it stops the linked falling platforms from
 * respawning. A coroutine then detaches bandages, jolts each floor briefly, releases them all and
 * finally destroys them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class L15ActivatableFloorFall : ActivatableObject 
{
    public List<Transform> _fallingFloors;
    public List<FallingPlatform> _fallingPlatforms;

	public override void Activate ()
    {
	    IsActivated = true;
        
        foreach (var item in _fallingPlatforms)
        {
            item._respawn = false;
        }
        
        StartCoroutine(FloorFall());
	}
	
	
	protected override void DeactivateNow ()
	{
	}
	
    IEnumerator FloorFall()
    {
        GameManager.Instance.ActionManager.BandageManager.DetachAll();
        yield return new WaitForSeconds(3);
        foreach (var item in _fallingFloors)
        {
            item.rigidbody.isKinematic = false;
            item.rigidbody.WakeUp();
            // Three fixed physics steps let the floor drop a little before it is frozen again;
            // floors are jolted one at a time.
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            item.rigidbody.isKinematic = true;
        }

        yield return new WaitForSeconds(10);

        foreach (var item in _fallingFloors)
        {
            item.rigidbody.isKinematic = false;
            item.rigidbody.WakeUp();
        }

        yield return new WaitForSeconds(10);

        foreach (var item in _fallingFloors)
        {
            // Each floor is destroyed one second after this call.
            Destroy(item.gameObject, 1);
        }
    }
}
