// Stand-in for UnityEngine (Unity 4.6): Gizmos.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
        }
    }
}
