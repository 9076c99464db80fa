using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Enemy follow path.
/// Has the enemy follow the points defined in the array. This means the enemy will go from one point
/// to the other, starting over after the last one, until movement is disabled or the path points list is empty.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class EnemyFollowPath : MonoBehaviour
{
	private const float ROTATION_SPEED = 10.0f;

	// The list of points this enemy will follow
	public List<Transform> _pathPoints;
	// The enemies speed
	public float _movingSpeed = 5.0f;
	
	// owners transform
	private Transform _trans;
	// owners rigidbody
	private Rigidbody _rigidBody;
	// Enemy follow player instance
	private EnemyFollowPlayer _followPlayer;

	// The point the enemy is currently moving to
	private int _movingToPoint;
	// Stores weather this gameobject has a follow player component
	private bool _hasFollowPlayerComponenet;

	public bool IsMoving { get; private set; }

	// Use this to enable / disable the enemy movement
	public void MoveOnPath (bool move)
	{
		IsMoving = move;
	}

	protected void Awake ()
	{
		_trans = transform;
		_rigidBody = rigidbody;
		_followPlayer = GetComponent<EnemyFollowPlayer>();
	}

	protected void OnEnable()
	{
		if (_followPlayer != null) {
			_hasFollowPlayerComponenet = true;
		}

		if (_pathPoints.Count == 0) {
			Debug.LogWarning(string.Format("Enemy {0} does not have any path set. He will never move!", gameObject.name));
			IsMoving = false; 
		}
		else {
			IsMoving = true;
		}
	}

	protected void FixedUpdate ()
	{
		if ( (_hasFollowPlayerComponenet && _followPlayer.IsFollowing) || 
		     !IsMoving || _pathPoints.Count == 0 || !_rigidBody.IsGrounded() ) {
			return;
		}

		// Get the vector between current position and the point this enemy is moving to
		Vector3 pointsVector = (_pathPoints[_movingToPoint].position - _rigidBody.position);
		pointsVector.Normalize();
		// Update the position with the vector, general speed and fixed deltatime
		_rigidBody.MovePosition((Vector3.Lerp(_rigidBody.position, _rigidBody.position + pointsVector, _movingSpeed * Time.deltaTime)));

		// Turn this enemy to the direction they are following
		EnemyLookAt (_pathPoints[_movingToPoint].position);

		// If the enemy is close to the point switch to the next one
		if (Vector3.Distance(_rigidBody.position, _pathPoints[_movingToPoint].position) < 2) {
			// Increment moving to point
			_movingToPoint++;
			// If point it moving towards is equal to ammount of points starts over
			if (_movingToPoint == _pathPoints.Count) {
				_movingToPoint = 0;
			}
		}
	}

	private void EnemyLookAt (Vector3 point)
	{
		// Difference between the two vectors
		var diff = new Vector3(point.x, _trans.position.y, _trans.position.z) - _trans.position;
		var angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		var newRot = Quaternion.AngleAxis(angle, Vector3.up);
		_trans.rotation = Quaternion.Slerp(_trans.rotation, newRot, ROTATION_SPEED * Time.deltaTime);
	}
}
