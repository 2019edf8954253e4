// Stand-in for UnityEngine.Video: VideoClip (a named clip with a size, frame count and rate) and
// VideoPlayer, which plays a clip's frames against the simulated clock. Nothing is decoded: the
// "picture" is the clip's name and the current frame, written where the player renders to (the
// name of its targetTexture, which a RawImage shows, or the player's own Describe()).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public uint width { get; }
        public uint height { get; }
        public ulong frameCount { get; }
        public double frameRate { get; }
        public double length => frameRate > 0 ? frameCount / frameRate : 0;

        /// <summary>Stand-in only: a clip as the editor or an asset bundle would hold it.</summary>
        public VideoClip(string name, uint width, uint height, ulong frameCount, double frameRate)
        {
            this.name = name; this.width = width; this.height = height;
            this.frameCount = frameCount; this.frameRate = frameRate;
        }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        static readonly List<VideoPlayer> running = new List<VideoPlayer>();

        static VideoPlayer() { Host.ResetActions += () => running.Clear(); }

        VideoClip clipValue;
        bool prepared, playing, paused, atEnd;
        int prepareDue = -1;          // frame on which a pending Prepare completes
        int heldFrame = -1;           // frame in which the position was last set: no advance then
        long pendingSeek = -1;        // a frame set before the clip was prepared
        double position = -1;         // in frames

        public RenderTexture targetTexture;
        public bool isLooping;
        /// <summary>When false, at most one frame is shown per engine frame (the video falls behind).</summary>
        public bool skipOnDrop = true;

        public VideoClip clip
        {
            get => clipValue;
            set
            {
                if (ReferenceEquals(clipValue, value)) return;
                Stop();
                clipValue = value;
            }
        }

        public bool isPrepared => prepared;
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public ulong frameCount => HasClip ? clipValue.frameCount : 0;

        public long frame
        {
            get => prepared ? (long)Math.Floor(position + 1e-6) : pendingSeek;
            set
            {
                if (!prepared) { pendingSeek = Math.Max(0, value); return; }
                Seek(value);
            }
        }

        bool HasClip => clipValue != null;

        public void Prepare()
        {
            if (!HasClip || prepared || prepareDue >= 0) return;
            prepareDue = Time.frameCount + 1;
            Track();
        }

        public void Play()
        {
            if (!HasClip) return;
            if (atEnd) { atEnd = false; if (prepared) Seek(0); }
            playing = true; paused = false;
            heldFrame = Time.frameCount;
            Prepare();
            Track();
            Show();
        }

        public void Pause()
        {
            if (!HasClip) return;
            playing = false; paused = true;
            Prepare();
            Show();
        }

        public void Stop()
        {
            playing = paused = prepared = atEnd = false;
            prepareDue = -1; pendingSeek = -1; position = -1;
            running.Remove(this);
        }

        void Seek(long f)
        {
            long last = Math.Max(0, (long)frameCount - 1);
            position = Math.Min(Math.Max(0, f), last);
            atEnd = false;
            heldFrame = Time.frameCount;
            Show();
        }

        void Track()
        {
            if (!running.Contains(this)) running.Add(this);
            Engine.OnFrame(TickAll);
        }

        static void TickAll()
        {
            foreach (var p in running.ToList())
            {
                if (!p) running.Remove(p);
                else if (!p.HasClip) p.Stop();
                else p.Tick();
            }
        }

        void Tick()
        {
            if (!prepared && prepareDue >= 0 && Time.frameCount >= prepareDue)
            {
                prepared = true; prepareDue = -1;
                position = pendingSeek >= 0 ? Math.Min(pendingSeek, Math.Max(0, (long)frameCount - 1)) : 0;
                pendingSeek = -1;
                heldFrame = Time.frameCount;
                if (playing || paused) Show();
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!prepared || !playing || !isActiveAndEnabled || Time.frameCount <= heldFrame) return;
            double step = clipValue.frameRate * Time.deltaTime;
            if (!skipOnDrop) step = Math.Min(step, 1);
            position += step;
            if (position + 1e-6 >= frameCount)
            {
                if (isLooping) position = Math.Max(0, position - frameCount);
                else { position = Math.Max(0, (long)frameCount - 1); playing = false; atEnd = true; }
                Show();
                loopPointReached?.Invoke(this);
                return;
            }
            Show();
        }

        string Picture => clipValue.name + " frame " + frame;

        /// <summary>Renders the current frame: into the target texture, which whatever shows that texture displays.</summary>
        void Show()
        {
            if (prepared && targetTexture != null && HasClip) targetTexture.name = Picture;
        }

        protected internal override string Describe() =>
            targetTexture == null && HasClip && prepared && (playing || paused) ? "[" + Picture + "]" : null;
    }
}
