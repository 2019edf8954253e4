// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registered
// (Host.RegisterScene), looked up by name (case-insensitive) or build index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal bool isLoaded;
    }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.isLoaded;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return Engine.AllGameObjects().Where(g => g.transform.parent == null && g.scene == self).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> buildSettings = new List<(string, Action)>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear(); buildSettings.Clear(); active = default(Scene);
            sceneLoaded = null;
            Engine.DontDestroyScene = new Scene { data = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true } };
        }

        static int IndexOf(string name) =>
            buildSettings.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));

        public static Scene GetActiveScene() => active;
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene;
            return true;
        }
        public static Scene GetSceneByName(string name) =>
            new Scene { data = loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) };
        public static Scene GetSceneByBuildIndex(int index) => new Scene { data = loaded.FirstOrDefault(s => s.buildIndex == index) };

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = IndexOf(name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return null; }
            return LoadSceneAsync(index, mode);
        }
        /// <summary>
        /// This stub only queues the load, with progress fixed at 0.9, until ProcessPending runs
        /// it, whereas in Unity progress climbs and stops at 0.9 only while activation is held
        /// back.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((index, mode, op));
            return op;
        }
        /// <summary>
        /// The scene is built before this returns, whereas Unity completes the load in the next
        /// frame; an unknown name gives index -1 and indexing throws, whereas Unity logs an error.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => Load(IndexOf(name), mode);
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => Load(index, mode);

        internal static void ProcessPending()
        {
            foreach (var p in pending.ToList())
            {
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.index, p.mode);
                p.op.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToList()) Unload(s);
            var data = new SceneData { name = buildSettings[index].name, buildIndex = index, isLoaded = true };
            var scene = new Scene { data = data };
            loaded.Add(data);
            if (!active.isLoaded) active = scene;
            Scene keep = Engine.LoadingScene;
            Engine.LoadingScene = scene;
            Engine.BeginDefer();
            try { buildSettings[index].build(); }
            finally { Engine.LoadingScene = keep; Engine.EndDefer(); }
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneData data)
        {
            var scene = new Scene { data = data };
            foreach (var go in scene.GetRootGameObjects()) Engine.DestroyNow(go);
            data.isLoaded = false;
            loaded.Remove(data);
            if (active.data == data) active = new Scene { data = loaded.FirstOrDefault() };
        }

        static AsyncOperation Unloaded(SceneData data)
        {
            if (data == null) return null;
            var op = new AsyncOperation();
            Unload(data);
            op.Complete();
            return op;
        }
        /// <summary>
        /// Unloading finishes before the operation is returned in this stub.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name) =>
            Unloaded(loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)));
        public static AsyncOperation UnloadSceneAsync(int index) => Unloaded(loaded.FirstOrDefault(s => s.buildIndex == index));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unloaded(scene.data);
    }
}
