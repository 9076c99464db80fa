// Stand-in for TouchScript: TouchPoint.
using UnityEngine;

namespace TouchScript
{
    /// <summary>
    /// It holds only a position, with no id or previous position.
    /// </summary>
    internal sealed class TouchPoint : ITouch
    {
        public TouchPoint(Vector2 position)
        {
            Position = position;
        }

        public Vector2 Position { get; private set; }
    }
}
