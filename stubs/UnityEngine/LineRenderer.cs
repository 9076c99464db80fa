// Stand-in for UnityEngine (Unity 4.6): LineRenderer.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Always two positions here; Unity's SetVertexCount, which changes how many there are, has
        /// no counterpart in this stub.
        /// </summary>
        private Vector3[] _positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }
    }
}
