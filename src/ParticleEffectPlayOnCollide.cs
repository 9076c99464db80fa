/*
 * Spawns a particle effect at the first contact point of each collision with an object on a masked
 * layer. The effect is destroyed shortly after its duration.
 */
using UnityEngine;

public class ParticleEffectPlayOnCollide : MonoBehaviour
{
    public LayerMask _effectWith = -1;
    public GameObject _collisionEffectPrefab = null;

    protected void OnCollisionEnter(Collision collision)
    {
        if (_collisionEffectPrefab == null)
        {
            Debug.LogError(string.Format("ParticleEffectPlayOnCollide: {0} has no collision effect prefab set!", gameObject.name));
            return;
        }

        int layerMask = 1 << collision.gameObject.layer;
        // -1 sets every bit and matches all layers; otherwise the layer's bit must be set, so
        // layer 8 gives 1 << 8 = 256.
        if (_effectWith == -1 || (layerMask & _effectWith) != 0)
        {
            GameObject effect = Instantiate(_collisionEffectPrefab) as GameObject;
            effect.transform.position = collision.contacts[0].point;

            ParticleSystem particleEffect = effect.GetComponent<ParticleSystem>();
            particleEffect.Play(true);
            // The extra 0.1 s lets the effect finish before its object is removed.
            Destroy(effect, particleEffect.duration + 0.1f);
        }
    }
}
