// Stand-in for UnityEngine (Unity 4.6): ContactPoint.
namespace UnityEngine
{
    public struct ContactPoint
    {
        private Vector3 _point;
        private Vector3 _normal;
        private Collider _thisCollider;
        private Collider _otherCollider;

        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            _point = point;
            _normal = normal;
            _thisCollider = thisCollider;
            _otherCollider = otherCollider;
        }

        public Vector3 point { get { return _point; } }
        public Vector3 normal { get { return _normal; } }
        public Collider thisCollider { get { return _thisCollider; } }
        public Collider otherCollider { get { return _otherCollider; } }
    }
}
