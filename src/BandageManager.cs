/*
 * Tracks the bandages the player shoots in three places: a list of shot bandages still in flight,
 * a list of attached bandages, and one pickup bandage. Each shot bandage calls back into this
 * class when it attaches or is destroyed, and that moves it between these places. The number of
 * attached bandages is capped by dropping the oldest first. Being hit detaches everything. Outside
 * listeners can subscribe to the shot, attach, detach and pickup events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BandageManager : MonoBehaviour {

	public System.Action<Bandage> OnBandageShot;
	public System.Action<Bandage> OnBandageAttached;
	public System.Action<Bandage> OnBandageDetached;
	public System.Action<Bandage> OnBandagePickup;

	public GameObject _bandagePrefab;

	public float _shootForce = 1.0f;
	public float _bandageLength = 5.0f;
	public int _maxAttachedBandages = 2;
	public int _maxBandageCount = 20;

	private List<Bandage> _bandages;
	private List<Bandage> _attachedBandages;
	private Transform _playerTrans;
	private Rigidbody _playerRigidBody;
	private PlayerHitPoints _playerHitPoints;


	public bool MaxBandagesAttached { 
		get {
			// This uses equality, so it is true only when the count is exactly at the cap, which
			// OnShotBandageAttached keeps it from going above.
			return _attachedBandages.Count == _maxAttachedBandages;
		}
	}

	public Bandage PickupBandage { get; private set; }
	public bool HasPickupBandage { get; private set; }


	public Bandage[] GetAttachedBandages() {

		return _attachedBandages.ToArray();

	}

	/// <summary>
	/// Detaches the specified bandage from being attached to its
	/// AttachedTo location.
	/// </summary>
	/// <param name="bandage">Bandage.</param>
	public void Detach(Bandage bandage) {

		// The event is raised before the lookup, so listeners hear about every call, even for a
		// bandage this manager is not tracking.
		if(OnBandageDetached != null) {
			OnBandageDetached(bandage);
		}

		if(_attachedBandages.Remove(bandage) == true) {
			bandage.Detach();
		}
		else if(_bandages.Remove(bandage) == true) {
			bandage.Detach();
		}
		else if(bandage == PickupBandage) {
			bandage.Detach();
			PickupBandage = null;
			HasPickupBandage = false;
		}

	}

	/// <summary>
	/// Detaches all bandages
	/// </summary>
	public void DetachAll() {

		// Unlike Detach, this raises no OnBandageDetached events, and the lists are cleared only
		// after every bandage has been detached.
		for(int i = _attachedBandages.Count - 1; i >= 0; --i) {
			_attachedBandages[i].Detach();
		}

		for(int i = _bandages.Count - 1; i >= 0; --i) {
			_bandages[i].Detach();
		}

		if(PickupBandage != null) {
			PickupBandage.Detach();
			PickupBandage = null;
			HasPickupBandage = false;
		}

		_attachedBandages.Clear();
		_bandages.Clear();

	}
	
	protected void Awake() {

		_bandages = new List<Bandage>();
		_attachedBandages = new List<Bandage>();
		// Needs GameManager and its Player to exist by Awake; a missing PlayerHitPoints only skips
		// the hit subscription.
		_playerTrans = GameManager.Instance.Player.transform;
		_playerRigidBody = _playerTrans.GetComponent<Rigidbody>();
		_playerHitPoints = this.GetComponent<PlayerHitPoints>();

		if(_playerHitPoints == null) {
			return;
		}

		_playerHitPoints.OnHit += OnHit;
	
	}

	#region Bandage Interaction

	/// <summary>
	/// Shoots a new bandage at the specified position.
	/// </summary>
	/// <param name="position">World Position of where bandage will end.</param>
	public void ShootNewBandage(Vector2 position) {

		//If there are too many shot bandages then just return
		if(_bandages.Count >= _maxBandageCount) {
			// The cap counts only bandages still in flight, not attached ones or the pickup.
			return;
		}

		//Disable fall
		_playerRigidBody.isKinematic = true;

		GameObject bandageGo = Instantiate(_bandagePrefab) as GameObject;
		Bandage bandage = bandageGo.GetComponent<Bandage>();

		// It is added before Shoot so that the attach or destroy callbacks can find it in the
		// list.
		_bandages.Add(bandage);

		bandage.Shoot(position, 
		              _shootForce, 
		              _bandageLength, 
		              OnShotBandageAttached, 
		              OnShotBandageDestroy);

		//Enable fall
		_playerRigidBody.isKinematic = false;
		_playerRigidBody.WakeUp();

		if(OnBandageShot != null) {
			OnBandageShot(bandage);
		}

	}

	private void OnShotBandageAttached(Bandage bandage) {

		// Leaving the in-flight list happens first, so even a rejected pickup bandage is no longer
		// counted as shot.
		_bandages.Remove(bandage);

		//If it is a pickup then do not attach or detatch current pickup
		if(    bandage.AttachedTo.layer == LayerMask.NameToLayer("PickUpObjects") 
		    && HasPickupBandage == true) {
			// Only one pickup bandage is held at a time, so a second bandage that hits a pickup
			// object is dropped and the first is kept.
			bandage.Detach();
			return;
		}
		else if(bandage.AttachedTo.layer == LayerMask.NameToLayer("PickUpObjects" )) {
			PickupBandage = bandage;
			HasPickupBandage = true;

			if(OnBandagePickup != null) {
				OnBandagePickup(bandage);
			}

			return;
		}

		// Oldest first: with a cap of 2 and attached [A, B], attaching C detaches A and leaves [B,
		// C].
		while(_attachedBandages.Count >= _maxAttachedBandages) {

			Bandage detachBandage = _attachedBandages[0];
			_attachedBandages.Remove(detachBandage);
			detachBandage.Detach();

		}

		_attachedBandages.Add(bandage);
		

		if(OnBandageAttached != null) {
			OnBandageAttached(bandage);
		}

	}

	private void OnShotBandageDestroy(Bandage bandage) {

		// The pickup bandage is in neither list, so its destruction leaves PickupBandage set.
		if(_bandages.Remove(bandage) == true) {
			return;
		}

		_attachedBandages.Remove(bandage);

	}

	#endregion


	/// <summary>
	/// Called when player is hit, then detach all bandages
	/// </summary>
	private void OnHit () {
		DetachAll();
	}

}
