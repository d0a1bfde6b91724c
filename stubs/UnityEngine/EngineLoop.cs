// Stand-in for Unity's player loop (no Unity here): frames, life-cycle messages, coroutines, Invoke timers, deferred destroys, Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static int dormant; // > 0 while building prefab assets or copies: new GameObjects stay out of the scene
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Timer { public MonoBehaviour owner; public string method; public float at, rate; }

        public static event Action<float> OnFrame;
        /// <summary>Raised by Reset: the stand-ins end their background work and forget their state.</summary>
        internal static event Action Resetting;
        static readonly Stopwatch realTime = Stopwatch.StartNew();
        static double lastFrame;

        public static void Post(Action a) => posted.Enqueue(a);

        public static void Frame(float deltaTime)
        {
            DestroyDue(); // what a tap between frames destroyed goes before this frame, as it would at the end of the tap's frame in Unity
            Time.Advance(deltaTime);
            Input.NextFrame();
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Guard(a);
            foreach (var b in pendingStart.ToArray())
            {
                if (b.destroyed || b.started) { RemoveRef(pendingStart, b); continue; }
                if (!b.enabledValue || !b.go.alive) continue;
                RemoveRef(pendingStart, b);
                b.started = true;
                if (Send(b, "Start", out var r) && r is IEnumerator e) b.StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per frame here, just before Update, while Unity runs
            // it on its fixed timestep, zero or several times in one frame.
            Broadcast("FixedUpdate", true);
            Broadcast("Update", true);
            StepCoroutines(false);
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.at) continue;
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (t.rate > 0) t.at += t.rate; else timers.Remove(t);
                Send(t.owner, t.method, out _);
            }
            Broadcast("LateUpdate", true);
            var handlers = OnFrame;
            if (handlers != null) Guard(() => handlers(Time.deltaTime));
            StepCoroutines(true);
            DestroyDue();
        }

        static void DestroyDue()
        {
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return condition();
                // The game runs on real time, as the servers do: a frame advances it by the real time since the last one, at most 1/3 s (Unity's maximumDeltaTime).
                double now = realTime.Elapsed.TotalSeconds;
                Frame((float)Math.Min(now - lastFrame, 1.0 / 3));
                lastFrame = now;
                Thread.Sleep(5);
            }
            return true;
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parentT == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); timers.Clear(); destroys.Clear();
            while (posted.TryDequeue(out _)) { }
            Time.Reset();
            Input.Reset();
            Application.LastOpenedURL = null;
            Application.absoluteURL = "";
            Application.HasQuit = false;
            Resetting?.Invoke();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the device does on pause and resume.</summary>
        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", false, paused);
        static void Broadcast(string message, bool startedOnly, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if ((b.started || !startedOnly) && b.enabledValue && !b.destroyed && b.go.alive) Send(b, message, out _, args);
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        // Calls a message method by name (private or public, on the class or its bases); false when there is none.
        internal static bool Send(MonoBehaviour b, string name, out object result, params object[] args)
        {
            result = null;
            var m = FindMethod(b.GetType(), name, args.Length) ?? (args.Length > 0 ? FindMethod(b.GetType(), name, 0) : null);
            if (m == null) return false;
            try { result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void MakeLive(GameObject g)
        {
            g.live = true;
            objects.Add(g);
            Refresh(g);
        }

        // Brings an object and its children in line with activeInHierarchy: Awake/OnEnable or OnDisable.
        internal static void Refresh(GameObject g)
        {
            bool now = g.live && !g.destroyed && g.activeInHierarchy;
            if (now != g.alive)
            {
                g.alive = now;
                foreach (var c in g.components.ToArray())
                {
                    if (g.alive != now) break;
                    if (c is MonoBehaviour b) { if (now) Activate(b); else { StopCoroutines(b); Disable(b); } }
                }
            }
            foreach (var t in g.transform.children.ToArray()) Refresh(t.go);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || !b.go.alive) return;
            if (!b.awoken) { b.awoken = true; behaviours.Add(b); Send(b, "Awake", out _); }
            if (b.enabledValue && !b.onEnableCalled && !b.destroyed && b.go.alive) { b.onEnableCalled = true; Send(b, "OnEnable", out _); }
            if (!b.started && !pendingStart.Exists(x => ReferenceEquals(x, b))) pendingStart.Add(b);
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Send(b, "OnDisable", out _);
        }

        static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true; }
        internal static void RemoveRef<T>(List<T> list, T x) where T : class { int i = list.FindIndex(e => ReferenceEquals(e, x)); if (i >= 0) list.RemoveAt(i); }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || endOfFrame != c.wait is WaitForEndOfFrame || (!endOfFrame && c.frame == Time.frameCount)) continue;
                if (c.owner.destroyed || !c.owner.go.alive) { c.done = true; continue; }
                bool ready = c.wait switch
                {
                    WaitForSeconds w => Time.time >= c.until,
                    CustomYieldInstruction y => !y.keepWaiting,
                    AsyncOperation op => op.isDone,
                    Coroutine other => other.done,
                    _ => true
                };
                if (ready) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (!Object.Dead(obj)) destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject g)
            {
                var all = g.GetComponentsInChildren(typeof(Component), true);
                foreach (var c in all) if (c is MonoBehaviour b) { StopCoroutines(b); Disable(b); }
                foreach (var c in all) if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy", out _);
                foreach (var c in all) Forget(c);
                void Kill(GameObject x) { RemoveRef(objects, x); x.destroyed = true; x.alive = false; foreach (var ch in x.transform.children) Kill(ch.go); }
                Kill(g);
                g.transform.Attach(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) { StopCoroutines(b); Disable(b); if (b.awoken) Send(b, "OnDestroy", out _); }
                RemoveRef(c.go.components, c);
                Forget(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour b) { RemoveRef(behaviours, b); RemoveRef(pendingStart, b); timers.RemoveAll(t => ReferenceEquals(t.owner, b)); }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// unscaledTime is internal in this stub, so game code cannot read it, while Unity's
        /// Time.unscaledTime is a public property.
        /// </summary>
        internal static float unscaledTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// dt is taken as given with no cap: only RunUntil limits it to 1/3 s, while Unity clamps
        /// every frame's deltaTime to maximumDeltaTime.
        /// </summary>
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { unscaledTime = 0; time = deltaTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        // Runs the routine (and the routines it yields) up to its next wait.
        internal void Advance()
        {
            frame = Time.frameCount;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); if (stack.Count == 0) done = true; continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }
    /// <summary>
    /// This stub has only isDone and progress, which a subclass can set, while Unity's
    /// AsyncOperation also has completed and allowSceneActivation, and its isDone and progress are
    /// read-only.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
        public virtual float progress { get; protected set; }
    }
}
