/*
 * Raises the player's rigidbody drag by a set amount, which slows falling, for 25 seconds or for
 * ever when set to infinite. An optional effect is attached to this object while it lasts.
 */
using UnityEngine;

public class FeatherFallPowerup : PowerupBase {

	public GameObject _featherFallEffectPrefab;
	public bool _makeInfinite;

	private GameObject _featherFallEffectInstance;
	
	public float _dragIncrease = 3f;

	protected override void SetPowerupLifeTime() {

		if(_makeInfinite == true) {
			IsInfinite = true;
			return;
		}

		LifeTimeSeconds = 25;
	}

	protected override void ApplyPowerup() {

		// Removal subtracts the same amount instead of restoring a saved value, so drag changes
		// made elsewhere in the meantime are kept.
		GameManager.Instance.Player.rigidbody.drag += _dragIncrease;

		if(_featherFallEffectPrefab != null) {
			_featherFallEffectInstance = Instantiate(_featherFallEffectPrefab) as GameObject;
			Transform effectInstanceTrans = _featherFallEffectInstance.transform;
			effectInstanceTrans.parent = this.transform;
			effectInstanceTrans.position = effectInstanceTrans.parent.position;
		}
	}

	protected override void RemovePowerup() {

		GameManager.Instance.Player.rigidbody.drag -= _dragIncrease;
		Destroy(_featherFallEffectInstance);

	}
}
