using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;

/// <summary>Starts the app as a person would, through the example's builders, and drives it by the host's commands.</summary>
static class App
{
    static readonly string[] Settings = { "UNITY_OFFLINE", "UNITY_CAMERA_PERMISSION", "UNITY_CAMERA_ROTATION", "FIREBASE_DATABASE_FILE", "FIREBASE_STORAGE_FOLDER" };

    /// <summary>A new, empty data folder (no underscores: the bundle code splits names on them).</summary>
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "booktest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Launches the app on the data folder (a new one when null) with the given settings ("NAME=value").</summary>
    public static string Launch(string dataFolder = null, params string[] settings)
    {
        dataFolder = dataFolder ?? NewDataFolder();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", dataFolder);
        foreach (var s in Settings) Environment.SetEnvironmentVariable(s, null);
        foreach (var s in settings)
        {
            int eq = s.IndexOf('=');
            Environment.SetEnvironmentVariable(s.Substring(0, eq), s.Substring(eq + 1));
        }
        Commands.Echo = false;
        Host.Reset();
        Scenes.RegisterAll();
        Host.Launch();
        return dataFolder;
    }

    /// <summary>Runs typed commands; returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var c in commands) Commands.Execute(c, output);
        return output.ToString();
    }

    public static string Screen => Host.Screen();

    /// <summary>Steps until the screen shows the text; fails the test when it does not within the time.</summary>
    public static void WaitForScreen(string text, float seconds = 30f)
    {
        if (!Host.WaitUntil(() => Screen.Contains(text), seconds))
            throw new Exception("the screen never showed '" + text + "':\n" + Screen + string.Join("\n", Host.Errors));
    }

    /// <summary>Waits until a tap can reach NAME (panels fade in before they take input), then taps it.</summary>
    public static void Tap(string name, float seconds = 10f)
    {
        if (!Host.WaitUntil(() => Host.Tappable(Commands.FindTarget(name)), seconds))
            throw new Exception("'" + name + "' never became tappable:\n" + Screen);
        Do("tap " + name);
    }

    public static bool Shown(string name) => Host.Objects.Any(g => g.name == name && Host.Visible(g));

    /// <summary>First launch on a new data folder, through the language choice and the opt-in, to Home.</summary>
    public static string LaunchToHome(params string[] settings)
    {
        string data = Launch(null, settings);
        WaitForScreen("Choose your sign language");
        Tap("Button_ConfirmLanguage");
        Tap("Button_Agree");
        if (!Host.WaitUntil(() => Shown("Button_Book"), 60)) throw new Exception("Home never showed:\n" + Screen + string.Join("\n", Host.Errors));
        return data;
    }
}
