// Stand-in for Firebase Cloud Storage (Firebase.Storage): a reference's path below the bucket is a
// file under the storage folder (setting FIREBASE_STORAGE_FOLDER, default stubs/Firebase/storage);
// its download URL is that file's file:// URL. Missing files and the offline setting
// (Application.internetReachability == NotReachable) fault the task, as the SDK does.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public sealed class StorageException : Exception
    {
        public StorageException(string message) : base(message) { }
    }

    public sealed class FirebaseStorage
    {
        static FirebaseStorage defaultInstance;
        static FirebaseStorage() { Host.ResetActions += () => defaultInstance = null; }
        FirebaseStorage() { }

        public static FirebaseStorage DefaultInstance => defaultInstance ?? (defaultInstance = new FirebaseStorage());

        /// <summary>A reference to the object at path ("AppData/BookData/x"), relative to the bucket's root.</summary>
        public StorageReference GetReference(string path) => new StorageReference(path);

        /// <summary>Setting FIREBASE_STORAGE_FOLDER: the folder standing in for the bucket.</summary>
        internal static string Folder
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_FOLDER");
                return string.IsNullOrEmpty(env) ? Path.Combine(Host.ProjectFolder, "stubs/Firebase/storage") : env;
            }
        }
    }

    public sealed class StorageReference
    {
        readonly string path;
        internal StorageReference(string path) { this.path = string.Join("/", (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)); }

        /// <summary>A task already completed with the file:// URL of the stored file, or faulted.</summary>
        public Task<Uri> GetDownloadUrlAsync()
        {
            var tcs = new TaskCompletionSource<Uri>();
            string root = Path.GetFullPath(FirebaseStorage.Folder);
            string file = Path.GetFullPath(Path.Combine(root, path));
            if (Application.internetReachability == NetworkReachability.NotReachable)
                tcs.SetException(new StorageException("Network error: the device is offline"));
            else if (path.Length == 0 || !file.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) || !File.Exists(file))
                tcs.SetException(new StorageException("Object does not exist at location: " + path));
            else
                tcs.SetResult(new Uri(file));
            return tcs.Task;
        }

        public override string ToString() => "/" + path;
    }
}
