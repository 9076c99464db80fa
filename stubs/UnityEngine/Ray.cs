// Stand-in for UnityEngine (Unity 4.6): Ray.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            float length = direction.magnitude;
            _direction = length > 0f ? direction * (1f / length) : direction;
        }

        public Vector3 origin { get { return _origin; } set { _origin = value; } }
        /// <summary>
        /// The setter stores the value as given, unlike Unity's Ray.direction setter, which
        /// normalizes it as the constructor here does.
        /// </summary>
        public Vector3 direction { get { return _direction; } set { _direction = value; } }

        public Vector3 GetPoint(float distance)
        {
            return _origin + _direction * distance;
        }

        public override string ToString()
        {
            return string.Format("Origin: {0}, Dir: {1}", _origin, _direction);
        }
    }
}
