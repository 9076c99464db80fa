/*
 * Scales the scene's music by the saved music volume and keeps the saved sound-effect volume for
 * effects to read.
 */
using UnityEngine;

public class SceneAudioManager : MonoBehaviour
{
    public AudioSource _music;

    /// <summary>
    /// The music volume set in the scene, used as the base; SetMusicVolume(0.5) on a base of 0.8
    /// gives 0.4.
    /// </summary>
    private float _musicVolume;

    public float SoundEffectsVolume { get; set; }

    public void SetMusicVolume(float volume)
    {
        _music.volume = _musicVolume * volume;
    }

    protected void Awake()
    {
        SoundEffectsVolume = DataManager.Instance.GameSettings.Get<float>("SoundsVolume", 1.0f);

        if (_music == null)
        {
            Debug.LogError(string.Format("SceneAudioManager: {0} has no music AudioSource set!", gameObject.name));
            return;
        }

        _musicVolume = _music.volume;
        SetMusicVolume(DataManager.Instance.GameSettings.Get<float>("MusicVolume", 1.0f));
    }
}
