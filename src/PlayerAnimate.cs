using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles animation for the player.
/// </summary>
public class PlayerAnimate : MonoBehaviour {

	public List<string> _idleAnimatorTriggers = new List<string>();

	//This corepsonds to how much time will elapse before the player
	//will randomly play an idle animation
	public float _idleAnimationFrequency = 5.0f;

	private Animator _anim;
	private float _idleAnimFrequencyMax;
	private bool _isIdleAnimating = true;
	private int _idleLoop;
	private Rigidbody _rigidBody;
	private ParticleSystem _trailEffect;

	/// <summary>
	/// Coroutine used to animate idle player animations
	/// </summary>
	/// <returns>The idle.</returns>
	private IEnumerator AnimateIdle(int loop) {

		// A coroutine exits once a newer one has bumped _idleLoop, so at most one idle loop keeps
		// firing triggers.
		while(_isIdleAnimating == true && loop == _idleLoop) {

			float waitNext = UnityEngine.Random.Range(_idleAnimationFrequency, _idleAnimFrequencyMax);
			// The list must not be empty; Range(0, 0) returns 0 and indexing it throws.
			int nextAnim = UnityEngine.Random.Range(0, _idleAnimatorTriggers.Count);

			// The first trigger fires at once; the random wait comes after it.
			_anim.SetTrigger(_idleAnimatorTriggers[nextAnim] );
			yield return new WaitForSeconds(waitNext);

		}

	}

	public void PauseIdleAnimations() {
		_isIdleAnimating = false;
	}

	public void ResumeIdleAnimations() {
		_isIdleAnimating = true;
		StartCoroutine( AnimateIdle(++_idleLoop) );
	}

	/// <summary>
	/// Coroutine that plays the trail effect while the player is in the air.
	/// </summary>
	private IEnumerator ShowParticles() {

		// The loop ends once this component is disabled, and OnEnable starts a new one.
		while(this.enabled == true) {

			if(_rigidBody.IsGrounded() == true) {

				if(_trailEffect.isPlaying == true) {
					_trailEffect.Stop(true);
				}

			}
			else if(_trailEffect.isStopped == true) {
				_trailEffect.Play();
			}

			// Polls twice a second, so the trail may lag a landing or takeoff by up to half a
			// second.
			yield return new WaitForSeconds(0.5f);
		}

	}

	#region Init

	protected void Awake() {

		_anim = this.GetComponent<Animator>();
		_rigidBody = this.GetComponent<Rigidbody>();
		_trailEffect = this.GetComponentInChildren<ParticleSystem>();

	}
	
	protected void OnEnable() {

		// Computed only on enable, so idle waits fall between 5 and 10 seconds with the default.
		_idleAnimFrequencyMax = _idleAnimationFrequency * 2;
		StartCoroutine( AnimateIdle (++_idleLoop) );
		StartCoroutine( ShowParticles() );

	}

	#endregion

}
