/*
 * Torch whose particle and light colour fade toward a target on activation and toward black on
 * deactivation; ExecuteInEditMode makes Awake and OnEnable run in the editor too. The two flags
 * let one fade run at a time: a new fade asks the running one to stop and waits for it.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class DynamicTorch : ActivatableObject
{
	public Color _torchColour = Color.black;

	private Color _activatedColour;
	private ParticleSystem _particles;
	private Light _light;
	private SoundEffectManager _sfx;
	private bool _isChangingColour;
	private bool _stopChangingColour;

	public override void Activate()
	{
		IsActivated = true;
		StartCoroutine(SwitchTorchColour(_activatedColour, true));

		if (_autoDeactivate)
		{
			Deactivate();
		}
	}

	protected override void DeactivateNow()
	{
		IsActivated = false;
		StartCoroutine(SwitchTorchColour(Color.black, false));
	}

	private void SetActivatedColour(Color newColor)
	{
		_activatedColour = newColor;
		StartCoroutine(SwitchTorchColour(newColor, true));
	}

	private void SetColour(Color newColour)
	{
		// Writing _torchColour lets the next fade start from the colour currently shown.
		_torchColour = newColour;
		_particles.startColor = _torchColour;
		_light.color = _torchColour;
	}

	private IEnumerator SwitchTorchColour(Color newColour, bool activate)
	{
		// Stops current switch so that it can be switched in here
		if (_isChangingColour)
		{
			_stopChangingColour = true;
			while (_isChangingColour)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		_isChangingColour = true;

		if (activate)
		{
			_particles.Play(true);
			_light.enabled = true;
			_sfx.Play();
		}

		Color currentColour = _torchColour;
		while (currentColour != newColour)
		{
			// Each frame moves the colour a deltaTime fraction of the remaining gap, e.g. about
			// 1/60 of it at 60 frames per second, so the fade slows as it nears the target.
			currentColour = Color.Lerp(currentColour, newColour, Time.deltaTime);
			SetColour(currentColour);
			yield return new WaitForEndOfFrame();
			if (_stopChangingColour)
			{
				_isChangingColour = false;
				_stopChangingColour = false;
				yield break;
			}
		}

		// Particles, light and sound stop only when a deactivating fade finishes; an interrupted
		// one leaves them running.
		if (!activate)
		{
			_particles.Stop(true);
			_light.enabled = false;
			_sfx.Stop();
		}

		_isChangingColour = false;
	}

	protected void Awake()
	{
		_particles = GetComponentInChildren<ParticleSystem>();
		_light = GetComponentInChildren<Light>();
		_sfx = GetComponentInChildren<SoundEffectManager>();
		// Keeps the inspector colour as the activation target before any fade overwrites
		// _torchColour.
		_activatedColour = _torchColour;
	}

	protected void OnEnable()
	{
		// Clears the flags because a fade coroutine cut off while the object was inactive would
		// leave _isChangingColour set, making the next fade wait for a coroutine that no longer
		// runs.
		_isChangingColour = false;
		_stopChangingColour = false;
		if (IsActivated)
		{
			Activate();
		}
		else
		{
			Deactivate();
		}
	}
}
