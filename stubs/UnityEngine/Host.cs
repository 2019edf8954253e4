// Stand-in only (no Unity counterpart): lets the host program and the tests register the scenes
// and prefabs that the editor would hold, step the simulated frame loop, tap objects and read the
// screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly HashSet<GameObject> assets = new HashSet<GameObject>();
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Effects = new List<string>();
        public static TextWriter EffectsOut = Console.Error;

        static Host() { SceneManager.Reset(); }

        /// <summary>The program's src/ folder (Resources, StreamingAssets); setting UNITY_SRC.</summary>
        public static string SourceFolder
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_SRC");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
                return Path.Combine(Directory.GetCurrentDirectory(), "src");
            }
        }

        /// <summary>The project's root folder (src/, stubs/).</summary>
        public static string ProjectFolder => Path.GetDirectoryName(SourceFolder.TrimEnd('/'));

        internal static void Write(string level, object message)
        {
            string line = level + ": " + message;
            Log.Add(line);
            if (level == "Error" || level == "Exception" || Environment.GetEnvironmentVariable("UNITY_LOG") == "1")
                Console.Error.WriteLine(line);
        }

        /// <summary>An effect no screen shows (a sound, a vibration, a URL opened): one line on standard error.</summary>
        public static void Effect(string what)
        {
            Effects.Add(what);
            EffectsOut?.WriteLine("[" + what + "]");
        }

        public static IEnumerable<string> Errors => Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"));

        public static void Reset()
        {
            Run(() => Engine.Reset());
            SceneManager.Reset();
            Resources.registered.Clear();
            assets.Clear();
            PlayerPrefs.Reload();
            Random.Reset();
            Log.Clear(); Effects.Clear();
            Input.keysUp.Clear();
            ResetActions?.Invoke();
        }

        /// <summary>Stand-ins of other libraries clear their static state here.</summary>
        public static event Action ResetActions;

        public static float FrameStep { get => Engine.frameStep; set => Engine.frameStep = value; }

        /// <summary>Adds a scene to the build settings; build indices follow the order of registration.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.buildSettings.Add((name, build));

        /// <summary>Makes a prefab that Resources.Load finds at path; it is an asset, never awake.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            Engine.BeginDefer();
            GameObject go;
            int before = Engine.objects.Count;
            try { go = build(); }
            finally
            {
                foreach (var o in Engine.objects.Skip(before)) assets.Add(o);
                Engine.EndDefer();
            }
            Resources.registered[path] = go;
            return go;
        }

        public static void RegisterResource(string path, Object asset) => Resources.registered[path] = asset;

        internal static bool IsAsset(GameObject go) => assets.Contains(go);

        /// <summary>Runs code as the main loop would, so that Task continuations come back to it.</summary>
        public static void Run(Action action)
        {
            var t = new System.Threading.Tasks.Task(action);
            t.RunSynchronously(Engine.scheduler);
            if (t.IsFaulted) throw t.Exception.InnerException;
        }

        /// <summary>Loads the scene at build index 0, as the player does at launch.</summary>
        public static void Launch() => Run(() => SceneManager.LoadScene(0));

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Run(Engine.RunFrame);
                Input.keysUp.Clear();
            }
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Engine.frameStep - 1e-4);
            Step(Math.Max(frames, 1));
        }

        /// <summary>Steps frames until the condition holds; false if it still does not after the given time.</summary>
        public static bool WaitUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0; t <= maxSeconds; t += Engine.frameStep)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void PressKey(KeyCode key) { Input.keysUp.Add(key); Step(); }

        public static IEnumerable<GameObject> Objects => Engine.AllGameObjects();

        /// <summary>An active object of that name; the visible one first.</summary>
        public static GameObject Find(string name) =>
            Objects.Where(g => g.name == name && g.activeInHierarchy).OrderBy(g => Visible(g) ? 0 : 1).FirstOrDefault();

        /// <summary>Active, not faded out by a CanvasGroup, and not under a disabled Canvas.</summary>
        public static bool Visible(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Math.Abs(t.localScale.x) < 0.01f || Math.Abs(t.localScale.y) < 0.01f) return false;
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && cg.alpha <= 0.01f) return false;
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }

        /// <summary>Whether a tap can reach the object: visible, and every CanvasGroup above lets input through.</summary>
        public static bool Tappable(GameObject go)
        {
            if (!Visible(go)) return false;
            bool ignoreParents = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && !ignoreParents)
                {
                    if (!cg.blocksRaycasts || !cg.interactable) return false;
                    ignoreParents = cg.ignoreParentGroups;
                }
            }
            return true;
        }

        /// <summary>A finger down then up on the object; false when the tap could not reach it.</summary>
        public static bool Tap(GameObject go)
        {
            if (!Tappable(go)) return false;
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position, pointerPress = go, pointerEnter = go, clickTime = Time.time };
            Run(() =>
            {
                Deliver<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                Deliver<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            });
            Step();
            Run(() =>
            {
                Deliver<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Deliver<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                Deliver<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            });
            Step();
            return true;
        }

        public static bool Tap(string name)
        {
            var go = Find(name);
            return go != null && Tap(go);
        }

        static void Deliver<T>(GameObject go, Action<T> call)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) call(h);
                return;
            }
        }

        /// <summary>What a person would see: the texts and images of the visible objects, in hierarchy order.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in Objects.Where(g => g.transform.parent == null && Visible(g)))
                Describe(root.transform, sb, 0);
            return sb.ToString();
        }

        static void Describe(Transform t, StringBuilder sb, int depth)
        {
            if (!Visible(t.gameObject)) return;
            var parts = t.gameObject.components.Where(c => !(c is Behaviour b) || b.enabled)
                .Select(c => c.Describe()).Where(s => !string.IsNullOrEmpty(s)).ToList();
            if (parts.Count > 0) sb.Append(' ', depth * 2).Append(t.name).Append(": ").AppendLine(string.Join(" | ", parts));
            foreach (Transform child in t) Describe(child, sb, parts.Count > 0 ? depth + 1 : depth);
        }
    }
}
