// Stand-in for UnityEngine (Unity 4.6): SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }

        public SphereCollider()
        {
            radius = 0.5f;
        }

        internal override Bounds ComputeBounds()
        {
            float diameter = 2f * radius * MaxScale();
            return new Bounds(WorldCenter(center), new Vector3(diameter, diameter, diameter));
        }
    }
}
