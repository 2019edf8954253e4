// Stand-in for DOTween's easing (DG.Tweening.Ease, DG.Tweening.Core.Easing): Penner's curves,
// each family written as its "in" curve and mirrored for out and in-out.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// This holds only part of DOTween's Ease values: the Quart, Quint, Expo, Circ and Flash eases
    /// are missing.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InBack, OutBack, InOutBack,
        InElastic, OutElastic, InOutElastic,
        InBounce, OutBounce, InOutBounce
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>The eased share (0 at the start, 1 at the end; may overshoot) of `time` out of `duration`.</summary>
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration > 0f ? Math.Min(Math.Max(time / duration, 0f), 1f) : 1f;
            switch (ease)
            {
                case Ease.InSine: return InSine(t);
                case Ease.OutSine: return Out(InSine, t);
                case Ease.InOutSine: return InOut(InSine, t);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return Out(InQuad, t);
                case Ease.InOutQuad: return InOut(InQuad, t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Out(InCubic, t);
                case Ease.InOutCubic: return InOut(InCubic, t);
                case Ease.InBack: return InBack(t);
                case Ease.OutBack: return Out(InBack, t);
                case Ease.InOutBack: return InOut(InBack, t);
                case Ease.InElastic: return InElastic(t);
                case Ease.OutElastic: return Out(InElastic, t);
                case Ease.InOutElastic: return InOut(InElastic, t);
                case Ease.InBounce: return InBounce(t);
                case Ease.OutBounce: return Out(InBounce, t);
                case Ease.InOutBounce: return InOut(InBounce, t);
                default: return t;
            }
        }

        static float Out(Func<float, float> f, float t) => 1f - f(1f - t);
        static float InOut(Func<float, float> f, float t) => t < 0.5f ? f(t * 2f) / 2f : 1f - f(2f - t * 2f) / 2f;
        static float InQuad(float t) => t * t;
        static float InCubic(float t) => t * t * t;
        static float InSine(float t) => 1f - (float)Math.Cos(t * Math.PI / 2);
        static float InBack(float t) { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
        static float InElastic(float t)
        {
            if (t <= 0f || t >= 1f) return t;
            const float p = 0.3f;
            return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));
        }
        static float InBounce(float t)
        {
            float u = 1f - t, b;   // the out-bounce of 1 - t: four falling arcs
            if (u < 1 / 2.75f) b = 7.5625f * u * u;
            else if (u < 2 / 2.75f) { u -= 1.5f / 2.75f; b = 7.5625f * u * u + 0.75f; }
            else if (u < 2.5f / 2.75f) { u -= 2.25f / 2.75f; b = 7.5625f * u * u + 0.9375f; }
            else { u -= 2.625f / 2.75f; b = 7.5625f * u * u + 0.984375f; }
            return 1f - b;
        }
    }
}
