// Stand-in for UnityEngine (Unity 4.6): ParticleSystem.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;

        public ParticleSystem()
        {
            startColor = Color.white;
            duration = 5f;
            emissionRate = 10f;
            playbackSpeed = 1f;
            startLifetime = 5f;
            startSpeed = 5f;
            maxParticles = 1000;
        }

        /// <summary>
        /// Play only sets this flag and emits nothing, and the flag never clears by itself after
        /// duration as a non-looping Unity system does.
        /// </summary>
        public bool isPlaying { get { return _playing; } }
        public bool isStopped { get { return !_playing; } }
        public Color startColor { get; set; }
        public float duration { get; set; }
        public float emissionRate { get; set; }
        public float playbackSpeed { get; set; }
        public float startLifetime { get; set; }
        public float startSpeed { get; set; }
        public int maxParticles { get; set; }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = true;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
