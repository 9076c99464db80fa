/*
 * Makes a trigger volume that cancels gravity for rigidbodies inside it and pushes them along the
 * volume's up axis. Trigger enter and exit keep the list of bodies inside up to date whether or
 * not the well is active. Activate and DeactivateNow add or remove the drag and gravity change for
 * every listed body, but only when the state actually flips. While active, FixedUpdate pulls each
 * body toward the central axis and pushes it up when it is slow. Bodies whose bounds no longer
 * overlap the well are dropped after the loop.
 */
using UnityEngine;

using System.Collections.Generic;

public class GravityWell : ActivatableObject
{
    /// <summary>
    /// ~0 means every layer and skips the mask test in the trigger handlers.
    /// </summary>
    public LayerMask _activeOn = ~0;

    public float _force = 5.0F;

    public float _dragIncrease = 5.0F;

    private List<Rigidbody> _objectsInGravityWell;
    /// <summary>
    /// Holds bodies to drop so the main list is not changed while FixedUpdate iterates it.
    /// </summary>
    private List<Rigidbody> _objectsToRemove;

    private Transform _trans;
    /// <summary>
    /// World-space up, computed once in Awake, so later rotation of the well does not change the
    /// push direction.
    /// </summary>
    private Vector3 _localUp;

    private ParticleSystem _wellParticles;
    private SoundEffectManager _soundEffectsMan;

    public override void Activate()
    {
        // The effect is added only on an off-to-on change, so calling Activate again does not
        // stack drag.
        if (!IsActivated)
        {
            foreach (Rigidbody rb in _objectsInGravityWell)
            {
                AddWellEffect(rb);
            }
        }
        IsActivated = true;
        _wellParticles.Play(true);

        _soundEffectsMan.Play();

        if (_autoDeactivate)
            Deactivate();
    }

    protected override void DeactivateNow()
    {
        if (IsActivated)
        {
            foreach (Rigidbody rb in _objectsInGravityWell)
            {
                RemoveWellEffect(rb);
            }
        }
        IsActivated = false;
        _wellParticles.Stop(true);

        _soundEffectsMan.Stop();
    }

    private void AddWellEffect(Rigidbody rb)
    {
        // Drag rises and falls by the same amount, so adds and removes must pair up: base 1
        // becomes 6 and returns to 1.
        rb.drag += _dragIncrease;
        rb.useGravity = false;
    }

    private void RemoveWellEffect(Rigidbody rb)
    {
        rb.drag -= _dragIncrease;
        rb.useGravity = true;
    }

    protected void Awake()
    {
        _objectsInGravityWell = new List<Rigidbody>();
        _objectsToRemove = new List<Rigidbody>();
        _trans = transform;
        _localUp = _trans.TransformDirection(Vector3.up);
        _wellParticles = GetComponentInChildren<ParticleSystem>();
        _soundEffectsMan = GetComponent<SoundEffectManager>();
    }

    protected void OnEnable()
    {
        // Particles travel the full length of the well: force 5 gives speed 0.5, so a height of 4
        // gives a lifetime of 8 s, and the emission rate equals the force.
        _wellParticles.startSpeed = _force / 10;
        // If local up lies along world x the well is sideways, so its x extent is the travel
        // length.
        if (Mathf.Approximately(Mathf.Abs(_localUp.x), 1.0F))
        {
            _wellParticles.startLifetime = collider.bounds.size.x / _wellParticles.startSpeed;
        }
        else
        {
            _wellParticles.startLifetime = collider.bounds.size.y / _wellParticles.startSpeed;
        }
        _wellParticles.emissionRate = _wellParticles.startSpeed * 10;

        if (IsActivated)
            Activate();
        else
            DeactivateNow();
    }

    protected void OnTriggerEnter(Collider other)
    {
        // Converts the layer index to its mask bit, for example layer 8 becomes 256.
        int objectLayerMask = (1 << other.gameObject.layer);

        if ((_activeOn == ~0 || (objectLayerMask & _activeOn) != 0) && other.rigidbody != null && !other.isTrigger)
        {
            // A body with several colliders enters once, so its drag is added only once.
            if (_objectsInGravityWell.Find(rb => rb == other.rigidbody) != null)
                return;

            _objectsInGravityWell.Add(other.rigidbody);

            if (IsActivated)
                AddWellEffect(other.rigidbody);
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        int objectLayerMask = (1 << other.gameObject.layer);

        if ((_activeOn == ~0 || (objectLayerMask & _activeOn) != 0) && other.rigidbody != null && !other.isTrigger)
        {
            if (_objectsInGravityWell.Find(rb => rb == other.rigidbody) == null)
                return;

            _objectsInGravityWell.Remove(other.rigidbody);

            if (IsActivated)
                RemoveWellEffect(other.rigidbody);
        }
    }

    protected void FixedUpdate()
    {
        if (_objectsInGravityWell.Count > 0 && IsActivated)
        {
            foreach (Rigidbody rb in _objectsInGravityWell)
            {

                // Catches bodies that left the bounds without an exit event.
                if (!rb.collider.bounds.Intersects(collider.bounds))
                {
                    _objectsToRemove.Add(rb);
                    continue;
                }

                // Drops the local x and z, which gives the point on the well's central axis at the
                // body's height. The body then moves toward that point by about deltaTime units
                // per step.
                Vector3 projected = _trans.InverseTransformPoint(rb.position);
                projected = new Vector3(0.0F, projected.y, 0.0F);
                projected = _trans.TransformPoint(projected);

                Vector3 dir = projected - rb.position;
                dir.Normalize();
                rb.MovePosition(Vector3.Lerp(rb.position, rb.position + dir, Time.deltaTime));


                // Pushes only while speed is below half the force, for example under 2.5 with
                // force 5, which caps the rise speed.
                if (rb.velocity.magnitude < _force / 2.0F)
                {
                    rb.AddForce(_localUp * _force, ForceMode.Force);
                }
            }
            if (_objectsToRemove.Count > 0)
            {
                foreach (Rigidbody rb in _objectsToRemove)
                {
                    _objectsInGravityWell.Remove(rb);
                    RemoveWellEffect(rb);
                }
                _objectsToRemove.Clear();
            }
        }
    }
}
