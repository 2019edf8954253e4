// Stand-in for Firebase Realtime Database (Firebase.Database): references answer from a JSON tree
// file (setting FIREBASE_DATABASE_FILE, default stubs/Firebase/database.json), read again at each
// GetValueAsync. The database URL is only a key; nothing goes over the network. Offline
// (Application.internetReachability == NotReachable) the fetch fails as a network error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase defaultInstance;
        static FirebaseDatabase() { Host.ResetActions += () => defaultInstance = null; }

        FirebaseDatabase() { }

        public static FirebaseDatabase DefaultInstance => defaultInstance ?? (defaultInstance = new FirebaseDatabase());

        public DatabaseReference GetReference(string path) => new DatabaseReference(DatabaseReference.Split(path));

        /// <summary>Setting FIREBASE_DATABASE_FILE: the JSON tree that the server holds.</summary>
        internal static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE");
                return string.IsNullOrEmpty(env) ? Path.Combine(Host.ProjectFolder, "stubs/Firebase/database.json") : env;
            }
        }
    }

    public sealed class DatabaseReference
    {
        readonly string[] path;
        internal DatabaseReference(string[] path) { this.path = path; }

        internal string Key => path.Length == 0 ? null : path[path.Length - 1];

        internal static string[] Split(string path) => (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>A task already completed with the snapshot at this path, or faulted when offline or the file is unreadable.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            // The task is already complete when it is returned, so continuations can run at once,
            // unlike the SDK's, which completes only after the server answers.
            var tcs = new TaskCompletionSource<DataSnapshot>();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                tcs.SetException(new DatabaseException("Network error: the device is offline"));
                return tcs.Task;
            }
            JsonNode root;
            try
            {
                string file = FirebaseDatabase.FilePath;
                root = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
            }
            catch (Exception ex)
            {
                tcs.SetException(new DatabaseException("Could not read the database: " + ex.Message, ex));
                return tcs.Task;
            }
            tcs.SetResult(new DataSnapshot(Key, DataSnapshot.Walk(root, path)));
            return tcs.Task;
        }

        /// <summary>
        /// This gives only the path, where the SDK's reference prints its full URL, database
        /// address included.
        /// </summary>
        public override string ToString() => "/" + string.Join("/", path);
    }

    public sealed class DataSnapshot
    {
        static readonly JsonSerializerOptions rawOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        internal DataSnapshot(string key, JsonNode node) { Key = key; this.node = node; }

        public string Key { get; }
        public bool Exists => node != null;
        public object Value => ToValue(node);

        public DataSnapshot Child(string path)
        {
            string[] parts = DatabaseReference.Split(path);
            return new DataSnapshot(parts.Length > 0 ? parts[parts.Length - 1] : Key, Walk(node, parts));
        }

        /// <summary>The JSON text of this node, or null where nothing is stored.</summary>
        public string GetRawJsonValue() => node?.ToJsonString(rawOptions);

        internal static JsonNode Walk(JsonNode n, IEnumerable<string> parts)
        {
            foreach (string p in parts)
            {
                if (n is JsonObject o) n = o.TryGetPropertyValue(p, out var c) ? c : null;
                else if (n is JsonArray a) n = int.TryParse(p, out int i) && i >= 0 && i < a.Count ? a[i] : null;
                else return null;
            }
            return n;
        }

        static object ToValue(JsonNode n)
        {
            switch (n)
            {
                case null: return null;
                case JsonObject o: return o.Where(p => p.Value != null).ToDictionary(p => p.Key, p => ToValue(p.Value));
                case JsonArray a: return a.Select(ToValue).ToList();
            }
            var v = n.AsValue();
            switch (v.GetValueKind())
            {
                case JsonValueKind.String: return v.GetValue<string>();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    return v.TryGetValue(out long l) ? (object)l : v.GetValue<double>();
                default: return null;
            }
        }

        public override string ToString() => "DataSnapshot { key = " + Key + ", value = " + (GetRawJsonValue() ?? "null") + " }";
    }
}
