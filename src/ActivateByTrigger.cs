/*
 * Drives an ActivatableObject from trigger contacts. A matching non-trigger collider that enters
 * or stays in this trigger activates the object. If the object was set to auto-deactivate, the
 * last such collider leaving deactivates it. OnEnable takes over the object's auto-deactivate flag
 * so that activation doesn't undo itself at once, and _collidersActivating tracks the colliders
 * holding the activation. With attraction on, FixedUpdate also drops colliders that left or were
 * disabled and pulls the first remaining one toward an attractor point.
 */
using UnityEngine;

[RequireComponent(typeof(ActivatableObject), typeof(Collider))]
public class ActivateByTrigger : MonoBehaviour 
{
    /// <summary>
    /// Layer mask of colliders that may activate; -1 sets every bit and so accepts all layers.
    /// </summary>
    public LayerMask _activatedBy = -1;
    public bool _attract = false;
    public Transform _attractor = null;
    public float _attractorForce = 5f;

    private ActivatableObject _activatableObject;
    private bool _deactivateOnExit;
    System.Collections.Generic.List<Collider> _collidersActivating;
    /// <summary>
    /// Holds removals separately, since _collidersActivating can't be modified while it is being
    /// enumerated.
    /// </summary>
    System.Collections.Generic.List<Collider> _objectsToRemove;

    protected void Awake()
    {
        _activatableObject = GetComponent<ActivatableObject>();
        _collidersActivating = new System.Collections.Generic.List<Collider>();
        _objectsToRemove = new System.Collections.Generic.List<Collider>();
    }

    protected void OnEnable()
    {
        if (_attract && _attractor == null)
        {
            Debug.LogError("Attractor is null, and is required if Attract is set to True");
            _attract = false;
        }

        //We want to store this as the ActivateByTrigger will want to activate the script, but we dont want it to deactivate at the same time
        _deactivateOnExit |= _activatableObject._autoDeactivate;
        _activatableObject._autoDeactivate = false;
    }

    protected void FixedUpdate()
    {
        //AttractTo
        if (_attract && _collidersActivating.Count > 0)
        {

            foreach (Collider c in _collidersActivating)
            {
                // collider is this component's own trigger; overlapping bounds are used as the
                // test for still being inside.
                if (!collider.bounds.Intersects(c.bounds) || !c.enabled)
                {
                    _objectsToRemove.Add(c);
                }
            }
            //Remove all results not in bounds, and disabled
            foreach (Collider c in _objectsToRemove)
            {
                _collidersActivating.Remove(c);
            }
            _objectsToRemove.Clear();

            //Now we add force to the first thing in the collider list
            if ((_collidersActivating.Count > 0) && (_collidersActivating[0] != null))
            {
                Rigidbody rbody = _collidersActivating[0].rigidbody;

                if (rbody != null)
                {
                    Vector3 dir = (_attractor.transform.position - rbody.position);
                    dir.Normalize();
                    // The force is a normalized direction times _attractorForce, so its strength
                    // doesn't depend on distance; it is applied at the attractor's position.
                    rbody.AddForceAtPosition(dir * _attractorForce, _attractor.transform.position, ForceMode.Force);
                }
            }
            else if (_deactivateOnExit && _collidersActivating.Count == 0)
            {
                _activatableObject.Deactivate();
            }
        }
    }


    protected void OnTriggerEnter(Collider other)
    {
        if (!this.enabled)
        {
            return;
        }

        // Entries are ignored once the object is activated, so only colliders seen while it is
        // inactive are tracked.
        if (_activatableObject.IsActivated)
        {
            return;
        }

        if (other.isTrigger)
        {
            return;
        }

        // The layer index becomes a single bit that is tested against the mask; for example, layer
        // 8 gives 256.
        int i = 1 << other.gameObject.layer;
        if ((_activatedBy == -1) || ((i & _activatedBy) != 0))
        {
            _collidersActivating.Add(other);
            _activatableObject.Activate();
        }
    }

    protected void OnTriggerStay(Collider other)
    {

        if (!this.enabled)
        {
            return;
        }

        if (_activatableObject.IsActivated)
        {
            return;
        }

        if (other.isTrigger)
        {
            return;
        }

        int i = 1 << other.gameObject.layer;
        if ((_activatedBy == -1) || ((i & _activatedBy) != 0))
        {
            // Stay fires every physics step, so the Contains check keeps a collider from being
            // listed twice.
            if (!_collidersActivating.Contains(other))
            {
                _collidersActivating.Add(other);
            }
            _activatableObject.Activate();

        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (!this.enabled)
        {
            return;
        }
        if (other.isTrigger)
        {
            return;
        }

        _collidersActivating.Remove(other);

        // In Unity, destroyed colliders compare equal to null and send no exit, so they are purged
        // here before the count is checked.
        _collidersActivating.RemoveAll(c => c == null);

        if (_deactivateOnExit && _collidersActivating.Count == 0)
        {
            //and deactivate once done
            _activatableObject.Deactivate();
        }
    }
}
