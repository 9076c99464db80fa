/*
 * Gives the metal skin its armour. In gameplay it adds an ArmourPowerup built from the armour
 * model and hit-effect prefabs, and re-adds it on every player respawn through
 * PlayerHitPoints.OnRespawn. In display-only mode it places a store armour model on the given
 * phero. Removal undoes whichever branch apply took, so both calls need the same skinDisplayOnly
 * value.
 */
using UnityEngine;

public class MetalSkin : SkinBase
{
    #region Public Variables
    public GameObject _armourModelPrefab;
    public GameObject _armourModelStorePrefab;
    public GameObject _armourHitEffectPrefab;
    #endregion

    #region Private Variables
    /// <summary>
    /// Only the display-only model is tracked here; the gameplay armour belongs to the
    /// ArmourPowerup.
    /// </summary>
    private GameObject _armourModelInstance;
    #endregion 

    #region Private Methods
    protected override void ApplySkinExtra()
    {
        ApplySkinExtra(null, null, false);
    }

    protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
        if (!skinDisplayOnly)
        {
            AddArmourPowerup();
            // This subscription re-adds the armour after each respawn and must be matched by the
            // unsubscribe in RemoveSkinExtra; otherwise respawns would keep adding armour after
            // the skin is removed.
            GameManager.Instance.Player.GetComponent<PlayerHitPoints>().OnRespawn += OnPlayerRespawn;
        }
        else
        {
            AddArmourVisual(phero);
        }
    }

    protected override void RemoveSkinExtra()
    {
        RemoveSkinExtra(false);
    }

    protected override void RemoveSkinExtra(bool skinDisplayOnly)
    {
        if (!skinDisplayOnly)
        {
            GameManager.Instance.Player.GetComponent<PlayerHitPoints>().OnRespawn -= OnPlayerRespawn;

            // if player already had the powerup, remove it
            ArmourPowerup armourPowerup = GameManager.Instance.Player.GetComponent<ArmourPowerup>();
            if (armourPowerup != null)
            {
                armourPowerup.DestroyPowerup();
            }
        }
        else
        {
            Destroy(_armourModelInstance);
        }
    }

    void AddArmourPowerup()
    {
        ArmourPowerup armourPowerup = GameManager.Instance.Player.AddComponent<ArmourPowerup>();
        armourPowerup._armourPrefab = _armourModelPrefab;
        armourPowerup._hitEffectPrefab = _armourHitEffectPrefab;
        armourPowerup.StartPowerup();
    }

    void AddArmourVisual(GameObject phero)
    {
        _armourModelInstance = Instantiate(_armourModelStorePrefab) as GameObject;
        Transform armourTrans = _armourModelInstance.transform;
        // phero must be non-null and have a child tagged "ItemEquipmentLocationCentre".
        armourTrans.parent = phero.FindChildByTag("ItemEquipmentLocationCentre").transform;
        armourTrans.localPosition = Vector3.zero;
        armourTrans.localRotation = Quaternion.Euler(Vector3.zero);
        // A uniform 1.3 scale relative to the equipment-location parent.
        armourTrans.localScale = new Vector3(1.3f, 1.3f, 1.3f);
    }

    void OnPlayerRespawn()
    {
        AddArmourPowerup();
    }
    #endregion
}
