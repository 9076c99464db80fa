// Stand-in for UnityEngine (Unity 4.6): KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }
}
