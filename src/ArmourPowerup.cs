/*
 * Gives the player armour while it lasts: it attaches a scaled armour model at the equipment
 * location, raises hit points to 5 and remembers the earlier value. Each hit plays a short
 * particle burst. The powerup removes itself once hits bring the hit points back down to that
 * remembered value. Removal unsubscribes from hits, restores the stored hit points and destroys
 * the model.
 */
using UnityEngine;

public class ArmourPowerup : PowerupBase {

	public GameObject _armourPrefab;
	public GameObject _hitEffectPrefab;

	private GameObject _armourModelInstance;
	private PlayerHitPoints _hitPoints;
	private ParticleSystem _hitEffectInstance;
	private int _originalHitPoints;

	protected override void SetPowerupLifeTime() {
		IsInfinite = true;
	}

	protected override void ApplyPowerup() {

		//Create Model
		_armourModelInstance = Instantiate(_armourPrefab) as GameObject;
		Transform armourInstTrans = _armourModelInstance.transform;
		// The model is parented to the equipment location, so the zeroed local values put it
		// exactly on that point.
		armourInstTrans.parent = GameManager.Instance.ItemEquipmentLocation;
		armourInstTrans.localPosition = Vector3.zero;
		armourInstTrans.localRotation = Quaternion.Euler(Vector3.zero);
		armourInstTrans.localScale = new Vector3(1.3f, 1.3f, 1.3f);

		//Update hit points
		_hitPoints = this.GetComponent<PlayerHitPoints>();

		//Store original in case we need em later
		_originalHitPoints = _hitPoints.CurrentHitPoints;
		// Example: the player had 3 hit points and now has 5, so after two one-point hits the
		// value equals 3 again and the armour ends.
		_hitPoints.SetHitPoints(5);

		// ApplyPowerup subscribes here and RemovePowerup unsubscribes, so a handler is never left
		// on the hit points after the armour is gone.
		_hitPoints.OnHit += OnHit;
	}

	protected override void RemovePowerup() {
		_hitPoints.OnHit -= OnHit;
		_hitPoints.SetHitPoints(_originalHitPoints);
		Destroy(_armourModelInstance);
	}

	private void OnHit() {

		//Effect
		_hitEffectInstance = (Instantiate(_hitEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
		_hitEffectInstance.transform.position = GameManager.Instance.ItemEquipmentLocation.position;
		_hitEffectInstance.Play();
		// The extra 0.1 seconds lets the last particles finish before the object is destroyed.
		Destroy(_hitEffectInstance.gameObject, _hitEffectInstance.duration + 0.1f);

		//Checking if hit points are back to their original state
		if(_hitPoints.CurrentHitPoints == _originalHitPoints) {
			DestroyPowerup();
		}

	}

}
