// Stand-in for UnityEngine (Unity 4.6): CapsuleCollider.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public int direction { get; set; }

        public CapsuleCollider()
        {
            radius = 0.5f;
            height = 2f;
            direction = 1;
        }

        /// <summary>
        /// Rotation is ignored, so a rotated capsule gets axis-aligned bounds of its unrotated
        /// shape, unlike in Unity.
        /// </summary>
        internal override Bounds ComputeBounds()
        {
            float across = 2f * radius;
            float along = Math.Max(height, across);
            Vector3 size = new Vector3(direction == 0 ? along : across, direction == 1 ? along : across, direction == 2 ? along : across);
            return new Bounds(WorldCenter(center), WorldSize(size));
        }
    }
}
