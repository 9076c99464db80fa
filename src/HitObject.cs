/*
 * Turns a collision of a projectile or trap into damage, knockback, effects and self-destruction.
 * Contacts come either from physics collisions or from trigger entries, chosen by
 * _baseOnTriggerCollider. CheckCollision then routes each contact by this object's own layer to
 * the enemy check or the player check. Those checks apply damage and push, may tear the object
 * down through PlayOnHitEffect and KillHitObject, and then raise the matching callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
/// <summary>
/// <para>Generic object that will hit the player or any enemies on collision.</para>
/// <para>If the the HitObject hits an Enemy it will deal damage equal to _hitStrength to the enemy and push it away according to _pushStrength.</para>
/// <para>If the the HitObject hits the Player it will damage the player by _hitStrength.</para>
/// </summary>
public class HitObject : MonoBehaviour
{
    public int _hitStrength = 1;
    public bool _destroyOnHit = true;
    public bool _baseOnTriggerCollider = false;
    public float _pushStrength = 0.0f;
    public GameObject _onHitEffect = null;
    public List<Renderer> _disableRenderers = null;
    public List<ParticleSystem> _stopEffects = null;

    /// <summary>
    /// Raised after damage, push and teardown have been started; the hit-points argument is null
    /// when the target lacks that component.
    /// </summary>
    public Action<HitObject, EnemyHitPoints> OnHitEnemy = null;
    public Action<HitObject, PlayerHitPoints> OnHitPlayer = null;
    public Action<HitObject, GameObject> OnHitOther = null;

    Transform _trans = null;
    
    #region Properties
    /// <summary>
    /// Set on any non-trigger contact, including ones that hit neither an enemy nor the player.
    /// </summary>
    public bool HasHit { get; private set; }
    public Vector3 HitPoint { get; private set; }
    public GameObject Owner { get; set; }
    public Transform ShootPoint { get; set; }
    #endregion Properties

    /// <summary>
    /// Only a target on the Enemies layer is damaged or pushed; any other non-trigger target still
    /// destroys the object when _destroyOnHit is set, and is passed to OnHitOther.
    /// </summary>
    void CheckEnemyHit(GameObject obj)
    {
        if (obj.layer == LayerMask.NameToLayer("Enemies"))
        {
            EnemyHitPoints hp = obj.GetComponent<EnemyHitPoints>();
            if (hp != null && _hitStrength > 0)
            {
                GA.API.Design.NewEvent(string.Format("EnemyHit:{0}", gameObject.name));
                hp.HitFor(_hitStrength);
            }

            if (obj.rigidbody != null && _pushStrength > 0.0f)
            {
                Push(obj);
            }

            if (_destroyOnHit)
            {
                KillHitObject(PlayOnHitEffect());
            }

            if (OnHitEnemy != null)
            {
                OnHitEnemy(this, hp);
            }
        }
        else
        {
            if (_destroyOnHit)
            {
                KillHitObject(PlayOnHitEffect());
            }

            if (OnHitOther != null)
            {
                OnHitOther(this, obj);
            }
        }
    }

    private void Push(GameObject obj)
    {
        // The impulse points from this object to the target and has length _pushStrength: with a
        // strength of 5 and the target 2 units to the right, the impulse is (5, 0, 0).
        Vector3 forceToAdd = obj.rigidbody.position - _trans.position;
        forceToAdd.Normalize();

        obj.rigidbody.AddForce(forceToAdd * _pushStrength, ForceMode.Impulse);
    }

    void CheckPlayerHit(GameObject obj)
    {
        if (obj.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerHitPoints hp = obj.GetComponent<PlayerHitPoints>();
            if (hp != null && _hitStrength > 0)
            {
                GA.API.Design.NewEvent(string.Format("PlayerHit:{0}", gameObject.name));
                hp.HitPlayer(_hitStrength);
            }

            if (obj.rigidbody != null && _pushStrength > 0.0f)
            {
                // Bandages are detached before a knockback pushes the player.
                GameManager.Instance.ActionManager.BandageManager.DetachAll();
                Push(obj);
            }

            if (_destroyOnHit)
            {
                KillHitObject(PlayOnHitEffect());
            }

            if (OnHitPlayer != null)
            {
                OnHitPlayer(this, hp);
            }
        }
        else
        {
            if (_destroyOnHit)
            {
                KillHitObject(PlayOnHitEffect());
            }

            if (OnHitOther != null)
            {
                OnHitOther(this, obj);
            }
        }
    }   

    /// <summary>
    /// Returns how long the spawned effect lives, taken as the longer of the particle duration and
    /// the sound duration. For example, a 1.5 s particle and a 2 s sound return 2, and the effect
    /// is destroyed at 2.1 s. With no prefab it returns 0.
    /// </summary>
    float PlayOnHitEffect()
    {
        if(_onHitEffect == null)
        {
            return 0.0f;
        }

        GameObject effect = Instantiate(_onHitEffect) as GameObject;

        ParticleSystem particleEffect = effect.GetComponent<ParticleSystem>();
        SoundEffectManager soundEffect = effect.GetComponent<SoundEffectManager>();

        // A prefab with neither component is discarded, and this hit object is destroyed at once.
        if(particleEffect == null && soundEffect == null)
        {
            Debug.LogError(string.Format("The prefab _shotHitEffect for Enemy {0} has no Particle System or Sound Effect manager attached!", name));
            Destroy(effect.gameObject);
            Destroy(gameObject);
            return 0.0f;
        }

        Transform effectTrans = effect.transform;
        effectTrans.position = _trans.position;

        float destroyDuration = 0.0f;
        if(particleEffect != null)
        {
            particleEffect.Play(true);
            destroyDuration = particleEffect.duration;
        }

        if(soundEffect != null)
        {
            soundEffect.Play();
            if(soundEffect.SoundDuration > destroyDuration)
            {
                destroyDuration = soundEffect.SoundDuration;
            }
        }

        Destroy(effect.gameObject, destroyDuration + 0.1f);
        return destroyDuration;
    }

    /// <summary>
    /// Physics is shut off first (kinematic, collider disabled, rigidbody destroyed) so no further
    /// hits are reported while the object lingers hidden for its effects. The delay grows to the
    /// longest stopped particle duration: 2 s from the hit effect plus a 3 s trail gives
    /// destruction after 3.15 s.
    /// </summary>
    void KillHitObject(float destroyDuration)
    {
        rigidbody.isKinematic = true;
        collider.enabled = false;
        Destroy(rigidbody);

        foreach(Renderer rend in _disableRenderers)
        {
            rend.enabled = false;
        }

        foreach(ParticleSystem effect in _stopEffects)
        {
            effect.Stop(true);
            if(effect.duration > destroyDuration)
            {
                destroyDuration = effect.duration;
            }
        }

        Destroy(gameObject, destroyDuration + 0.15f);
    }


    #region Unity Events
    protected void Awake()
    {
        _trans = transform;
    }

    protected void OnCollisionEnter(Collision collision)
    {
        // Unity still sends collision messages to a disabled component, so enabled is checked
        // here.
        if (_baseOnTriggerCollider || !enabled)
        {
            return;
        }

        // Only the first contact is used, both for the hit point and for the collider.
        HitPoint = collision.contacts[0].point;
        CheckCollision(collision.contacts[0].otherCollider);
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (!_baseOnTriggerCollider || !enabled)
        {
            return;
        }

        // Triggers give no contact point, so the other object's position is used as the hit point.
        HitPoint = other.transform.position;
        CheckCollision(other);
    }
    #endregion Unity Events

    void CheckCollision(Collider other)
    {
        // Trigger volumes on the other side are ignored, so they neither count as hits nor destroy
        // the object.
        if(other.isTrigger)
        {
            return;
        }

        GameObject hitObject = other.gameObject;

        HasHit = true;

        // Routes by this object's layer: Bandages hit enemies, Enemies hit the player, and Traps
        // hit whichever kind they touch. On any other layer only HasHit is set.
        if (gameObject.layer == LayerMask.NameToLayer("Bandages"))
        {
            CheckEnemyHit(hitObject);
        }
        else if (gameObject.layer == LayerMask.NameToLayer("Enemies"))
        {
            CheckPlayerHit(hitObject);
        }
        else if (gameObject.layer == LayerMask.NameToLayer("Traps"))
        {
            if (hitObject.layer == LayerMask.NameToLayer("Player"))
            {
                CheckPlayerHit(hitObject);
            }
            else
            {
                CheckEnemyHit(hitObject);
            }
        }
    }
}
