// Stand-in for UnityEngine (Unity 4.6): Input.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.KeysDown.Contains(key);
        }
    }
}
