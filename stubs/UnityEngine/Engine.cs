// Stand-in for the engine's player loop: object registry, lifecycle messages, coroutines, the frame
// step and the main thread's synchronization context. EngineLoop is the stand-in's own entry point
// for the host and the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static void Step(float deltaTime) => Engine.Step(deltaTime);

        public static void Reset() => Engine.Reset();
    }

    internal static class Engine
    {
        internal struct PendingInvoke
        {
            public MonoBehaviour Target;
            public MethodInfo Method;
            public float At;
        }

        /// <summary>
        /// Only Post is queued here; Send is not overridden, so it runs the callback at once on
        /// whichever thread calls it, unlike Unity's main-thread context, which passes calls from
        /// other threads to the main thread and waits for them.
        /// </summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state) => _queue.Enqueue((callback, state));

            public void RunQueued()
            {
                for (int count = _queue.Count; count > 0 && _queue.TryDequeue(out var posted); count--)
                    posted.Item1(posted.Item2);
            }
        }

        private static readonly Dictionary<(Type, string, int), MethodInfo> MessageCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly List<Object> Destroys = new List<Object>();
        private static MainThreadContext _context = new MainThreadContext();
        private static float _fixedAccumulator;

        internal static void Reset()
        {
            foreach (var go in GameObjects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            GameObjects.Clear();
            Components.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Destroys.Clear();
            _context = new MainThreadContext();
            _fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Reset();
            Debug.unityLogger.filterLogType = LogType.Log;
            Application.Reset();
            Random.Reset();
            Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
            Firebase.Analytics.FirebaseAnalytics.Reset();
            GameAnalyticsSDK.GameAnalytics.Reset();
            Facebook.Unity.FB.Reset();
            MoPubManager.Reset();
            MoPubAndroid.Reset();
        }

        internal static void Register(GameObject go) => GameObjects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            Components.Add(c);
            if (c is MonoBehaviour behaviour)
                Behaviours.Add(behaviour);
        }

        internal static bool NeedsRectTransform(Type type) =>
            typeof(RectTransform).IsAssignableFrom(type) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type);

        internal static void ReplaceWithRectTransform(GameObject go)
        {
            var old = go.transform;
            var rect = new RectTransform { gameObject = go };
            rect.CopyFrom(old);
            go.components[go.components.IndexOf(old)] = rect;
            go.transform = rect;
            Components.Remove(old);
        }

        /// <summary>
        /// Only components are searched, so asking for GameObject yields nothing in this stub,
        /// whereas Unity's FindObjectsOfType also returns active game objects.
        /// </summary>
        internal static IEnumerable<Object> FindObjects(Type type) =>
            Components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);

        internal static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            if (MessageCache.TryGetValue((type, name, parameterCount), out var found))
                return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (found != null)
                    break;
            }

            MessageCache[(type, name, parameterCount)] = found;
            return found;
        }

        internal static object Send(MonoBehaviour target, string message, params object[] args)
        {
            var method = FindMessage(target.GetType(), message, args.Length);
            return method == null ? null : Call(target, method, args);
        }

        private static object Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException);
                return null;
            }
        }

        internal static void ReportException(Exception e) => Console.WriteLine("Exception: " + e);

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            if (behaviour.enabled && !behaviour.enableCalled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
            {
                behaviour.enableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            behaviour.StopAllCoroutines();
            if (!behaviour.enableCalled)
                return;
            behaviour.enableCalled = false;
            Send(behaviour, "OnDisable");
        }

        private static List<GameObject> Subtree(GameObject root, List<GameObject> list = null)
        {
            list ??= new List<GameObject>();
            list.Add(root);
            foreach (var child in root.transform.children.ToList())
                Subtree(child.gameObject, list);
            return list;
        }

        internal static void HierarchyActivityChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (wasActive == isActive)
                return;
            foreach (var go in Subtree(root))
            {
                if (isActive && !go.activeInHierarchy)
                    continue;
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.destroyed)
                        continue;
                    if (isActive)
                        Awaken(behaviour);
                    else
                        Disable(behaviour);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (!behaviour.gameObject.activeInHierarchy)
                return;
            if (behaviour.enabled)
                Awaken(behaviour);
            else if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object target)
        {
            if (target && !Destroys.Contains(target))
                Destroys.Add(target);
        }

        private static void DestroyNow(Object target)
        {
            if (target.destroyed)
                return;
            if (target is GameObject go)
            {
                var all = Subtree(go);
                foreach (var g in all)
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList())
                    Disable(behaviour);
                foreach (var g in all)
                foreach (var behaviour in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.awoken)
                        Send(behaviour, "OnDestroy");
                }

                go.transform.SetParentWithoutNotify(null);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                        c.destroyed = true;
                }

                GameObjects.RemoveAll(g => g.destroyed);
                Components.RemoveAll(c => c.destroyed);
                Behaviours.RemoveAll(c => c.destroyed);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour.awoken)
                        Send(behaviour, "OnDestroy");
                }

                component.destroyed = true;
                component.gameObject.components.Remove(component);
                Components.Remove(component);
                Behaviours.Remove(component as MonoBehaviour);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in Behaviours.Where(b => FindMessage(b.GetType(), message, 0) != null).ToList())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled)
                    Send(behaviour, message);
            }
        }

        private static void RunStarts()
        {
            while (true)
            {
                var pending = Behaviours.Where(b => b.awoken && !b.started && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0)
                    return;
                foreach (var behaviour in pending)
                {
                    if (behaviour.started || behaviour.destroyed || !behaviour.isActiveAndEnabled)
                        continue;
                    behaviour.started = true;
                    if (Send(behaviour, "Start") is System.Collections.IEnumerator routine)
                        behaviour.StartCoroutine(routine);
                }
            }
        }

        internal static void Step(float deltaTime)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                RunFrame(deltaTime);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void RunFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            _context.RunQueued();
            RunStarts();

            _fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                if (Physics.autoSimulation)
                    Physics.Simulate(Time.fixedDeltaTime);
            }

            Time.deltaTime = frameDelta;

            Broadcast("Update");
            foreach (var invoke in Invokes.Where(i => Time.time >= i.At).ToList())
            {
                Invokes.Remove(invoke);
                if (invoke.Target && invoke.Method != null)
                    Call(invoke.Target, invoke.Method, Array.Empty<object>());
            }

            foreach (var coroutine in Coroutines.ToList())
            {
                if (coroutine.ReadyInUpdate)
                    coroutine.Step();
            }

            Broadcast("LateUpdate");

            foreach (var coroutine in Coroutines.Where(c => c.atEndOfFrame).ToList())
            {
                if (!coroutine.done)
                    coroutine.Step();
            }

            Coroutines.RemoveAll(c => c.done);
            while (Destroys.Count > 0)
            {
                var target = Destroys[0];
                Destroys.RemoveAt(0);
                DestroyNow(target);
            }
        }
    }
}
