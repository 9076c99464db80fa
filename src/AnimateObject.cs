/*
 * Fades every material under this object's renderers by stepping their _Alpha float each frame,
 * and lets callers start or stop a child SoundEffectManager. Awake gathers the materials and the
 * sound once, so renderers added later are not faded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimateObject : MonoBehaviour
{
    private const string ALPHA = "_Alpha";

    public float _fadeSpeed = 1.0f;

    private List<Material> _materials;
    private SoundEffectManager _soundEffect;

    public void DoFadeOut(Action onDone)
    {
        StartCoroutine(Fade(-1.0f, onDone));
    }

    public void DoFadeIn(Action onDone)
    {
        StartCoroutine(Fade(1.0f, onDone));
    }

    public void PlaySoundEffect()
    {
        if (_soundEffect != null)
        {
            _soundEffect.Play();
        }
    }

    public void StopSoundEffect()
    {
        if (_soundEffect != null)
        {
            _soundEffect.Stop();
        }
    }

    private IEnumerator Fade(float direction, Action onDone)
    {
        // Direction -1 fades to alpha 0 and +1 fades to alpha 1. With _fadeSpeed 1 and 0.02 s
        // frames, each step moves alpha by 0.02, so a full fade takes about 50 frames.
        float targetAlpha = Mathf.Clamp01(direction);
        bool fading = true;
        while (fading)
        {
            fading = false;
            foreach (Material material in _materials)
            {
                float alpha = Mathf.Clamp01(material.GetFloat(ALPHA) + direction * Time.deltaTime * _fadeSpeed);
                material.SetFloat(ALPHA, alpha);
                // The loop runs until every material sits exactly on the target, and Clamp01
                // guarantees that it lands there. With no materials, the loop ends after one
                // frame.
                fading |= alpha != targetAlpha;
            }
            yield return new WaitForEndOfFrame();
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    protected void Awake()
    {
        _materials = new List<Material>();
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            _materials.AddRange(rend.materials);
        }

        _soundEffect = GetComponentInChildren<SoundEffectManager>();
    }
}
