/*
 * Switches the clip list used by the collision sound to a separate set when the body moves at or
 * above a speed threshold, and back to the default list otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SoundEffectPlayRandomOnCollide))]
public class PlayerVelocitySoundSwitch : MonoBehaviour {

	public float _velocityGreaterThan = 20;
	public List<AudioClip> _velocityGreaterClips;
	private SoundEffectPlayRandomOnCollide _randomSound;
	private List<AudioClip> _defaultClips;

	protected void Awake() {

		_randomSound = GetComponent<SoundEffectPlayRandomOnCollide>();
		_defaultClips = _randomSound._soundEffects;

	}

	protected void FixedUpdate() {

		// Clips are swapped only while nothing is playing, so a sound that is already playing is
		// left alone.
		if(_randomSound.AudioSource.isPlaying == true) {
			return;
		}

		// Example: with a threshold of 20, a speed of 25 picks the fast clips and a speed of 19
		// the default ones.
		if(this.rigidbody.velocity.magnitude >= _velocityGreaterThan) {
			_randomSound._soundEffects = _velocityGreaterClips;
		}
		else {
			_randomSound._soundEffects = _defaultClips;
		}

	}

}
