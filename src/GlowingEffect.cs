/*
 * Pulses the renderer's material colour between its original colour and _glowColor in a sine wave,
 * and restores the original colour when the component is disabled. Nothing happens until
 * Initialize has captured the material.
 */
using UnityEngine;

public class GlowingEffect : MonoBehaviour
{
    public float _frequency = 1.0f;
    public Color32 _glowColor;
    public float _minGlow = 0.0f;
    public float _maxGlow = 1.0f;

    private Material _material;
    private Color _originalColor;
    private float _time;

    public void Initialize()
    {
        if (renderer == null)
        {
            Debug.LogError(string.Format("GlowingEffect: {0} has no Renderer to glow!", gameObject.name));
            return;
        }

        _material = renderer.material;
        _originalColor = _material.color;
        _time = 0.0f;
    }

    protected void Update()
    {
        if (_material == null)
        {
            return;
        }

        _time += Time.deltaTime;
        // Maps the sine from -1..1 to 0..1. With _frequency 1, at 0.25 s the wave is 1, so the
        // colour is _maxGlow of the way to _glowColor.
        float wave = (Mathf.Sin(_time * _frequency * 2.0f * Mathf.PI) + 1.0f) / 2.0f;
        float glow = Mathf.Lerp(_minGlow, _maxGlow, wave);
        _material.color = Color.Lerp(_originalColor, _glowColor, glow);
    }

    protected void OnDisable()
    {
        if (_material == null)
        {
            return;
        }

        _material.color = _originalColor;
    }
}
