// Stand-in for TouchScript: PanGesture.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// The pan events fire only when a caller uses the Raise methods, and no pan deltas are
    /// computed.
    /// </summary>
    public class PanGesture : Gesture
    {
        public event EventHandler<EventArgs> PanStarted;
        public event EventHandler<EventArgs> Panned;
        public event EventHandler<EventArgs> PanCompleted;

        public void RaisePanStarted(Vector2 screenPosition)
        {
            if (SetTouches(screenPosition) && PanStarted != null)
            {
                PanStarted(this, EventArgs.Empty);
            }
        }

        public void RaisePanned(Vector2 screenPosition)
        {
            if (SetTouches(screenPosition) && Panned != null)
            {
                Panned(this, EventArgs.Empty);
            }
        }

        public void RaisePanCompleted(Vector2 screenPosition)
        {
            if (!SetTouches(screenPosition))
            {
                return;
            }
            ReleaseTouches();
            if (PanCompleted != null)
            {
                PanCompleted(this, EventArgs.Empty);
            }
        }
    }
}
