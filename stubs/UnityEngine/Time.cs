// Stand-in for UnityEngine (Unity 4.6): Time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return World.InFixedUpdate ? fixedDeltaTime : World.FrameSeconds * World.TimeScale; } }

        /// <summary>
        /// Equals one frame's length and cannot be set, unlike Unity's separate fixed timestep.
        /// </summary>
        public static float fixedDeltaTime { get { return World.FrameSeconds; } }

        public static float timeScale
        {
            get { return World.TimeScale; }
            set { World.TimeScale = value < 0f ? 0f : value; }
        }

        public static float time { get { return (float)World.GameTime; } }

        public static float realtimeSinceStartup { get { return (float)World.RealTime; } }
    }
}
