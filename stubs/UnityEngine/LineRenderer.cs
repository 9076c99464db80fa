// Stand-in for UnityEngine (Unity 4.6): LineRenderer.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public LineRenderer()
        {
            startWidth = 1f;
            endWidth = 1f;
        }

        public float startWidth { get; private set; }
        public float endWidth { get; private set; }
        public int vertexCount { get { return _positions.Length; } }

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref _positions, count < 0 ? 0 : count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }
}
