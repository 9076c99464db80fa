/*
 * Switches the player's and Madu's skin by instantiating the prefab for a chosen AvailableSkins
 * value and calling ActivateSkin on its SkinBase. Before each switch the current skin runs its
 * removal hooks and its object is destroyed. One path applies a skin to the live player and Madu
 * for gameplay; the other applies it display-only to objects passed in. Start applies the skin
 * stored under "SelectedSkin" in the game settings.
 */
using UnityEngine;

public class SkinsHandler : MonoBehaviour
{
	/// <summary>
	/// Start casts a stored int to this enum, so the order of members decides what each saved
	/// number means; reordering or inserting changes which skin a save selects.
	/// </summary>
	public enum AvailableSkins
	{
		DefaultSkin,
		MetalSkin,
		NinjaSkin,
		AstronautSkin,
		PirateSkin,
		ZombieSkin,
		GangsterSkin,
		SantaSkin
	}

	/// <summary>
	/// Each prefab needs a SkinBase-derived component on its root, since the helpers search only
	/// the instantiated root object.
	/// </summary>
	public GameObject _defaultSkinPrefab;
	public GameObject _metalSkinPrefab;
	public GameObject _ninjaSkinPrefab;
	public GameObject _astronautPrefab;
	public GameObject _piratePrefab;
	public GameObject _zombiePrefab;
	public GameObject _gangsterPrefab;
	public GameObject _santaPrefab;

	/// <summary>
	/// Holds the component on the instantiated skin object; it is replaced on every switch and the
	/// old object destroyed.
	/// </summary>
	public SkinBase CurrentSkinObject { get; private set; }
	public AvailableSkins CurrentSkin { get; private set; }

	/// <summary>
	/// Gameplay switch: e.g. PirateSkin removes the current skin, instantiates _piratePrefab and
	/// runs its gameplay ActivateSkin, which also sets up the player's collision effect. Values
	/// with no case of their own fall to default and load the default skin.
	/// </summary>
	public void ActivateSkin(AvailableSkins skin)
	{
		DeactivateCurrentSkin();

		switch (skin)
		{
			case AvailableSkins.MetalSkin:
				ActivateMetalSkin();
				break;
			case AvailableSkins.NinjaSkin:
				ActivateNinjaSkin();
				break;
			case AvailableSkins.AstronautSkin:
				ActivateAstronautSkin();
				break;
			case AvailableSkins.PirateSkin:
				ActivatePirateSkin();
				break;
			case AvailableSkins.ZombieSkin:
				ActivateZombieSkin();
				break;
			case AvailableSkins.GangsterSkin:
				ActivateGangsterSkin();
				break;
			case AvailableSkins.SantaSkin:
				ActivateSantaSkin();
				break;
			case AvailableSkins.DefaultSkin:
			default:
				ActivateDefaultSkin();
				break;
		}
	}

	/// <summary>
	/// Display switch: the current skin is removed through its display-only hook and the new skin
	/// is applied only to phero and madu with skinDisplayOnly true, leaving the player's collision
	/// effect as it is.
	/// </summary>
	public void ActivateSkin(GameObject phero, GameObject madu, AvailableSkins skin)
	{
		DeactivateCurrentSkin(true);

		switch (skin)
		{
			case AvailableSkins.MetalSkin:
				ActivateMetalSkin(phero, madu);
				break;
			case AvailableSkins.NinjaSkin:
				ActivateNinjaSkin(phero, madu);
				break;
			case AvailableSkins.AstronautSkin:
				ActivateAstronautSkin(phero, madu);
				break;
			case AvailableSkins.PirateSkin:
				ActivatePirateSkin(phero, madu);
				break;
			case AvailableSkins.ZombieSkin:
				ActivateZombieSkin(phero, madu);
				break;
			case AvailableSkins.GangsterSkin:
				ActivateGangsterSkin(phero, madu);
				break;
			case AvailableSkins.SantaSkin:
				ActivateSantaSkin(phero, madu);
				break;
			case AvailableSkins.DefaultSkin:
			default:
				ActivateDefaultSkin(phero, madu);
				break;
		}
	}

	private void DeactivateCurrentSkin()
	{
		if (CurrentSkinObject != null)
		{
			CurrentSkinObject.DeactivateSkin();
			// Destroy takes effect at the end of the frame; CurrentSkinObject is not cleared here
			// because the activate helper that follows replaces it.
			Destroy(CurrentSkinObject.gameObject);
		}
	}

	private void DeactivateCurrentSkin(bool skinDisplayOnly)
	{
		if (CurrentSkinObject != null)
		{
			CurrentSkinObject.DeactivateSkin(skinDisplayOnly);
			Destroy(CurrentSkinObject.gameObject);
		}
	}

	/// <summary>
	/// Each helper pair differs only in prefab and enum value: the first applies to the game's
	/// player and Madu, the second display-only to the given objects.
	/// </summary>
	private void ActivateDefaultSkin()
	{
		CurrentSkin = AvailableSkins.DefaultSkin;
		GameObject skinOrigin = Instantiate(_defaultSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateDefaultSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.DefaultSkin;
		GameObject skinOrigin = Instantiate(_defaultSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateMetalSkin()
	{
		CurrentSkin = AvailableSkins.MetalSkin;
		GameObject skinOrigin = Instantiate(_metalSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateMetalSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.MetalSkin;
		GameObject skinOrigin = Instantiate(_metalSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateNinjaSkin()
	{
		CurrentSkin = AvailableSkins.NinjaSkin;
		GameObject skinOrigin = Instantiate(_ninjaSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateNinjaSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.NinjaSkin;
		GameObject skinOrigin = Instantiate(_ninjaSkinPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateAstronautSkin()
	{
		CurrentSkin = AvailableSkins.AstronautSkin;
		GameObject skinOrigin = Instantiate(_astronautPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateAstronautSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.AstronautSkin;
		GameObject skinOrigin = Instantiate(_astronautPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivatePirateSkin()
	{
		CurrentSkin = AvailableSkins.PirateSkin;
		GameObject skinOrigin = Instantiate(_piratePrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivatePirateSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.PirateSkin;
		GameObject skinOrigin = Instantiate(_piratePrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateZombieSkin()
	{
		CurrentSkin = AvailableSkins.ZombieSkin;
		GameObject skinOrigin = Instantiate(_zombiePrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateZombieSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.ZombieSkin;
		GameObject skinOrigin = Instantiate(_zombiePrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateGangsterSkin()
	{
		CurrentSkin = AvailableSkins.GangsterSkin;
		GameObject skinOrigin = Instantiate(_gangsterPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	private void ActivateGangsterSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.GangsterSkin;
		GameObject skinOrigin = Instantiate(_gangsterPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}

	private void ActivateSantaSkin()
	{
		CurrentSkin = AvailableSkins.SantaSkin;
		GameObject skinOrigin = Instantiate(_santaPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin();
	}

	/// <summary>
	/// Adding a skin needs a new enum member, a prefab field, both helpers and a case in each
	/// ActivateSkin switch.
	/// </summary>
	private void ActivateSantaSkin(GameObject phero, GameObject madu)
	{
		CurrentSkin = AvailableSkins.SantaSkin;
		GameObject skinOrigin = Instantiate(_santaPrefab) as GameObject;
		CurrentSkinObject = skinOrigin.GetComponent<SkinBase>();
		CurrentSkinObject.ActivateSkin(phero, madu, true);
	}
	
	protected void Start()
	{
		// Without both player and Madu no skin is applied and CurrentSkin keeps its default value.
		if (GameManager.Instance.Player == null || GameManager.Instance.Madu == null)
		{
			return;
		}

		// The fallback 0 corresponds to DefaultSkin; a stored 4 selects PirateSkin, and a number
		// outside the enum, such as 9, reaches the default case and loads the default skin.
		CurrentSkin = (AvailableSkins)DataManager.Instance.GameSettings.Get<int>("SelectedSkin", 0);
		ActivateSkin(CurrentSkin);
	}
}
