using System.Collections.Generic;
using UnityEngine;

public class SoundEffectPlayRandom : SoundEffectManager
{
    public List<AudioClip> _soundEffects;

    public AudioSource AudioSource
    {
        get { return _audioSource; }
    }

    public override void Play()
    {
        _audioSource.clip = _soundEffects[Random.Range(0, _soundEffects.Count)];
        base.Play();
    }
}
