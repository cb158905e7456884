// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): the engine's null for destroyed objects, Instantiate as a deep copy,
// Destroy at the end of the frame, and the components' lifecycle calls through StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// The short type name is used, as in "Player (GameObject)", whereas Unity prints the full
        /// name, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Cloner.Clone(original, parent, true, (position, rotation));

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float delay)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj, delay);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        /// <summary>
        /// Only components are gathered, so GameObjects are never listed and T = GameObject gives
        /// an empty array here, unlike Unity; FindObjectOfType below does check the objects
        /// themselves.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
            => Engine.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components)
                .Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled)).OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) return t;
                foreach (Component c in go.components)
                    if (c is T found && !c.destroyed && (!(c is Behaviour b) || b.enabled)) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool persistent;
        internal bool asset;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (Type type in types) AddComponent(type);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag with no check, whereas Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => new SceneManagement.Scene(persistent ? "DontDestroyOnLoad" : Engine.ActiveSceneName);
        internal bool IsAsset => transform.root.gameObject.asset;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Engine.Propagate(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWithRect();
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour) Engine.Added(behaviour);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && t.gameObject.activeInHierarchy) return found;
            }
            return default;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = Engine.FindMethod(behaviour.GetType(), methodName);
                if (method == null) continue;
                received = true;
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array in this stub, unlike Unity, which
        /// throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        [NonSerialized] internal bool awoken, started, enableCalled;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Enable(this);
                    else Engine.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;

        internal virtual void EngineEnabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int steppedFrame, steppedFixed;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil : IEnumerator
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public object Current => null;
        public bool MoveNext() => !predicate();
        public void Reset() { }
    }
}
