/*
 * Defines a state lifecycle in which each state is a GameObject switched on and off, with state
 * changes broadcast through one static event that any state can raise. TransitionIn plays a short
 * radial reveal by drawing a shader quad into a render texture every frame, then calls an optional
 * completion callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Bellarel.StorySign.Core.Manifest;

interface IState
{
    void Init();
    void StartState();
    void StopState();
    void PauseState();
    GameObject GetGameObject();
    void TransitionIn();
    void ChangeState(Manifest.AppState newState);
}

class BasicState : MonoBehaviour, IState
{
    public delegate void OnSetState(Manifest.AppState state);

    /// <summary>
    /// Static, so every BasicState shares one set of listeners; ChangeState does nothing when none
    /// are subscribed.
    /// </summary>
    public static event OnSetState SetState;

	public Material mat;

	public RenderTexture rt;

	Coroutine fade;

    public virtual void Init()
    {
        gameObject.SetActive(false);
    }

    public virtual void StartState()
    {
        gameObject.SetActive(true);
    }

    public virtual void StopState()
    {
        gameObject.SetActive(false);
    }

    public virtual void PauseState()
    {
        gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void TransitionIn()
    {
		// A fade already running is cancelled first, so two coroutines never draw into rt at once.
		if (fade != null) StopCoroutine(fade);
		fade = StartCoroutine(Fade(0.5f));
    }

    public Action OnTransitionComplete
    {
        get;
        set;
    }

    public void ChangeState(Manifest.AppState newState)
    {
        if (SetState != null)
        {
            SetState(newState);
        }
    }

	IEnumerator Fade(float time, Action OnComplete = null)
	{
		
		// Without a material there is nothing to draw, so the state is hidden through Init instead
		// of fading.
		if(mat == null){
			Init();
			yield break;
		}
		
		float elapsedTime = 0.0f;
		mat.SetFloat("_Radius", 0.0f);
		
		while (elapsedTime < time)
		{
			// Radius grows linearly from 0 to 2 over the duration; with time 0.5, at 0.25 seconds
			// it is 1.0.
			mat.SetFloat("_Radius", Mathf.Lerp(0.0f, 2.0f, (elapsedTime / time)));
			
			GetComponent<UnityEngine.UI.Mask>().enabled = true;
			GetComponent<UnityEngine.UI.RawImage>().enabled = true;
			
			// GL.LoadOrtho maps 0..1 to the whole target, so the four vertices cover all of rt;
			// active is reset to null afterwards so later rendering is not redirected.
			RenderTexture.active = rt;
			GL.PushMatrix();
			GL.LoadOrtho();
			
			mat.SetPass(0);
			GL.Begin (GL.QUADS);
			GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));
			
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(0, 1, 0);
			GL.Vertex3(1, 1, 0);
			GL.Vertex3(1, 0, 0);
			
			GL.End();
			
			GL.PopMatrix();
			RenderTexture.active = null;
			
			elapsedTime += Time.deltaTime;
			
			yield return null;
		}
		
		// Mask and RawImage are switched back off only when a completion callback has been
		// assigned.
		if (OnTransitionComplete != null)
		{
			OnTransitionComplete();
			
			GetComponent<UnityEngine.UI.Mask>().enabled = false;
			GetComponent<UnityEngine.UI.RawImage>().enabled = false;
		}
	}

}
