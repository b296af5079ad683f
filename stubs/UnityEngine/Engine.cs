// Stand-in only (no Unity counterpart): the engine's player loop, which the host and the tests drive.
// One Step() is one frame: Time advances by a fixed frame step, then FixedUpdate, Start, Update, Invoke,
// coroutines, LateUpdate, OnGUI, end-of-frame coroutines and the Destroy queue run in Unity's order.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Step moves the clock by exactly this step (times timeScale for game time), however
        /// long the frame takes to run; Unity's deltaTime instead follows the real duration of each
        /// frame.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static readonly AutoResetEvent arrived = new AutoResetEvent(false);
        static int requestsOut;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                ResumeWhere(c => c.waitingFor is WaitForFixedUpdate);
            }
            foreach (var b in behaviours.ToList())
                if (!b.started && b.awoken && b.isActiveAndEnabled && b.gameObject.InScene)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            CallAll("Update");
            // While a web request is out, the frame waits for its answer (up to 5 s real time), so the game sees this
            // machine's network answer within a frame, however slow the run.
            if (Volatile.Read(ref requestsOut) > 0 && mainThreadQueue.IsEmpty) arrived.WaitOne(TimeSpan.FromSeconds(5));
            while (mainThreadQueue.TryDequeue(out var action)) action();
            RunInvokes();
            ResumeWhere(Ready);
            CallAll("LateUpdate");
            GUI.BeginRecording();
            CallAll("OnGUI");
            ResumeWhere(c => c.waitingFor is WaitForEndOfFrame);
            foreach (var d in destroyQueue.ToList())
                if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given game-time seconds (real time while timeScale is 0).</summary>
        public static void Run(float seconds)
        {
            // Frames are counted in whole fixed steps. The 0.001 allowance keeps a quotient that
            // lands just above a whole count, such as 30.0001, from adding an extra frame, so
            // Run(1f) gives 30 frames. Any value up to one step, including 0 or a negative one,
            // still runs one frame.
            int frames = Math.Max(1, Mathf.CeilToInt(seconds / FrameStep - 0.001f));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys the whole scene and clears the clock, as a fresh start of the game.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            while (mainThreadQueue.TryDequeue(out _)) { }
            Time.ResetClock();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>Loads the scene's root objects as Unity does: every one is active before the first Awake runs,
        /// then each is awoken in turn.</summary>
        public static void LoadScene(List<GameObject> roots)
        {
            foreach (var go in roots) go.active = true;
            foreach (var go in roots) go.Activate();
        }

        /// <summary>Runs an action on the main thread during the next frame (finished web requests).</summary>
        public static void RunOnMainThread(Action action) { mainThreadQueue.Enqueue(action); arrived.Set(); }

        /// <summary>A web request went out (+1) or came back (-1).</summary>
        internal static void RequestsOut(int change) { Interlocked.Add(ref requestsOut, change); }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void AddBehaviour(Behaviour b) { behaviours.Add(b); }

        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => g.InScene).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var scene = AllGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            if (type == typeof(GameObject)) return scene.Cast<Object>().ToList();
            return scene.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<Object>().ToList();
        }

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methodCache[key] = m;
        }

        internal static void Call(Component c, string name)
        {
            if (!(c is MonoBehaviour mb)) return;
            var m = Method(c.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, null);
                if (result is IEnumerator e && c.gameObject.activeInHierarchy) StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        static void CallAll(string name)
        {
            foreach (var b in behaviours.ToList())
                if (b.started && b.live && !b.destroyed && Method(b.GetType(), name) != null) Call(b, name);
        }

        internal static void Awaken(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabledState && !b.live && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants())
                if (t.gameObject.activeInHierarchy && t.gameObject.InScene)
                    foreach (var c in t.gameObject.components.ToList()) Awaken(c);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants())
                foreach (var c in t.gameObject.components.ToList()) Disable(c);
        }

        static void Disable(Component c)
        {
            if (!(c is Behaviour b) || !b.live) return;
            b.live = false;
            StopCoroutines(co => co.owner == b);
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !b.gameObject.InScene) return;
            if (b.enabledState) Awaken(b);
            else if (b.live) { b.live = false; Call(b, "OnDisable"); }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (!go.InScene) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    gameObjects.Remove(t.gameObject);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.RemoveComponent(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is Behaviour b) behaviours.Remove(b);
            if (c is MonoBehaviour mb) { StopCoroutines(co => co.owner == mb); CancelInvokes(mb, null); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Add(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(which).ToList()) { co.done = true; coroutines.Remove(co); }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return !(w is WaitForEndOfFrame || w is WaitForFixedUpdate);
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && ready(co)) Advance(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack[co.stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    more = false;
                    co.stack.Clear();
                }
                if (co.done) return;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.RemoveAt(co.stack.Count - 1);
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator nested && !(value is CustomYieldInstruction)) { co.stack.Add(nested); continue; }
                co.waitingFor = value;
                if (value is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var inv in invocations.ToList())
            {
                if (inv.at > Time.time || !invocations.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else invocations.Remove(inv);
                if (inv.owner.destroyed) continue;
                var m = inv.owner.GetType().GetMethod(inv.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(inv.owner, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In Unity this follows the wall clock; here it is unscaledTime, so it equals the number
        /// of frames run times FrameStep since the last reset, not how long the run really took.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Unity restarts this count at each scene load; here it is just Time.time, so LoadScene
        /// leaves it running and only Engine.Reset sets it back to zero.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
