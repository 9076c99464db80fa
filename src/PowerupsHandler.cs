/*
 * Starts powerups on the player from inventory items, and reads or spends their inventory counts.
 * StartPowerup sends each item to a Start method. That method checks its prefabs, refuses if the
 * player already has that powerup component, adds the component, copies the prefabs into it,
 * starts its lifetime, then spends one item. Each successful start also goes through
 * CheckELDoubleAchievement. That method keeps the only state shared between calls: a counter and
 * the last powerup it recorded.
 */
using UnityEngine;

public class PowerupsHandler : MonoBehaviour
{
    #region Public Variables
    /// <summary>
    /// Prefabs and values set in the Inspector and copied into the powerup components added to the
    /// player. The Start methods refuse to run when a prefab they need is unassigned.
    /// </summary>
    public GameObject _stunBandageModelPrefab;
    public GameObject _stunBandageMistEffectPrefab;
    public GameObject _tornBandageModelEffectPrefab;
    public GameObject _armourModelPrefab;
    public GameObject _hitEffectPrefab;
    public GameObject _doubleLengthEffectPrefab;
    public GameObject _strongBandageEffect;
    public Material _strongBandageMaterial;
    public GameObject _strongBandageHitSfx;
    public GameObject _featherFallEffectPrefab;
    public GameObject _floatingBandagePrefab;
    /// <summary>
    /// Copied into FloatingBandagePowerup as its _upForce; it is 20 unless changed in the
    /// Inspector.
    /// </summary>
    public float _upForce = 20f;

    /// <summary>
    /// Counts up from 0 and stops at 1, because only CheckELDoubleAchievement changes it, and only
    /// while it is not 1.
    /// </summary>
    private int _powerupsActive;
    /// <summary>
    /// The powerup recorded by CheckELDoubleAchievement. It is compared with null using Unity's
    /// overloaded equality, so a destroyed component counts as null.
    /// </summary>
    private PowerupBase _prevActivatedPow;
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the inventory amount for any of the seven powerup items; any other item logs an
    /// error and returns 0.
    /// </summary>
    public int GetPowerupCount(InventoryDataManager.Items powerup)
    {
        switch (powerup)
        {
            case InventoryDataManager.Items.DoubleLengthBandage:
                // Every powerup case reads the inventory the same way; the switch only filters out
                // non-powerup items.
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.FeatherFall:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.StunBandage:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.StrongBandage:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.MaduFly:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.FloatingBalloon:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            case InventoryDataManager.Items.Armour:
                return DataManager.Instance.Inventory.GetItemAmount(powerup);
            default:
                Debug.LogError(string.Format("Selected item: {0} is not a Powerup!", powerup));
                return 0;
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Marks one unit of the given powerup as used in the inventory; non-powerup items only log an
    /// error. Each Start method calls this only after its powerup has started.
    /// </summary>
    private void UpdatePowerupCount(InventoryDataManager.Items powerup)
    {
        switch (powerup)
        {
            case InventoryDataManager.Items.DoubleLengthBandage:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            case InventoryDataManager.Items.FeatherFall:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            case InventoryDataManager.Items.StunBandage:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);

                break;
            case InventoryDataManager.Items.StrongBandage:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            case InventoryDataManager.Items.MaduFly:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            case InventoryDataManager.Items.FloatingBalloon:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            case InventoryDataManager.Items.Armour:
                DataManager.Instance.Inventory.SetItemUsed(powerup, 1);
                break;
            default:
                Debug.LogError(string.Format("Selected item: {0} is not a Powerup!", powerup));
                break;
        }
    }

    /// <summary>
    /// Increments the ElDouble achievement when a powerup starts while the one recorded before it
    /// still exists. Trace: on the first start the counter is 0, so it becomes 1 and powerup A is
    /// recorded. When B starts while A is alive, the counter is 1 and A is not null, so the
    /// achievement increments and A stays recorded. If A was destroyed before B started, B is
    /// recorded instead and nothing increments.
    /// </summary>
    private void CheckELDoubleAchievement(PowerupBase powerupActivated)
    {
        if (_powerupsActive == 1)
        {
            if (_prevActivatedPow != null)
            {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ElDouble, null);
            }
            else
            {
                _prevActivatedPow = powerupActivated;
            }
        }
        else
        {
            _powerupsActive++;
            _prevActivatedPow = powerupActivated;
        }
    }

    /// <summary>
    /// Public entry point; it returns true only when a powerup component was added and started.
    /// IGotThePower is incremented before the switch, so it counts every call, including ones that
    /// return false.
    /// </summary>
    public bool StartPowerup(InventoryDataManager.Items powerup)
    {
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.IGotThePower, null);

        switch (powerup)
        {
            case InventoryDataManager.Items.DoubleLengthBandage:
                return StartDoubleLengthBandagePowerup();
            case InventoryDataManager.Items.FeatherFall:
                return StartFeatherFallPowerup();
            case InventoryDataManager.Items.StunBandage:
                return StartStunBandagePowerup();
            case InventoryDataManager.Items.StrongBandage:
                return StartStrongBandagePowerup();
            case InventoryDataManager.Items.MaduFly:
                // MaduFly has no Start method here and always returns false.
                return false;
            case InventoryDataManager.Items.FloatingBalloon:
                return StartFloatingBandagePowerup();
            case InventoryDataManager.Items.Armour:
                return StartArmourPowerup();
            default:
                Debug.LogError(string.Format("Selected item: {0} is not a Powerup!", powerup));
                return false;
        }
    }

    /// <summary>
    /// All three prefabs are checked before the player is touched, so a missing one leaves no
    /// half-configured component behind.
    /// </summary>
    private bool StartStunBandagePowerup()
    {
        if (_stunBandageModelPrefab == null)
        {
            Debug.LogError("Stun Bandage Model prefab cannot be null.");
            return false;
        }

        if (_stunBandageMistEffectPrefab == null)
        {
            Debug.LogError("Stun Bandage Mist Particle prefab cannot be null.");
            return false;
        }

        if (_tornBandageModelEffectPrefab == null)
        {
            Debug.LogError("Stun Bandage Torn Bandages Particle prefab cannot be null.");
            return false;
        }

        StunBandagePowerup stunBandagePowerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<StunBandagePowerup>() != null)
            return false;
        else
            stunBandagePowerup = GameManager.Instance.Player.AddComponent<StunBandagePowerup>();

        // Runs right after AddComponent and before StartPowerup, so a powerup still alive from an
        // earlier start can count toward ElDouble.
        CheckELDoubleAchievement(stunBandagePowerup);

        // These fields must be set before StartPowerup, because its coroutine calls ApplyPowerup
        // right away, before its first yield.
        stunBandagePowerup._stunBandageModel = _stunBandageModelPrefab;
        stunBandagePowerup._stunBandageMistEffect = _stunBandageMistEffectPrefab;
        stunBandagePowerup._tornBandageModelEffect = _tornBandageModelEffectPrefab;
        stunBandagePowerup.StartPowerup();

        // The item is spent only after a successful start; every early false return leaves the
        // inventory untouched.
        UpdatePowerupCount(InventoryDataManager.Items.StunBandage);

        return true;
    }

    /// <summary>
    /// Same flow as the stun bandage: check the armour and hit-effect prefabs, refuse a duplicate
    /// component, record it for ElDouble, configure, start, then spend one Armour item.
    /// </summary>
    private bool StartArmourPowerup()
    {
        if (_armourModelPrefab == null)
        {
            Debug.LogError("Armour Model prefab cannot be null.");
            return false;
        }

        if (_hitEffectPrefab == null)
        {
            Debug.LogError("Armour hit effect prefab cannot be null.");
            return false;
        }

        ArmourPowerup powerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<ArmourPowerup>() != null)
            return false;
        else
            powerup = GameManager.Instance.Player.AddComponent<ArmourPowerup>();

        CheckELDoubleAchievement(powerup);

        powerup._armourPrefab = _armourModelPrefab;
        powerup._hitEffectPrefab = _hitEffectPrefab;
        powerup.StartPowerup();

        UpdatePowerupCount(InventoryDataManager.Items.Armour);

        return true;
    }

    /// <summary>
    /// Needs only the double-length effect prefab; otherwise it follows the same check, add,
    /// configure, start and spend sequence.
    /// </summary>
    private bool StartDoubleLengthBandagePowerup()
    {
        if (_doubleLengthEffectPrefab == null)
        {
            Debug.LogError("Double Length effect prefab cannot be null.");
            return false;
        }

        DoubleLengthBandagePowerup powerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<DoubleLengthBandagePowerup>() != null)
            return false;
        else
            powerup = GameManager.Instance.Player.AddComponent<DoubleLengthBandagePowerup>();

        CheckELDoubleAchievement(powerup);

        powerup._doubleLengthEffectPrefab = _doubleLengthEffectPrefab;
        powerup.StartPowerup();

        UpdatePowerupCount(InventoryDataManager.Items.DoubleLengthBandage);

        return true;
    }

    /// <summary>
    /// Checks a material as well as two prefabs, and copies all three into the component before it
    /// starts.
    /// </summary>
    private bool StartStrongBandagePowerup()
    {
        if (_strongBandageMaterial == null)
        {
            Debug.LogError("Strong Bandage material cannot be null.");
            return false;
        }

        if (_strongBandageEffect == null)
        {
            Debug.LogError("Strong Bandage effect prefab cannot be null.");
            return false;
        }

        if (_strongBandageHitSfx == null)
        {
            Debug.LogError("Strong Bandage SFX prefab cannot be null.");
            return false;
        }

        StrongBandagePowerup powerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<StrongBandagePowerup>() != null)
            return false;
        else
            powerup = GameManager.Instance.Player.AddComponent<StrongBandagePowerup>();

        CheckELDoubleAchievement(powerup);

        powerup._strongBandageMaterial = _strongBandageMaterial;
        powerup._strongBandageEffectPrefab = _strongBandageEffect;
        powerup._bandageHitSfx = _strongBandageHitSfx;
        powerup.StartPowerup();

        UpdatePowerupCount(InventoryDataManager.Items.StrongBandage);

        return true;
    }

    /// <summary>
    /// Needs only the feather-fall effect prefab and spends one FeatherFall item on success.
    /// </summary>
    private bool StartFeatherFallPowerup()
    {
        if (_featherFallEffectPrefab == null)
        {
            Debug.LogError("Feather Fall Effect prefab cannot be null.");

            return false;
        }

        FeatherFallPowerup powerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<FeatherFallPowerup>() != null)
            return false;
        else
            powerup = GameManager.Instance.Player.AddComponent<FeatherFallPowerup>();

        CheckELDoubleAchievement(powerup);

        powerup._featherFallEffectPrefab = _featherFallEffectPrefab;
        powerup.StartPowerup();

        UpdatePowerupCount(InventoryDataManager.Items.FeatherFall);

        return true;
    }

    /// <summary>
    /// Besides the prefab, this passes _upForce to the component. On success it spends one
    /// FloatingBalloon item, which is the inventory item this powerup uses.
    /// </summary>
    private bool StartFloatingBandagePowerup()
    {
        if (_floatingBandagePrefab == null)
        {
            Debug.LogError("Floating Bandage Prefab cannot be null!");
            return false;
        }

        FloatingBandagePowerup powerup;

        // make sure player doesn't already have the powerup
        if (GameManager.Instance.Player.GetComponent<FloatingBandagePowerup>() != null)
            return false;
        else
            powerup = GameManager.Instance.Player.AddComponent<FloatingBandagePowerup>();

        CheckELDoubleAchievement(powerup);

        powerup._floatingBandagePrefab = _floatingBandagePrefab;
        powerup._upForce = _upForce;
        powerup.StartPowerup();

        UpdatePowerupCount(InventoryDataManager.Items.FloatingBalloon);

        return true;
    }
    #endregion
}
