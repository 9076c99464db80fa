// Stand-in for TouchScript: ITouch.
using UnityEngine;

namespace TouchScript
{
    public interface ITouch
    {
        Vector2 Position { get; }
    }
}
