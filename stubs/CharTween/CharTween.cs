// Stand-in for CharTween (per-character DOTween tweens on a TextMesh Pro text): each character's
// offset from its place, rotation and colour are kept per character index and tweened through
// DOTween.To, so they advance on the frame loop like any tween. Nothing is drawn; TMP_Text.Describe
// leaves out the characters faded to nothing.
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;

namespace CharTween
{
    public static class CharTweenerUtility
    {
        /// <summary>The tweener of this text: the same one each time, so characters keep their state.</summary>
        public static CharTweener GetCharTweener(this TMP_Text text)
        {
            if (text.charTweener == null || !ReferenceEquals(text.charTweener.Text, text)) text.charTweener = new CharTweener(text);
            return text.charTweener;
        }
    }

    public sealed class CharTweener
    {
        sealed class CharState
        {
            public Vector3 position, eulerAngles;
            public Color? color;   // null: the text's colour
        }

        readonly Dictionary<int, CharState> states = new Dictionary<int, CharState>();

        public TMP_Text Text { get; }
        public int CharacterCount => Text.textInfo.characterCount;

        internal CharTweener(TMP_Text text) { Text = text; }

        // Indices past the text are kept too (a caller may run one past the last character); they show nothing.
        CharState State(int i)
        {
            if (!states.TryGetValue(i, out var s)) states[i] = s = new CharState();
            return s;
        }

        /// <summary>Offset of character i from where the text lays it out.</summary>
        public Vector3 GetLocalPosition(int i) => states.TryGetValue(i, out var s) ? s.position : Vector3.zero;
        public Vector3 GetLocalEulerAngles(int i) => states.TryGetValue(i, out var s) ? s.eulerAngles : Vector3.zero;
        public Color GetColor(int i) => states.TryGetValue(i, out var s) && s.color.HasValue ? s.color.Value : Text.color;
        public float GetAlpha(int i) => GetColor(i).a;

        public void SetAlpha(int i, float alpha) { var c = GetColor(i); c.a = alpha; State(i).color = c; }

        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        public Tweener DOLocalMoveX(int i, float endValue, float duration, bool snapping = false)
        {
            var s = State(i);
            return DOTween.To(new DOGetter<float>(() => s.position.x), new DOSetter<float>(v => s.position.x = Snap(v, snapping)), endValue, duration);
        }

        public Tweener DOLocalMoveY(int i, float endValue, float duration, bool snapping = false)
        {
            var s = State(i);
            return DOTween.To(new DOGetter<float>(() => s.position.y), new DOSetter<float>(v => s.position.y = Snap(v, snapping)), endValue, duration);
        }

        /// <summary>Fast turns each axis the short way round (at most 180 degrees); the other modes turn by the difference as given.</summary>
        public Tweener DOLocalRotate(int i, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var s = State(i);
            Vector3 start = s.eulerAngles;
            if (mode == RotateMode.Fast)
                endValue = new Vector3(start.x + ShortWay(start.x, endValue.x), start.y + ShortWay(start.y, endValue.y), start.z + ShortWay(start.z, endValue.z));
            return DOTween.To(new DOGetter<Vector3>(() => s.eulerAngles), new DOSetter<Vector3>(v => s.eulerAngles = v), endValue, duration);
        }

        static float ShortWay(float from, float to)
        {
            float d = Mathf.Repeat(to - from, 360f);
            return d > 180f ? d - 360f : d;
        }

        public Tweener DOFade(int i, float endValue, float duration)
        {
            var s = State(i);
            return DOTween.To(new DOGetter<float>(() => GetColor(i).a), new DOSetter<float>(v => { var c = GetColor(i); c.a = v; s.color = c; }), endValue, duration);
        }

        public Tweener DOColor(int i, Color endValue, float duration)
        {
            var s = State(i);
            return DOTween.To(new DOGetter<Color>(() => GetColor(i)), new DOSetter<Color>(v => s.color = v), endValue, duration);
        }
    }
}
