// Stand-in for DOTween's value plugins (DG.Tweening.Plugins, .Core, .Options): how a tween turns its
// start value, end value and eased share into the value it sets. Plain interpolation for
// float / Vector3 / Color, and the spiral that src/DG/Tweening/DOTweenProShortcuts.cs asks for.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum SpiralMode { Expand, Contract }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
}

namespace DG.Tweening.Plugins.Core
{
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        /// <summary>The value at eased share e (0 = start, 1 = end) of a loop lasting `duration` seconds.</summary>
        internal abstract T1 Evaluate(TPlugOptions options, T1 start, T2 end, float e, float duration);
    }
}

namespace DG.Tweening.Plugins
{
    using DG.Tweening.Plugins.Core;
    using DG.Tweening.Plugins.Options;

    internal sealed class LerpPlugin<T> : ABSTweenPlugin<T, T, NoOptions>
    {
        readonly Func<T, T, float, T> lerp;
        internal LerpPlugin(Func<T, T, float, T> lerp) { this.lerp = lerp; }
        internal override T Evaluate(NoOptions options, T start, T end, float e, float duration) => lerp(start, end, e);
    }

    internal static class LerpPlugins
    {
        // Unclamped, so that eases that overshoot (OutBack, elastic) go past the end value.
        internal static readonly LerpPlugin<float> FloatLerp = new LerpPlugin<float>((a, b, e) => a + (b - a) * e);
        internal static readonly LerpPlugin<Vector3> Vector3Lerp = new LerpPlugin<Vector3>((a, b, e) => a + (b - a) * e);
        internal static readonly LerpPlugin<Color> ColorLerp = new LerpPlugin<Color>((a, b, e) =>
            new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e));
    }

    public struct SpiralOptions
    {
        public SpiralMode mode;
        public float speed, frequency, depth;
        public bool snapping;
    }

    /// <summary>
    /// Circles about the axis (the tween's end value) from the start position: `speed` turns a
    /// second, the radius growing by `speed` / `frequency` units a second; `depth` units along the
    /// axis over the tween. Expand ends out at the rim and the depth; Contract comes back to the start.
    /// </summary>
    public sealed class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static SpiralPlugin shared;
        public static SpiralPlugin Get() => shared ?? (shared = new SpiralPlugin());

        internal override Vector3 Evaluate(SpiralOptions o, Vector3 start, Vector3 axis, float e, float duration)
        {
            Vector3 a = axis.normalized;
            if (a == Vector3.zero) a = Vector3.forward;
            // Two directions at right angles to the axis and to each other.
            Vector3 u = Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
            Vector3 v = Cross(a, u);
            float seconds = e * duration;
            float angle = seconds * o.speed * 2f * Mathf.PI;
            float radius = seconds * o.speed / Math.Max(o.frequency, 1e-3f);
            float along = o.depth * e;
            if (o.mode == SpiralMode.Contract) { radius *= 1f - e; along = o.depth * (float)Math.Sin(Math.PI * e); }
            Vector3 p = start + (u * Mathf.Cos(angle) + v * Mathf.Sin(angle)) * radius + a * along;
            return o.snapping ? new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z)) : p;
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
}
