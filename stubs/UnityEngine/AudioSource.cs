// Stand-in for UnityEngine (Unity 4.6): AudioSource.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _playStart;
        private float _oneShotEnd = float.NegativeInfinity;

        public AudioSource()
        {
            volume = 1f;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                // Derived only from realtimeSinceStartup and clip length, since this class
                // produces no audio.
                float now = Time.realtimeSinceStartup;
                bool clipPlaying = _playing && clip != null && (loop || now - _playStart < clip.length);
                return clipPlaying || now < _oneShotEnd;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _playStart = Time.realtimeSinceStartup + delay;
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = float.NegativeInfinity;
        }
    }
}
