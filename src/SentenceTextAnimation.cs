/*
 * Animates a TextMeshPro sentence character by character with DOTween through a CharTweener.
 * SetupTransition must run first: it resets DOTween, waits frames, records each rendered line's
 * first and last character index, and parks every character off-screen, rotated and transparent.
 * AnimateCharactersOn brings characters back line by line, each line right to left, with a
 * per-character delay that shrinks over time. AnimateCharactersOff and FadeOutallText send
 * characters away or fade them using the same line data.
 */
using System.Collections;
using System.Collections.Generic;
using Bellarel.StorySign.Core.Manifest;
using CharTween;
using DG.Tweening;
using GameFramework.Audio;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(CanvasGroupAlpha))]
public class SentenceTextAnimation : MonoBehaviour {
    /// <summary>
    /// Indices are inclusive: every loop runs firstChar through lastChar with &lt;= or &gt;=.
    /// </summary>
    [System.Serializable]
    public class LineData {
        public int firstChar;
        public int lastChar;
    }

    /// <summary>
    /// Seconds since an On/Off animation began; Update advances it only while animatingTextOn is
    /// set, and it feeds the delay lerp.
    /// </summary>
    private float t;
    private bool animatingTextOn;
    private TextMeshProUGUI text;

    private List<LineData> textLines = new List<LineData>();
    private CharTweener charTweener;

    /// <summary>
    /// Per-character delays go from 0.1 s toward 0.03 s over roughly transitionTimeMax seconds.
    /// </summary>
    float timeBetweenCharsMax = 0.1f;
    float timeBetweenCharsMin = 0.03f;
    float waitTimeBetweenChars;
    float transitionTimeMax = 2f;

    private CanvasGroupAlpha canvasGroupAlpha;


    private void Awake()
    {
         canvasGroupAlpha = GetComponent<CanvasGroupAlpha>();
    }

    public void FadeCanvasGroup(float v, float t)
    {
        StartCoroutine(canvasGroupAlpha.TransitionCanvasGroupAlpha(v, t));
    }

    public void SetTextCanvasGroupAlpha(float v)
    {
        canvasGroupAlpha.SetAlpha(v);
    }

    public IEnumerator SetupTransition()
    {
        // Clear kills every active tween, not just this text's; capacity is raised because each
        // character gets several tweens.
        DOTween.Clear();
        DOTween.useSafeMode = true;
        DOTween.SetTweensCapacity(3000, 300);

        animatingTextOn = false;
        t = 0f;
        text = null;
        text = GetComponent<TextMeshProUGUI>();
        yield return new WaitForEndOfFrame();
        charTweener = CharTweenerUtility.GetCharTweener(text);

        GetLinesAndCharacters();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        HideAllCharacters();
    }

    private void GetLinesAndCharacters()
    {
        textLines.Clear();
        var lines = text.textInfo.lineCount;
        for (int i = 0; i < lines; i++) {
            LineData l = new LineData();
            l.firstChar = text.textInfo.lineInfo[i].firstCharacterIndex;
            l.lastChar = text.textInfo.lineInfo[i].lastCharacterIndex;
            textLines.Add(l);
        }
    }

    private void HideAllCharacters()
    {
        for (int i = 0; i < charTweener.CharacterCount; i++) {
            // The 0.01 s tweens place each character 1000 units left, 200 up, tilted 30 degrees,
            // with zero alpha, the start pose the On animation returns from.
            charTweener.DOLocalMoveX(i, -1000f, 0.01f, false);
            charTweener.DOLocalMoveY(i, 200f, 0.01f, false);
            charTweener.DOLocalRotate(i, new Vector3(0f, 0f, 30f), 0.01f, RotateMode.Fast);
            charTweener.SetAlpha(i, 0f);
        }
    }

    public IEnumerator AnimateCharactersOff()
    {
        t = 0;
        animatingTextOn = true;

        float maxTime = timeBetweenCharsMax / 4;
        float minTime = timeBetweenCharsMin / 4;

        waitTimeBetweenChars = maxTime;

        for (int i = 0; i < textLines.Count; i++) {
            for (int j = textLines[i].firstChar; j <= textLines[i].lastChar; j++) {
                charTweener.DOLocalMoveX(j, -1000f, 0.8f, false).SetEase(Ease.InSine);
                charTweener.DOLocalMoveY(j, 200f, 0.7f, false).SetEase(Ease.InSine);
                
                charTweener.DOFade(j, 0f, 0.25f);

                // Each character waits 0.01 s except a line's last, so lines follow without an
                // extra gap.
                if (j != textLines[i].lastChar)
                    yield return new WaitForSeconds(0.01f);
            }
        }

        animatingTextOn = false;

        yield return null;
    }

    public IEnumerator FadeOutallText()
    {
        for (int i = 0; i < textLines.Count; i++) {
            for (int j = textLines[i].firstChar; j <= textLines[i].lastChar; j++) {
                // A line's characters fade together over 0.1 s, then 0.2 s passes before the next
                // line; three lines take about 0.6 s.
                charTweener.DOFade(j, 0f, 0.1f);
            }
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }

    public IEnumerator AnimateCharactersOn()
    {

        t = 0;
        animatingTextOn = true;

        waitTimeBetweenChars = timeBetweenCharsMax;


        // The loop sound spans the whole reveal and is stopped after the last line.
        AudioPlaybackController.Instance.Play(Manifest.AUDIO.TextEnter_Loop.ToString());

        for (int i = 0; i < textLines.Count; i++) {
            // Counting down from lastChar builds each line from right to left.
            for (int j = textLines[i].lastChar; j >= textLines[i].firstChar; j--) {

                // Lerps from the previous delay, so the drop compounds: first char t=0 keeps 0.1;
                // after that wait t≈0.1, factor 0.05, giving 0.1-0.07*0.05=0.0965. Once t reaches
                // 2 the factor clamps to 1 and the delay is 0.03.
                waitTimeBetweenChars = Mathf.Lerp(waitTimeBetweenChars,
                                    timeBetweenCharsMin, t / transitionTimeMax);

                // Tween delay equals the coroutine's wait, so each character starts moving as the
                // loop advances to the next.
                charTweener.DOLocalMoveX(j, 0f, 0.8f, false)
                    .SetEase(Ease.OutSine)
                    .SetDelay(waitTimeBetweenChars);

                charTweener.DOLocalMoveY(j, 0f, 0.8f, false)
                    .SetEase(Ease.OutBack)
                    .SetDelay(waitTimeBetweenChars);

                charTweener.DOLocalRotate(j, Vector3.zero, 1f, RotateMode.Fast)
                    .SetEase(Ease.InOutSine)
                    .SetDelay(waitTimeBetweenChars);

                charTweener.DOColor(j, new Color(0, 0, 0, 1.5f), 1.2f)
                    .SetDelay(waitTimeBetweenChars);

                yield return new WaitForSeconds(waitTimeBetweenChars);
            }

            yield return new WaitForSeconds(0.025f);
        }

        AudioPlaybackController.Instance.StopSound(Manifest.AUDIO.TextEnter_Loop.ToString());

        animatingTextOn = false;

        // The last character's tweens have just started here; 0.8 s matches its move duration.
        yield return new WaitForSeconds(0.8f);

        yield return null;
    }

    private void Update()
    {
        if (animatingTextOn) {
            t += Time.deltaTime;
        }
    }
}
