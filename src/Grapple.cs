/*
 * Pulls a grapple to the player once its HitObject reports a hit: a FixedJoint binds it to the
 * player's rigidbody, and a SpringJoint anchored at the shoot point gets stiffer each physics
 * step. A LineRenderer is redrawn every FixedUpdate from the shoot point to this object. OnEnable
 * relies on the HitObject fetched in Awake.
 */
using System.Collections;
using UnityEngine;

public class Grapple : MonoBehaviour
{
    public float _pullSpeed = 1.0f;

    HitObject _hitObject = null;
    LineRenderer _lineRend = null;

    Transform _shootPoint = null;
    Transform _trans = null;

    SpringJoint _springJoint = null;
    FixedJoint _fixedJoint = null;

    private void UpdateLineRenderer()
    {
        _lineRend.SetPosition(0, _shootPoint.position);
        _lineRend.SetPosition(1, _trans.position);
    }

    private IEnumerator GrapplePull()
    {
        while(enabled)
        {
            // Spring starts at 0 and grows by _pullSpeed per second. For example, with _pullSpeed
            // 1, spring is about 3 after 3 seconds. The loop ends when the component is disabled.
            _springJoint.spring += _pullSpeed * Time.deltaTime;

            yield return new WaitForFixedUpdate();
        }
    }

    #region Unity Events
    protected void Awake()
    {
        _hitObject = GetComponent<HitObject>();
        _lineRend = GetComponent<LineRenderer>();

        _trans = transform;
        // Until a hit supplies a ShootPoint, the line runs from this object to itself.
        _shootPoint = _trans;
    }

    protected void OnEnable()
    {
        _hitObject.OnHitPlayer = OnHitPlayer;
    }

    protected void FixedUpdate()
    {
        UpdateLineRenderer();

        if(_springJoint != null)
        {
            // The anchor is moved every step so the pull follows a moving shoot point.
            _springJoint.connectedAnchor = _shootPoint.position;
        }
    }
    #endregion Unity Events

    private void OnHitPlayer(HitObject hitObject, PlayerHitPoints hitPoints)
    {
        if (hitObject.ShootPoint != null)
        {
            _shootPoint = hitObject.ShootPoint;
        }

        // Each hit adds a new pair of joints and starts another pull coroutine.
        _springJoint = gameObject.AddComponent<SpringJoint>();
        _springJoint.autoConfigureConnectedAnchor = false;
        _springJoint.connectedAnchor = _shootPoint.position;
        _springJoint.spring = 0.0f;
        _springJoint.damper = 0.0f;
        _springJoint.minDistance = 0.0f;
        // Zero min and max distance make the spring pull toward zero separation.
        _springJoint.maxDistance = 0.0f;

        _fixedJoint = gameObject.AddComponent<FixedJoint>();
        _fixedJoint.connectedBody = hitPoints.rigidbody;

        StartCoroutine(GrapplePull());
    }
}
