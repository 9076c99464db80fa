// Stand-in for UnityEngine (Unity 4.6): Bounds.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This covers only part of Unity's Bounds: Encapsulate, Expand, SetMinMax, the one-argument
    /// IntersectRay, and the == and != operators are absent, and min and max can't be set here,
    /// unlike in Unity.
    /// </summary>
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        public Vector3 min { get { return _center - _extents; } }
        public Vector3 max { get { return _center + _extents; } }

        public bool Intersects(Bounds bounds)
        {
            Vector3 aMin = min, aMax = max, bMin = bounds.min, bMax = bounds.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 aMin = min, aMax = max;
            return point.x >= aMin.x && point.x <= aMax.x
                && point.y >= aMin.y && point.y <= aMax.y
                && point.z >= aMin.z && point.z <= aMax.z;
        }

        public float SqrDistance(Vector3 point)
        {
            Vector3 aMin = min, aMax = max;
            float dx = Math.Max(Math.Max(aMin.x - point.x, 0f), point.x - aMax.x);
            float dy = Math.Max(Math.Max(aMin.y - point.y, 0f), point.y - aMax.y);
            float dz = Math.Max(Math.Max(aMin.z - point.z, 0f), point.z - aMax.z);
            return dx * dx + dy * dy + dz * dz;
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = ray.origin, d = ray.direction, aMin = min, aMax = max;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            if (!Slab(o.x, d.x, aMin.x, aMax.x, ref tMin, ref tMax)
                || !Slab(o.y, d.y, aMin.y, aMax.y, ref tMin, ref tMax)
                || !Slab(o.z, d.z, aMin.z, aMax.z, ref tMin, ref tMax))
            {
                return false;
            }
            if (tMax < 0f)
            {
                return false;
            }
            distance = tMin > 0f ? tMin : 0f;
            return true;
        }

        private static bool Slab(float o, float d, float lo, float hi, ref float tMin, ref float tMax)
        {
            if (d == 0f)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d;
            float t2 = (hi - o) / d;
            if (t1 > t2)
            {
                float t = t1;
                t1 = t2;
                t2 = t;
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", _center, _extents);
        }
    }
}
