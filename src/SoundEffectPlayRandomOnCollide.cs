/*
 * Plays a random clip on collision, but skips the collision while a sound is still playing.
 */
using UnityEngine;

public class SoundEffectPlayRandomOnCollide : SoundEffectPlayRandom
{
    protected void OnCollisionEnter(Collision collision)
    {
        if (AudioSource.isPlaying)
        {
            return;
        }

        Play();
    }
}
