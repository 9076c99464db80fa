// Stand-in for UnityEngine (Unity 4.6): BoxCollider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public BoxCollider()
        {
            size = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Rotation is ignored here, so a rotated box gets unrotated bounds, unlike Unity's
        /// world-space bounds.
        /// </summary>
        internal override Bounds ComputeBounds()
        {
            return new Bounds(WorldCenter(center), WorldSize(size));
        }
    }
}
