// Stand-in for Unity's player loop: lifecycle messages, coroutines and yield instructions, Time, Invoke, deferred Destroy, and the loop's SynchronizationContext (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which runs its player loop by itself, no frame passes here until RunFrame,
    /// RunFrames or RunUntil is called. RunUntil checks done before each frame and once more after
    /// the last one, so RunUntil(done, 0) runs no frame and just returns done().
    /// </summary>
    public static class EngineLoop
    {
        private static bool running;

        public static void RunFrame()
        {
            if (running) throw new InvalidOperationException("EngineLoop.RunFrame was called from inside a frame.");
            running = true;
            try { Engine.Frame(); }
            finally { running = false; }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame();
            }
            return done();
        }

        public static void Register(Func<bool> tick) { if (tick != null) lock (Engine.ticks) Engine.ticks.Add(tick); }
        public static void Post(Action action) { if (action != null) Engine.posted.Enqueue(action); }
        public static void Reset() { Engine.Reset(); }
    }

    public static class Time
    {
        internal const float Step = 0.02f;
        internal static double now, unscaledNow, levelLoad;
        internal static int frames;
        private static float scale = 1f;

        public static float time { get { return (float)now; } }
        /// <summary>
        /// Unlike Unity, where deltaTime is the measured length of the last frame, every frame here
        /// lasts exactly Step (0.02) scaled by timeScale, so at timeScale 0.5 deltaTime is 0.01.
        /// smoothDeltaTime returns that same value.
        /// </summary>
        public static float deltaTime { get { return Step * scale; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = Step;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        /// <summary>
        /// realtimeSinceStartup and unscaledTime follow simulated frames, not the wall clock as in
        /// Unity: after 50 frames both read about 1.0, however long those frames took to run.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledNow; } }
        public static int frameCount { get { return frames; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelLoad); } }

        internal static void Advance() { now += 0.02 * scale; unscaledNow += 0.02; frames++; }
        internal static void Reset() { now = unscaledNow = levelLoad = 0; frames = 0; scale = 1f; fixedDeltaTime = Step; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double end = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public float waitTime { get; set; }
        public override bool keepWaiting
        {
            get
            {
                // Because unscaledNow advances 0.02 per frame rather than with the wall clock,
                // WaitForSecondsRealtime(0.1) stops waiting on the fifth frame after the yield,
                // when unscaledNow has grown by 0.1, whatever the real duration of those frames.
                if (end < 0) end = Time.unscaledNow + waitTime;
                if (Time.unscaledNow + 1e-6 < end) return true;
                end = -1;
                return false;
            }
        }
        public override void Reset() { end = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private Action<AsyncOperation> handlers;
        internal float prog;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (done) Engine.Invoke(() => value(this)); else handlers += value; }
            remove { handlers -= value; }
        }

        internal void Finish()
        {
            if (done) return;
            done = true;
            prog = 1f;
            var h = handlers;
            handlers = null;
            if (h != null) foreach (Action<AsyncOperation> a in h.GetInvocationList()) Engine.Invoke(() => a(this));
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string method;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame, eofFrame;
        internal double waitStart;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
        {
            this.owner = owner; this.root = root; this.method = method;
            stack.Push(root);
        }

        internal void Stop() { done = true; owner.routines.Remove(this); }

        // Runs the routine until it yields something to wait for (nested enumerators run inline) or ends.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator inner && !ReferenceEquals(inner, top)) { stack.Push(inner); continue; }
                wait = cur;
                waitFrame = Time.frames;
                waitStart = Time.now;
                eofFrame = Engine.phase == Engine.Phase.EndOfFrame ? Time.frames + 1 : Time.frames;
                return;
            }
        }

        internal bool Ready(Engine.Phase p)
        {
            var w = wait;
            if (w is WaitForEndOfFrame) return p == Engine.Phase.EndOfFrame && Time.frames >= eofFrame;
            if (w is WaitForFixedUpdate) return p == Engine.Phase.Fixed && Time.frames > waitFrame;
            if (p != Engine.Phase.Update || Time.frames <= waitFrame) return false;
            // With frame time fixed at 0.02, WaitForSeconds(0.05) yielded at time T resumes in the
            // Update of the third later frame, when time reads T+0.06. Unity's variable frame
            // times give no such fixed frame count.
            if (w is WaitForSeconds s) return Time.now + 1e-6 >= waitStart + s.seconds;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    // The loop's SynchronizationContext: continuations run on the loop thread between frames.
    internal sealed class LoopContext : SynchronizationContext
    {
        internal static readonly LoopContext Instance = new LoopContext();
        internal static Thread loopThread;

        public override void Post(SendOrPostCallback d, object state) { EngineLoop.Post(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == loopThread) { d(state); return; }
            using (var ev = new ManualResetEventSlim())
            {
                EngineLoop.Post(() => { try { d(state); } finally { ev.Set(); } });
                ev.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    internal static class Engine
    {
        internal enum Phase { Idle, Fixed, Update, EndOfFrame }
        private sealed class InvokeCall { public MonoBehaviour owner; public string method; public double due; public float rate; public int frame; }

        internal static Phase phase;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Func<bool>> ticks = new List<Func<bool>>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly List<Component> updaters = new List<Component>(), lateUpdaters = new List<Component>(), fixedUpdaters = new List<Component>();
        private static readonly List<Component> pendingStart = new List<Component>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Func<bool>> frameStartJobs = new List<Func<bool>>();
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
        private static double fixedAcc;
        private static int deadObjects;

        // The thread that runs frames is the loop thread; objects made there before the first frame install the context too.
        internal static void EnsureContext(bool runningFrame = false)
        {
            // Unity installs its context on the main thread at startup. Here the context appears
            // only once EnsureContext runs, and whichever thread runs a frame becomes the loop
            // thread. Work posted to the context before then waits in the queue until the next
            // RunFrame drains it.
            var t = Thread.CurrentThread;
            if (runningFrame || LoopContext.loopThread == null) LoopContext.loopThread = t;
            if (t == LoopContext.loopThread && !(SynchronizationContext.Current is LoopContext)) SynchronizationContext.SetSynchronizationContext(LoopContext.Instance);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            return methods.GetOrAdd((type, name, argc), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length == key.Item3) return m;
                return null;
            });
        }

        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        internal static object Message(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            return m == null ? null : Call(target, m, null);
        }

        internal static void Invoke(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Broadcast(string name, object arg)
        {
            foreach (var g in LiveObjects())
                foreach (var c in g.comps.ToArray())
                {
                    if (!c.onEnabled || c.destroyed) continue;
                    var m = FindMethod(c.GetType(), name, arg == null ? 0 : 1);
                    if (m != null) Call(c, m, arg == null ? null : new[] { arg });
                }
        }

        // ---- lifecycle ----
        internal static void Register(Component c)
        {
            var t = c.GetType();
            if (FindMethod(t, "Update", 0) != null) updaters.Add(c);
            if (FindMethod(t, "LateUpdate", 0) != null) lateUpdaters.Add(c);
            if (FindMethod(t, "FixedUpdate", 0) != null) fixedUpdaters.Add(c);
        }

        // Brings one component in line with its object's state: Awake once active, OnEnable/OnDisable on changes.
        internal static void Sync(Component c)
        {
            var g = c.go;
            if (g == null || c.destroyed || c.destroying || g.destroying) return;
            bool active = g.activeInHierarchy;
            if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (active && !c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake");
                if (c.destroyed || c.destroying || c.go == null) return;
                active = c.go.activeInHierarchy;
            }
            bool want = active && c.awoken && (!(c is Behaviour b) || b.en);
            if (want && !c.onEnabled)
            {
                c.onEnabled = true;
                Message(c, "OnEnable");
                if (!c.started && !c.startQueued) { c.startQueued = true; pendingStart.Add(c); }
            }
            else if (!want && c.onEnabled)
            {
                c.onEnabled = false;
                Message(c, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var c in g.comps.ToArray()) if (c.go == g) Sync(c);
            foreach (var child in g.tr.children.ToArray()) if (child.parentTr == g.tr) SyncTree(child.go);
        }

        // ---- destruction ----
        internal static void DestroyLater(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g: DestroyObject(g); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    if (so.soEnabled) { so.soEnabled = false; Message(so, "OnDisable"); }
                    Message(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default: obj.destroyed = true; break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroying) return;
            c.destroying = true;
            if (c.onEnabled) { c.onEnabled = false; Message(c, "OnDisable"); }
            if (c.awoken) Message(c, "OnDestroy");
            c.go?.comps.Remove(c);
            Bury(c);
        }

        private static void DestroyObject(GameObject g)
        {
            if (g.destroying) return;
            var all = new List<GameObject>();
            Collect(g, all);
            foreach (var x in all) x.destroying = true;
            foreach (var x in all)
                foreach (var c in x.comps.ToArray())
                    if (c.onEnabled && !c.destroying) { c.onEnabled = false; Message(c, "OnDisable"); }
            foreach (var x in all)
                foreach (var c in x.comps.ToArray())
                    if (c.awoken && !c.destroying) { c.destroying = true; Message(c, "OnDestroy"); }
            var p = g.tr.parentTr;
            if (p != null) p.children.Remove(g.tr);
            else g.sceneData?.roots.Remove(g);
            g.tr.parentTr = null;
            foreach (var x in all)
            {
                x.destroyed = true;
                deadObjects++;
                foreach (var c in x.comps) Bury(c);
            }
        }

        private static void Bury(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb, null); }
        }

        private static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.tr.children) Collect(c.go, into);
        }

        // ---- queries ----
        internal static IEnumerable<GameObject> LiveObjects()
        {
            var n = objects.Count;
            for (int i = 0; i < n && i < objects.Count; i++)
            {
                var g = objects[i];
                if (!g.destroyed && !g.tr.root.go.isAsset) yield return g;
            }
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (var c in g.comps.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.now + Math.Max(0f, time), rate = rate, frame = Time.frames });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        // ---- the frame ----
        internal static void Frame()
        {
            EnsureContext(true);
            RunJobs();
            RunStarts();

            phase = Phase.Fixed;
            // Unlike Unity, whose frame time varies, every frame here adds exactly Step*timeScale
            // to the accumulator. So with the default fixedDeltaTime, each frame runs one fixed
            // step at timeScale 1, two at timeScale 2 and none at timeScale 0, and never more than
            // four in one frame.
            fixedAcc += Time.deltaTime;
            for (int n = 0; n < 4 && fixedAcc + 1e-6 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; n++)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Pass(fixedUpdaters, "FixedUpdate");
                StepCoroutines(Phase.Fixed);
            }

            phase = Phase.Update;
            Pass(updaters, "Update");
            RunInvokes();
            StepCoroutines(Phase.Update);
            RunTicks();
            Pass(lateUpdaters, "LateUpdate");
            int count = posted.Count;
            while (count-- > 0 && posted.TryDequeue(out var a)) Invoke(a);

            phase = Phase.EndOfFrame;
            StepCoroutines(Phase.EndOfFrame);
            RunDestroys();
            phase = Phase.Idle;

            Input.EndFrame();
            Time.Advance();
            Compact();
        }

        private static void RunJobs()
        {
            if (frameStartJobs.Count == 0) return;
            var jobs = frameStartJobs.ToArray();
            frameStartJobs.Clear();
            foreach (var job in jobs)
            {
                bool finished = true;
                try { finished = job(); } catch (Exception e) { Debug.LogException(e); }
                if (!finished) frameStartJobs.Add(job);
            }
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var c in batch)
                {
                    c.startQueued = false;
                    if (c.destroyed || !c.onEnabled || c.started) continue;
                    c.started = true;
                    var r = Message(c, "Start");
                    if (r is IEnumerator e && c is MonoBehaviour mb && mb.go.activeInHierarchy) mb.StartCoroutine(e);
                }
            }
        }

        private static void Pass(List<Component> list, string name)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                var c = list[i];
                if (c.destroyed || !c.started || !c.onEnabled) continue;
                Message(c, name);
            }
        }

        private static void StepCoroutines(Phase p)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (co.owner.destroyed || co.owner.go == null || !co.owner.go.activeInHierarchy) { co.Stop(); continue; }
                bool ready;
                try { ready = co.Ready(p); }
                catch (Exception e) { Debug.LogException(e, co.owner); co.Stop(); continue; }
                if (ready) co.Step();
            }
        }

        private static void RunInvokes()
        {
            if (invokes.Count == 0) return;
            foreach (var call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || call.frame >= Time.frames || Time.now + 1e-6 < call.due) continue;
                if (call.owner.destroyed) { invokes.Remove(call); continue; }
                if (call.rate > 0) call.due += call.rate; else invokes.Remove(call);
                var m = FindMethod(call.owner.GetType(), call.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
                else Call(call.owner, m, null);
            }
        }

        private static void RunTicks()
        {
            Func<bool>[] snapshot;
            lock (ticks) snapshot = ticks.ToArray();
            foreach (var tick in snapshot)
            {
                bool keep;
                try { keep = tick(); } catch (Exception e) { Debug.LogException(e); keep = true; }
                if (!keep) lock (ticks) ticks.Remove(tick);
            }
        }

        private static void RunDestroys()
        {
            if (pendingDestroy.Count == 0) return;
            var due = new List<Object>();
            pendingDestroy.RemoveAll(kv => { if (kv.Value <= Time.now + 1e-6) { due.Add(kv.Key); return true; } return false; });
            foreach (var o in due) DestroyNow(o);
        }

        private static void Compact()
        {
            updaters.RemoveAll(c => c.destroyed);
            lateUpdaters.RemoveAll(c => c.destroyed);
            fixedUpdaters.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            if (deadObjects > 0) { objects.RemoveAll(g => g.destroyed); deadObjects = 0; }
        }

        internal static void Reset()
        {
            foreach (var s in SceneManager.AllScenes())
                foreach (var g in s.roots.ToArray()) DestroyNow(g);
            foreach (var g in objects.ToArray()) if (g.tr.parentTr == null) DestroyNow(g);
            Resources.Clear();
            objects.Clear(); deadObjects = 0;
            updaters.Clear(); lateUpdaters.Clear(); fixedUpdaters.Clear(); pendingStart.Clear();
            coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); frameStartJobs.Clear();
            lock (ticks) ticks.Clear();
            while (posted.TryDequeue(out _)) { }
            fixedAcc = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
        }
    }
}
