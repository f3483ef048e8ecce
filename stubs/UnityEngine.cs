// Stand-in for the Unity engine (namespace UnityEngine), which cannot be had here. It is not the
// engine: it holds only the members that src/ calls, with the little behaviour that code relies on
// (a scene of GameObjects, Instantiate and Destroy, and the player loop that calls Awake, Start,
// Update and the invoked methods), and Engine, through which the host runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    public class Object
    {
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        /// <summary>
        /// Copies the original's GameObject with its children and components. Public and
        /// [SerializeField] fields are copied, and those that point inside the original point into
        /// the copy; other fields keep what the new component's constructor gave them.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component component)
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            return (T)copies[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            copies.Add(source, copy);
            copies.Add(source.transform, copy.transform);
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copies.Add(component, copy.AddComponent(component.GetType()));
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                CopyTree(source.transform.GetChild(i).gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        object value = field.GetValue(source);
                        if (value is Object reference && copies.TryGetValue(reference, out Object inside))
                        {
                            value = inside;
                        }
                        field.SetValue(copy, value);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys a GameObject with its children at the end of the frame, t seconds from now.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.DestroyLater(obj, t);
        }

        /// <summary>
        /// Only the components of active objects of the scene are found.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.ActiveComponents().OfType<T>().ToArray();
        }
    }

    public class Sprite : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public sealed class GameObject : Object
    {
        private bool active = true;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// A new object is a root of the scene until it is given a parent.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components and its descendants', skipping inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return activeInHierarchy ? Engine.ComponentsBelow(this).OfType<T>().ToArray() : new T[0];
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Vector3 right { get; set; }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// A null parent makes the object a root of the scene.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Detach();
            parentTransform = newParent;
            if (newParent == null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                newParent.children.Add(this);
            }
        }

        public void SetAsFirstSibling()
        {
            List<Transform> siblings = parentTransform?.children;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Insert(0, this);
            }
        }

        internal void Detach()
        {
            if (parentTransform == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = null;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Calls the named method after time seconds of game time, then every repeatRate seconds.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation(this, methodName, Engine.Milliseconds(time), Engine.Milliseconds(repeatRate)));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(item => item.target == this && item.methodName == methodName);
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the scene's root objects, game time, and the player loop.
    /// Each frame calls Awake on the active behaviours that have not had it, then Start, then
    /// the invoked methods that are due, then Update, and last the destroys that are due.
    /// </summary>
    public static class Engine
    {
        internal class Invocation
        {
            internal readonly MonoBehaviour target;
            internal readonly string methodName;
            internal long due;
            internal readonly long rate;

            internal Invocation(MonoBehaviour target, string methodName, long delay, long rate)
            {
                this.target = target;
                this.methodName = methodName;
                this.due = now + delay;
                this.rate = rate;
            }
        }

        /// <summary>
        /// The length of one frame of game time.
        /// </summary>
        private const long FrameMilliseconds = 100;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, long>> destroys = new List<KeyValuePair<Object, long>>();
        private static long now;

        /// <summary>
        /// Empties the scene, so that the host can build a new one.
        /// </summary>
        public static void NewScene()
        {
            roots.Clear();
            invokes.Clear();
            destroys.Clear();
            now = 0;
        }

        /// <summary>
        /// Runs frames for that many seconds of game time; with 0, runs one frame in which no time
        /// passes.
        /// </summary>
        public static void Run(float seconds)
        {
            long remaining = Math.Max(0, Milliseconds(seconds));
            do
            {
                long step = Math.Min(remaining, FrameMilliseconds);
                Frame(step);
                remaining -= step;
            } while (remaining > 0);
        }

        private static void Frame(long step)
        {
            now += step;
            foreach (MonoBehaviour behaviour in ActiveComponents().OfType<MonoBehaviour>().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in ActiveComponents().OfType<MonoBehaviour>().Where(b => b.awoken && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Invocation invocation;
            while ((invocation = invokes.Where(item => item.due <= now).OrderBy(item => item.due).FirstOrDefault()) != null)
            {
                if (invocation.rate > 0)
                {
                    invocation.due += invocation.rate;
                }
                else
                {
                    invokes.Remove(invocation);
                }
                Call(invocation.target, invocation.methodName);
            }
            foreach (MonoBehaviour behaviour in ActiveComponents().OfType<MonoBehaviour>().Where(b => b.started))
            {
                Call(behaviour, "Update");
            }
            foreach (KeyValuePair<Object, long> destroy in destroys.Where(item => item.Value <= now).ToList())
            {
                destroys.Remove(destroy);
                GameObject gameObject = (GameObject)destroy.Key;
                gameObject.transform.Detach();
                invokes.RemoveAll(item => !InScene(item.target.gameObject));
            }
        }

        private static bool InScene(GameObject gameObject)
        {
            Transform root = gameObject.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            return roots.Contains(root.gameObject);
        }

        internal static long Milliseconds(float seconds)
        {
            return (long)Math.Round(seconds * 1000.0);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<Object, long>(obj, now + Milliseconds(t)));
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            return roots.ToList().Where(root => root.activeSelf).SelectMany(ComponentsBelow).ToList();
        }

        internal static IEnumerable<Component> ComponentsBelow(GameObject gameObject)
        {
            List<Component> result = new List<Component>(gameObject.components);
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    result.AddRange(ComponentsBelow(child));
                }
            }
            return result;
        }

        /// <summary>
        /// Calls a message method found by name, private ones too, as Unity does.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
