/*
 * Applies fixed damage and plays effects whenever the OnCollider on the same GameObject reports a
 * collision with an allowed layer. The handler is attached in OnEnable and removed in OnDisable,
 * so it never runs while the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(OnCollider))]
public class HitOtherOnCollide : MonoBehaviour
{
    public EnemyHitPoints _enemyToHit = null;
    public PlayerHitPoints _playerToHit = null;
    public ParticleSystem _particleEffect = null;
    public SoundEffectManager _soundEffect = null;
    public int amount = 0;
    public LayerMask _collideWith = -1;

    protected void OnEnable()
    {
        OnCollider collider = GetComponent<OnCollider>();
        collider.OnEnter += OnColliderEnter;
    }

    protected void OnDisable()
    {
        GetComponent<OnCollider>().OnEnter -= OnColliderEnter;
    }

    void OnColliderEnter(Collision collision)
    {
        int layerMask = 1 << collision.gameObject.layer;
        // A mask of -1 has every bit set and accepts all layers; otherwise an object on layer 8
        // passes only if bit 256 is set in _collideWith.
        if (_collideWith == -1 || (layerMask & _collideWith) != 0)
        {
            if(_particleEffect != null)
            {
                _particleEffect.Play(true);
            }

            if(_soundEffect != null)
            {
                _soundEffect.Play();
            }

            if(_enemyToHit != null)
            {
                _enemyToHit.HitFor(amount);
            }

            if(_playerToHit != null)
            {
                _playerToHit.HitPlayer(amount);
            }
        }
    }
}
