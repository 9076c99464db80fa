// Stand-in for UnityEngine (Unity 4.6): TouchScreenKeyboard.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public static bool visible { get { return Host.KeyboardVisible; } }
    }
}
