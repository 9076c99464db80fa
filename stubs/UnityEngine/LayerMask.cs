// Stand-in for UnityEngine (Unity 4.6): LayerMask.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "PickUpObjects", "Enemies", "Bandages", "IgnoreAllCollisions", "Poles", "Traps"
        };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            // Names come from this fixed table instead of the project's layer settings; as in
            // Unity, an unknown name gives -1.
            return System.Array.IndexOf(LayerNames, layerName);
        }
    }
}
