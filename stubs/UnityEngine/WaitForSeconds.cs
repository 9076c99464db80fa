// Stand-in for UnityEngine (Unity 4.6): WaitForSeconds.
namespace UnityEngine
{
    /// <summary>
    /// Only keeps the given delay, in seconds, in an internal field.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }
}
