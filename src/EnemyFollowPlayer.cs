using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Enemy follow player.
/// Has the enemy follow the player when the player is in trigger.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class EnemyFollowPlayer : MonoBehaviour
{
	private const float ROTATION_SPEED = 10.0f;

	// The speed this enemy will follow the player
	public float _followSpeed = 5.0f;
	// Do we want to pause follow on hit player?
	public bool _pauseOnHitPlayer = true;
	// The time to pause when hitting player
	public float _pauseTime = 1.0f;

	// Owners rigidbody
	private Rigidbody _rigidBody;
	// The players transform the enemy is to follow
	private Transform _playerTrans;

	// Has the enemy been set to follow?
	private bool _followsPlayer = true;
	// Has the player entered the trasform of this gameobject?
	private bool _isFollowingPlayer;

	// Owners HitObject
	private HitObject _hitObject;

	/// <summary>
	/// Gets a value indicating whether this instance is following.
	/// </summary>
	public bool IsFollowing { 
		// True only while the player is inside the trigger and following hasn't been paused or
		// turned off.
		get { return _isFollowingPlayer && FollowingAllowed; } 
	}

	public bool FollowingAllowed {
		get { return _followsPlayer; }
		private set { _followsPlayer = value; }
	}

	/// <summary>
	/// Will demine if the enemy is following the player
	/// </summary>
	/// <param name="follows">If set to <c>true</c> this instance will follow.</param>
	public void FollowPlayer (bool follows)
	{
		FollowingAllowed = follows;
	}

	/// <summary>
	/// Stops following for _pauseTime seconds, then always turns following back on, even if another
	/// caller switched it off in between.
	/// </summary>
	IEnumerator PauseFollowPlayer ()
	{
		FollowPlayer(false);
		yield return new WaitForSeconds(_pauseTime);
		FollowPlayer(true);
	}

	protected void Awake () 
	{
		// Get rigidbody from this gameobject
		_rigidBody = transform.rigidbody;

		if (_rigidBody == null) {
			// Check if parent has a rigidbody we can use
			_rigidBody = transform.GetComponentInParent<Rigidbody>();

			// Check the rigidbody was found in patent is not still null
			if (_rigidBody == null) {
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Rigid Body. A RigidBody must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", gameObject.name));
				// Disabling keeps FixedUpdate from running, since it reads _rigidBody.
				enabled = false;
			}
		}

		// Get the player transform
		_playerTrans = GameManager.Instance.Player.transform;
		// Get the owners HitObject
		_hitObject = GetComponent<HitObject>();

		if (_hitObject == null) {
			// Check if parent has HitObject we can use
			_hitObject = GetComponentInParent<HitObject>();
			
			// Check the hit object was found in patent is not still null
			if (_hitObject == null) {
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Hit Object. A HitObject must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", gameObject.name));
				enabled = false;
			}
		}
	}

	/// <summary>
	/// Runs after Awake, so _hitObject has already been looked up here. Any trigger SphereCollider
	/// on this object or its children is accepted.
	/// </summary>
	protected void OnEnable ()
	{
		// Make sure we have a sphere collider on with set to trigger
		List<SphereCollider> sc = new List<SphereCollider>(GetComponentsInChildren<SphereCollider>());
		// Sphere collider not found?
		if ( sc.Find( delegate(SphereCollider col) { return col.isTrigger; }) == null) {
			Debug.LogError(string.Format("You need a Sphere Collider which is set to Trigger on enemy {0}. Disabling component...", gameObject.name));
			enabled = false;
		}

		if (!_pauseOnHitPlayer) {
			return;
		}

		// Check for time set and auto disable
		if (_pauseOnHitPlayer && _pauseTime <= 0) {
			_pauseTime = 0.0f;
			_pauseOnHitPlayer = false;
			return; 
		}

		if (_hitObject == null) {
			Debug.LogWarning(string.Format("You need a Hit Object on enemy {0} when _pauseOnHitPlayer == true. Disabling _pauseOnHitPlayer...", gameObject.name));
			_pauseOnHitPlayer = false;
			return;
		}

		// Add the event listener, in this case need OnHitPlayer
		_hitObject.OnHitPlayer += OnHitPlayer;
	}

	protected void OnDisable ()
	{
		if (_hitObject != null) {
			_hitObject.OnHitPlayer -= OnHitPlayer;
		}
	}

	protected void FixedUpdate ()
	{
		// Check the enemy is grounded and that we a following the player and that the distance is greater than 2
		if (IsFollowing && _rigidBody.IsGrounded() && 
		    Vector3.Distance(_rigidBody.position, _playerTrans.position) > 2) {
			// Gets the players position relative to the enemies position
			Vector3 targetPosition = _playerTrans.position - _rigidBody.position;
			targetPosition.Normalize();
			// Apply a normalized position to the  rigid body to create movement
			_rigidBody.MovePosition( (Vector3.Lerp(_rigidBody.position, _rigidBody.position + targetPosition, _followSpeed * Time.deltaTime)));
			
			// Turn to following the player
			EnemyLookAt();
		}
	}

	private void EnemyLookAt()
	{
		// Difference between the two vectors
		var diff = new Vector3(_playerTrans.position.x, _rigidBody.position.y, _rigidBody.position.z) - _rigidBody.position;
		var angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		var newRot = Quaternion.AngleAxis(angle, Vector3.up);
		// Turns part of the way each step. For example, 10 * 0.02 = 0.2 of the remaining rotation.
		_rigidBody.rotation = (Quaternion.Slerp(_rigidBody.rotation, newRot, ROTATION_SPEED * Time.deltaTime));

	}

	protected void OnTriggerEnter(Collider collider)
	{
		if (!enabled) {
			return;
		}

		// Paused or turned-off enemies ignore the player entering.
		if (!_followsPlayer) {
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			_isFollowingPlayer = true;
		}
	}

	protected void OnTriggerStay(Collider collider)
	{
		// Check if this script is disabled
		if (!enabled) {
			return;
		}

		// Stops calling every physics cycle when already following
		if (IsFollowing || !_followsPlayer) {
			// Catches a player who is already inside when following resumes, because
			// OnTriggerEnter won't fire again for them.
			return;
		}

		// Extra check for player in trigger
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			_isFollowingPlayer = true;
		}
	}

	protected void OnTriggerExit (Collider collider)
	{
		// If we have left the trigger stop following
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			// Not gated on enabled, so the flag clears whenever the player leaves.
			_isFollowingPlayer = false;
		}
	}

	protected void OnHitPlayer (HitObject hitObject, PlayerHitPoints tutDeath)
	{
		StartCoroutine(PauseFollowPlayer());
	}
}
