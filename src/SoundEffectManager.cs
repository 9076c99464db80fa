using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectManager : MonoBehaviour
{
    protected AudioSource _audioSource;
    private SceneAudioManager _sceneAudioManager;
    private float _volume;

    public float SoundDuration
    {
        get { return _audioSource.clip.length; }
    }

    public virtual void Play()
    {
        SetVolume();
        _audioSource.Play();
    }

    public void PlayDelayed(float delaySeconds)
    {
        SetVolume();
        _audioSource.PlayDelayed(delaySeconds);
    }

    public void Stop()
    {
        _audioSource.Stop();
    }

    private void SetVolume()
    {
        if (_sceneAudioManager == null)
        {
            _sceneAudioManager = FindObjectOfType<SceneAudioManager>();
        }

        if (_sceneAudioManager != null)
        {
            _audioSource.volume = _volume * _sceneAudioManager.SoundEffectsVolume;
        }
    }

    protected void Awake()
    {
        _audioSource = GetComponent<AudioSource>();

        if (_audioSource == null)
        {
            Debug.LogError(string.Format("SoundEffectManager: {0} has no AudioSource!", gameObject.name));
            return;
        }

        _volume = _audioSource.volume;
    }
}
