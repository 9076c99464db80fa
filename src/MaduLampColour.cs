/*
 * Fades a lamp's light and flame colour toward a target using a single coroutine. Calling
 * ChangeLampColor while it runs only retargets it, and the flag clears once the light reaches the
 * colour.
 */
using UnityEngine;
using System.Collections;

public class MaduLampColour : MonoBehaviour
{
    public GameObject _lamp;
    public Color _lampDefaultColor;
    public float _lampColorChangeSpeed = 0.95f;

    private Light _lampLight;
    private ParticleSystem _lampFire;
    private bool _isLampChangingColour;
    private Color _lampChangingColorTo;
    private float _lampChangeSpeed;

    protected void Awake()
    {
        _lampLight = _lamp.GetComponentInChildren<Light>();
        _lampFire = _lamp.GetComponentInChildren<ParticleSystem>();
    }

    protected void OnEnable()
    {
        _lampLight.color = _lampDefaultColor;
        _lampFire.startColor = _lampDefaultColor;

        if (_lampColorChangeSpeed > 1)
        {
            _lampColorChangeSpeed = 1;
        }
        else if (_lampColorChangeSpeed < 0)
        {
            _lampColorChangeSpeed = 0;
        }

        // Clamped to [0, 1] and inverted into the wait between steps, so the default 0.95 gives
        // 0.05 s.
        _lampChangeSpeed = 1f - _lampColorChangeSpeed;
    }

    public void ChangeLampColor(Color toColor)
    {
        _lampChangingColorTo = toColor;

        if (!_isLampChangingColour)
        {
            _isLampChangingColour = true;
            StartCoroutine(LerpLampToColor());
        }
    }

    public void ChangeLampColorToDefault()
    {
        ChangeLampColor(_lampDefaultColor);
    }

    IEnumerator LerpLampToColor()
    {
        while (_lampLight.color != _lampChangingColorTo)
        {
            // Each step closes 10% of the remaining gap, and the flame follows the same steps. The
            // loop ends only when the light colour equals the target.
            _lampLight.color = Color.Lerp(_lampLight.color, _lampChangingColorTo, 0.1f);
            _lampFire.startColor = Color.Lerp(_lampFire.startColor, _lampChangingColorTo, 0.1f);
            yield return new WaitForSeconds(_lampChangeSpeed);
        }

        _isLampChangingColour = false;
    }
}
