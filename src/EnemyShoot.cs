using UnityEngine;
using System.Collections;

/// <summary>
/// Shoots at the player while they are inside this trigger, and halts path and follow movement
/// while shooting.
/// </summary>
public class EnemyShoot : MonoBehaviour
{
	private const float THRESHOLD_ANGLE = 175;
	private const float ROTATION_SPEED = 10.0f;

	public System.Action OnShot;
	
	public GameObject _shotPrefab;
	public Transform _shootPoint;
	public float _shotRateSeconds = 0.5f;
	public float _shotSpeed = 5.0f;
	public float _shotLastsFor = 5.0f;
	
	public bool _shotFollowPlayer;

	private Transform _trans;
	private Rigidbody _rigidBody;

	private Transform _playerTrans;

	private EnemyFollowPath _enemyFollowPath;
	private EnemyFollowPlayer _enemyFollowPlayer;
	private int _shootLoop;

	public bool IsShooting { get; private set; }
	public bool AutoShootAllowed { get; private set; }
	
	/// <summary>
	/// Each call bumps _shootLoop, so any earlier ShootCoroutine sees a different loop number and
	/// ends. At most one loop keeps running.
	/// </summary>
	public void AutomaticShoot (bool shoot)
	{
		AutoShootAllowed = shoot;
		_shootLoop++;
		if (AutoShootAllowed) {
			StartCoroutine(ShootCoroutine(_shootLoop));
		} 
	}

	public void Shoot()
	{
		// Instantiate a shot from the prefab and set its position to the shoot point
		Transform shotTrans = (Instantiate(_shotPrefab, 
		                                   _shootPoint.position, 
		                                   _shootPoint.rotation) as GameObject).transform;

		// Ignore enemys collission when shot is fired
		Physics.IgnoreCollision(shotTrans.collider, _rigidBody.collider);

		if (_shotFollowPlayer) {
			StartCoroutine(ShotFollowPlayer(shotTrans));
		} else {
			StartCoroutine(ShotStraight(shotTrans));
		}

		// Check the event has a method to invoke
		if(OnShot != null) {
			OnShot();
		}

		// Destory the shot after its lasted seconds
		Destroy(shotTrans.gameObject, _shotLastsFor);
	}

	private IEnumerator ShootCoroutine(int loop)
	{
		bool disableEnemyMovement = false;

		// The outer loop polls each physics step. The inner loop fires once every _shotRateSeconds
		// while the player is in range.
		while (enabled && loop == _shootLoop) {
			while (IsShooting && loop == _shootLoop) {
				// Look at the player
				FacePlayer();

				disableEnemyMovement = true;
				EnableEnemyMovement(!disableEnemyMovement);

				Shoot();
				yield return new WaitForSeconds(_shotRateSeconds);
			}

			// Enable movement when not shooting. Done to stop calling every frame
			if (disableEnemyMovement && loop == _shootLoop) {
				disableEnemyMovement = false;
				EnableEnemyMovement(!disableEnemyMovement);
			}
			
			yield return new WaitForFixedUpdate();
		}
	}

	private void EnableEnemyMovement (bool enable)
	{
		// Enable enemy automatic movement
		if (_enemyFollowPath != null) {
			_enemyFollowPath.MoveOnPath(enable);
		}

		// Check for the follow player component
		if (_enemyFollowPlayer != null) {
			_enemyFollowPlayer.FollowPlayer(enable);
		}
	}

	private IEnumerator ShotFollowPlayer (Transform shotTrans)
	{
		HitObject hitObject = shotTrans.GetComponent<HitObject>();
		hitObject.ShootPoint = _shootPoint;
		// Homing: each frame the shot covers _shotSpeed * deltaTime of the remaining gap to the
		// player's current position, e.g. 5 * 0.016 = 0.08. It slows as it closes in and stops
		// once destroyed or hit.
		while ( shotTrans != null && !hitObject.HasHit ) {
			shotTrans.position = Vector3.Lerp(shotTrans.position, _playerTrans.position, _shotSpeed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator ShotStraight (Transform shotTrans)
	{
		HitObject hitObject = shotTrans.GetComponent<HitObject>();
		hitObject.ShootPoint = _shootPoint;
		// The target is fixed at firing, so the shot flies to where the player was.
		Vector3 playerPosAtShoot = _playerTrans.position;
		while ( shotTrans != null && !hitObject.HasHit ) {
			shotTrans.position = Vector3.Lerp(shotTrans.position, playerPosAtShoot, _shotSpeed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}

	private void FacePlayer()
	{
		var diff = new Vector3(_playerTrans.position.x, _rigidBody.position.y, _rigidBody.position.z) - _rigidBody.position;
		var angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		_rigidBody.rotation = Quaternion.AngleAxis(angle, Vector3.up);
	}

	protected void Awake()
	{
		_trans = transform;

		// Get the rigid body, this defines this bullet
		_rigidBody = _trans.rigidbody;

		if (_rigidBody == null) {
			// Check if parent has a rigidbody we can use
			if (_trans.parent != null) {
				_trans = _trans.parent;
			}
			_rigidBody = _trans.rigidbody;
			
			// Check the rigidbody was found in patent is not still null
			if (_rigidBody == null) {
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Rigid Body. A RigidBody must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", gameObject.name));
				enabled = false;
			}
		}

		// Player trans
		_playerTrans = GameManager.Instance.Player.transform;

		// Get children components if avaiable
		_enemyFollowPath = _trans.GetComponentInChildren<EnemyFollowPath>();
		_enemyFollowPlayer = _trans.GetComponentInChildren<EnemyFollowPlayer>();
	}

	protected void OnEnable()
	{
		// Destroy(this) takes effect at frame end, so the rest of OnEnable still runs.
		if (_shotPrefab == null) {
			Debug.LogError(string.Format("You need to set a Shot Prefab for enemy {0}. Disabling componenent...", gameObject.name));
			Destroy(this);
		}
		
		if (_shootPoint == null) {
			Debug.LogError(string.Format("You need to set a Shoot Point for enemy {0}. Disabling componenent...", gameObject.name));
			Destroy(this);
		}

		// A rate of exactly zero turns automatic shooting off. Any other value starts the loop
		// here.
		if (_shotRateSeconds == 0) {
			AutoShootAllowed = false; 
		} else {
			AutoShootAllowed = true;
		}
		
		AutomaticShoot(AutoShootAllowed);
	}
	
	protected void OnTriggerEnter (Collider collider)
	{
		// check if the player has entered the trigger and we are automatically shooting
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") && AutoShootAllowed) {
			IsShooting = true;
			_objectBeingShotAt = collider;
		}
	}

	private Collider _objectBeingShotAt;

	protected void OnTriggerExit (Collider collider)
	{
		// Check if player left the trigger and stop shooting
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			IsShooting = false;
			_objectBeingShotAt = null;
		}
	}

	/// <summary>
	/// Also stops shooting when the target's bounds no longer overlap this collider, even without
	/// an OnTriggerExit.
	/// </summary>
	protected void FixedUpdate ()
	{
		if (_objectBeingShotAt != null) {
			if (!_objectBeingShotAt.bounds.Intersects(collider.bounds)) {
				IsShooting = false;
				_objectBeingShotAt = null;
			}
		}
	}
}
