/*
 * Switches the scene between two graphics levels and, while asking is allowed, watches the frame
 * rate to offer a switch. The level is stored in the game settings under GraphicsQuality.
 * OnLevelWasLoaded collects the scene's sprites and lights and applies Low if the stored value is
 * false. Update averages FPS over five-second intervals and shows a dialog after two qualifying
 * intervals in a row. The dialog's answers either set HighGraphics or stop further asking for
 * good. SetHighGraphics and SetLowGraphics act on the lists captured at level load, so a level
 * must have loaded first.
 */
using UnityEngine;

public class GraphicsQuality : MonoBehaviour
{
    public GameObject _directionalLight;
    private GameObject _directionalLightInstance;

    public bool HighGraphics
    {
        // Defaults to true when nothing is stored.
        get { return DataManager.Instance.GameSettings.Get<bool>("GraphicsQuality", true); }
        set
        {
            DataManager.Instance.GameSettings.Set("GraphicsQuality", value);
            // Switches only when the applied level differs, so setting the current value just
            // stores it without toggling lights or rescaling particles again.
            if (value && _graphicsQualitySetting == GraphicsQualitySetting.Low)
            {
                SetHighGraphics();
            }
            else if (!value && _graphicsQualitySetting == GraphicsQualitySetting.High)
            {
                SetLowGraphics();
            }
        }
    }

    public enum GraphicsQualitySetting
    {
        High,
        Low
    }

    /// <summary>
    /// Starts as High, the first enum value, so a freshly loaded scene counts as High until
    /// SetLowGraphics runs.
    /// </summary>
    private GraphicsQualitySetting _graphicsQualitySetting;
    private float _accum = 0; // FPS accumulated over the interval
    private int _frames = 0; // Frames drawn over the interval
    private float _updateFPSInterval = 5f;
    private float _timeleft; // Left time for current interval

    private Light[] _dynamicLights;
    private SpriteRenderer[] _sprites;

    private bool _askSettings;
    private float _previousCriticalFps = -1f;
    private float _previousOptimalFps = -1f;

    public void SetHighGraphics()
    {
        _graphicsQualitySetting = GraphicsQualitySetting.High;

        foreach (Light l in _dynamicLights)
        {
            l.gameObject.SetActive(true);
        }

        foreach (SpriteRenderer sprite in _sprites)
        {
            sprite.gameObject.SetActive(true);
        }

        ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();
        foreach (ParticleSystem ps in particleSystems)
        {
            // Triples each system's particle limit; for example, 3 becomes 9.
            ps.maxParticles = ps.maxParticles * 3;
        }

        // Removes the extra directional light that SetLowGraphics creates.
        Destroy(_directionalLightInstance);
    }

    public void SetLowGraphics()
    {
        _graphicsQualitySetting = GraphicsQualitySetting.Low;

        foreach (Light l in _dynamicLights)
        {
            l.gameObject.SetActive(false);
        }

        foreach (SpriteRenderer sprite in _sprites)
        {
            sprite.gameObject.SetActive(false);
        }

        ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();
        foreach (ParticleSystem ps in particleSystems)
        {
            // Divides by three and rounds; for example, 10 becomes 3.
            ps.maxParticles = Mathf.RoundToInt(ps.maxParticles / 3f);
        }

        // The low setting adds a directional light tinted with the level's ambient color, which
        // needs a LevelAmbient in the scene.
        _directionalLightInstance = Instantiate(_directionalLight) as GameObject;
        _directionalLightInstance.GetComponent<Light>().color = FindObjectOfType<LevelAmbient>()._sceneAmbientColor;
    }

    protected void OnLevelWasLoaded(int levelLoaded)
    {
        _askSettings = DataManager.Instance.GameSettings.Get<bool>("AskGraphicsQuality", true);
        _sprites = FindObjectsOfType<SpriteRenderer>();
        _dynamicLights = FindObjectsOfType<Light>();

        if (!HighGraphics)
        {
            SetLowGraphics();
        }

        _timeleft = _updateFPSInterval;
    }

    protected void Update()
    {
        if (_askSettings)
        {
            _timeleft -= Time.deltaTime;
            // Adds this frame's instantaneous FPS scaled by timeScale; for example, a 0.02 s frame
            // at normal speed adds 50.
            _accum += Time.timeScale / Time.deltaTime;
            ++_frames;

            // Interval ended - start new interval
            if (_timeleft <= 0.0)
            {
                // This is the mean of per-frame FPS values over the interval, not the frame count
                // divided by elapsed time.
                var fps = _accum / _frames;

                // Show critical fps once, if it fires once again show the popup
                if (fps < 10f && _graphicsQualitySetting == GraphicsQualitySetting.High)
                {
                    // The first slow interval only records its FPS; a later interval at or below
                    // that value shows the dialog. For example, 8 then 7 prompts, while 8 then 9
                    // keeps waiting against 8. Any interval that isn't slow, or any interval while
                    // already Low, resets the record.
                    if (_previousCriticalFps == -1f)
                    {
                        _previousCriticalFps = fps;
                    }
                    else if (fps <= _previousCriticalFps)
                    {
                        GameManager.Instance.UIContoller.ShowDialog(
                            "Bungee Mummy",
                            "Bungee Mummy is running slow? Do you want to lower your graphical settings?",
                            "Yes",
                            "No", 
                            true,
                            OnLowerGraphicsYes, 
                            OnGraphicsNo);

                        _previousCriticalFps = -1f;
                    }
                }
                else
                {
                    _previousCriticalFps = -1f;
                }

                // Show optimal fps once, if it fires once again show the popup
                if (fps > 60f && _graphicsQualitySetting == GraphicsQualitySetting.Low)
                {
                    // The same two-step rule applies to fast intervals: 70 then 65 prompts, while
                    // 70 then 80 keeps waiting against 70.
                    if (_previousOptimalFps == -1f)
                    {
                        _previousOptimalFps = fps;
                    }
                    else if (fps <= _previousOptimalFps)
                    {
                        GameManager.Instance.UIContoller.ShowDialog(
                            "Bungee Mummy",
                            "Bungee Mummy is running very good! Do you want to raise your graphical settings?",
                            "Yes",
                            "No",
                            true,
                            OnRaiseGraphicsYes,
                            OnGraphicsNo);

                        _previousOptimalFps = -1f;
                    }
                }
                else
                {
                    _previousOptimalFps = -1f;
                }

                _timeleft = _updateFPSInterval;
                _accum = 0.0F;
                _frames = 0;
            }
        }
    }

    private void OnLowerGraphicsYes()
    {
        HighGraphics = false;
    }

    private void OnGraphicsNo()
    {
        // Declining either offer stops monitoring now and, through the stored AskGraphicsQuality
        // flag, on later level loads too.
        _askSettings = false;
        DataManager.Instance.GameSettings.Set("AskGraphicsQuality", false);
    }

    private void OnRaiseGraphicsYes()
    {
        HighGraphics = true;
    }
}
