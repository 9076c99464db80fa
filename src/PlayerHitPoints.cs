using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages health for player. Determintes if player is dead. Respawns player.
/// </summary>
public class PlayerHitPoints : MonoBehaviour {

	public Action OnHit;
	public Action OnKill;
	public Action OnRespawn;

	public ParticleSystem _playerDeathEffectPrefab;
	public float _waitBeforeRestart = 5f;

	public SoundEffectPlayRandom _killSound;


	private Transform _trans;
	private bool _killing;
	private Checkpoint _checkpoint;
	private ParticleSystem _playerDeathEffect;


	/// <summary>
	/// Gets the current hit point count. Hit points are the amount of times
	/// the player can be hit until the player is killed.
	/// </summary>
	/// <value>The hit points.</value>
	public int CurrentHitPoints { get; private set; }

	/// <summary>
	/// If this flag is checked then each time the player gets hit
	/// once the CurrentHitPoints is 0 then the player is killed.
	/// </summary>
	public bool _autoKillOnZeroHitPoints = true;

	/// <summary>
	/// The starting hit points. This is used when the player respawns.
	/// </summary>
	public int _startingHitPoints = 1;

	/// <summary>
	/// Sets the current hit point amount.
	/// If hit points are zero then that means the player
	/// will die.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void SetHitPoints(int amount) {

		//Can't allow hit points to be zero or else the player is killed
		if(amount <= 0) {
			Debug.LogError("Amount cannot be smaller or equal to zero. This would otheriwse Kill the player.");
			return;
		}

		CurrentHitPoints = amount;

	}

	#region Player Hit/Kill

	public void HitPlayer(int amount) {

		// Not clamped, so hit points can go below zero.
		CurrentHitPoints -= amount;

		//Automatically remove all bandages when player is hit
		GameManager.Instance.ActionManager.BandageManager.DetachAll();

		if(OnHit != null) {
			OnHit(); 
		}

		// With auto kill off, hit points can reach zero or below without killing the player.
		if(_autoKillOnZeroHitPoints == true && CurrentHitPoints <= 0) {
			KillPlayer();
		}
	}

	public void KillPlayer() {
		StartCoroutine( KillPlayerCoroutine() );
	}

	/// <summary>
	/// Kill this player and then displays Death Screen
	/// </summary>
	private IEnumerator KillPlayerCoroutine() {

		// Stops repeated hits from starting overlapping deaths; the flag is cleared only in
		// OnPlayerRespawn.
		if(_killing == true) {
			yield break;
		}

		_killing = true;
		
		if(GameManager.Instance.LevelProperties.TimeElapsed <= ( 5f ) ) { //Died within 5 seconds
			DataManager.Instance.Achievements.IncrementAchievement( AchievementsManager.Achievement.Whoopsy );
		}

		GA.API.Design.NewEvent("PlayerDeath:" + GameManager.Instance.LevelSequence.CurrentLevel.ToString() );

		if(OnKill != null) {
			OnKill();
		}

		// The body is kinematic and colliders are off while dead; OnPlayerRespawn undoes both.
		_trans.rigidbody.isKinematic = true;

		foreach(Collider col in GetComponents<Collider>()) {
			col.enabled = false;
		}

		//Sound Effects
		_killSound.Play();

		//Managers
		GameManager.Instance.ActionManager.EnableActions(false);
		GameManager.Instance.ActionManager.BandageManager.DetachAll();
		GameManager.Instance.ActionManager.ShowPlayer.Show(false);

		ShowDeathEffect();

		// The restart wait is split: half here, half given to SpawnHere, e.g. 2.5 plus 2.5 seconds
		// for the default 5.
		yield return new WaitForSeconds( _waitBeforeRestart / 2f);

		_checkpoint = Checkpoint.GetLastActivatedCheckPoint();

		//No ativated checkpoint yet? Restart level
		if(_checkpoint == null) {
			GameManager.Instance.LevelSequence.ReloadLevel();
			yield break;
		}

		//If player has lives remaining then respawn
		if(GameManager.Instance.LevelProperties.LivesRemaining > 0) {
			RevivePlayer();
		}
		else {
			// Pauses only if the game isn't already paused.
			if(GameManager.Instance.PauseGame.IsPaused == false) {
				GameManager.Instance.PauseGame.Pause(false);
			}
			GameManager.Instance.UIContoller.ShowSaveMeDialog();
		}

	}

	
	/// <summary>
	/// Revives this player by spawning a checkpoint and hiding death screen
	/// </summary>
	public void RevivePlayer() {

		// Subscribe before spawning; the handler unsubscribes itself, so repeated revives never
		// stack handlers.
		_checkpoint.OnPlayerRespawn += OnPlayerRespawn;
		_checkpoint.SpawnHere(_waitBeforeRestart / 2f);

		// RevivePlayer can be called with no lives left, and this check keeps the count from going
		// negative.
		if(GameManager.Instance.LevelProperties.LivesRemaining > 0) {
			GameManager.Instance.LevelProperties.LivesRemaining -= 1;
		}

		FindObjectOfType<UILivesController>().UpdateCount();
	}

	#endregion

	#region Effects/Sounds

	private void ShowDeathEffect() {

		if(_playerDeathEffectPrefab == null) {
			return;
		}

		// Instantiated once on the first death and reused on later deaths.
		if(_playerDeathEffect == null) {
			_playerDeathEffect = Instantiate(_playerDeathEffectPrefab) as ParticleSystem;
		}
		
		_playerDeathEffect.transform.position = _trans.position;
		_playerDeathEffect.Play();

	}

	#endregion

	#region Init
	
	protected void Awake () {
		_trans = this.transform;
	}
	
	protected void OnEnable () {

		CurrentHitPoints = _startingHitPoints;

		if(_playerDeathEffectPrefab == null) {
			Debug.LogWarning("Player's death has no effect applied. Are you sure you don't want a glorious death for the Pharaoh?");
			return;
		}

	}

	#endregion

	private void OnPlayerRespawn ( Checkpoint spawnedOn ) {

		spawnedOn.OnPlayerRespawn -= OnPlayerRespawn;

		GameManager.Instance.ActionManager.ShowPlayer.Show(true);
		GameManager.Instance.ActionManager.EnableActions(true);
		foreach(Collider col in GetComponents<Collider>()) {
			col.enabled = true;
		}

		_trans.rigidbody.isKinematic = false;
		_trans.rigidbody.WakeUp();
		// Hit points go back to the starting value on each respawn.
		CurrentHitPoints = _startingHitPoints;
		_killing = false;

		if(OnRespawn != null) { 
			OnRespawn();
		}

	}

}
