// Stand-in for the LeanTween tweening library (global namespace): LeanTween, LTDescr, LeanTweenType.
// Tweens really advance on the engine's frame loop: delay, ease, loops (clamp / ping-pong),
// onUpdate / onComplete, cancel by GameObject; a tween whose GameObject is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear,
    easeInQuad, easeOutQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine,
    easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic,
    easeInBounce, easeOutBounce, easeInOutBounce,
    once, clamp, pingPong
}

/// <summary>One tween: what it drives, its timing and its callbacks. The set* methods chain.</summary>
public class LTDescr
{
    internal GameObject owner;          // what LeanTween.cancel(GameObject) matches; null for a free value tween
    internal bool hasOwner;
    internal Func<Vector3> getter;      // read when the tween starts (after the delay); null: `from` is given
    internal Action<Vector3> setter;
    internal Func<Vector3, Vector3> endFrom;
    internal Vector3 from, to;
    internal float time, delay, passed, delayPassed;
    internal bool started, done;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal LeanTweenType loopType = LeanTweenType.once;
    internal int legs = 1;              // plays left, each direction of a ping-pong counting one; < 0 without end
    internal int leg;                   // index of the current play
    internal Action<float> onUpdateFloat;
    internal Action<float, object> onUpdateFloatParam;
    internal object onUpdateParam;
    internal Action onComplete;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setEaseOutBounce() => setEase(LeanTweenType.easeOutBounce);

    /// <summary>Plays again from the start without end (until setLoopCount limits it).</summary>
    public LTDescr setLoopClamp() { loopType = LeanTweenType.clamp; legs = -1; return this; }
    /// <summary>There and back; `loops` round trips, without end when 0 or less.</summary>
    public LTDescr setLoopPingPong() => setLoopPingPong(-1);
    public LTDescr setLoopPingPong(int loops) { loopType = LeanTweenType.pingPong; legs = loops > 0 ? loops * 2 : -1; return this; }
    /// <summary>How many plays in all (each direction of a ping-pong counts one); without end when 0 or less.</summary>
    public LTDescr setLoopCount(int loopCount)
    {
        if (loopType == LeanTweenType.once) loopType = LeanTweenType.clamp;
        legs = loopCount > 0 ? loopCount : -1;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<float, object> onUpdate) { onUpdateFloatParam = onUpdate; return this; }
    public LTDescr setOnUpdateParam(object param) { onUpdateParam = param; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Advances by dt seconds; false once the tween is over.</summary>
    internal bool Advance(float dt)
    {
        if (done) return false;
        if (hasOwner && !owner) return false;
        if (!started)
        {
            delayPassed += dt;
            if (delayPassed < delay - 1e-4f) return true;
            dt = Math.Max(0f, delayPassed - delay);
            started = true;
            if (getter != null) from = getter();
            if (endFrom != null) to = endFrom(from);
        }
        passed += dt;
        bool legEnds = passed >= time - 1e-4f;
        while (legEnds && (legs < 0 || leg + 1 < legs) && time > 0)
        {
            // The next play starts with what was left of this frame.
            passed = Math.Max(0f, passed - time);
            leg++;
            legEnds = passed >= time - 1e-4f;
        }
        bool finished = legEnds && legs >= 0 && leg + 1 >= legs || time <= 0 && legs >= 0;
        float ratio = finished || time <= 0 ? 1f : Mathf.Clamp01(passed / time);
        if (loopType == LeanTweenType.pingPong && leg % 2 == 1) ratio = 1f - ratio;
        float e = LeanTween.Ease(ease, ratio);
        Vector3 v = from + (to - from) * e;
        setter?.Invoke(v);
        onUpdateFloat?.Invoke(v.x);
        onUpdateFloatParam?.Invoke(v.x, onUpdateParam);
        if (!finished) return true;
        done = true;
        onComplete?.Invoke();
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween() { Host.ResetActions += () => tweens.Clear(); }

    static LTDescr Add(GameObject owner, float time, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> endFrom)
    {
        Engine.OnFrame(Update);
        var d = new LTDescr { owner = owner, hasOwner = !ReferenceEquals(owner, null), time = time, getter = getter, setter = setter, endFrom = endFrom };
        tweens.Add(d);
        return d;
    }

    static void Update()
    {
        foreach (var d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            bool keep;
            try { keep = d.Advance(Time.deltaTime); }
            catch (Exception ex) { Debug.LogException(ex); keep = !d.done; }
            if (!keep) tweens.Remove(d);
        }
    }

    // ---------- what src tweens ----------
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => scale(gameObject.transform, to, time);
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale((Transform)rectTrans, to, time);
    static LTDescr scale(Transform t, Vector3 to, float time) =>
        Add(t.gameObject, time, () => t.localScale, v => t.localScale = v, f => to);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.position, v => t.position = v, f => to);
    }
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) =>
        Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, f => to);
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localPosition, v => t.localPosition = v, f => to);
    }
    public static LTDescr moveX(RectTransform rectTrans, float to, float time) =>
        Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D,
            v => rectTrans.anchoredPosition3D = v, f => new Vector3(to, f.y, f.z));

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, f => new Vector3(f.x, f.y, to));
    }
    /// <summary>Turns by `add` degrees about the axis, from the rotation it has when it starts.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time) =>
        rotateBy(gameObject.transform, axis, add, time);
    public static LTDescr rotateAroundLocal(RectTransform rectTrans, Vector3 axis, float add, float time) =>
        rotateBy(rectTrans, axis, add, time);
    static LTDescr rotateBy(Transform t, Vector3 axis, float add, float time) =>
        Add(t.gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, f => f + axis.normalized * add);

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup.gameObject, time, () => new Vector3(canvasGroup.alpha, 0, 0),
            v => { if (canvasGroup) canvasGroup.alpha = v.x; }, f => new Vector3(to, 0, 0));

    /// <summary>A number from `from` to `to`, handed to the onUpdate callback each frame.</summary>
    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Add(gameObject, time, null, null, null);
        d.from = new Vector3(from, 0, 0);
        d.to = new Vector3(to, 0, 0);
        return d;
    }

    /// <summary>Stops every tween of that GameObject where it is, without its onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null)) return;
        tweens.RemoveAll(d => ReferenceEquals(d.owner, gameObject));
    }

    // ---------- eases: the same curves as the DOTween stand-in's, by the ease's name ----------
    internal static float Ease(LeanTweenType type, float t) =>
        type.ToString().StartsWith("ease") && Enum.TryParse(type.ToString().Substring(4), out DG.Tweening.Ease ease)
            ? DG.Tweening.Core.Easing.EaseManager.Evaluate(ease, t, 1f) : t;
}
