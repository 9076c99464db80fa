/*
 * Plays the sibling AudioSource at its scene-set volume, scaled by the scene's sound-effect
 * setting. The first access to AudioSource caches the source and its starting volume, which stays
 * the base for all later scaling. If no SceneAudioManager is found, the volume is left unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectManager : MonoBehaviour
{
    private AudioSource _audioSource;
    private SceneAudioManager _sceneAudioManager;
    private float _volume;

    public AudioSource AudioSource
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
                // Read only once, so repeated plays don't compound: a base of 0.5 with a setting
                // of 0.6 always plays at 0.3.
                _volume = _audioSource.volume;
            }

            return _audioSource;
        }
    }

    public float SoundDuration
    {
        get { return AudioSource.clip.length; }
    }

    public virtual void Play()
    {
        SetVolume();
        AudioSource.Play();
    }

    public void PlayDelayed(float delaySeconds)
    {
        SetVolume();
        AudioSource.PlayDelayed(delaySeconds);
    }

    public void Stop()
    {
        AudioSource.Stop();
    }

    private void SetVolume()
    {
        if (_sceneAudioManager == null)
        {
            // Searched again on every play until a SceneAudioManager is found.
            _sceneAudioManager = FindObjectOfType<SceneAudioManager>();
        }

        if (_sceneAudioManager != null)
        {
            AudioSource.volume = _volume * _sceneAudioManager.SoundEffectsVolume;
        }
    }
}
