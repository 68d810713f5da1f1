// The engine host of this stand-in (Unity's player loop, in plain form): it keeps the live
// objects, runs their lifecycle messages, advances frames and fixed steps, resumes coroutines,
// carries out Destroy at the end of the frame and loads scenes through builders the host registers.
// It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const int DontDestroyOnLoadScene = -1;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> pendingStarts = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>[]> methods = new Dictionary<Type, Dictionary<string, MethodInfo>[]>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static int building, sceneId, order, fixedSteps;
        static float fixedAccumulator;

        /// <summary>Exceptions thrown by the scripts' messages and coroutines; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit; the host's loop ends.</summary>
        public static bool QuitRequested { get; internal set; }

        public static string ActiveSceneName { get; private set; } = "";

        /// <summary>Sent to the stand-ins that keep their own state, so that a new game starts clean.</summary>
        public static event Action Resetting;

        public static void RegisterScene(string sceneName, Action build)
        {
            sceneBuilders[sceneName] = build;
        }

        /// <summary>Builds objects in code with their lifecycle held back, as a scene file is read:
        /// Awake and OnEnable run once the build is done.</summary>
        public static void Build(Action build)
        {
            Defer(build);
            if (building == 0) SyncAll();
        }

        internal static void Defer(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
        }

        /// <summary>A prefab: an object kept by the scene that never runs by itself.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            building++;
            var go = new GameObject(name);
            go.isPrefab = true;
            foreach (var t in components) go.AddComponent(t);
            building--;
            return go;
        }

        /// <summary>Loads the first scene at once, as the player does at start.</summary>
        public static void LoadFirstScene(string sceneName)
        {
            LoadSceneNow(sceneName);
        }

        /// <summary>Runs one frame of dt seconds of real time.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            RunPendingStarts();
            fixedAccumulator += scaled;
            // Unlike Unity, which caps a frame's catch-up with Time.maximumDeltaTime, no cap
            // applies here: a long dt runs every fixed step it covers. The 1e-6 tolerance lets a
            // step through when float rounding leaves the accumulator just short of
            // fixedDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime changes for the fixed step. Time.time keeps the frame's value
                // during FixedUpdate, whereas in Unity it reads Time.fixedTime there.
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                fixedSteps++;
            }
            Time.deltaTime = scaled;
            Time.timeSinceLevelLoad += scaled;
            RunPendingStarts();
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            Canvas.Render();
            GUILayout.labels.Clear();
            Broadcast("OnGUI");
            RunDestroys();
            if (pendingScene != null)
            {
                var op = pendingOperation;
                LoadSceneNow(pendingScene);
                if (op != null) op.isDone = true;
            }
            if (QuitRequested) Broadcast("OnApplicationQuit");
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += dt) Frame(dt);
        }

        /// <summary>Destroys every object and clears time, scenes and input, for a new start.</summary>
        public static void Reset()
        {
            foreach (var go in objects) foreach (var c in go.components) c.destroyed = true;
            foreach (var go in objects) go.destroyed = true;
            objects.Clear(); pendingStarts.Clear(); coroutines.Clear(); pendingDestroys.Clear();
            sceneBuilders.Clear(); Exceptions.Clear();
            pendingScene = null; pendingOperation = null; fixedAccumulator = 0; fixedSteps = 0;
            QuitRequested = false; ActiveSceneName = "";
            Time.Reset();
            Input.ResetInputAxes();
            SceneManager.sceneLoaded = null;
            Application.ResetLog();
            Canvas.Reset();
            Resetting?.Invoke();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            Version++;
            go.scene = sceneId;
            go.order = order++;
            objects.Add(go);
        }

        #region Lifecycle
        /// <summary>Changes whenever an object or component comes, goes, or is switched on or off.</summary>
        internal static int Version { get; private set; }

        internal static void Sync(GameObject go)
        {
            Version++;
            if (building > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (!c.awoken && go.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c is Behaviour b)
                {
                    bool on = !c.destroyed && go.activeInHierarchy && b.enabled;
                    if (on != c.enabledState)
                    {
                        c.enabledState = on;
                        if (on && !c.started && !pendingStarts.Contains(c)) pendingStarts.Add(c);
                        Call(c, on ? "OnEnable" : "OnDisable");
                    }
                }
            }
            if (!go.activeInHierarchy)
                foreach (var co in coroutines)
                    if (co.owner.gameObject == go) co.done = true;
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        static void SyncAll()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null) Sync(go);
        }

        static void RunPendingStarts()
        {
            foreach (var c in pendingStarts.ToArray())
            {
                if (c.destroyed) { pendingStarts.Remove(c); continue; }
                if (!c.enabledState) continue;
                pendingStarts.Remove(c);
                c.started = true;
                var result = Call(c, "Start");
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
        }

        /// <summary>Sends the message to the components that run when the phase begins; one switched
        /// on during the phase gets it from the next frame on, one switched off no longer gets it.</summary>
        static void Broadcast(string message)
        {
            var running = new List<Component>();
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (Find(c.GetType(), message, 0) != null && Runs(c)) running.Add(c);
            foreach (var c in running)
                if (Runs(c)) Call(c, message);
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour) || c.enabledState && c.started);
        }

        internal static object Call(Component c, string message, object arg = null, bool sendArg = false)
        {
            var type = c.GetType();
            MethodInfo m = sendArg ? Find(type, message, 1) : null;
            object[] args = m != null ? new[] { arg } : null;
            if (m == null) m = Find(type, message, 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string message, int parameters)
        {
            if (!methods.TryGetValue(type, out var byCount))
                methods[type] = byCount = new[] { new Dictionary<string, MethodInfo>(), new Dictionary<string, MethodInfo>() };
            if (byCount[parameters].TryGetValue(message, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == parameters && !m.IsGenericMethod) { found = m; break; }
            byCount[parameters][message] = found;
            return found;
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == owner && (routine == null || co.routine == routine)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                var e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { co.done = true; Report(ex); break; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                co.fixedStep = fixedSteps;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                break;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeTime - 1e-5f;
                // WaitForFixedUpdate resumes here, after Update, in the first frame in which a
                // fixed step has run since the yield. Unity resumes it right after that physics
                // step, before Update.
                case WaitForFixedUpdate _: return fixedSteps > co.fixedStep;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }
        #endregion

        #region Destroy and scenes
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            var due = pendingDestroys.FindAll(p => p.Value <= Time.time + 1e-5f);
            pendingDestroys.RemoveAll(p => p.Value <= Time.time + 1e-5f);
            foreach (var p in due) DestroyNow(p.Key);
        }

        /// <summary>
        /// A Transform passed here reaches the last branch and is only flagged destroyed, while
        /// Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            Version++;
            if (obj is GameObject go)
            {
                go.destroyed = true;
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                var parent = go.transform.parentValue;
                if (parent != null) parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledState) { c.enabledState = false; Call(c, "OnDisable"); }
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            foreach (var co in coroutines)
                if (co.owner == c) co.done = true;
        }

        internal static AsyncOperation RequestScene(string sceneName)
        {
            pendingScene = sceneName;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        static void LoadSceneNow(string sceneName)
        {
            pendingScene = null;
            pendingOperation = null;
            Action build;
            if (!sceneBuilders.TryGetValue(sceneName, out build))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has no builder");
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.isPrefab && go.scene != DontDestroyOnLoadScene) DestroyNow(go);
            sceneId++;
            ActiveSceneName = sceneName;
            Time.timeSinceLevelLoad = 0;
            Build(build);
            try { SceneManager.sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single); }
            catch (Exception e) { Report(e); }
            RunDestroys();
        }
        #endregion
    }
}
