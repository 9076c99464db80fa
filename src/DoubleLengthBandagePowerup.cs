/*
 * Doubles the player's bandage length while the powerup lasts and restores the saved length when
 * it is removed. For each bandage shot during that time it spawns an effect and moves it along
 * with the bandage's end point. Because the length is read when a bandage is shot, only bandages
 * shot after ApplyPowerup are longer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoubleLengthBandagePowerup : PowerupBase {

	public GameObject _doubleLengthEffectPrefab;
	public bool _makeInfinite;
	
	private BandageManager _bandageManager;
	private float _originalBandageLength;
	private bool _isDestroying;

	protected override void SetPowerupLifeTime() {
		IsInfinite = true;
	}



	protected override void ApplyPowerup() {

		_bandageManager = GameManager.Instance.Player.GetComponent<BandageManager>();
		_originalBandageLength = _bandageManager._bandageLength;
		// Example: a length of 5 becomes 10, and RemovePowerup sets it back to the saved 5, not to
		// half the current value.
		_bandageManager._bandageLength *= 2;

		//Subscribe to bandage manager
		_bandageManager.OnBandageShot += OnBandageManagerBandageShot;

	}

	protected override void RemovePowerup() {

		_bandageManager._bandageLength = _originalBandageLength;
		_bandageManager.OnBandageShot -= OnBandageManagerBandageShot;

	}

	private IEnumerator MoveEffect( Transform effectTrans, Transform bandageEndPoint ) {

		// Following ends when the bandage's end point is destroyed, which Unity's null check
		// detects. The effect is then stopped and destroyed after its duration so its particles
		// can fade out.
		while(bandageEndPoint != null && _isDestroying == false) {

			effectTrans.position = bandageEndPoint.position;
			yield return new WaitForEndOfFrame();

		}

		ParticleSystem effect = effectTrans.GetComponent<ParticleSystem>();
		effect.Stop();
		Destroy(effectTrans.gameObject, effect.duration);

	}

	private void OnBandageManagerBandageShot(Bandage bandage) {

		if(_doubleLengthEffectPrefab == null) {
			return;
		}

		GameObject effectGo = Instantiate(_doubleLengthEffectPrefab) as GameObject;

		if(effectGo == null) {
			return;
		}

		StartCoroutine( MoveEffect( effectGo.transform, bandage.EndPoint ) );
		
	}
	 
}
