// Stand-in for TouchScript: ScaleGesture.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Scaled fires only from RaiseScaled, and no scale delta is computed.
    /// </summary>
    public class ScaleGesture : Gesture
    {
        public event EventHandler<EventArgs> Scaled;

        public void RaiseScaled(params Vector2[] touchPositions)
        {
            if (SetTouches(touchPositions) && Scaled != null)
            {
                Scaled(this, EventArgs.Empty);
            }
        }
    }
}
