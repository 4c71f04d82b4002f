// Stand-in for the Unity engine, not the real thing: one static scene, the object lifecycle and a
// frame loop (Engine), written from what the scripts call, so that they run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>
        /// As in Unity, a destroyed object counts as null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>
        /// Takes effect at once: a GameObject leaves the scene with its children, a component
        /// leaves its object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                Engine.Remove(go);
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else if (!ReferenceEquals(obj, null))
            {
                obj.destroyed = true;
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        /// <summary>
        /// The object's root GameObject survives Engine.LoadScene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.keep = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Copies the original's GameObject, its children and its components' field values under
        /// parent, runs Awake, and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Component source = (Component)(Object)original;
            GameObject copy = Copy(source.gameObject, parent);
            foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>())
            {
                Engine.Awake(behaviour);
            }
            return (T)(Object)copy.components[source.gameObject.components.IndexOf(source)];
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Skip(1))
            {
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    if (t == typeof(MonoBehaviour))
                    {
                        continue;
                    }
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(added, field.GetValue(component));
                    }
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Fills null fields whose type is a [Serializable] class with a parameterless
        /// constructor, as Unity's serializer does, then runs Awake if the object is active.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            foreach (FieldInfo field in type.GetFields())
            {
                Type fieldType = field.FieldType;
                if (field.GetValue(component) == null && fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(fieldType));
                }
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Awake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// This object first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        internal IEnumerable<T> GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.ToList().SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs to the first yield at once, then one step a frame while this object lives.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (Engine.Step(routine))
            {
                Engine.routines.Add((this, routine));
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Local position, Euler angles and scale; world position and forward go through the parents'
    /// rotations and positions (scale not applied). Euler order as in Unity: Z, then X, then Y.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>
        /// Keeps the local values.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string childName) => children.Find(c => c.name == childName);

        internal N.Quaternion rotation
        {
            get
            {
                const float rad = MathF.PI / 180f;
                N.Quaternion local = N.Quaternion.CreateFromYawPitchRoll(localEulerAngles.y * rad, localEulerAngles.x * rad, localEulerAngles.z * rad);
                return parent == null ? local : N.Quaternion.Concatenate(local, parent.rotation);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Rotate(localPosition, parent.rotation);
            set => localPosition = parent == null ? value : Rotate(value - parent.position, N.Quaternion.Inverse(parent.rotation));
        }

        public Vector3 forward => Rotate(Vector3.forward, rotation);

        static Vector3 Rotate(Vector3 v, N.Quaternion q)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    /// <summary>
    /// The stand-in's own player loop, in place of Unity's.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator steps)> routines = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>
        /// Plays one frame: the keys go down, Start for each behaviour not yet started, Update for
        /// each enabled behaviour on an active object, then one step of each coroutine.
        /// </summary>
        public static void Frame(params string[] keysDown)
        {
            Input.keys = new HashSet<string>(keysDown);
            foreach (MonoBehaviour behaviour in Live())
            {
                Awake(behaviour);
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Live())
            {
                Send(behaviour, "Update");
            }
            foreach ((MonoBehaviour owner, IEnumerator steps) routine in routines.ToList())
            {
                if (!routine.owner || !Step(routine.steps))
                {
                    routines.Remove(routine);
                }
            }
            Input.keys.Clear();
        }

        /// <summary>
        /// Destroys every root object not kept by DontDestroyOnLoad.
        /// </summary>
        public static void LoadScene()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
            {
                Object.Destroy(go);
            }
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        internal static void Remove(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                Remove(child.gameObject);
            }
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Finds the message on the class or its bases, private or public, the most derived
        /// winning. As in Unity, an exception is written out and the frame goes on.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour) && behaviour; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    try
                    {
                        // Called through a delegate, so that a call site's stack trace is the same
                        // on every frame.
                        if (method.ReturnType == typeof(IEnumerator))
                        {
                            behaviour.StartCoroutine(method.CreateDelegate<Func<IEnumerator>>(behaviour)());
                        }
                        else
                        {
                            method.CreateDelegate<Action>(behaviour)();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    return;
                }
            }
        }

        internal static bool Step(IEnumerator steps)
        {
            try
            {
                return steps.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
