/*
 * On a collision with an object whose layer is in _sticksTo, invokes OnStickBandage, if it is set,
 * with the first contact point and the hit object.
 */
using System;
using UnityEngine;

public class BandageEndPoint : MonoBehaviour
{
    public LayerMask _sticksTo = ~0;

    public Action<Vector3, GameObject> OnStickBandage;

    protected void OnCollisionEnter(Collision collision)
    {
        int bitMask = (1 << collision.gameObject.layer);
        if (_sticksTo == ~0 || (bitMask & _sticksTo) != 0)
        {
            if (OnStickBandage != null) OnStickBandage(collision.contacts[0].point, collision.gameObject);
        }
    }
}
