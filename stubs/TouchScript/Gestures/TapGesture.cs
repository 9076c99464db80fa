// Stand-in for TouchScript: TapGesture.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Tapped fires only from RaiseTapped, with no time or distance limits.
    /// </summary>
    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        public void RaiseTapped(Vector2 screenPosition)
        {
            if (!SetTouches(screenPosition))
            {
                return;
            }
            ReleaseTouches();
            if (Tapped != null)
            {
                Tapped(this, EventArgs.Empty);
            }
        }
    }
}
