// Stand-in for UnityEngine (Unity 4.6): ContactPoint.
namespace UnityEngine
{
    /// <summary>
    /// Only point and otherCollider are kept; Unity's ContactPoint also reports normal and
    /// thisCollider.
    /// </summary>
    public struct ContactPoint
    {
        private Vector3 _point;
        private Collider _otherCollider;

        public ContactPoint(Vector3 point, Collider otherCollider)
        {
            _point = point;
            _otherCollider = otherCollider;
        }

        public Vector3 point { get { return _point; } }
        public Collider otherCollider { get { return _otherCollider; } }
    }
}
