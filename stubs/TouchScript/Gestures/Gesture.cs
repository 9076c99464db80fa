// Stand-in for TouchScript: Gesture.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// The stub has no gesture state machine and no touch recognition: subclasses' Raise methods
    /// pass positions straight into SetTouches.
    /// </summary>
    public abstract class Gesture : MonoBehaviour
    {
        private List<ITouch> activeTouches = new List<ITouch>();
        private Vector2 cachedScreenPosition;

        public IList<ITouch> ActiveTouches
        {
            get { return new ReadOnlyCollection<ITouch>(activeTouches); }
        }

        public virtual Vector2 ScreenPosition
        {
            get { return cachedScreenPosition; }
        }

        protected bool SetTouches(params Vector2[] positions)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            activeTouches.Clear();
            float x = 0f;
            float y = 0f;
            foreach (Vector2 position in positions)
            {
                activeTouches.Add(new TouchPoint(position));
                x += position.x;
                y += position.y;
            }
            if (positions.Length > 0)
            {
                cachedScreenPosition = new Vector2(x / positions.Length, y / positions.Length);
            }
            return true;
        }

        protected void ReleaseTouches()
        {
            activeTouches.Clear();
        }
    }
}
