/*
 * Marks a respawn point that lights up and plays effects when the player enters its trigger, and
 * can later move the player and Madu back to it. Activation records the checkpoint in a static
 * shared by all checkpoints and raises OnActivated. The Spawn coroutine raises OnPlayerRespawn
 * partway through its respawn effect so listeners can restore state.
 */
using UnityEngine;
using System.Collections;

public class Checkpoint : ActivatableObject
{
	private const string SPAWN_POINT = "SpawnPoint";
	private const string ACTIVATED_EFFECT = "ActivatedEffect";
	private const string SMOKE_EFFECT = "SmokeEffect";

	public System.Action<Checkpoint> OnPlayerRespawn;
	public System.Action<Checkpoint> OnActivated;

	public Color _activatedColor = new Color(1, 0.92f, 0.016f, 0.667f);
	public GameObject _respawnEffectPrefab;

	public Vector3 SpawnPoint { get; private set; }

	private Color _deactivateColor;
	private ParticleSystem _activatedEffect;
	private ParticleSystem _smokeEffect;
	private Light _activatedLight;
	private ParticleSystem _respawnEffect;
	private Transform _playerTrans;
	private Transform _maduTrans;
	private SoundEffectManager _sfx;

	/// <summary>
	/// Shared by every Checkpoint; null until one activates, and overwritten by each later
	/// activation.
	/// </summary>
	private static Checkpoint _lastActivated;

	public override void Activate()
	{
		GameManager.Instance.UIContoller.ShowMessage("Checkpoint   Reached!");

		IsActivated = true;
		_activatedEffect.Play(true);
		_smokeEffect.startColor = _activatedColor;
		_activatedLight.enabled = true;
		_sfx.Play();
		// Turning off the trigger collider stops OnTriggerEnter from activating it again while it
		// stays active.
		collider.enabled = false;

		_lastActivated = this;

		if (OnActivated != null)
		{
			OnActivated(this);
		}

		if (_autoDeactivate)
		{
			Deactivate();
		}
	}

	protected override void DeactivateNow()
	{
		IsActivated = false;
		_activatedEffect.Stop(true);
		_smokeEffect.startColor = _deactivateColor;
		_activatedLight.enabled = false;
		collider.enabled = true;
	}

	public void SpawnHere(float delay)
	{
		StartCoroutine(Spawn(delay));
	}

	private IEnumerator Spawn(float delay)
	{
		// The BandageManager stays off for the whole respawn and is turned back on only at the
		// end.
		_playerTrans.GetComponent<BandageManager>().enabled = false;
		_sfx.Play();
		_playerTrans.position = SpawnPoint;

		yield return new WaitForSeconds(delay);

		ShowRespawnEffect();

		// Listeners run halfway through the respawn effect; e.g. a 2 second effect fires
		// OnPlayerRespawn 1 second after it starts.
		yield return new WaitForSeconds(_respawnEffect.duration / 2);

		if (OnPlayerRespawn != null)
		{
			OnPlayerRespawn(this);
		}

		_playerTrans.GetComponent<BandageManager>().enabled = true;
		// The player is placed at SpawnPoint again because it may have moved during the waits;
		// Madu then goes 3 units above it plus its follow offset, e.g. SpawnPoint (0,0,0) and
		// offset (1,0,0) give (1,3,0).
		_playerTrans.position = SpawnPoint;
		_maduTrans.position = _playerTrans.position + (Vector3.up * 3) + _maduTrans.GetComponent<MaduFollow>().MaduOffsetVector;
	}

	private void ShowRespawnEffect()
	{
		// The effect object is created on first use and reused for later respawns.
		if (_respawnEffect == null)
		{
			_respawnEffect = (Instantiate(_respawnEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
		}
		_respawnEffect.transform.position = _playerTrans.position;
		_respawnEffect.Play(true);
	}
	
	protected void Awake()
	{
		Transform myTransform = transform;
		
		// Needs children named by the constants above, a Light below this object and a
		// SoundEffectManager on it.
		SpawnPoint = myTransform.FindChild(SPAWN_POINT).position;
		_activatedEffect = myTransform.FindChild(ACTIVATED_EFFECT).GetComponent<ParticleSystem>();
		_smokeEffect = myTransform.FindChild(SMOKE_EFFECT).GetComponent<ParticleSystem>();
		_activatedLight = myTransform.GetComponentInChildren<Light>();
		_sfx = GetComponent<SoundEffectManager>();

		// Caches the authored smoke colour before any activation overwrites it, so DeactivateNow
		// can restore it.
		_deactivateColor = _smokeEffect.startColor;

		_playerTrans = GameManager.Instance.Player.transform;
		_maduTrans = GameManager.Instance.Madu.transform;
	}

	protected void OnEnable()
	{
		// The activated path runs all of Activate again, including the message, sound and
		// OnActivated.
		if (IsActivated)
		{
			Activate();
		}
		else
		{
			DeactivateNow();
		}
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			Activate();
		}
	}

	public static Checkpoint GetClosestActiveToPlayer()
	{
		Transform player = GameManager.Instance.Player.transform;
		System.Collections.Generic.List<Checkpoint> checkpoints = new System.Collections.Generic.List<Checkpoint>(FindObjectsOfType<Checkpoint>());

		if (checkpoints.Count == 0)
		{
			return null;
		}

		// Only activated checkpoints count; distance is measured to each SpawnPoint, and on a tie
		// the first found is kept since the test is strict.
		checkpoints = checkpoints.FindAll(checkpoint => checkpoint.IsActivated);

		if (checkpoints.Count == 0)
		{
			return null;
		}

		float closestDistance = float.MaxValue;
		Checkpoint closest = null;
		foreach (Checkpoint checkpoint in checkpoints)
		{
			float distance = Vector3.Distance(player.position, checkpoint.SpawnPoint);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = checkpoint;
			}
		}
		if (closest == null)
		{
			return null;
		}

		return closest;
	}

	public static Checkpoint GetLastActivatedCheckPoint()
	{
		return _lastActivated;
	}
}
