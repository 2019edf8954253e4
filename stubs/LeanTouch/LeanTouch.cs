// Stand-in for the Lean Touch plug-in (namespace Lean.Touch): LeanTouch's static finger events and
// finger list, and LeanFinger's state. src/Lean/Touch/LeanSnapshot.cs, the library file the project
// carries, is compiled with src/ and needs nothing from here (a finger keeps its own frame-by-frame
// history for SwipeDelta). There is no touch screen: the host moves a finger with the stand-in-only
// LeanTouch.SimulateSwipe, and it goes through the frames a real one would (down, moves, up,
// then tap or swipe).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lean.Touch
{
    /// <summary>One finger touching the screen, from the frame it goes down to the frame it lifts.</summary>
    public class LeanFinger
    {
        public int Index;
        /// <summary>Seconds since the finger went down.</summary>
        public float Age;
        /// <summary>Touching the screen this frame / last frame.</summary>
        public bool Set, LastSet;
        /// <summary>This frame the finger lifted after a short touch that stayed put / moved fast.</summary>
        public bool Tap, Swipe;
        public bool StartedOverGui;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        // Where the finger was, frame by frame (oldest first): its age and screen position.
        internal readonly List<(float age, Vector2 position)> history = new List<(float, Vector2)>();

        public bool Down => Set && !LastSet;
        public bool Up => !Set && LastSet;
        public bool IsOverGui => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
        /// <summary>How far the finger moved over the last LeanTouch.TapThreshold seconds.</summary>
        public Vector2 SwipeDelta => ScreenPosition - GetSnapshotScreenPosition(Age - LeanTouch.TapThreshold);

        /// <summary>Screen distance from the finger to the point.</summary>
        public float GetDistance(Vector2 point) => Vector2.Distance(ScreenPosition, point);

        /// <summary>Where the finger was when it had the given age (its start before the first snapshot).</summary>
        internal Vector2 GetSnapshotScreenPosition(float targetAge)
        {
            Vector2 p = StartScreenPosition;
            foreach (var s in history)
            {
                if (s.age > targetAge) break;
                p = s.position;
            }
            return p;
        }

        internal void RecordSnapshot() => history.Add((Age, ScreenPosition));
    }

    public class LeanTouch : MonoBehaviour
    {
        /// <summary>The fingers touching the screen, and those that lifted this frame.</summary>
        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerDown;
        /// <summary>Each frame a finger that is down moves.</summary>
        public static event Action<LeanFinger> OnFingerDrag;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;
        public static event Action<LeanFinger> OnFingerSwipe;

        /// <summary>Longest touch, in seconds, that counts as a tap; also the window a swipe is measured over.</summary>
        public static float TapThreshold = 0.2f;
        /// <summary>Pixels a finger must move within TapThreshold seconds to make a swipe.</summary>
        public static float SwipeThreshold = 50f;

        // ---------- stand-in only: the host's finger ----------

        sealed class Gesture
        {
            public List<Vector2> path;
            public LeanFinger finger;
            public int step;
            public bool lifted;
        }

        static readonly List<Gesture> gestures = new List<Gesture>();
        static bool hooked;

        static LeanTouch()
        {
            Host.ResetActions += () =>
            {
                Fingers.Clear(); gestures.Clear(); hooked = false;
                OnFingerDown = OnFingerDrag = OnFingerUp = OnFingerTap = OnFingerSwipe = null;
            };
        }

        /// <summary>Stand-in only: a finger goes down at `from`, moves evenly to `to` over the given
        /// seconds and lifts. Steps the frames itself (call it between frames, as Host.Tap).</summary>
        public static void SimulateSwipe(Vector2 from, Vector2 to, float seconds = 0.1f)
        {
            int moves = Math.Max(1, (int)Math.Ceiling(seconds / Host.FrameStep - 1e-4));
            var path = new List<Vector2>();
            for (int i = 0; i <= moves; i++) path.Add(Vector2.Lerp(from, to, (float)i / moves));
            Perform(path);
        }

        /// <summary>Stand-in only: a quick swipe across the middle half of the screen: "left" moves the
        /// finger right to left, "right" left to right, "up" and "down" likewise.</summary>
        public static void SimulateSwipe(string direction)
        {
            float w = Screen.width, h = Screen.height;
            Vector2 c = new Vector2(w / 2f, h / 2f), dx = new Vector2(w / 4f, 0f), dy = new Vector2(0f, h / 4f);
            switch (direction.Trim().ToLowerInvariant())
            {
                case "left": SimulateSwipe(c + dx, c - dx); break;
                case "right": SimulateSwipe(c - dx, c + dx); break;
                case "up": SimulateSwipe(c - dy, c + dy); break;
                case "down": SimulateSwipe(c + dy, c - dy); break;
                default: throw new ArgumentException("swipe left, right, up or down, not " + direction);
            }
        }


        static void Perform(List<Vector2> path)
        {
            var g = new Gesture { path = path };
            gestures.Add(g);
            if (!hooked) { hooked = true; Engine.OnFrame(Tick); }
            for (int i = 0; i < path.Count + 3 && gestures.Contains(g); i++) Host.Step();
        }

        static void Tick()
        {
            foreach (var g in gestures.ToList())
            {
                LeanFinger f = g.finger;
                if (f == null)
                {
                    int index = 0;
                    while (Fingers.Any(x => x.Index == index)) index++;
                    f = g.finger = new LeanFinger { Index = index, Set = true, StartScreenPosition = g.path[0], LastScreenPosition = g.path[0], ScreenPosition = g.path[0] };
                    f.StartedOverGui = f.IsOverGui;
                    f.RecordSnapshot();
                    Fingers.Add(f);
                    g.step = 1;
                    OnFingerDown?.Invoke(f);
                    continue;
                }
                if (g.lifted)
                {
                    // The frame after it lifted, the finger is gone.
                    Fingers.Remove(f);
                    gestures.Remove(g);
                    continue;
                }
                f.Age += Time.deltaTime;
                f.LastSet = f.Set;
                f.LastScreenPosition = f.ScreenPosition;
                if (g.step < g.path.Count)
                {
                    f.ScreenPosition = g.path[g.step++];
                    f.RecordSnapshot();
                    if (f.ScreenDelta != Vector2.zero) OnFingerDrag?.Invoke(f);
                    continue;
                }
                f.Set = false;
                f.RecordSnapshot();
                g.lifted = true;
                OnFingerUp?.Invoke(f);
                if (f.SwipeDelta.magnitude >= SwipeThreshold)
                {
                    f.Swipe = true;
                    OnFingerSwipe?.Invoke(f);
                }
                else if (f.Age <= TapThreshold && f.GetDistance(f.StartScreenPosition) < SwipeThreshold)
                {
                    f.Tap = true;
                    OnFingerTap?.Invoke(f);
                }
            }
        }
    }
}
