// Stand-in for UnityEngine (Unity 4.6): GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly Transform _transform;
        internal bool _activeSelf = true;
        internal bool _keepOnLoad;
        internal bool _prefabRoot;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            World.GameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal bool IsPrefab { get { return _transform.Root.gameObject._prefabRoot; } }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            World.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a component that can be added");
            }
            foreach (Type required in World.RequiredComponents(componentType))
            {
                if (!required.IsAssignableFrom(componentType) && GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            Component component = World.CreateComponent(componentType, this);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.Refresh();
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T)
                {
                    found.Add((T)component);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            CollectInChildren(_transform, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found) where T : Component
        {
            if (!includeInactive && !t._gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in t._gameObject._components)
            {
                if (component is T)
                {
                    found.Add((T)component);
                }
            }
            foreach (Transform child in t._children)
            {
                CollectInChildren(child, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in World.GameObjects)
            {
                // An undefined tag just matches nothing here, whereas Unity throws for it.
                if (!go._destroyed && go.tag == tag && go.activeInHierarchy && !go.IsPrefab)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName)
        {
            World.SendMessage(this, methodName, false, null);
        }

        public void SendMessage(string methodName, object value)
        {
            World.SendMessage(this, methodName, true, value);
        }
    }
}
