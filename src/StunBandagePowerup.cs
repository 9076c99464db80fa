/*
 * Infinite powerup that stuns enemies hit by the player's bandages. Each shot bandage's end-point
 * HitObject is subscribed and recorded in _hitObjects, so RemovePowerup can unsubscribe every one.
 * A hit starts StunEnemy, which ignores enemies already in _enemies. Otherwise it freezes the
 * enemy, places a bandage model on it that grows to 1.5 scale, and optionally adds a mist effect
 * that follows the model. ResumeEnemy runs five seconds later: it puts the enemy where the model
 * is, re-enables it, plays the torn-bandage effect, clears the mist and forgets the enemy. Each
 * hit also increments three achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StunBandagePowerup : PowerupBase
{
    #region Private Variables
    private Vector3 _stunBandageModelScale = new Vector3(1.5f, 1.5f, 1.5f);
    private BandageManager _bandageManager;
    private List<HitObject> _hitObjects = new List<HitObject>();
    /// <summary>
    /// Holds enemies that are currently stunned and keeps a second hit from stacking a second stun.
    /// </summary>
    private List<GameObject> _enemies;
    #endregion

    #region Public Variables
    public GameObject _stunBandageModel;
    public GameObject _stunBandageMistEffect;
    public GameObject _tornBandageModelEffect;
    #endregion

    #region Private Methods
    protected override void SetPowerupLifeTime()
    {
        IsInfinite = true;
    }

    protected override void ApplyPowerup()
    {
        _bandageManager = GameManager.Instance.Player.GetComponent<BandageManager>();
        _bandageManager.OnBandageShot += OnBandageManagerBandageShot;
    }

    protected override void RemovePowerup()
    {
        _bandageManager.OnBandageShot -= OnBandageManagerBandageShot;
        foreach (HitObject hitObject in _hitObjects)
        {
            hitObject.OnHitEnemy -= OnBandageHitEnemy;
        }
    }

    IEnumerator StunEnemy(GameObject enemy)
    {
        // Find returns null when there is no match, and Unity's Object-to-bool conversion makes
        // that false; a found, live enemy ends the coroutine at once.
        if (_enemies.Find((GameObject go) => { return go == enemy; }))
        {
            yield break;
        }

        Transform enemyTrans = enemy.transform;

        // The enemy is added before any yield, so a repeat hit during this stun is ignored.
        _enemies.Add(enemy);

        GameObject stunBandageModelInstance = Instantiate(_stunBandageModel) as GameObject;
        GameObject stunBandageMistEffectInstance = null;

        // Only colliders on the enemy's root object are checked, and the model's collider is told
        // to ignore them.
        foreach (Collider col in enemy.GetComponents<Collider>())
        {
            Physics.IgnoreCollision(col, stunBandageModelInstance.collider);
        }

        if (_stunBandageMistEffect != null)
        {
            stunBandageMistEffectInstance = Instantiate(_stunBandageMistEffect) as GameObject;
            stunBandageMistEffectInstance.transform.position = enemyTrans.position;
            StartCoroutine(MoveParticle(stunBandageMistEffectInstance.transform, stunBandageModelInstance));
        }

        // Started before the growth loop, so the five seconds count from the moment of the stun,
        // not from the end of the growth.
        StartCoroutine(ResumeEnemy(enemy, stunBandageModelInstance, stunBandageMistEffectInstance));

        Transform stunBandageTrans = stunBandageModelInstance.transform;
        stunBandageTrans.position = enemyTrans.position;

        EnemyEnabled(enemy.transform, false);

        // Stops once the squared distance to 1.5 scale is at most 0.001. Each step closes 5 ×
        // deltaTime of the gap; for example, a deltaTime of 0.02 closes 10% per step.
        while (Vector3.SqrMagnitude(_stunBandageModelScale - stunBandageTrans.localScale) > 0.001f)
        {
            stunBandageTrans.localScale = Vector3.Lerp(stunBandageTrans.localScale, _stunBandageModelScale, 5f * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator ResumeEnemy(GameObject enemy, GameObject stunBandageModelInstance, GameObject stunBandageMistEffectInstance)
    {
        yield return new WaitForSeconds(5.0f);

        Transform enemyTrans = enemy.transform;
        // The enemy is placed where the model ended up, since the model may have moved while the
        // enemy was hidden.
        enemyTrans.position = stunBandageModelInstance.transform.position;
        Destroy(stunBandageModelInstance);
        EnemyEnabled(enemyTrans, true);

        if (_tornBandageModelEffect != null)
        {
            GameObject removeBandageEffectInstance = Instantiate(_tornBandageModelEffect) as GameObject;
            removeBandageEffectInstance.transform.position = enemyTrans.position;
            // The 0.1-second margin past the particle duration lets the effect finish playing.
            Destroy(removeBandageEffectInstance, removeBandageEffectInstance.particleSystem.duration + .1f);
        }

        if (stunBandageMistEffectInstance != null)
        {
            stunBandageMistEffectInstance.particleSystem.Stop();
            Destroy(stunBandageMistEffectInstance, stunBandageMistEffectInstance.particleSystem.duration + .1f);
        }
        // Removing the enemy lets it be stunned again by a later hit.
        _enemies.Remove(enemy);
    }

    IEnumerator MoveParticle(Transform effectTrans, GameObject stunBandageModelInstance)
    {
        // Ends when ResumeEnemy destroys the model.
        while (stunBandageModelInstance != null)
        {
            effectTrans.position = stunBandageModelInstance.transform.position;
            yield return new WaitForEndOfFrame();
        }
    }

    void EnemyEnabled(Transform enemy, bool enabled)
    {
        // disable movement
        enemy.rigidbody.isKinematic = !enabled;

        if (enabled)
        {
            // WakeUp makes the rigidbody simulate again right away once it is no longer kinematic.
            enemy.rigidbody.WakeUp();
        }

        foreach (Renderer r in enemy.GetComponentsInChildren<Renderer>())
        {
            r.enabled = enabled;
        }

        EnemyFollowPath pathFollower = enemy.GetComponentInChildren<EnemyFollowPath>();
        if (pathFollower != null)
        {
            pathFollower.MoveOnPath(enabled);
        }

        EnemyFollowPlayer playerFollower = enemy.GetComponentInChildren<EnemyFollowPlayer>();
        if (playerFollower != null)
        {
            playerFollower.FollowPlayer(enabled);
        }

        EnemyShoot shooter = enemy.GetComponentInChildren<EnemyShoot>();
        if (shooter != null)
        {
            shooter.AutomaticShoot(enabled);
        }

        EnemyDropOnPlayer dropper = enemy.GetComponentInChildren<EnemyDropOnPlayer>();
        if (dropper != null)
        {
            dropper.AllowDrop = enabled;
        }

        // Only the first HitObject found is toggled, while every collider in the hierarchy is
        // toggled below.
        HitObject hitter = enemy.GetComponentInChildren<HitObject>();
        if (hitter != null)
        {
            hitter.enabled = enabled;
        }

        Collider[] cols = enemy.GetComponentsInChildren<Collider>();
        foreach (var collider in cols)
        {
            collider.enabled = enabled;
        }
    }

    void OnBandageManagerBandageShot(Bandage bandage)
    {
        HitObject hitObject = bandage.EndPoint.GetComponent<HitObject>();
        hitObject.OnHitEnemy += OnBandageHitEnemy;
        // Hit objects are recorded so RemovePowerup can unsubscribe them.
        _hitObjects.Add(hitObject);
    }

    void OnBandageHitEnemy(HitObject hitObject, EnemyHitPoints enemy)
    {
        // A coroutine starts on every hit, but StunEnemy returns at once for an enemy already
        // stunned; the achievements below are still incremented.
        StartCoroutine(StunEnemy(enemy.gameObject));

        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ShowStopper1, null);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ShowStopper2, null);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ShowStopper3, null);
    }

    protected void OnEnable()
    {
        // The list is recreated each time the component is enabled, so it starts empty after any
        // re-enable.
        _enemies = new List<GameObject>();
    }
    #endregion
}
