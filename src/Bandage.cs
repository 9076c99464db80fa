/*
 * Simulates one bandage fired from the player's bandage point toward a tap, driven by
 * CurrentBandageState in FixedUpdate. Shooting ends at the maximum distance or on slowing down,
 * and the bandage then withdraws on a spring until it is within half that distance, when it is
 * destroyed. When the end point sticks to something, the event only records the target and sets
 * flags; the joints are built on the next physics step in UpdateAttached. Detaching or hitting an
 * enemy reconfigures the spring and destroys the object 0.1 s later, and `_onDestroy` fires once.
 */
using System;
using UnityEngine;
using System.Collections;

public class Bandage : MonoBehaviour
{
    /// <summary>
    /// Detached values feed CreateSpringJoint and Detach; attached values feed
    /// UpdateSpringJointAttachedValues.
    /// </summary>
    public float _detachedSpringJointDamper;
    public float _detachedSpringJointMinDistance;
    public float _detachedSpringJointMaxDistance;
    public float _attachedSpringJointDamper;
    public float _attachedSpringJointMinDistance;

    public float _detachedSpringJointSpring = 8f;
    public float _attachedSpringJointSpring = 2f;
    public float _attachedSpringJointMaxDistance = 5f;

    /// <summary>
    /// These multiply `_detachedSpringJointSpring`: with the defaults, withdrawing uses 8*5 = 40
    /// and Detach uses 8*10 = 80.
    /// </summary>
    public float _stateWithdrawingSpringModifier = 5f;
    public float _stateDetachedSpringModifier = 10f;

    private const string END_POINT = "EndPoint";
    private const string BANDAGE_POINT = "BandagePoint";
    private const string TOUCH_EFFECT = "TouchEffect";

	private Transform _trans;
	private LineRenderer _lineRenderer;

    public BandageState CurrentBandageState
    {
        get; private set;
    }

    private Transform _playerBandagePoint;
    private Rigidbody _playerRigidBody;

    private Transform _endPoint;
    private Rigidbody _endPointRigidBody;
    private SpringJoint _endSpringJoint;
    private HingeJoint _endHingeJoint;

    public GameObject AttachedTo
    {
        get; private set;
    }

    public Transform EndPoint
    {
        get; private set;
    }

    private System.Action<Bandage> _onAttached;
    private System.Action<Bandage> _onDestroy;

    public float BandageSpring
    {
        get { return _endSpringJoint.spring; }
        set { _endSpringJoint.spring = value; }
    }

    /// <summary>
    /// Starting at -1 means the first shooting step can never pass the slowdown test, because a
    /// magnitude is never below -1.
    /// </summary>
    private float _prevVelocity = -1f;
    private float _maxDistance;
    private Vector3 _attachedToPosition;

    /// <summary>
    /// Set by the stick callback and each consumed once by UpdateAttached on the physics step.
    /// </summary>
    private bool _createHingeJoint;
    private Rigidbody _connectedRigidBody;
    private bool _createSpringJoint;
    private bool _updateSpringJoint;

    public HitObject HitObject { get; private set; }

    /// <summary>
    /// Needs Awake and OnEnable to have run, so that `_trans`, the end point and the player's
    /// bandage point are cached.
    /// </summary>
    public void Shoot(Vector2 tapPosition, float shootForce, float maxDistance, Action<Bandage> onAttached, Action<Bandage> onDestroy)
    {
        _onAttached = onAttached;
        _onDestroy = onDestroy;

        _maxDistance = maxDistance;

        // The camera's distance to the z = 0 plane; for a camera looking along z, the ray point at
        // this distance lies on that plane (for example, a camera at z = -10 gives 10).
        float orthographicCameraZ = Vector3.Distance(Camera.main.transform.position, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0));
        Vector3 tapInWorldSpace = Camera.main.ScreenPointToRay(tapPosition).GetPoint(orthographicCameraZ);
        tapInWorldSpace.z = 0;

        ParticleSystem touchEffect = _trans.FindChild(TOUCH_EFFECT).GetComponentInChildren<ParticleSystem>();
        touchEffect.transform.position = tapInWorldSpace;
        touchEffect.Play();
        StartCoroutine(DestroyTouchEffect(touchEffect));
        // The force grows with tap distance. For example, a tap 4 units away with shootForce 50
        // pushes with magnitude 200.
        _endPointRigidBody.AddForce((tapInWorldSpace - _playerBandagePoint.position)*shootForce);
        CurrentBandageState = BandageState.Shooting;
    }

    public void Detach()
    {
        // The state is set first, so later stick events return early.
        CurrentBandageState = BandageState.Detached;

        if (_endPoint != null)
        {
            _endPoint.gameObject.layer = LayerMask.NameToLayer("IgnoreAllCollisions");
            _endPoint.GetComponent<SphereCollider>().enabled = false;
        }
        
        // Removes the pin to the target so the end point is free to move.
        Destroy(_endHingeJoint);

        if (_endSpringJoint != null)
        {
            _endSpringJoint.connectedBody = null;
            // With no connected body the anchor is in world space, so the spring pulls toward the
            // player's current point.
            _endSpringJoint.connectedAnchor = _playerBandagePoint.position;
            _endSpringJoint.spring = _detachedSpringJointSpring * _stateDetachedSpringModifier;
            _endSpringJoint.damper = _detachedSpringJointDamper;
            _endSpringJoint.minDistance = _detachedSpringJointMinDistance;
            _endSpringJoint.maxDistance = _detachedSpringJointMaxDistance;
        }

        // The object is destroyed after a 0.1 s delay.
        DestroyBandage(0.1f);
    }

    private void CreateSpringJoint()
    {
        _endSpringJoint = _endPoint.gameObject.AddComponent<SpringJoint>();
        // Auto-configure is off so anchors assigned later are used exactly as given.
        _endSpringJoint.autoConfigureConnectedAnchor = false;
        _endSpringJoint.spring = _detachedSpringJointSpring;
        _endSpringJoint.damper = _detachedSpringJointDamper;
        _endSpringJoint.minDistance = _detachedSpringJointMinDistance;
        _endSpringJoint.maxDistance = _detachedSpringJointMaxDistance;
    }

    private void UpdateSpringJointAttachedValues()
    {
        // With a connected body the anchor is read in that body's local space, hence the bandage
        // point's local position under the player.
        _endSpringJoint.connectedAnchor = _playerBandagePoint.localPosition;
        _endSpringJoint.connectedBody = _playerRigidBody;
        _endSpringJoint.damper = _attachedSpringJointDamper;
        _endSpringJoint.spring = _attachedSpringJointSpring;
        _endSpringJoint.minDistance = _attachedSpringJointMinDistance;
        _endSpringJoint.maxDistance = _attachedSpringJointMaxDistance;
    }

    private void CreateHingeJoint(Vector3 anchor, Rigidbody connectedRigidBody)
    {
        // Velocities are zeroed only for dynamic bodies, so the hinge starts from rest.
        if (connectedRigidBody != null && !connectedRigidBody.isKinematic)
        {
            connectedRigidBody.velocity = Vector3.zero;
            connectedRigidBody.angularVelocity = Vector3.zero;
            _endPointRigidBody.velocity = Vector3.zero;
            _endPointRigidBody.angularVelocity = Vector3.zero;
        }
        Physics.IgnoreCollision(_endPointRigidBody.collider, AttachedTo.collider);
        // The end point is moved onto the anchor, in this object's local space, before the hinge
        // is added, so the hinge pins it there.
        _endPoint.localPosition = _trans.InverseTransformPoint(anchor);

        _endHingeJoint = _endPoint.gameObject.AddComponent<HingeJoint>();
        _endHingeJoint.enableCollision = false;
        // Hinging about the z axis lets the bandage swing in the x-y plane.
        _endHingeJoint.axis = new Vector3(0, 0, 1);
        _endHingeJoint.connectedBody = connectedRigidBody;
        _endHingeJoint.useSpring = false;
        if (connectedRigidBody != null)
        {
            _endHingeJoint.enableCollision = false;
        }
    }

    /// <summary>
    /// The callback is cleared after its first call, so repeated calls during the 0.1 s delay
    /// before destruction don't notify twice.
    /// </summary>
    private void DestroyBandage(float seconds)
    {
        if (_onDestroy != null) _onDestroy(this);
        _onDestroy = null;
        // Unity's overloaded equality makes these checks false once the object has been destroyed.
        if(this != null && gameObject != null) 
            Destroy(gameObject, seconds);
    }

    public void UpdateBandageLine()
    {
        _lineRenderer.SetPosition(0, _playerBandagePoint.position);
        _lineRenderer.SetPosition(1, _endPoint.position);
    }

    /// <summary>
    /// The hinge is built first. The spring is created only when the bandage came from Shooting,
    /// because UpdateShooting already made one on the way into Withdrawing.
    /// </summary>
    public void UpdateAttached()
    {
        if (_createHingeJoint)
        {
            _createHingeJoint = false;
            CreateHingeJoint(_attachedToPosition, _connectedRigidBody);
        }
        
        if (_createSpringJoint)
        {
            _createSpringJoint = false;
            CreateSpringJoint();
        }


        if (_updateSpringJoint)
        {
            _updateSpringJoint = false;
            UpdateSpringJointAttachedValues(); 
        }
    }

    public void UpdateShooting()
    {
        float currentDistance = Vector3.Distance(_playerBandagePoint.position, _endPoint.position);
        // Withdraws at the maximum distance, or when speed is falling and below 0.5. For example,
        // 0.6 then 0.4 withdraws, but 0.3 then 0.4 keeps shooting.
        if (currentDistance >= _maxDistance ||
            (_endPointRigidBody.velocity.magnitude < _prevVelocity && _endPointRigidBody.velocity.magnitude < 0.5f))
        {
            CurrentBandageState = BandageState.Withdrawing;
            // This spring has no connected body; UpdateWithdrawing re-aims its world anchor on
            // every step.
            CreateSpringJoint();
        }
        
        _prevVelocity = _endPointRigidBody.velocity.magnitude;
    }

    public void UpdateWithdrawing()
    {
        float currentDistance = Vector3.Distance(_playerBandagePoint.position, _endPoint.position);

        if (_endSpringJoint != null)
        {
            _endSpringJoint.connectedAnchor = _playerBandagePoint.position;
            _endSpringJoint.spring = _detachedSpringJointSpring*_stateWithdrawingSpringModifier;
        }

        _endPoint.collider.enabled = false;

        // For example, with a maximum of 10 the bandage is destroyed once within 5 units of the
        // player.
        if (currentDistance < _maxDistance / 2f)
        {
            DestroyBandage(0.1f);
        }
    }

    public void UpdateDetached()
    {
        // While detached, each step resets the spring to the withdrawing multiplier (40 by
        // default) in place of Detach's value.
        UpdateWithdrawing();
    }

    private void UpdateLifting()
    {
        UpdateAttached();
    }


    //Touchscreen effect display
    public IEnumerator DestroyTouchEffect(ParticleSystem touchEffect)
    {
        // Waits for the particle duration plus a 0.1 s margin before removing the effect.
        yield return new WaitForSeconds(touchEffect.duration + 0.1f);
        Destroy(touchEffect.gameObject);
    }


	protected void Awake()
	{
		_trans = transform;
		_lineRenderer = _trans.GetComponent<LineRenderer>();
		
		_endPoint = _trans.FindChild(END_POINT);
	    EndPoint = _endPoint;
		// Subscribed once per instance in Awake, unlike the enemy-hit handler, which is added in
		// OnEnable.
		_endPoint.GetComponent<BandageEndPoint>().OnStickBandage += OnEndPointStickBandage;
		_endPointRigidBody = _endPoint.GetComponent<Rigidbody>();

        Transform player = GameManager.Instance.Player.transform;
		_playerBandagePoint = player.FindChild(BANDAGE_POINT);
        _playerRigidBody = player.rigidbody;
        HitObject = _endPoint.GetComponent<HitObject>();
	}

    protected void OnEnable()
    {
        // Each enable starts the bandage at the player's bandage point.
        _trans.position = _playerBandagePoint.position;
        HitObject.OnHitEnemy += OnBandageHitEnemy;
        // The player and the end point never collide with each other.
        Physics.IgnoreCollision(_playerRigidBody.collider, _endPoint.collider);
    }

    protected void FixedUpdate()
    {
        switch (CurrentBandageState)
        {
            case BandageState.None:
                return;
            case BandageState.Shooting:
                UpdateShooting();
                break;
            case BandageState.Withdrawing:
                UpdateWithdrawing();
                break;
            case BandageState.Attached:
                UpdateAttached();
                break;
            case BandageState.Lifting:
                UpdateLifting();
                break;
            case BandageState.Detached:
                UpdateDetached();
                break;
            default:
                break;
        }


        // The line is redrawn every step except in the None state, which returns earlier.
        UpdateBandageLine();
    }

	private void OnEndPointStickBandage(Vector3 point, GameObject stuckTo)
	{
        // Only the first stick counts, and only while shooting or withdrawing.
        if (CurrentBandageState == BandageState.Detached || CurrentBandageState == BandageState.Attached ||
            CurrentBandageState == BandageState.Lifting)
        {
            return;
        }
        
        // Removing the hit component stops a stuck bandage from detaching on enemy hits.
        Destroy(HitObject);
        
        AttachedTo = stuckTo;
		Transform parent = stuckTo.transform;
		_connectedRigidBody = stuckTo.rigidbody;
		
		// Poles anchor at the pole's x and y, pickups with a body at their collider centre, and
		// anything else at the contact point.
		if (stuckTo.layer == LayerMask.NameToLayer("Poles"))
		{
			_attachedToPosition = new Vector3(parent.position.x, parent.position.y , _endPoint.position.z);
		}
        else if (stuckTo.layer == LayerMask.NameToLayer("PickUpObjects") && _connectedRigidBody != null)
        {
            _attachedToPosition = stuckTo.collider.bounds.center;
        }
        else
        {
            _attachedToPosition = point;
        }

	    _createHingeJoint = true;

        if (CurrentBandageState == BandageState.Shooting)
        {
            _createSpringJoint = true;
        }

	    _updateSpringJoint = true;

        // A target with a rigidbody means Lifting, otherwise Attached; both states run
        // UpdateAttached.
        if (stuckTo.rigidbody != null)
        {
            CurrentBandageState = BandageState.Lifting;
        }
        else
        {
            CurrentBandageState = BandageState.Attached;
        }

	    if (_onAttached != null)
	    {
	        _onAttached(this);
	    }
    }

    private void OnBandageHitEnemy(HitObject hitObject, EnemyHitPoints enemy)
    {
        // Creating the spring first gives Detach one to configure, even when the enemy is hit
        // while still shooting.
        CreateSpringJoint();
        Detach();
    }

    public enum BandageState
    {
        None,
        Shooting,
        Withdrawing,
        Attached,
        Lifting,
        Detached,
    }
}
