/*
 * Plays a random clip from the list; the integer Random.Range excludes its upper bound, so every
 * index can be chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectPlayRandom : SoundEffectManager
{
    public List<AudioClip> _soundEffects;

    public override void Play()
    {
        AudioSource.clip = _soundEffects[Random.Range(0, _soundEffects.Count)];
        base.Play();
    }
}
