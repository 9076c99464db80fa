// Stand-in for UnityEngine (Unity 4.6): Physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private static readonly List<KeyValuePair<Collider, Collider>> Ignored = new List<KeyValuePair<Collider, Collider>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            foreach (Collider collider in LiveColliders(layerMask))
            {
                // Hits are tested against each collider's axis-aligned bounds, not its real shape,
                // so a ray passing near the corner of a rotated or round collider hits here where
                // Unity's would miss.
                Bounds bounds = collider.bounds;
                float hitDistance;
                if (!bounds.Contains(origin) && bounds.IntersectRay(ray, out hitDistance) && hitDistance <= distance)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (Collider collider in LiveColliders(layerMask))
            {
                // Also bounds-based: distance to the box replaces Unity's test against the
                // collider's actual shape.
                if (collider.bounds.SqrDistance(position) <= radius * radius)
                {
                    return true;
                }
            }
            return false;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            Ignored.RemoveAll(p => IsPair(p, collider1, collider2));
            if (ignore)
            {
                Ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
        }

        internal static void ClearIgnoredCollisions()
        {
            Ignored.Clear();
        }

        private static bool IsPair(KeyValuePair<Collider, Collider> pair, Collider a, Collider b)
        {
            return ((object)pair.Key == a && (object)pair.Value == b) || ((object)pair.Key == b && (object)pair.Value == a);
        }

        private static IEnumerable<Collider> LiveColliders(int layerMask)
        {
            foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider collider = found as Collider;
                if (collider != null && collider.enabled && collider.gameObject.activeInHierarchy
                    && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    yield return collider;
                }
            }
        }
    }
}
