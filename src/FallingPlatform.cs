/*
 * Drops a child platform some seconds after anything collides with it. FallOff plays the warning
 * effect and waits, then detaches recorded bandages, disables this object's collider and lets the
 * platform fall under physics while FadeOut lowers its material alpha. Without respawn the
 * platform is destroyed; otherwise Respawn restores the original pose and FadeIn raises the alpha
 * again. _hasFallingSequenceStarted stops collisions from starting a second fall and also stops
 * FadeOut early when it is cleared.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class FallingPlatform : MonoBehaviour
{
    public ParticleSystem _warningEffect;
    public ParticleSystem _breakingEffect;

    public float _fallOffTimeSeconds = 5.0F;
    public bool _respawn = true;
    public float _respawnTimeSeconds = 5.0F;

    /// <summary>
    /// The child tagged FallingPlatforms is the part that falls and fades, while collisions and the
    /// disabled collider belong to this object.
    /// </summary>
    private Transform _fallingPlatform;
    private Rigidbody _fallingPlatformRigidBody;
    private Vector3 _originalPosition;
    private Quaternion _originalRotation;
    /// <summary>
    /// The materials property returns this renderer's own instances, so fading them does not change
    /// other platforms.
    /// </summary>
    private Material[] _materials;

    /// <summary>
    /// Every collision adds an entry, so the list can hold nulls and repeats; FallOff skips the
    /// nulls.
    /// </summary>
    private List<Bandage> _bandagesAttached = new List<Bandage>();

    private bool _hasFallingSequenceStarted;

    private IEnumerator FallOff()
    {
        _hasFallingSequenceStarted = true;

        if (_warningEffect != null)
            _warningEffect.Play(true);

        yield return new WaitForSeconds(_fallOffTimeSeconds);

        if (_breakingEffect != null)
            _breakingEffect.Play(true);

        if (_bandagesAttached.Count > 0)
        {
            foreach (Bandage bandage in _bandagesAttached)
            {
                if (bandage != null)
                    GameManager.Instance.ActionManager.BandageManager.Detach(bandage);
            }
            _bandagesAttached.Clear();
        }

        collider.enabled = false;
        _fallingPlatformRigidBody.isKinematic = false;
        _fallingPlatformRigidBody.WakeUp();

        StartCoroutine(FadeOut());

        // Without respawn the flag is cleared at once, so FadeOut's loop ends on its next check
        // and sets alpha to 0, and the object is destroyed 2 s later.
        if (!_respawn)
        {
            _hasFallingSequenceStarted = false;
            Destroy(_fallingPlatform.gameObject, 2.0F);
            yield break;
        }

        StartCoroutine(Respawn());

        // Freezes the platform again after another fall-off delay; Respawn has already done this
        // if its delay is shorter.
        yield return new WaitForSeconds(_fallOffTimeSeconds);
        _fallingPlatformRigidBody.isKinematic = true;
    }

    private IEnumerator Respawn()
    {
        yield return new WaitForSeconds(_respawnTimeSeconds);

        // Clearing the flag lets a new collision start another fall and ends a FadeOut loop that
        // is still running.
        _hasFallingSequenceStarted = false;

        collider.enabled = true;
        _fallingPlatformRigidBody.isKinematic = true;
        _fallingPlatform.position = _originalPosition;
        _fallingPlatform.rotation = _originalRotation;

        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeOut()
    {
        float materialAlpha = 1.0F;
        // Alpha drops 0.25 per second, so from 1 it passes below 0.1 after about 3.6 s. The loop
        // tests only the last material's value.
        while (materialAlpha >= 0.1F && _hasFallingSequenceStarted)
        {
            foreach (Material material in _materials)
            {
                material.SetFloat("_Alpha", material.GetFloat("_Alpha") - Time.deltaTime * 0.25F);
                materialAlpha = material.GetFloat("_Alpha");
            }
            yield return new WaitForSeconds(Time.deltaTime);
        }

        foreach (Material material in _materials)
        {
            material.SetFloat("_Alpha", 0.0F);
        }
    }

    private IEnumerator FadeIn()
    {
        float materialAlpha = 0.0F;
        // Alpha climbs 0.25 per second from its current value, about 3.6 s from 0 to above 0.9,
        // and is then set to exactly 1.
        while (materialAlpha <= 0.9F)
        {
            foreach (Material material in _materials)
            {
                material.SetFloat("_Alpha", material.GetFloat("_Alpha") + Time.deltaTime * 0.25F);

                materialAlpha = material.GetFloat("_Alpha");
            }
            yield return new WaitForSeconds(Time.deltaTime);
        }

        foreach (Material material in _materials)
            material.SetFloat("_Alpha", 1.0F);
    }

    protected void Awake()
    {
        _fallingPlatform = gameObject.FindChildByTag("FallingPlatforms").transform;
        _fallingPlatformRigidBody = _fallingPlatform.GetComponent<Rigidbody>();
        _materials = _fallingPlatform.GetComponent<MeshRenderer>().materials;
        // The pose recorded here is what Respawn restores.
        _originalPosition = _fallingPlatform.position;
        _originalRotation = _fallingPlatform.rotation;
    }

    protected void OnEnable()
    {
        // Both effects are optional, because FallOff checks each one for null.
        if (_warningEffect == null)
            Debug.LogWarning("The Warning Effect is missing. Are you sure you want to completely surprise the player?");
        if (_breakingEffect == null)
            Debug.LogWarning("The Breaking Effect is missing. Are you sure you don't want to make an epic fall?");
    }

    protected void OnCollisionEnter(Collision collision)
    {
        _bandagesAttached.Add(collision.transform.GetComponentInParent<Bandage>());
        if (!_hasFallingSequenceStarted)
            StartCoroutine(FallOff());
    }
}
