// Stand-in for UnityEngine (Unity 4.6): Transform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public int childCount { get { return _children.Count; } }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = Quaternion.Normalized(value); }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public void SetParent(Transform parent)
        {
            if (parent == _parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
            _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            World.RefreshHierarchy(gameObject);
        }

        internal void SetParentLocal(Transform parent)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform GetChild(int index)
        {
            // An out-of-range index throws the list's ArgumentOutOfRangeException, not Unity's own
            // exception.
            return _children[index];
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = _parent == null ? position : _parent.InverseTransformPoint(position);
            v = Quaternion.Inverse(_localRotation) * (v - _localPosition);
            return new Vector3(Divide(v.x, _localScale.x), Divide(v.y, _localScale.y), Divide(v.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = _localRotation * Quaternion.Euler(eulerAngles);
        }
    }
}
