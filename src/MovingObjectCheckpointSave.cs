/*
 * Restores a rigidbody's position and drag from the last checkpoint activation, and its rotation
 * from Awake, when the player respawns.
 */
using UnityEngine;

public class MovingObjectCheckpointSave : CheckpointSaveBase
{
	private Rigidbody _rigidBody;
	private Vector3 _originalPosition;
	private Quaternion _originalRotation;
	private float _originalDrag;

	protected override void StorePropertiesOnAwake()
	{
		_rigidBody = rigidbody;
		// Rotation is captured only here, so a respawn restores the starting rotation, not the one
		// at the checkpoint.
		_originalRotation = _rigidBody.rotation;
	}

	protected override void StorePropertiesOnActivate()
	{
		_originalPosition = _rigidBody.position;
		_originalDrag = _rigidBody.drag;
	}

	protected override void LoadProperties()
	{
		_rigidBody.position = _originalPosition;
		_rigidBody.rotation = _originalRotation;
		_rigidBody.drag = _originalDrag;
	}
}
