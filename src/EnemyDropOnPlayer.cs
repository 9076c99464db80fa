using UnityEngine;

/// <summary>
/// Enemy drop on player.
/// Drops the enemy when the player enters the trigger below it.
/// </summary>
public class EnemyDropOnPlayer : MonoBehaviour
{
	// Owners rigidbody
	private Rigidbody _rigidBody;

	/// <summary>
	/// Gets or sets a value indicating whether the enemy is allowed to drop.
	/// </summary>
	public bool AllowDrop { get; set; }

	protected void Awake ()
	{
		AllowDrop = true;

		// Get rigidbody from this gameobject, or a parent
		_rigidBody = GetComponentInParent<Rigidbody>();

		if (_rigidBody == null) {
			Debug.LogError(string.Format("EnemyDropOnPlayer: Enemy {0} cannot find a valid Rigid Body. A RigidBody must be present in the current Gameobject, or a parent GameObject. Disabling component...", gameObject.name));
			enabled = false;
		}
	}

	protected void OnTriggerEnter (Collider collider)
	{
		if (!enabled || !AllowDrop) {
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			_rigidBody.isKinematic = false;
			_rigidBody.WakeUp();
		}
	}
}
