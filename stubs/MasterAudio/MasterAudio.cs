// Stand-in for Dark Tonic's Master Audio plug-in (namespace DarkTonic.MasterAudio): the static API
// the app calls to play, stop and fade sound groups and to set master, group and bus volumes.
// Plain: voices start, end, fade and stop on the simulated frame loop; no sound is made. Nothing is
// printed unless the setting MASTERAUDIO_PRINT=1 or MasterAudio.ShowPlayed asks for a line per play.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        /// <summary>Stand-in only: one play of a group, as recorded in <see cref="Played"/>.</summary>
        public struct PlayedSound
        {
            public string Group;
            public float Volume;   // master x bus x group x the play's own volume, when it started
            public bool Silent;    // nothing would be heard (e.g. the master volume is 0)
            public float Time;
            public override string ToString() => Silent ? Group + " (silent)" : Group;
        }

        /// <summary>Stand-in only: every play since the last Host.Reset, in order.</summary>
        public static readonly List<PlayedSound> Played = new List<PlayedSound>();
        /// <summary>Stand-in only: print "sound GROUP" for each play (also the setting MASTERAUDIO_PRINT=1).</summary>
        public static bool ShowPlayed;
        /// <summary>Stand-in only: how long a voice plays when its group gives no length (there are no clips).</summary>
        public static float DefaultSoundLength = 1f;

        sealed class Group
        {
            public string name, bus;
            public float volume = 1f, length = -1f;
            public bool loop;
            public Fade fade;
        }

        sealed class Voice
        {
            public Group group;
            public float volume = 1f, ends;
            public Fade fade;
        }

        sealed class Fade
        {
            public float from, to, start, duration;
            public bool Done => Time.time >= start + duration - 1e-4f;
            public float Value => Done ? to : Mathf.Lerp(from, to, (Time.time - start) / duration);
        }

        static readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();
        static readonly Dictionary<string, float> buses = new Dictionary<string, float>();
        static readonly List<Voice> voices = new List<Voice>();
        static float masterVolume = 1f;
        static bool hooked;

        static MasterAudio()
        {
            Host.ResetActions += () =>
            {
                groups.Clear(); buses.Clear(); voices.Clear(); Played.Clear();
                masterVolume = 1f; ShowPlayed = false; DefaultSoundLength = 1f; hooked = false;
            };
        }

        public static float MasterVolumeLevel
        {
            get => masterVolume;
            set => masterVolume = Mathf.Clamp01(value);
        }

        public static void PlaySound(string sType, float volumePercentage = 1f)
        {
            if (string.IsNullOrEmpty(sType))
            {
                Debug.LogWarning("MasterAudio: no Sound Group name given, nothing played");
                return;
            }
            Hook();
            Group g = GetGroup(sType);
            var v = new Voice { group = g, volume = volumePercentage, ends = g.loop ? float.PositiveInfinity : Time.time + (g.length >= 0f ? g.length : DefaultSoundLength) };
            voices.Add(v);
            float heard = masterVolume * BusVolume(g.bus) * g.volume * volumePercentage;
            var play = new PlayedSound { Group = sType, Volume = heard, Silent = heard <= 0f, Time = Time.time };
            Played.Add(play);
            if (ShowPlayed || Environment.GetEnvironmentVariable("MASTERAUDIO_PRINT") == "1") Host.Effect("sound " + play);
        }

        public static void StopAllOfSound(string sType) => voices.RemoveAll(v => v.group.name == sType);

        /// <summary>The group's playing voices fade to silence over the time, then stop; the group volume is kept.</summary>
        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
            if (fadeTime <= 0f) { StopAllOfSound(sType); return; }
            Hook();
            foreach (var v in voices.Where(v => v.group.name == sType))
                v.fade = new Fade { from = v.fade?.Value ?? v.volume, to = 0f, start = Time.time, duration = fadeTime };
        }

        /// <summary>The group volume moves from where it is to the new one over the time.</summary>
        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            Group g = GetGroup(sType);
            newVolume = Mathf.Clamp01(newVolume);
            if (fadeTime <= 0f) { g.fade = null; g.volume = newVolume; return; }
            Hook();
            g.fade = new Fade { from = g.volume, to = newVolume, start = Time.time, duration = fadeTime };
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            Group g = GetGroup(sType);
            g.fade = null;
            g.volume = Mathf.Clamp01(volumeLevel);
        }

        public static void SetBusVolumeByName(string busName, float newVolume) => buses[busName] = Mathf.Clamp01(newVolume);

        public static void StopBus(string busName) => voices.RemoveAll(v => v.group.bus == busName);

        public static void StopEverything() => voices.Clear();

        // ---------- stand-in only: what the scene's Master Audio object would define, and what tests read ----------

        public static float GroupVolume(string group) => groups.TryGetValue(group, out var g) ? g.volume : 1f;
        public static float BusVolume(string bus) => bus != null && buses.TryGetValue(bus, out float v) ? v : 1f;

        static Group GetGroup(string name)
        {
            if (!groups.TryGetValue(name, out var g)) groups[name] = g = new Group { name = name };
            return g;
        }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.OnFrame(Tick);
        }

        static void Tick()
        {
            foreach (var g in groups.Values.Where(g => g.fade != null))
            {
                g.volume = g.fade.Value;
                if (g.fade.Done) g.fade = null;
            }
            foreach (var v in voices.ToList())
            {
                if (v.fade != null) v.volume = v.fade.Value;
                if (v.fade != null && v.fade.Done && v.fade.to <= 0f || Time.time >= v.ends - 1e-4f) voices.Remove(v);
                else if (v.fade != null && v.fade.Done) v.fade = null;
            }
        }
    }
}
