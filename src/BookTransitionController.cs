/*
 * Plays a timed intro once the object starts: the video is prepared and set to frame 0 up front,
 * then after fixed waits the particle effect plays and is hidden, the sentence's reveal coroutine
 * runs to completion, and only after that and one more second does the prepared video start
 * playing.
 */
using System.Collections;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Audio;
using UnityEngine;
using UnityEngine.Video;

public class BookTransitionController : MonoBehaviour {

    public ParticleSystem pfx_transition;

    public CanvasGroupAlpha canvasGroupAlpha;

    public VideoPlayer videoPlayer;

    public SentenceTextAnimation words;
    public CanvasGroupAlpha canvasGroup_star;

    private void Start()
    {
        videoPlayer.Prepare();
        videoPlayer.frame = 0;
        StartCoroutine(StartTransition());
    }

    private IEnumerator StartTransition()
    {
        yield return new WaitForSeconds(3f);
        pfx_transition.Play();
        yield return new WaitForSeconds(1.8f);
        canvasGroupAlpha.TransitionCanvasGroupAlpha(1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        pfx_transition.gameObject.SetActive(false);
        // Yielding on the nested coroutine holds this sequence until every character is revealed;
        // it uses the line data and tweener that SetupTransition builds, so that must have run
        // first.
        yield return StartCoroutine(words.AnimateCharactersOn());
        canvasGroup_star.TransitionCanvasGroupAlpha(1f, 1f);
        yield return new WaitForSeconds(1f);
        videoPlayer.Play();
    }

}
