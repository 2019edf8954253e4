/*
 * Sets the alpha of the CanvasGroup on the same object, either directly or tweened over t seconds
 * through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public sealed class CanvasGroupAlpha : MonoBehaviour
{
    CanvasGroup cg;


    void Awake()
    {
        cg = GetComponent<CanvasGroup>();
    }

    public IEnumerator TransitionCanvasGroupAlpha(float v, float t)
    {
		// The tween starts from the current alpha; the coroutine then waits the same t seconds and
		// sets v itself, so the final alpha is exactly v even if the tween's last update falls
		// short.
		LeanTween.value(cg.alpha, v, t).setOnUpdate(SetAlpha);
        yield return new WaitForSeconds(t);
        SetAlpha(v);
        yield return null;
    }

    public void SetAlpha(float v)
    {
        // SetAlpha can be called before Awake has run, so the CanvasGroup is fetched on demand.
        if(cg == null){
            cg = GetComponent<CanvasGroup>();
        }
        cg.alpha = v;
    }
}
