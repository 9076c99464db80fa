// Stand-in for UnityEngine (Unity 4.6): YieldInstruction.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
