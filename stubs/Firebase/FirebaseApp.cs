// Stand-in for the Firebase Unity SDK core (Firebase.FirebaseApp, Firebase.DependencyStatus), its
// task helper (Firebase.Extensions.TaskExtension) and its editor helper
// (Firebase.Unity.Editor.FirebaseEditorExtensions). The dependency check always finds what it
// needs; the database URL set here is only remembered: nothing connects to it.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public sealed class FirebaseApp
    {
        static FirebaseApp defaultInstance;
        static FirebaseApp() { Host.ResetActions += () => defaultInstance = null; }

        internal string databaseUrl;

        public static FirebaseApp DefaultInstance => defaultInstance ?? (defaultInstance = new FirebaseApp());

        /// <summary>A task already completed with Available (the device has what Firebase needs).</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.databaseUrl = url;
        public static string GetEditorDatabaseUrl(this FirebaseApp app) => app.databaseUrl;
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the engine's main loop, as the SDK runs it on Unity's main thread.</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            task.ContinueWith(continuation, Engine.scheduler);
    }
}
