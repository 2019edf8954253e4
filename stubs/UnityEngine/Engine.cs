// Stand-in for the Unity player loop: lifecycle messages, coroutines, Invoke, deferred Destroy,
// Instantiate and simulated time. `Host` (stand-in only) lets the host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This stub has no time scale, so unscaledTime is always the same as time; in Unity the
        /// two differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledTime => time;
        /// <summary>Counts from the player's start, which takes StartupSeconds before the first frame (where time is 0).</summary>
        public static float realtimeSinceStartup => StartupSeconds + time;
        internal const float StartupSeconds = 1f;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The wait is measured in simulated Time.time, which moves by frameStep each frame
        /// whatever real time passes; Unity measures real time here.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.time + time; }
        public override bool keepWaiting => Time.time < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone => done;
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (done) return;
            progress = 1f;
            done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal object waitFor;
        internal float waitUntilTime;
        internal int resumeFrame;
        internal bool done;
    }

    /// <summary>The engine's state and frame loop; reached through Host by the host and the tests.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly MainLoopScheduler scheduler = new MainLoopScheduler();
        internal static Scene DontDestroyScene;
        internal static Scene LoadingScene;
        internal static int deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        internal static event Action FrameUpdate;
        /// <summary>
        /// Each frame adds this fixed step to the time, so deltaTime is always this value; in Unity
        /// it is the real time the last frame took.
        /// </summary>
        internal static float frameStep = 1f / 30f;

        internal static Scene SceneForNewObjects => LoadingScene.IsValid() ? LoadingScene : SceneManager.GetActiveScene();

        internal static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); deferred.Clear();
            scheduler.Clear();
            FrameUpdate = null;
            deferDepth = 0;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
        }
        internal static void OnFrame(Action a) { FrameUpdate -= a; FrameUpdate += a; }

        internal static IEnumerable<GameObject> AllGameObjects() => objects.Where(g => !g.destroyed && !Host.IsAsset(g)).ToList();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (deferDepth > 0) deferred.Add(go);
        }

        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToList();
            deferred.Clear();
            foreach (var go in list)
                if (!go.destroyed && !Host.IsAsset(go) && go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Wake(c);
        }

        // ---------- lifecycle ----------
        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour mb) CallMessage(mb, "Awake");
            }
            if (c is MonoBehaviour m2 && m2.enabled && !m2.enableNotified && c.gameObject.activeInHierarchy)
            {
                m2.enableNotified = true;
                CallMessage(m2, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableNotified) return;
            mb.enableNotified = false;
            CallMessage(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0 || Host.IsAsset(c.gameObject)) return;
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Host.IsAsset(go) || deferDepth > 0 && deferred.Contains(go)) return;
            foreach (var c in go.components.ToList())
            {
                if (nowActive) Wake(c);
                else if (c is MonoBehaviour mb && c.awoken)
                {
                    Disable(mb);
                    StopAllCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b, bool nowEnabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (nowEnabled) Wake(mb);
            else Disable(mb);
        }

        // ---------- destroy ----------
        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses and
                // logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && c.awoken)
            {
                Disable(mb);
                CallMessage(mb, "OnDestroy");
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
            }
            c.destroyed = true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, methodName = routine.GetType().Name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                if (y is Coroutine other && (other == null || other.done)) continue;
                if (y is WaitForSeconds w) co.waitUntilTime = Time.time + w.seconds;
                co.waitFor = y;
                co.resumeFrame = Time.frameCount + 1;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.time >= co.waitUntilTime - 1e-4f;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return Time.frameCount >= co.resumeFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.owner && Ready(co, endOfFrame)) Advance(co);
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine c, IEnumerator e, string name)
        {
            foreach (var co in coroutines.Where(x => x.owner == mb).ToList())
                if (co == c || (e != null && co.stack.Contains(e)) || (name != null && co.methodName.Contains("<" + name + ">")))
                    Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.Where(x => ReferenceEquals(x.owner, mb)).ToList()) Finish(co);
        }

        // ---------- invoke ----------
        internal static void Invoke(MonoBehaviour mb, string method, float time) => invokes.Add((mb, method, Time.time + time));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (Time.time < inv.due - 1e-4f || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (!inv.mb) continue;
                CallMessage(inv.mb, inv.method);
            }
        }

        // ---------- frame ----------
        internal static void RunFrame()
        {
            // A frame in this stub runs only the steps below, with no FixedUpdate, physics or
            // rendering; Unity also calls FixedUpdate at its own fixed rate.
            Time.deltaTime = frameStep;
            Time.time += frameStep;
            Time.frameCount++;
            SceneManager.ProcessPending();
            var live = AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in live)
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled) { mb.started = true; CallMessage(mb, "Start"); }
            foreach (var mb in live)
                if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update");
            scheduler.RunQueued();
            RunInvokes();
            RunCoroutines(false);
            FrameUpdate?.Invoke();
            foreach (var mb in live)
                if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.ToList())
                if (Time.time >= d.due - 1e-4f) { destroyQueue.Remove(d); if (d.obj) DestroyNow(d.obj); }
        }

        // ---------- instantiate ----------
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original;
            var map = new Dictionary<Object, Object>();
            BeginDefer();
            GameObject copy;
            Scene keep = LoadingScene;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                else copy.SetSceneRecursive(SceneManager.GetActiveScene());
            }
            finally { LoadingScene = keep; EndDefer(); }
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            dst.tag = src.tag; dst.layer = src.layer;
            dst.SetActive(src.activeSelf);
            map[src] = dst;
            CopyTransform(src.transform, dst.transform);
            map[src.transform] = dst.transform;
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
                CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPosition = s.localPosition; d.localScale = s.localScale; d.localRotation = s.localRotation;
            if (s is RectTransform rs && d is RectTransform rd)
            { rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; rd.sizeDelta = rs.sizeDelta; }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, including private fields that are not marked
            // [SerializeField] and fields marked [NonSerialized]; Unity's Instantiate copies only
            // serialized fields and leaves the rest at their defaults.
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && !t.IsGenericType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map));
                return nl;
            }
            if (t.IsSerializable && !(v is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(t);
                CopyFields(v, n, map);
                return n;
            }
            // Anything not handled above, such as a dictionary, a delegate, or a class without
            // [Serializable] or a parameterless constructor, ends up shared by reference between
            // the original and the clone; Unity does not serialize such fields, so its clone gets
            // the field's default instead of the same object.
            return v;
        }
    }

    /// <summary>Runs Task continuations on the engine's main loop, once a frame, in order.</summary>
    internal sealed class MainLoopScheduler : TaskScheduler
    {
        readonly Queue<Task> queue = new Queue<Task>();
        internal Thread mainThread = Thread.CurrentThread;
        protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
        protected override bool TryExecuteTaskInline(Task task, bool previouslyQueued) =>
            Thread.CurrentThread == mainThread && !previouslyQueued && TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
        internal void Clear() { lock (queue) queue.Clear(); }
        internal void Run(Action a) => new Task(a).RunSynchronously(this);
        internal void RunQueued()
        {
            while (true)
            {
                Task t;
                lock (queue) { if (queue.Count == 0) return; t = queue.Dequeue(); }
                TryExecuteTask(t);
                if (t.IsFaulted) Debug.LogException(t.Exception.InnerException);
            }
        }
    }
}
