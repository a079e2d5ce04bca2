// Stand-in for the Unity engine's object model: Object (with its fake null), GameObject, Component,
// Transform, Behaviour and MonoBehaviour, with only the members the game's scripts call. Life cycle,
// coroutines, Destroy and Instantiate are run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        // A destroyed object compares equal to null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>
        /// Equality here is by reference alone, so a destroyed object's Equals(null) is false. In
        /// Unity, Equals compares the way == does, so a destroyed object equals null.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).owner : target as GameObject;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects.");
                return;
            }
            go.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length == 0 ? null : found[0];
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are gathered, so FindObjectsOfType<GameObject>() and
            // FindObjectOfType<GameObject>() find nothing in this stub. Unity returns the active
            // game objects for these calls.
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.Live())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T)
                        {
                            found.Add((T)(object)c);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool activeState;          // activeInHierarchy as last announced to the scripts
        internal bool isAsset;              // a prefab: never in the scene, never awake
        internal bool keepOnLoad;
        readonly Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object here gets a RectTransform, so GetComponent<RectTransform>() and a cast
            // of transform to RectTransform succeed for all of them. In Unity, a plain GameObject
            // has a Transform that is not a RectTransform.
            ownTransform = new RectTransform();
            ownTransform.owner = this;
            components.Add(ownTransform);
            Engine.Add(this);
        }

        public Transform transform
        {
            get { Engine.Check(this); return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue)
                {
                    return false;
                }
                return ownTransform.parentTransform == null ? !isAsset : ownTransform.parentTransform.owner.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            Engine.Check(this);
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Engine.RefreshActive(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Engine.Check(this);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            Engine.Check(this);
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            Engine.Check(this);
            return components.Find(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            Engine.Check(this);
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length == 0 ? default(T) : found[0];
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            Engine.Check(this);
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.ownTransform.children)
            {
                Collect(child.owner, includeInactive, found);
            }
        }

        // Finds an active object in the scene by name.
        public static GameObject Find(string name)
        {
            // Only whole names are compared, so a name with '/' finds nothing here. Unity's
            // GameObject.Find treats '/' as a path through the hierarchy.
            foreach (GameObject go in Engine.Live())
            {
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { Engine.Check(this); return owner; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set
            {
                if (owner == null)
                {
                    base.name = value;
                }
                else
                {
                    owner.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Engine.Check(this);
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = p == null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            Engine.RefreshActive(owner);
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPositionValue) + parentTransform.position; }
            set { localPositionValue = parentTransform == null ? value : Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the List indexer's ArgumentOutOfRangeException here.
            // Unity throws a UnityException ("Transform child out of bounds") instead.
            return children[index];
        }

        // Finds a child, active or not, by name or by a path of names ("a/b").
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(t => t.owner.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            // The children are copied before the loop, so reparenting or destroying children while
            // iterating does not change which ones are visited. Unity's enumerator reads
            // childCount and GetChild at each step, so changes made during the loop can skip
            // children.
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// There are no anchors or pivot in this stub, so this is just the local x and y. In Unity,
        /// anchoredPosition is measured from the anchor reference point and matches localPosition
        /// only in special layouts.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPositionValue.x, localPositionValue.y); }
            set { localPositionValue = new Vector3(value.x, value.y, localPositionValue.z); }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    Engine.EnabledChanged(this);
                    OnEnabledChanged();
                }
            }
        }

        internal virtual void OnEnabledChanged()
        {
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && owner != null && owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), methodName);
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            return Engine.StartRoutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopRoutines(this, r => r.root == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutines(this, r => r.methodName == methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopRoutines(this, r => r.handle == routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this, r => true);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Engine.Routine routine;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator, and its MoveNext returns keepWaiting.
    /// This stub declares only keepWaiting, so it is not an IEnumerator.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here. Unity's HeaderAttribute keeps it in a public readonly
        /// header field and derives from PropertyAttribute.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
