// Stand-in for UnityEngine (Unity 4.6): MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;

        internal override void EnabledChanged()
        {
            Refresh();
        }

        internal void Refresh()
        {
            if (_destroyed || _gameObject == null || _gameObject._destroyed)
            {
                return;
            }
            if (!_awoken && IsLive())
            {
                _awoken = true;
                World.Send(this, "Awake");
            }
            bool on = _awoken && enabled && IsLive();
            if (on && !_onEnabled)
            {
                _onEnabled = true;
                World.Send(this, "OnEnable");
            }
            else if (!on && _onEnabled)
            {
                _onEnabled = false;
                World.Send(this, "OnDisable");
            }
        }

        internal bool IsLive()
        {
            return !_destroyed && _gameObject != null && !_gameObject._destroyed && !_gameObject.IsPrefab && _gameObject.activeInHierarchy;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!IsLive())
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            World.Coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }
    }
}
