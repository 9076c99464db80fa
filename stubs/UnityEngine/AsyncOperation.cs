// Stand-in for UnityEngine (Unity 4.6): AsyncOperation.
namespace UnityEngine
{
    /// <summary>
    /// Unity's priority property is absent in this stub.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string LevelName;
        internal int StartFrame;

        internal AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; }
    }
}
