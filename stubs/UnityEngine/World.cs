// Stand-in for UnityEngine (Unity 4.6): the engine's inner loop (objects, messages, frames, destroys, level loads).
// A level load first sends OnDisable to every behaviour of the old scene, then destroys the old scene's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        /// <summary>
        /// Each frame here lasts exactly this much real time, so at a time scale of 1 every frame
        /// runs one FixedUpdate step. In Unity, frame length varies with the machine, and the
        /// number of fixed steps per frame varies with it.
        /// </summary>
        internal const float FrameSeconds = 0.02f;

        private struct PendingDestroy
        {
            public Object Target;
            public double Due;
        }

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> PendingLoads = new List<AsyncOperation>();
        internal static readonly List<Exception> Exceptions = new List<Exception>();
        private static readonly List<PendingDestroy> s_pendingDestroys = new List<PendingDestroy>();
        private static readonly Dictionary<string, int> s_levelIndices = new Dictionary<string, int>();
        private static readonly Dictionary<string, List<MethodInfo>> s_methods = new Dictionary<string, List<MethodInfo>>();

        internal static int Frame;
        internal static double GameTime;
        internal static double RealTime;
        internal static float TimeScale = 1f;
        internal static bool InFixedUpdate;
        internal static bool InEndOfFrame;
        internal static bool QuitRequested;
        internal static string LevelName = "Loader";
        private static double s_fixedAccumulator;

        static World()
        {
            s_levelIndices["Loader"] = 0;
        }

        internal static void Reset()
        {
            foreach (GameObject go in GameObjects.ToArray())
            {
                foreach (Component component in go._components)
                {
                    component._destroyed = true;
                }
                go._destroyed = true;
            }
            foreach (Coroutine coroutine in Coroutines)
            {
                coroutine.Stop();
            }
            GameObjects.Clear();
            Coroutines.Clear();
            PendingLoads.Clear();
            Exceptions.Clear();
            s_pendingDestroys.Clear();
            s_levelIndices.Clear();
            s_levelIndices["Loader"] = 0;
            Frame = 0;
            GameTime = 0;
            RealTime = 0;
            TimeScale = 1f;
            InFixedUpdate = false;
            InEndOfFrame = false;
            QuitRequested = false;
            LevelName = "Loader";
            s_fixedAccumulator = 0;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine("[Exception] " + e);
        }

        #region messages

        private static List<MethodInfo> Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            List<MethodInfo> found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition)
                    {
                        found.Add(method);
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        private static MethodInfo Pick(Type type, string name, bool hasArg, object arg)
        {
            MethodInfo withArg = null;
            MethodInfo withoutArg = null;
            foreach (MethodInfo method in Methods(type, name))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                {
                    if (withoutArg == null)
                    {
                        withoutArg = method;
                    }
                }
                else if (withArg == null)
                {
                    Type p = parameters[0].ParameterType;
                    if (!hasArg || (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg)))
                    {
                        withArg = method;
                    }
                }
            }
            if (hasArg)
            {
                return withArg ?? withoutArg;
            }
            return withoutArg ?? withArg;
        }

        internal static bool Invoke(MonoBehaviour target, string name, bool hasArg, object arg)
        {
            MethodInfo method = Pick(target.GetType(), name, hasArg, arg);
            if (method == null)
            {
                return false;
            }
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1)
            {
                Type p = parameters[0].ParameterType;
                args = new object[] { hasArg ? arg : (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            object result = null;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                target.StartCoroutine(routine);
            }
            return true;
        }

        internal static void Send(MonoBehaviour target, string name)
        {
            Invoke(target, name, false, null);
        }

        internal static void SendMessage(GameObject go, string name, bool hasArg, object arg)
        {
            bool received = false;
            if (!go._destroyed && go.activeInHierarchy && !go.IsPrefab)
            {
                foreach (Component component in go._components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && !behaviour._destroyed && Invoke(behaviour, name, hasArg, arg))
                    {
                        received = true;
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        #endregion

        #region objects

        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = go;
            go._components.Add(component);
            return component;
        }

        internal static List<Type> RequiredComponents(Type type)
        {
            List<Type> required = new List<Type>();
            foreach (object attribute in type.GetCustomAttributes(true))
            {
                Type attributeType = attribute.GetType();
                if (attributeType.Name != "RequireComponent")
                {
                    continue;
                }
                foreach (FieldInfo field in attributeType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type value = field.FieldType == typeof(Type) ? field.GetValue(attribute) as Type : null;
                    if (value != null && !required.Contains(value))
                    {
                        required.Add(value);
                    }
                }
            }
            return required;
        }

        private static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Subtree(child._gameObject, list);
            }
        }

        internal static List<MonoBehaviour> Behaviours(List<GameObject> objects)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component component in go._components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        list.Add(behaviour);
                    }
                }
            }
            return list;
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            List<GameObject> objects = new List<GameObject>();
            Subtree(go, objects);
            foreach (GameObject g in objects)
            {
                foreach (Component component in g._components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        behaviour.Refresh();
                        if (!behaviour.IsLive())
                        {
                            StopCoroutines(behaviour);
                        }
                    }
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Coroutines)
            {
                if (coroutine.Owner == owner)
                {
                    coroutine.Stop();
                }
            }
        }

        internal static List<Object> FindLive(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObjects)
            {
                if (go._destroyed || go.IsPrefab || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go._components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        #endregion

        #region destroy

        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroy pending;
            pending.Target = target;
            pending.Due = GameTime + delay;
            s_pendingDestroys.Add(pending);
        }

        private static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (PendingDestroy pending in s_pendingDestroys.ToArray())
                {
                    if (pending.Due <= GameTime + 1E-06)
                    {
                        s_pendingDestroys.Remove(pending);
                        any = true;
                        if (!pending.Target._destroyed)
                        {
                            DestroyNow(pending.Target);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            GameObject go = target as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = target as Component;
            if (component == null)
            {
                target._destroyed = true;
                return;
            }
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour._onEnabled)
                {
                    behaviour._onEnabled = false;
                    Send(behaviour, "OnDisable");
                }
                if (behaviour._awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                StopCoroutines(behaviour);
            }
            component._gameObject._components.Remove(component);
            component._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> objects = new List<GameObject>();
            Subtree(go, objects);
            List<MonoBehaviour> behaviours = Behaviours(objects);
            DisableAll(behaviours);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._awoken && !behaviour._destroyed)
                {
                    Send(behaviour, "OnDestroy");
                }
                StopCoroutines(behaviour);
            }
            go._transform.SetParentLocal(null);
            foreach (GameObject g in objects)
            {
                foreach (Component component in g._components)
                {
                    component._destroyed = true;
                }
                g._destroyed = true;
                GameObjects.Remove(g);
            }
        }

        private static void DisableAll(List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._onEnabled && !behaviour._destroyed)
                {
                    behaviour._onEnabled = false;
                    Send(behaviour, "OnDisable");
                }
            }
        }

        #endregion

        #region instantiate

        internal static Object Clone(Object original, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            if (sourceRoot == null && original is Component)
            {
                sourceRoot = ((Component)original).gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject cloneRoot = CloneTree(sourceRoot, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            cloneRoot.name = sourceRoot.name + "(Clone)";
            cloneRoot._transform.localPosition = hasPose ? position : sourceRoot._transform.position;
            cloneRoot._transform.localRotation = hasPose ? rotation : sourceRoot._transform.rotation;
            RefreshHierarchy(cloneRoot);
            return original is GameObject ? cloneRoot : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone._activeSelf = source._activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            map[source] = clone;
            map[source._transform] = clone._transform;
            clone._transform.localPosition = source._transform.localPosition;
            clone._transform.localRotation = source._transform.localRotation;
            clone._transform.localScale = source._transform.localScale;
            foreach (Component component in source._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = CreateComponent(component.GetType(), clone);
                if (component is Behaviour)
                {
                    ((Behaviour)copy)._enabled = ((Behaviour)component)._enabled;
                }
                map[component] = copy;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childClone = CloneTree(child._gameObject, map);
                childClone._transform.SetParentLocal(clone._transform);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                CopyDeclaredFields(t, source, target, map, 0);
            }
        }

        private static void CopyDeclaredFields(Type t, object source, object target, Dictionary<Object, Object> map, int depth)
        {
            bool engineType = t.Assembly == typeof(Object).Assembly;
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (((int)field.Attributes & 0x80) != 0 || typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                // Only public, non-readonly fields of user types are copied. A private field
                // marked with SerializeField therefore keeps its constructor value in the clone,
                // unlike Unity, which copies such fields on Instantiate.
                if (!engineType && (field.IsInitOnly || !field.IsPublic))
                {
                    continue;
                }
                object copy;
                if (TryCopyValue(field.GetValue(source), map, engineType, depth, out copy))
                {
                    field.SetValue(target, copy);
                }
            }
        }

        private static bool TryCopyValue(object value, Dictionary<Object, Object> map, bool shareUnknown, int depth, out object copy)
        {
            copy = value;
            if (value == null)
            {
                return true;
            }
            Object engineObject = value as Object;
            if (engineObject != null)
            {
                Object mapped;
                if (map.TryGetValue(engineObject, out mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string)
            {
                return true;
            }
            if (depth > 7)
            {
                return shareUnknown;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    return shareUnknown;
                }
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    if (TryCopyValue(array.GetValue(i), map, shareUnknown, depth + 1, out element))
                    {
                        newArray.SetValue(element, i);
                    }
                }
                copy = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element;
                    if (TryCopyValue(item, map, shareUnknown, depth + 1, out element))
                    {
                        list.Add(element);
                    }
                    else
                    {
                        list.Add(null);
                    }
                }
                copy = list;
                return true;
            }
            bool systemType = type.Namespace != null && type.Namespace.StartsWith("System");
            if (type.IsDefined(typeof(SerializableAttribute), false) && !systemType && !typeof(Delegate).IsAssignableFrom(type))
            {
                object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    CopyDeclaredFields(t, value, instance, map, depth + 1);
                }
                copy = instance;
                return true;
            }
            return shareUnknown;
        }

        #endregion

        #region frames

        private static List<MonoBehaviour> AllBehaviours()
        {
            return Behaviours(GameObjects);
        }

        private static void EnsureStarted(MonoBehaviour behaviour)
        {
            if (!behaviour._started && behaviour._onEnabled && behaviour.IsLive())
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }
        }

        private static void StartPass()
        {
            foreach (MonoBehaviour behaviour in AllBehaviours())
            {
                EnsureStarted(behaviour);
            }
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour behaviour in AllBehaviours())
            {
                if (behaviour._onEnabled && behaviour.IsLive())
                {
                    EnsureStarted(behaviour);
                    if (behaviour._onEnabled && behaviour.IsLive())
                    {
                        Send(behaviour, message);
                    }
                }
            }
        }

        private static void ResumeWaiting(Predicate<Coroutine> ready)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.Done && ready(coroutine))
                {
                    coroutine.Resume();
                }
            }
        }

        internal static void RunFrame()
        {
            StartPass();
            s_fixedAccumulator += FrameSeconds * (double)TimeScale;
            while (s_fixedAccumulator >= FrameSeconds - 1E-06)
            {
                s_fixedAccumulator -= FrameSeconds;
                InFixedUpdate = true;
                try
                {
                    CallAll("FixedUpdate");
                }
                finally
                {
                    InFixedUpdate = false;
                }
                ResumeWaiting(c => c.Kind == Coroutine.WaitKind.FixedUpdate && Frame >= c.ReadyFrame);
            }
            StartPass();
            CallAll("Update");
            ResumeWaiting(c => c.Kind != Coroutine.WaitKind.FixedUpdate && c.Kind != Coroutine.WaitKind.EndOfFrame && c.IsReady());
            CallAll("LateUpdate");
            InEndOfFrame = true;
            try
            {
                ResumeWaiting(c => c.Kind == Coroutine.WaitKind.EndOfFrame && Frame >= c.ReadyFrame);
            }
            finally
            {
                InEndOfFrame = false;
            }
            ProcessDestroys();
            ProcessLoads();
            Coroutines.RemoveAll(c => c.Done);
            Frame++;
            RealTime += FrameSeconds;
            GameTime += FrameSeconds * (double)TimeScale;
        }

        #endregion

        #region levels

        private static void ProcessLoads()
        {
            foreach (AsyncOperation op in PendingLoads.ToArray())
            {
                if (op.StartFrame < 0)
                {
                    PendingLoads.Remove(op);
                    LoadLevelNow(op);
                    return;
                }
                if (Frame > op.StartFrame)
                {
                    op.progress = 0.9f;
                    if (op.allowSceneActivation)
                    {
                        PendingLoads.Remove(op);
                        LoadLevelNow(op);
                        return;
                    }
                }
            }
        }

        private static void LoadLevelNow(AsyncOperation op)
        {
            List<GameObject> roots = GameObjects.FindAll(go => !go._destroyed && go._transform._parent == null && !go._prefabRoot && !go._keepOnLoad);
            List<GameObject> objects = new List<GameObject>();
            foreach (GameObject go in roots)
            {
                Subtree(go, objects);
            }
            DisableAll(Behaviours(objects));
            foreach (GameObject go in roots)
            {
                if (!go._destroyed)
                {
                    DestroyGameObject(go);
                }
            }
            int index;
            // Level indices come from the order in which names are first loaded, with "Loader"
            // fixed at 0, and OnLevelWasLoaded receives that counter. Unity instead passes the
            // scene's index from the build settings and does not load a name that is missing from
            // them.
            if (!s_levelIndices.TryGetValue(op.LevelName, out index))
            {
                index = s_levelIndices.Count;
                s_levelIndices[op.LevelName] = index;
            }
            LevelName = op.LevelName;
            Action<string> builder = Host.SceneBuilder;
            if (builder != null)
            {
                builder(op.LevelName);
            }
            foreach (MonoBehaviour behaviour in AllBehaviours())
            {
                if (behaviour.IsLive())
                {
                    Invoke(behaviour, "OnLevelWasLoaded", true, index);
                }
            }
            op.progress = 1f;
            op.isDone = true;
        }

        #endregion
    }
}
