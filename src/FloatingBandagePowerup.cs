/*
 * Spawns a floating bandage that a spring ties to this object's "BandagePoint" child. While the
 * powerup is active, each physics step pushes the bandage upward and redraws the line between the
 * two points. It ends when the bandage is tapped, when its own hit points fall to zero or when its
 * lifetime ends, which is 25 seconds unless set to infinite. Removal detaches the spring, hides
 * the bandage, plays a pop effect and sound, and destroys the bandage once the effect is done.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;

public class FloatingBandagePowerup : PowerupBase {

	public bool _makeInfinite;
	private const string BANDAGE_POINT = "BandagePoint";
	private const string POP_EFFECT = "PopEffect";
	public GameObject _floatingBandagePrefab;
	
	public float _upForce = 20;

	//Required Scene Components for Floating Bandage
	private Rigidbody _floatingBandageRigidBody;
	private GameObject _floatingBandageInstance;
	private Transform _floatingTrans;
	private LineRenderer _floatingLineRenderer;
	private Transform _bandagePoint;
	private SpringJoint _floatingBandageSpring;
	private PlayerHitPoints _floatingHitPoints;
	private bool _applyForceUp;
	private TapGesture _floatingBandageTapGesture;



	protected override void SetPowerupLifeTime() {

		if(_makeInfinite == true) {
			IsInfinite = true;
			return;
		}

		LifeTimeSeconds = 25;
	}

	protected override void ApplyPowerup() {

		//Create instance
		_floatingBandageInstance = Instantiate(_floatingBandagePrefab) as GameObject;
		_floatingBandageRigidBody = _floatingBandageInstance.rigidbody;
		_floatingBandageTapGesture = _floatingBandageInstance.GetComponent<TapGesture>();
		_floatingBandageTapGesture.Tapped += OnFloatingBandageTapped;

		//Position in Scene
		_floatingTrans = _floatingBandageInstance.transform;
		Transform myTrans = this.transform;
		_floatingTrans.position = myTrans.position;
		// FindChild looks only at direct children, so the point's local position is in this
		// object's space, which is the space the spring's connected anchor uses.
		_bandagePoint = myTrans.FindChild(BANDAGE_POINT);
		_floatingHitPoints = _floatingBandageInstance.GetComponent<PlayerHitPoints>();
		_floatingHitPoints.OnHit += OnHit;

		//Spring + Line
		_floatingBandageSpring = _floatingBandageInstance.GetComponent<SpringJoint>();
		// Auto configuration is off so the anchor below is used exactly as given and not
		// recalculated from the current positions.
		_floatingBandageSpring.autoConfigureConnectedAnchor = false;
		_floatingBandageSpring.connectedAnchor = _bandagePoint.localPosition;
		_floatingBandageSpring.connectedBody = this.rigidbody;
		_floatingLineRenderer = _floatingBandageInstance.GetComponent<LineRenderer>();


		//Update line
		UpdateBandageLine();

		// Upward force starts only after the spring and line are set up, and it is turned off at
		// the start of removal.
		_applyForceUp = true;

	}

	protected override void RemovePowerup() {

		MeshRenderer floatingBandageRend = _floatingBandageInstance.GetComponent<MeshRenderer>();
		GameObject popEffectGo = _floatingBandageInstance.FindChild(POP_EFFECT);
		ParticleSystem popParticle = popEffectGo.GetComponent<ParticleSystem>();
		SoundEffectManager popSound = popEffectGo.GetComponent<SoundEffectManager>();

		_applyForceUp = false;
		_floatingHitPoints.OnHit -= OnHit;

		//Destroy spring
		Destroy(_floatingBandageSpring);
		// The bandage is hidden instead of destroyed at once, so the pop particles and sound can
		// play out.
		_floatingLineRenderer.enabled = false;
		floatingBandageRend.enabled = false;

		//Explode/pop effect
		popParticle.Play();
		popSound.Play();

		//Destroy object after effect/sound is complete
		Destroy(_floatingBandageInstance, popParticle.duration + 0.1f);

	}

	public void UpdateBandageLine() {
		// Point 0 is the floating bandage and point 1 is the anchor on this object.
		_floatingLineRenderer.SetPosition(0, _floatingTrans.position);
		_floatingLineRenderer.SetPosition(1, _bandagePoint.position);
	}

	protected void FixedUpdate() {
		
		if(_applyForceUp == true) {

			_floatingBandageRigidBody.AddForce(Vector3.up * _upForce, ForceMode.Force);
			UpdateBandageLine();

		}

	}

	private void OnHit() {

		// The floating bandage has its own hit points, separate from the player's, and it pops
		// once they reach zero or below.
		if(_floatingHitPoints.CurrentHitPoints <= 0) {
			DestroyPowerup();
		}

	}

	private void OnFloatingBandageTapped (object sender, System.EventArgs e) {

		DestroyPowerup();
		// Unsubscribing after DestroyPowerup keeps further taps from ending the powerup again
		// while the pop is still playing.
		_floatingBandageTapGesture.Tapped -= OnFloatingBandageTapped;

	}

}
