// The stand-in engine's driver, for the host and the tests: registers how each scene is built,
// runs one frame with a given delta (fixed steps, Start, Update, coroutines, animators,
// LateUpdate, rendering callbacks, destruction and scene loading, in the engine's order), sets
// the input for the next frame, gives the frame's thread the engine's synchronization context,
// and prints and records what the code logs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<(Object target, float at)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly FrameContext context = new FrameContext();
        private static string pendingScene;
        private static bool loading;
        private static float fixedTime;

        public static readonly List<string> Records = new List<string>();
        public static bool Echo = true;
        public static string ActiveSceneName { get; private set; } = string.Empty;
        /// <summary>Set by Application.Quit: the driver ends the player after the frame.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Log(string source, string text)
        {
            string line = source + ": " + text;
            lock (Records) Records.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// <summary>Destroys every object and forgets the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 10 && objects.Any(go => !go.destroyed); pass++)
                foreach (GameObject go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            SceneManager.ClearHandlers();
            Camera.ClearCallbacks();
            Input.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            lock (Records) Records.Clear();
            pendingScene = null;
            QuitRequested = false;
            ActiveSceneName = string.Empty;
            Time.time = 0;
            Time.frameCount = 0;
            fixedTime = 0;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>The scene's objects of a name, in the order they were made.</summary>
        public static IEnumerable<GameObject> SceneObjectsByName(string name) => SceneObjects().Where(go => go.name == name);

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(go => !go.destroyed && !go.IsAsset).ToList();

        /// <summary>An object that stands for a prefab: it is copied by Instantiate and never runs.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        internal static void RequestScene(string name) => pendingScene = name;

        public static void LoadScene(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
            objects.RemoveAll(go => go.destroyed);
            int first = objects.Count;
            ActiveSceneName = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in objects.Skip(first).ToList()) AwakenObject(go);
            SceneManager.RaiseLoaded(new Scene(name));
        }

        private static void AwakenObject(GameObject go)
        {
            if (go.destroyed || go.IsAsset) return;
            foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
                if (!behaviour.awoken && go.activeInHierarchy) Awaken(behaviour);
        }

        internal static void Added(Behaviour behaviour)
        {
            if (!loading && !behaviour.gameObject.IsAsset && behaviour.gameObject.activeInHierarchy) Awaken(behaviour);
        }

        internal static void AwakenTree(GameObject root)
        {
            if (loading || root.IsAsset || !root.activeInHierarchy) return;
            AwakenObject(root);
            foreach (Transform child in root.transform.children.ToList()) AwakenTree(child.gameObject);
        }

        private static void Awaken(Behaviour behaviour)
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
            if (behaviour.enabledFlag && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Enable(behaviour);
        }

        internal static void Enable(Behaviour behaviour)
        {
            if (behaviour.enableCalled) return;
            behaviour.enableCalled = true;
            behaviour.EngineEnabled();
            Call(behaviour, "OnEnable");
        }

        internal static void Disable(Behaviour behaviour)
        {
            if (!behaviour.enableCalled) return;
            behaviour.enableCalled = false;
            Call(behaviour, "OnDisable");
        }

        internal static void Propagate(GameObject go, bool active)
        {
            if (loading || go.IsAsset) return;
            foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
            {
                if (behaviour.destroyed || active != go.activeInHierarchy) continue;
                if (active)
                {
                    if (!behaviour.awoken) Awaken(behaviour);
                    else if (behaviour.enabledFlag) Enable(behaviour);
                }
                else
                {
                    Disable(behaviour);
                    if (behaviour is MonoBehaviour mono) Coroutines.StopAll(mono);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        internal static object Call(Behaviour behaviour, string name, params object[] args)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name);
            if (method == null) return null;
            try
            {
                return method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void QueueDestroy(Object target, float delay) => destroyQueue.Add((target, Time.time + delay));

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNull(target)) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component component in go.components.ToList()) DestroyComponent(component, go.activeInHierarchy);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (target is Component component)
            {
                // Destroying a Transform is ignored here without any message; Unity refuses it
                // too, but logs an error that tells the caller to destroy the game object instead.
                if (component is Transform) return;
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
            }
            else target.destroyed = true;
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (component.destroyed) return;
            if (component is Behaviour behaviour && behaviour.awoken)
            {
                if (active) Disable(behaviour);
                if (behaviour is MonoBehaviour mono) Coroutines.StopAll(mono);
                Call(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        private static IEnumerable<Behaviour> Running()
            => SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();

        private static void Each(string method, params object[] args)
        {
            foreach (Behaviour behaviour in Running())
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed) Call(behaviour, method, args);
        }

        /// <summary>Runs one frame of the engine with the given time step.</summary>
        public static void Frame(float deltaTime)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                RunFrame(deltaTime);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void RunFrame(float deltaTime)
        {
            context.RunQueued();
            Input.BeginFrame();
            Time.frameCount++;
            Time.time += deltaTime;
            // Every fixed step that is due runs in this frame, with no upper limit. Unity caps the
            // time that one frame can feed to fixed steps through Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                // Time.time keeps the frame's value during these steps. In Unity, Time.time read
                // inside FixedUpdate gives Time.fixedTime instead.
                Time.deltaTime = Time.fixedDeltaTime;
                // A script whose Start has not run yet is skipped here, so a new script gets its
                // first FixedUpdate one frame later than in Unity, where Start comes before the
                // first FixedUpdate.
                Each("FixedUpdate");
                Coroutines.Resume(fixedStep: true);
            }
            Time.deltaTime = deltaTime;
            foreach (Behaviour behaviour in Running())
            {
                if (behaviour.started || !behaviour.isActiveAndEnabled || behaviour.destroyed || !(behaviour is MonoBehaviour mono)) continue;
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine) mono.StartCoroutine(routine);
            }
            Each("Update");
            Coroutines.Resume(fixedStep: false);
            foreach (Animator animator in Running().OfType<Animator>()) if (animator.isActiveAndEnabled) animator.Tick(deltaTime);
            Each("LateUpdate");
            Camera.RenderAll();
            // Queued destruction runs only after the rendering callbacks. Unity destroys objects
            // after the current Update loop but always before rendering.
            foreach (var entry in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            objects.RemoveAll(go => go.destroyed);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>The engine's pause message, sent to every running script.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour behaviour in Running()) if (!behaviour.destroyed) Call(behaviour, "OnApplicationPause", paused);
        }

        /// <summary>
        /// The engine thread's synchronization context: what is posted to it, from any thread, runs on
        /// the engine's thread at the start of the next frame.
        /// </summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state) { lock (queue) queue.Enqueue((callback, state)); }

            public void RunQueued()
            {
                while (true)
                {
                    (SendOrPostCallback callback, object state) next;
                    lock (queue) { if (queue.Count == 0) return; next = queue.Dequeue(); }
                    next.callback(next.state);
                }
            }
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        public static void Clear() => running.Clear();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        public static void Stop(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            running.Remove(coroutine);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.Where(c => c.owner == (object)owner).ToList()) Stop(c);
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.steppedFrame = Time.frameCount;
            coroutine.steppedFixed = fixedSteps;
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(coroutine);
                    return;
                }
                if (coroutine.done) return;
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        Stop(coroutine);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = yielded;
                if (yielded is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        private static int fixedSteps;

        public static void Resume(bool fixedStep)
        {
            if (fixedStep) fixedSteps++;
            foreach (Coroutine coroutine in running.ToList())
            {
                if (coroutine.done) continue;
                if (Object.IsNull(coroutine.owner) || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    Stop(coroutine);
                    continue;
                }
                object wait = coroutine.waitingFor;
                bool ready;
                // Any other yielded value, WaitForEndOfFrame among them, resumes after the next
                // frame's Update. Unity resumes WaitForEndOfFrame at the end of the same frame,
                // after rendering.
                if (wait is WaitForFixedUpdate) ready = fixedStep && fixedSteps > coroutine.steppedFixed;
                else if (fixedStep) ready = false;
                else if (Time.frameCount <= coroutine.steppedFrame) ready = false;
                else if (wait is WaitForSeconds) ready = Time.time >= coroutine.resumeAt;
                else if (wait is Coroutine other) ready = other.done;
                else ready = true;
                if (ready) Step(coroutine);
            }
        }
    }
}
