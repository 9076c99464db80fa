using UnityEngine;

public class PlayerCheckpointSave : CheckpointSaveBase {

	private Quaternion _originalRotation;
	private float _originalDrag;

	private Transform _trans;
	private Rigidbody _rigidBody;
	private PlayerHitPoints _hitPoints;


	protected override void StorePropertiesOnAwake() {

		_trans = this.transform;
		_rigidBody = this.rigidbody;
		_hitPoints = GetComponent<PlayerHitPoints>();
		_originalDrag = _rigidBody.drag;
		_originalRotation = _trans.localRotation;

	}

	//N/A for Player
	protected override void StorePropertiesOnActivate() {
	}

	/// <summary>
	/// Restores the Player's starting hit points, original rotation and drag.
	/// </summary>
	protected override void LoadProperties() {

		//Revert Hit Points
		_hitPoints.SetHitPoints(_hitPoints._startingHitPoints);

		//Revert Orientation/Rotation
		_trans.localRotation = _originalRotation;

		//Reset drag
		_rigidBody.drag = _originalDrag;


	}

}
