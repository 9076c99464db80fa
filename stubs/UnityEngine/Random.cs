// Stand-in for UnityEngine (Unity 4.6): Random.
namespace UnityEngine
{
    public static class Random
    {
        private static int _seed;
        /// <summary>
        /// Starts from a fixed seed, so runs repeat, whereas Unity seeds randomly at startup.
        /// </summary>
        private static System.Random _random = new System.Random(0);

        public static int seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                _random = new System.Random(value);
            }
        }

        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return _random.Next(min, max);
        }
    }
}
