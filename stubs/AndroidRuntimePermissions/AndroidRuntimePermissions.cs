// Stand-in for the AndroidRuntimePermissions plug-in (global namespace): asking the person for an
// Android permission. A device stand-in: a permission is ShouldAsk until requested; the person
// then grants it, except the camera permission when the setting UNITY_CAMERA_PERMISSION=refused.
// The answer is kept for the run (the person is asked once) and printed as an effect.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidRuntimePermissions
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    const string CameraPermission = "android.permission.CAMERA";
    static readonly Dictionary<string, Permission> answers = new Dictionary<string, Permission>();

    static AndroidRuntimePermissions() { Host.ResetActions += answers.Clear; }

    public static Permission CheckPermission(string permission) =>
        answers.TryGetValue(permission, out Permission p) ? p : Permission.ShouldAsk;

    /// <summary>Asks the person (only the first time) and returns their answer.</summary>
    public static Permission RequestPermission(string permission)
    {
        if (answers.TryGetValue(permission, out Permission kept)) return kept;
        bool refused = permission == CameraPermission &&
            string.Equals(Environment.GetEnvironmentVariable("UNITY_CAMERA_PERMISSION"), "refused", StringComparison.OrdinalIgnoreCase);
        Permission answer = refused ? Permission.Denied : Permission.Granted;
        answers[permission] = answer;
        Host.Effect("permission " + permission + " asked: " + (refused ? "denied" : "granted"));
        return answer;
    }
}
