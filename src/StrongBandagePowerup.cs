/*
 * Infinite powerup that upgrades every bandage the player's BandageManager shoots. Each bandage
 * gets the strong material, a hit strength of 4 on its end point, and a hit sound played at the
 * enemy on each hit. An optional particle effect follows the bandage end point until that point is
 * destroyed. One sound instance is created on apply and moved to each hit before it plays.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Strong Bandage
/// </summary>
public class StrongBandagePowerup : PowerupBase
{
    #region Public Variables
    public Material _strongBandageMaterial;
    public GameObject _strongBandageEffectPrefab;
    public GameObject _bandage;
    public GameObject _bandageHitSfx;
    public bool _makeInfinite;

    private BandageManager _bandageManager;
    private SoundEffectManager _bandageHitSfxInstance;
    private Transform _bandageHitTrans;

    #endregion

    #region Private Methods
    protected override void SetPowerupLifeTime()
    {
        // The lifetime is always infinite here, whatever _makeInfinite holds.
        IsInfinite = true;
    }

    protected override void ApplyPowerup()
    {
        _bandageManager = GameManager.Instance.Player.GetComponent<BandageManager>();
        _bandageManager.OnBandageShot += OnBandageManagerBandageShot;

        _bandageHitSfxInstance = (Instantiate(_bandageHitSfx) as GameObject).GetComponent<SoundEffectManager>();
        _bandageHitTrans = _bandageHitSfxInstance.transform;
    }

    protected override void RemovePowerup()
    {
        _bandageManager.OnBandageShot -= OnBandageManagerBandageShot;
    }

    IEnumerator MoveEffect(Transform effectTrans, Transform bandageEndPoint)
    {
        // A destroyed end point compares equal to null in Unity, so the effect follows the bandage
        // until the bandage is gone.
        while (bandageEndPoint != null)
        {
            effectTrans.position = bandageEndPoint.position;
            yield return new WaitForEndOfFrame();
        }

        ParticleSystem effect = effectTrans.GetComponent<ParticleSystem>();
        effect.Stop();

        // The effect is destroyed one duration after Stop, so particles already emitted can
        // finish.
        Destroy(effectTrans.gameObject, effect.duration);
    }

    void OnBandageManagerBandageShot(Bandage bandage)
    {
        // With no material assigned, the whole upgrade is skipped, including the hit strength and
        // the hit sound.
        if (_strongBandageMaterial == null)
        {
            return;
        }

        bandage.GetComponent<LineRenderer>().material = _strongBandageMaterial;
        bandage.HitObject.OnHitEnemy += OnBandageHitEnemy;
        bandage.EndPoint.GetComponent<HitObject>()._hitStrength = 4;

        if (_strongBandageEffectPrefab == null)
        {
            return;
        }

        GameObject bandageEffect = Instantiate(_strongBandageEffectPrefab) as GameObject;
        if (bandageEffect == null)
        {
            return;
        }

        StartCoroutine(MoveEffect(bandageEffect.transform, bandage.EndPoint));
    }

    void OnBandageHitEnemy(HitObject hitObject, EnemyHitPoints enemy)
    {
        // The shared sound object is moved first, so the sound plays at the enemy that was hit.
        _bandageHitTrans.position = enemy.transform.position;
        _bandageHitSfxInstance.Play();
    }
    #endregion
}
