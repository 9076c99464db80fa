// Stand-in for UnityEngine (Unity 4.6): Animator.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private List<string> _trueParameters = new List<string>();

        public void SetTrigger(string name)
        {
            // The flag stays true until SetBool clears it; Unity resets a trigger once a
            // transition consumes it.
            SetBool(name, true);
        }

        public void SetBool(string name, bool value)
        {
            _trueParameters.Remove(name);
            if (value)
            {
                _trueParameters.Add(name);
            }
        }

        public bool GetBool(string name)
        {
            return _trueParameters.Contains(name);
        }
    }
}
