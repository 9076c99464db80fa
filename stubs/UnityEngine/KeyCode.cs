// Stand-in for UnityEngine (Unity 4.6): KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
