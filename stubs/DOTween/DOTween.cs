// Stand-in for DOTween's core (DG.Tweening, DG.Tweening.Core): DOTween, Tween, Tweener,
// TweenerCore, Sequence and the settings / control extensions. Tweens really advance on the
// engine's frame loop: delay, ease, loops (restart / yoyo), OnUpdate / OnComplete / OnKill,
// Kill(complete), Pause / Play; a Sequence runs its children on its own timeline.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    /// <summary>
    /// Incremental is missing here, though DOTween's LoopType also has it.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Only Fast is defined here, though DOTween's RotateMode also has FastBeyond360, WorldAxisAdd
    /// and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;                 // < 0: without end
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onUpdate, onComplete, onKill;
        internal bool active = true, playing = true, started, completed;
        internal Sequence parent;
        internal float begin;                   // where it starts on its parent's timeline
        internal float delayElapsed, position;  // position: time into its loops, the delay left out

        internal float Length => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads the start values (first time it plays).</summary>
        internal abstract void Startup();
        /// <summary>Shows the state at the eased share e of one loop.</summary>
        internal abstract void Apply(float e);
        /// <summary>Brings the duration up to date (a Sequence whose children changed).</summary>
        internal virtual void Refresh() { }

        /// <summary>Moves to `t` seconds into its loops; fires OnUpdate, and OnComplete on reaching the end.</summary>
        internal void Goto(float t)
        {
            if (!started) { started = true; Startup(); if (!active) return; }
            Refresh();
            bool end = loops >= 0 && t >= Length - 1e-4f;
            if (end) t = Length;
            position = t;
            int loop;
            float inLoop;
            if (end) { loop = Math.Max(loops - 1, 0); inLoop = duration; }
            else if (duration <= 0f) { loop = 0; inLoop = 0f; }
            else { loop = (int)(t / duration); inLoop = t - loop * duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) inLoop = duration - inLoop;
            Apply(EaseManager.Evaluate(ease, inLoop, duration));
            if (!active) return;
            onUpdate?.Invoke();
            if (!end) { completed = false; return; }
            if (completed) return;
            completed = true;
            onComplete?.Invoke();
            if (parent == null) DoKill(false);
        }

        /// <summary>Advances a tween that is not inside a Sequence by dt seconds.</summary>
        internal void Advance(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - 1e-4f) return;
                dt = Math.Max(0f, delayElapsed - delay);
                delayElapsed = delay;
            }
            Goto(position + dt);
        }

        internal void DoComplete()
        {
            if (!active || completed) return;
            if (loops < 0)
            {
                // Ends the loop it is in.
                int loop = duration > 0f ? (int)(position / duration) : 0;
                loops = loop + 1;
            }
            Goto(Length);
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) DoComplete();
            if (!active) return;
            active = false;
            DOTween.Detach(this);
            if (this is Sequence s) foreach (var c in s.children) c.active = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TPlugOptions plugOptions;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue;
        internal T2 endValue;
        internal ABSTweenPlugin<T1, T2, TPlugOptions> plugin;

        internal override void Startup() => Guard(() => startValue = getter());
        internal override void Apply(float e) => Guard(() => setter(plugin.Evaluate(plugOptions, startValue, endValue, e, duration)));

        // Safe mode: a getter or setter that fails (its target gone) ends the tween quietly.
        void Guard(Action a)
        {
            if (target is UnityEngine.Object o && !o && DOTween.useSafeMode) { DoKill(false); return; }
            try { a(); }
            catch (Exception) when (DOTween.useSafeMode) { DoKill(false); }
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        internal float lastBegin;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween t, float at)
        {
            if (t == null || !t.active || t.parent != null || t == this) return;
            DOTween.Detach(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            t.begin = lastBegin = at;
            children.Add(t);
            duration = Math.Max(duration, ChildEnd(t));
        }

        static float ChildEnd(Tween t) => t.begin + t.delay + t.Length;

        internal override void Startup() { }
        internal override void Refresh()
        {
            foreach (var c in children) duration = Math.Max(duration, ChildEnd(c));
        }

        internal override void Apply(float e)
        {
            float p = e * duration;
            foreach (var c in children.ToArray())
            {
                if (!c.active || !active) continue;
                float local = p - c.begin - c.delay;
                if (local < 0f && !c.started) continue;
                float to = Math.Min(Math.Max(local, 0f), c.Length);
                if (c.started && Math.Abs(to - c.position) < 1e-6f && (c.completed || to < c.Length)) continue;
                c.Goto(to);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        public static bool useSafeMode = true;
        internal static int tweenersCapacity = 200, sequencesCapacity = 50;

        static DOTween() { Host.ResetActions += () => { tweens.Clear(); useSafeMode = true; tweenersCapacity = 200; sequencesCapacity = 50; }; }

        internal static T Add<T>(T t) where T : Tween
        {
            Engine.OnFrame(Update);
            tweens.Add(t);
            return t;
        }
        internal static void Detach(Tween t) => tweens.Remove(t);

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                try { t.Advance(Time.deltaTime); }
                catch (Exception ex) { Debug.LogException(ex); t.DoKill(false); }
            }
        }

        /// <summary>
        /// These float, Vector3 and Color overloads return a plain Tweener here, where DOTween's
        /// return a TweenerCore with FloatOptions, VectorOptions or ColorOptions.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            To(LerpPlugins.FloatLerp, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            To(LerpPlugins.Vector3Lerp, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            To(LerpPlugins.ColorLerp, getter, setter, endValue, duration);
        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin,
            DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct =>
            Add(new TweenerCore<T1, T2, TPlugOptions>
            {
                plugin = plugin, getter = getter, setter = setter, endValue = endValue,
                duration = Math.Max(duration, 0f), ease = Ease.OutQuad
            });

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Kills every tween at once, without calling their callbacks.</summary>
        public static void Clear(bool destroy = false)
        {
            foreach (var t in tweens.ToArray())
            {
                t.active = false;
                if (t is Sequence s) foreach (var c in s.children) c.active = false;
            }
            tweens.Clear();
            tweenersCapacity = 200; sequencesCapacity = 50;
        }

        /// <summary>Room set aside for tweens; more than that still run.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            DOTween.tweenersCapacity = tweenersCapacity;
            DOTween.sequencesCapacity = sequencesCapacity;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t) { s.Refresh(); s.Add(t, s.duration); return s; }
        /// <summary>Adds the tween at the start of the last one appended or joined.</summary>
        public static Sequence Join(this Sequence s, Tween t) { s.Add(t, s.lastBegin); return s; }
        /// <summary>Adds the tween at the given time of the sequence.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(t, Math.Max(atPosition, 0f)); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Ends the tween; with complete, it first jumps to its end (firing OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
    }
}
