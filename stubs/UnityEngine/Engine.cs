// Stand-in for the part of the Unity engine that runs a game: scene loading, the frame loop with the
// scripts' life cycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines, Invoke,
// Destroy at the end of the frame, and Instantiate, which clones a hierarchy the way the engine
// does. The start (host/) and the tests register scenes with AddScene, load the first one with
// LoadScene and call Step once a frame with the time that passed on their clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game's objects frame by frame from static lists, so tests call Reset between runs.
    /// Scene builds and clones run under the suspended counter, which holds back Awake and OnEnable
    /// until the whole hierarchy exists; RefreshActive then wakes each script on an active object.
    /// Step moves one shared clock forward. It calls Start once per script, then Update, then
    /// resumes coroutines whose wait is over. After that it fires due Invoke calls and clip timers,
    /// and it performs due Destroy calls before any scene load asked for during the frame.
    /// Instantiate copies a hierarchy and points references inside it at the copies.
    /// </summary>
    public static class Engine
    {
        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public string methodName;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public int wakeFrame;
            public double wakeTime;
            public Routine waitFor;
            public CustomYieldInstruction waitUntil;
            public bool done;
        }

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;
        static string pendingScene;
        static double now;
        internal static int activeScene = -1;

        public static void AddScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static string SceneName(int index)
        {
            return index < 0 ? string.Empty : scenes[index].Key;
        }

        // The live root objects of the scene (and those kept across loads), in creation order.
        public static GameObject[] roots
        {
            get { return objects.FindAll(go => !go.isAsset && go.transform.parentTransform == null).ToArray(); }
        }

        internal static IEnumerable<GameObject> Live()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].isAsset && !objects[i].destroyed)
                {
                    yield return objects[i];
                }
            }
        }

        internal static void Check(Object o)
        {
            if (o.destroyed)
            {
                throw new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
        }

        internal static void Add(GameObject go)
        {
            objects.Add(go);
            RefreshActive(go);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
                if (suspended == 0 && c.owner.activeState)
                {
                    Wake(mb);
                }
            }
        }

        // Announces a change of activeInHierarchy to the scripts of the object and its children.
        internal static void RefreshActive(GameObject go)
        {
            bool active = go.activeInHierarchy;
            if (suspended > 0 || go.destroyed || active == go.activeState)
            {
                return;
            }
            go.activeState = active;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    Wake(mb);
                }
                else
                {
                    if (mb.awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable");
                    }
                    StopRoutines(mb, r => true);
                }
                if (go.destroyed || go.activeState != active)
                {
                    return;
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshActive(child.owner);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.owner.activeState)
            {
                Call(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && suspended == 0 && mb.awoken && !mb.destroyed && mb.owner.activeState)
            {
                Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (!methods.TryGetValue((type, name), out method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        // Calls a message method (Awake, Update, an Invoke target...) the way the engine does: an
        // exception is logged and the frame goes on.
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            if (method == null || method.GetParameters().Length != 0)
            {
                return;
            }
            try
            {
                IEnumerator routine = method.Invoke(mb, null) as IEnumerator;
                if (routine != null)
                {
                    StartRoutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            if (owner.owner == null || !owner.owner.activeState)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, root = root, methodName = methodName, handle = new Coroutine() };
            r.handle.routine = r;
            r.stack.Push(root);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Routine> match)
        {
            foreach (Routine r in routines)
            {
                if (r.owner == (object)owner && match(r))
                {
                    r.done = true;
                }
            }
        }

        // Runs a coroutine up to its next yield; a nested IEnumerator runs within it.
        static void Advance(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    r.done = true;
                    return;
                }
                if (r.done)
                {
                    return;
                }
                if (!more)
                {
                    r.stack.Pop();
                    r.done = r.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                r.wakeFrame = Time.frameCount + 1;
                r.wakeTime = 0;
                r.waitFor = null;
                r.waitUntil = yielded as CustomYieldInstruction;
                if (yielded is WaitForSeconds)
                {
                    r.wakeTime = now + ((WaitForSeconds)yielded).seconds;
                }
                else if (yielded is Coroutine)
                {
                    r.waitFor = ((Coroutine)yielded).routine;
                }
                else if (yielded is IEnumerator)
                {
                    r.stack.Push((IEnumerator)yielded);
                    continue;
                }
                return;
            }
        }

        static bool Ready(Routine r)
        {
            return Time.frameCount >= r.wakeFrame && now >= r.wakeTime && (r.waitFor == null || r.waitFor.done) && (r.waitUntil == null || !r.waitUntil.keepWaiting);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = now + time });
        }

        // What a clip does to its object when it ends.
        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<double, Action>(now + seconds, action));
        }

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj != null)
            {
                pendingDestroy.Add(new KeyValuePair<Object, double>(obj, now + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                Transform t = go.transform;
                DestroyTree(go);
                if (t.parentTransform != null)
                {
                    t.parentTransform.children.Remove(t);
                }
            }
            else if (component != null && !(component is Transform))
            {
                Dispose(component, component.owner.activeState);
                component.owner.components.Remove(component);
            }
            else
            {
                // A Transform, like any other Object that is neither a GameObject nor another
                // component, is only flagged destroyed here, and its object stays in the scene.
                // Unity refuses to destroy a Transform and logs an error instead.
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Dispose(c, go.activeState);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.owner);
            }
            go.destroyed = true;
            go.activeState = false;
            objects.Remove(go);
        }

        static void Dispose(Component c, bool active)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !mb.destroyed && mb.awoken)
            {
                if (active && mb.enabled)
                {
                    Call(mb, "OnDisable");
                }
                Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            if ((object)mb != null)
            {
                behaviours.Remove(mb);
                StopRoutines(mb, r => true);
                invocations.RemoveAll(i => i.owner == (object)mb);
            }
        }

        // Instantiate: copies the hierarchy, the serialized fields of its components, and points
        // references to objects inside the original at their copies. The copy wakes when active.
        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            Check(original);
            GameObject source = original as GameObject ?? ((Component)original).owner;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            suspended++;
            try
            {
                copy = CopyTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, pair.Key.GetType());
                    }
                }
                if (position.HasValue)
                {
                    copy.transform.localPositionValue = position.Value;
                    copy.transform.localRotationValue = rotation.Value;
                }
            }
            finally
            {
                suspended--;
            }
            RefreshActive(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            Transform t = copy.transform;
            t.localPositionValue = source.transform.localPositionValue;
            t.localRotationValue = source.transform.localRotationValue;
            t.localScaleValue = source.transform.localScaleValue;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            map[source] = copy;
            map[source.transform] = t;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.AddComponent(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.owner, t, map);
            }
            return copy;
        }

        // Copies what the engine serializes: public or [SerializeField] fields of the scripts, and
        // the state of the engine's own components.
        static void CopyFields(object source, object target, Dictionary<object, object> map, Type type)
        {
            for (; type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !Serializable(f.FieldType)
                        || !engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && t != typeof(object) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static object CopyValue(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is UnityEventBase)
            {
                return ((UnityEventBase)value).Copy(v => CopyValue(v, map));
            }
            if (value is Array)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            object result = Activator.CreateInstance(value.GetType(), true);
            if (value is IList)
            {
                foreach (object item in (IList)value)
                {
                    ((IList)result).Add(CopyValue(item, map));
                }
            }
            else
            {
                CopyFields(value, result, map, value.GetType());
            }
            return result;
        }

        public static void LoadScene(int index)
        {
            foreach (GameObject go in roots)
            {
                if (!go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            activeScene = index;
            suspended++;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                suspended--;
            }
            foreach (GameObject go in objects)
            {
                go.components.ForEach(FillEmpty);
            }
            foreach (GameObject go in roots)
            {
                RefreshActive(go);
            }
        }

        // As the engine's serializer does, a scene or a prefab leaves no serialized string, list or
        // array null.
        static void FillEmpty(Component c)
        {
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(c) == null)
                    {
                        if (t == typeof(string))
                        {
                            f.SetValue(c, string.Empty);
                        }
                        else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
                        }
                    }
                }
            }
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        // One frame: Start for new scripts, Update, coroutines, Invoke, then the Destroy calls and
        // the scene load asked for during the frame.
        public static void Step(float deltaTime)
        {
            now += deltaTime;
            Time.Advance((float)now, deltaTime);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && !mb.started && mb.enabled && mb.owner.activeState)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.started && mb.enabled && mb.owner.activeState)
                {
                    Call(mb, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.done && Ready(r))
                {
                    Advance(r);
                }
            }
            routines.RemoveAll(r => r.done);
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.time <= now && invocations.Remove(i))
                {
                    Call(i.owner, i.method);
                }
            }
            foreach (KeyValuePair<double, Action> timer in timers.ToArray())
            {
                if (timer.Key <= now && timers.Remove(timer))
                {
                    timer.Value();
                }
            }
            foreach (KeyValuePair<Object, double> pending in pendingDestroy.ToArray())
            {
                if (pending.Value <= now && pendingDestroy.Remove(pending))
                {
                    DestroyNow(pending.Key);
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(scenes.FindIndex(s => s.Key == name));
            }
        }

        // For the tests: destroys everything and forgets the scenes, the prefabs and the clock.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            invocations.Clear();
            pendingDestroy.Clear();
            timers.Clear();
            scenes.Clear();
            Resources.Clear();
            pendingScene = null;
            activeScene = -1;
            now = 0;
            Time.Reset();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float now, float delta)
        {
            time = now;
            // Both deltas get the same value because this stub has no time scale. In Unity,
            // deltaTime is unscaledDeltaTime multiplied by Time.timeScale.
            deltaTime = unscaledDeltaTime = delta;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            assets.TryGetValue(path, out asset);
            return asset as T;
        }

        // Stand-in only: the start registers its prefabs here. A prefab is never in the scene.
        public static void Add(string path, GameObject prefab)
        {
            prefab.isAsset = true;
            prefab.transform.SetParent(null);
            assets[path] = prefab;
        }

        internal static void Clear()
        {
            assets.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.SceneName(Engine.activeScene), buildIndex = Engine.activeScene };
        }
    }
}
