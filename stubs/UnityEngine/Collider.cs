// Stand-in for UnityEngine (Unity 4.6): Collider.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return ComputeBounds(); } }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(WorldCenter(new Vector3(0f, 0f, 0f)), WorldSize(new Vector3(1f, 1f, 1f)));
        }

        /// <summary>
        /// The local center is offset by scale only, ignoring the transform's rotation, so bounds
        /// differ from Unity's for rotated objects.
        /// </summary>
        internal Vector3 WorldCenter(Vector3 localCenter)
        {
            Vector3 scale = transform.lossyScale;
            return transform.position + new Vector3(localCenter.x * scale.x, localCenter.y * scale.y, localCenter.z * scale.z);
        }

        internal Vector3 WorldSize(Vector3 localSize)
        {
            Vector3 scale = transform.lossyScale;
            return new Vector3(Math.Abs(localSize.x * scale.x), Math.Abs(localSize.y * scale.y), Math.Abs(localSize.z * scale.z));
        }

        internal float MaxScale()
        {
            Vector3 scale = transform.lossyScale;
            return Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
        }
    }
}
