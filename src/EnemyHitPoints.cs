using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enemy hit points.
/// Holds how many hit points an enemy has.
/// Controls the kill and respawn actions
/// Shoot and move actions are disabled upon death (if available)
/// </summary>
[RequireComponent(typeof(Collider))]
public class EnemyHitPoints : MonoBehaviour 
{
	// Set the starting hit points
	public int _startingHitPoints = 5;
	// The time it takes to kill the enemy after loosing hit points
	public float _waitToKillSeconds = 0.5f;
	// We need to auto kill?
	public bool _autoKillOnZeroHitPoints = true;
	
	// Is this enemy alive?
	public bool IsAlive { get; private set; }
	// How many hit points the enemy has left
	public int CurrentHitPoints { get; private set; }
	
	// The enemy kill action
	public System.Action OnEnemyDeath;
	
	// The particle system to play upon death
	public ParticleSystem _killEffect;
	
	// Is the enemy a boss, if so we want a perminent death
	public bool _isBoss;
	
	// The 2D Enemy Follow Path child. Used to get access to disable enemy movement
	private EnemyFollowPath _enemyFollowPath;
	// The 2D Enemy Follow Player child. Used to get access to disable enemy movement
	private EnemyFollowPlayer _enemyFollowPlayer;
	// The 2D Enemy Shoot child. Used to get access to disable enemy shooting
	private EnemyShoot _enemyShoot;

	/// <summary>
	/// Points can drop below zero. With auto kill off, the enemy stays alive at zero or less.
	/// </summary>
	public void HitFor (int hits)
	{
		// Subtract hit points from total hit points
		CurrentHitPoints -= hits;
		
		// Check if we auto kill on zero hit points
		if (_autoKillOnZeroHitPoints && CurrentHitPoints <= 0) {
			Kill();
		}
	}

	public void Hit ()
	{
		HitFor(1);
	}
	
	public void Kill()
	{
		StartCoroutine(KillCoroutine());
	}
	
	/// <summary>
	/// IsAlive turns false and OnEnemyDeath fires before anything else, so listeners run even when
	/// the object is deactivated straight away.
	/// </summary>
	private IEnumerator KillCoroutine()
	{
		// No longer liveing
		IsAlive = false;

		// Check that we have an event to trigger
		if (OnEnemyDeath != null) {
			OnEnemyDeath();
		}

		// Check for the death particles
		if (_killEffect == null) {
			// Simple deactivate the gameobject
			gameObject.SetActive(false);
			yield break;
		}

		// Disable the enemy actions like shooting and following
		EnemyActions(false);
		// Play the particles
		_killEffect.Play(true);
		// Set kinematic to stop flinging of body
		rigidbody.isKinematic = true;
		
		// Disable the colliders on death
		Collider[] colliders = GetComponents<Collider>();
		foreach (Collider col in colliders) {
			col.enabled = false;
		}
		
		// Sets how long to wait before removing enemy body
		yield return new WaitForSeconds(_waitToKillSeconds);
		
		// Make the whole model invisable
		List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
		enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());
		
		foreach (Renderer rend in enemyRenderers) {
			rend.enabled = false;
		}

		// Wait while particles are playing
		while (_killEffect.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
	}

	private void EnemyActions (bool enable)
	{
		// Disable the enemy follow path actions
		if (_enemyFollowPath != null) {
			_enemyFollowPath.MoveOnPath(enable);
		}

		// Disable the enemy following the player
		if (_enemyFollowPlayer != null) {
			_enemyFollowPlayer.FollowPlayer(enable);
		}

		// Disable enemy shooting
		if (_enemyShoot != null) {
			_enemyShoot.AutomaticShoot(enable);
		}
	}
	
	/// <summary>
	/// Respawn the enemy.
	/// </summary>
	public void Respawn()
	{
		// Make the whole model visible
		List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
		enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());
		
		foreach (Renderer rend in enemyRenderers) {
			rend.enabled = true;
		}

		// Enable colliders
		Collider[] colliders = GetComponents<Collider>();
		foreach (Collider col in colliders) {
			col.enabled = true;
		}
		
		// Keep the rigidbody kinematic
		rigidbody.isKinematic = true;

		// Enable the enemies actions
		EnemyActions(true);

		CurrentHitPoints = _startingHitPoints;
		IsAlive = true;
	}

	/// <summary>
	/// Sets the hit points.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void SetHitPoints (int amount)
	{
		if (amount <= 0) {
			Debug.LogError("Amount cannot be smaller or equal to zero. This would otheriwse Kill the player.");
			return;
		}

		CurrentHitPoints = amount;
	}
	
	protected void Awake()
	{
		// Get children components if avaiable
		Transform trans = transform;
		_enemyFollowPath = trans.GetComponentInChildren<EnemyFollowPath>();
		_enemyFollowPlayer = trans.GetComponentInChildren<EnemyFollowPlayer>();
		_enemyShoot = trans.GetComponentInChildren<EnemyShoot>();
	}

	/// <summary>
	/// Runs on every reactivation, so a deactivated enemy comes back alive at full points.
	/// </summary>
	protected void OnEnable()
	{
		IsAlive = true;
		// Set the current hit points to the starting hit points
		CurrentHitPoints = _startingHitPoints;
		
		// Show a wanring if there is no particles to play
		if (_killEffect == null) {
			Debug.LogWarning(string.Format("Enemy {0} has no kill effect. Are you sure you do not want a glorious death to your enemy?", gameObject.name));
		}

		// Check if the hit points set is valid at start up
		if (CurrentHitPoints <= 0) {
			Debug.LogWarning(string.Format("Enemy {0} has zero or less hit points at start up... Bye bye!", gameObject.name));
			Kill();
		}
	}
}
