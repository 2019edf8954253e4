// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics): events are recorded
// (FirebaseAnalytics.Events, and one "analytics ..." line on standard error) only while collection
// is enabled. The enabled choice is kept across launches in a small file under
// Application.persistentDataPath (not in PlayerPrefs), enabled until the app turns it off.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        /// <summary>Stand-in only: one logged event with its parameter, if any.</summary>
        public sealed class LoggedEvent
        {
            public string Name;
            public string ParameterName;
            public object ParameterValue;
            public override string ToString() =>
                ParameterName == null ? Name : Name + " " + ParameterName + "=" + Convert.ToString(ParameterValue, CultureInfo.InvariantCulture);
        }

        /// <summary>Stand-in only: the events recorded since the last Host.Reset.</summary>
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

        static FirebaseAnalytics() { Host.ResetActions += Events.Clear; }

        static string SettingFile => Path.Combine(Application.persistentDataPath, "firebase_analytics_collection.txt");

        /// <summary>Stand-in only: whether collection is on (what the device keeps; read from its file).</summary>
        public static bool CollectionEnabled => !File.Exists(SettingFile) || File.ReadAllText(SettingFile).Trim() != "false";

        public static void SetAnalyticsCollectionEnabled(bool enabled) => File.WriteAllText(SettingFile, enabled ? "true" : "false");

        public static void LogEvent(string name) => Record(name, null, null);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Record(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, long parameterValue) => Record(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, double parameterValue) => Record(name, parameterName, parameterValue);

        static void Record(string name, string parameterName, object value)
        {
            if (!CollectionEnabled) return;
            var e = new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = value };
            Events.Add(e);
            Host.Effect("analytics " + e);
        }
    }
}
