// The host: starts the app as the Unity player does (the scene at build index 0), then runs the
// frame loop and reads typed commands standing in for the device, one per line:
//   tap NAME         a finger taps the object of that name (or the visible text NAME)
//   swipe left|right a finger swipes across the screen
//   camera TEXT      what the camera sees (the printed text in front of it; nothing when empty)
//   push TEXT        a push message arrives
//   wait SECONDS     that much time passes
//   screen           prints what a person would see: the texts and images of visible objects
//   quit             ends (as does the end of the input)
// Effects no screen shows (sounds, URLs, vibration) and errors go to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lean.Touch;
using TMPro;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Reset();
            Scenes.RegisterAll();
            Host.Launch();
            Commands.Run(Console.In, Console.Out);
            return 0;
        }
    }

    public static class Commands
    {
        /// <summary>Simulated time that passes after each command.</summary>
        public static float SettleSeconds = 0.5f;

        /// <summary>Repeats each command before its output, so that a piped run reads as a transcript.</summary>
        public static bool Echo = Console.IsInputRedirected;

        /// <summary>Reads commands to the end of the input or to "quit".</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Echo) output.WriteLine("> " + line);
                bool go;
                try { go = Execute(line, output); }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("command failed: " + ex.Message);
                    go = true;
                }
                output.Flush();
                if (!go) return;
            }
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "quit":
                case "exit":
                    return false;
                case "screen":
                    output.Write(Host.Screen());
                    return true;
                case "wait":
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                    {
                        output.WriteLine("wait SECONDS: a number of seconds, not '" + arg + "'");
                        return true;
                    }
                    Host.Wait(seconds);
                    return true;
                case "tap":
                    var target = FindTarget(arg);
                    if (target == null) output.WriteLine("nothing called '" + arg + "' is on the screen");
                    else if (!Host.Tap(target)) output.WriteLine("'" + arg + "' cannot be tapped now");
                    break;
                case "swipe":
                    if (arg != "left" && arg != "right") { output.WriteLine("swipe left|right"); return true; }
                    LeanTouch.SimulateSwipe(arg);
                    break;
                case "camera":
                    WebCamTexture.InFrontOfCamera = arg;
                    break;
                case "push":
                    Firebase.Messaging.FirebaseMessaging.Deliver(arg);
                    break;
                default:
                    output.WriteLine("commands: tap NAME, swipe left|right, camera TEXT, push TEXT, wait SECONDS, screen, quit");
                    return true;
            }
            Host.Wait(SettleSeconds);
            return true;
        }

        /// <summary>
        /// The object a tap on NAME reaches: an active object of that name, else a visible text reading
        /// NAME. Of several, one a tap can reach before one only visible, and the one drawn on top
        /// (last in hierarchy order), as a finger on the screen would hit it.
        /// </summary>
        public static GameObject FindTarget(string name)
        {
            var drawn = DrawOrder();
            var named = drawn.Where(g => g.name == name).ToList();
            if (named.Count == 0)
                named = drawn.Where(g => Host.Visible(g) && string.Equals(TextOf(g), name, StringComparison.OrdinalIgnoreCase)).ToList();
            return named.LastOrDefault(Host.Tappable) ?? named.LastOrDefault(Host.Visible) ?? named.LastOrDefault();
        }

        /// <summary>The active objects, roots then their children in sibling order.</summary>
        static List<GameObject> DrawOrder()
        {
            var list = new List<GameObject>();
            void Visit(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                list.Add(t.gameObject);
                foreach (Transform child in t) Visit(child);
            }
            foreach (var root in Host.Objects.Where(g => g.transform.parent == null)) Visit(root.transform);
            return list;
        }

        static string TextOf(GameObject g) => g.GetComponent<TMP_Text>()?.text?.Trim() ?? g.GetComponent<UnityEngine.UI.Text>()?.text?.Trim();
    }
}
