/*
 * Attaches a ninja sword model to a back attachment point. In gameplay mode it also gives the
 * player a strong-bandage powerup, and it adds a new one after each respawn. The apply and remove
 * overloads pair up through the display-only flag. Removal unsubscribes from respawn and destroys
 * the powerup only when that flag is false, so the same flag value should reach both.
 */
using UnityEngine;

public class NinjaSkin : SkinBase
{
	private const string YAWN_ANIMATION = "Yawn";

	public GameObject _ninjaSwordsPrefab;
	public GameObject _ninjaSwordsStorePrefab;
	public GameObject _strongBandageEffect;
	public Material _strongBandageMaterial;
	public GameObject _strongBandageHitSfx;

	private Transform _ninjaSwordInstance;

	protected override void ApplySkinExtra()
	{
		// A null hero makes the back slot come from a scene-wide tag search, and false selects
		// gameplay mode.
		ApplySkinExtra(null, null, false);
	}

	protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
	{
		if (!skinDisplayOnly)
		{
			AddStrongBandagePowerup();
			// This subscription makes each respawn add a fresh powerup, and RemoveSkinExtra undoes
			// it.
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().OnRespawn += OnPlayerRespawn;

			_ninjaSwordInstance = (Instantiate(_ninjaSwordsPrefab) as GameObject).transform;
		}
		else
		{
			_ninjaSwordInstance = (Instantiate(_ninjaSwordsStorePrefab) as GameObject).transform;
		}

		if (phero == null)
		{
			_ninjaSwordInstance.parent = GameObject.FindGameObjectWithTag("ItemEquipmentLocationBack").transform;
		}
		else
		{
			_ninjaSwordInstance.parent = phero.FindChildByTag("ItemEquipmentLocationBack").transform;
			// Scale is reset to one only when attaching under a given hero, while the tag-search
			// path keeps whatever local scale reparenting produced.
			_ninjaSwordInstance.localScale = new Vector3(1, 1, 1);
		}
		_ninjaSwordInstance.localPosition = Vector3.zero;
		_ninjaSwordInstance.localRotation = new Quaternion();
	}

	protected override void RemoveSkinExtra()
	{
		RemoveSkinExtra(false);
	}

	protected override void RemoveSkinExtra(bool skinDisplayOnly)
	{
		Destroy(_ninjaSwordInstance.gameObject);
		if (!skinDisplayOnly)
		{
			PlayerHitPoints hitPoints = GameManager.Instance.Player.GetComponent<PlayerHitPoints>();
			if (hitPoints != null)
			{
				hitPoints.OnRespawn -= OnPlayerRespawn;
			}

			StrongBandagePowerup powerup = GameManager.Instance.Player.GetComponent<StrongBandagePowerup>();
			if (powerup != null)
			{
				powerup.DestroyPowerup();
			}
		}
	}

	private void AddStrongBandagePowerup()
	{
		StrongBandagePowerup strongBandagePowerup = GameManager.Instance.Player.AddComponent<StrongBandagePowerup>();
		strongBandagePowerup._strongBandageMaterial = _strongBandageMaterial;
		strongBandagePowerup._strongBandageEffectPrefab = _strongBandageEffect;
		strongBandagePowerup._bandageHitSfx = _strongBandageHitSfx;
		strongBandagePowerup._makeInfinite = true;
		strongBandagePowerup.StartPowerup();
	}

	private void OnPlayerRespawn()
	{
		AddStrongBandagePowerup();
	}
}
