/*
 * Drives the transition shown around a scene load. ShowTransition additively loads a scene named
 * LT_ plus the lower-cased transition name, and that scene's LoadingTransition announces itself
 * through TransitionLoaded, which RegisterTransition handles. The in-animation, or a direct jump
 * when intro skipping is set, ends in AnimatingInComplete, which tells AppController it is ready
 * to load. AnimateOut plays the out-animation, then AnimatingOutComplete reports ready to play,
 * resets the flags and unloads the transition scene and gs_loading. The controller must be enabled
 * before the transition scene wakes, or the announcement is missed.
 */
using System.Collections;
using GameFramework.Core.Manifest;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameFramework.Core.Controllers
{
    public class LoadingController : MonoBehaviour
    {
        public enum CurrentState
        {
            Initialising,
            LoadingTransition,
            AnimatingIn,
            Loading,
            AnimatingOut,
            Complete,
            Resetting,
            None,
        }

        public GameFramework.UI.GUIDreams.GUIFlow flowController;

        private CurrentState currentState = CurrentState.None;
        /// <summary>
        /// Set once the transition scene has finished loading; cleared only in
        /// AnimatingOutComplete.
        /// </summary>
        private bool transitionLoaded;
        private LoadingTransition activeLoadingTransition;
        private Transitions.Name activeTransitionType;
        /// <summary>
        /// Records that the in-animation has played for this load; a second AnimateIn after the
        /// state has moved on skips straight to AnimatingInComplete.
        /// </summary>
        private bool animationStarted;

        private void Awake()
        {
            currentState = CurrentState.Initialising;
            AppController.Instance.RegisterLoadingController(this);
        }

        private void OnEnable()
        {
            LoadingTransition.TransitionLoaded += RegisterTransition;
        }

        private void OnDisable()
        {
            LoadingTransition.TransitionLoaded -= RegisterTransition;
        }

        public IEnumerator ShowTransition(Transitions.Name transitionType)
        {
            // Only one transition scene is loaded; repeat calls while it is loading or loaded do
            // nothing.
            if (transitionLoaded == false && currentState != CurrentState.LoadingTransition)
            {
                currentState = CurrentState.LoadingTransition;
                activeTransitionType = transitionType;
                // For example, Transitions.Name.Fade loads the scene LT_fade.
                AsyncOperation async = SceneManager.LoadSceneAsync("LT_" + activeTransitionType.ToString().ToLower(),
                    LoadSceneMode.Additive);
                // Yielding the AsyncOperation holds the coroutine until the scene has finished
                // loading.
                yield return async;
                transitionLoaded = true;
            }

            yield return null;
        }

        public void RegisterTransition(LoadingTransition lt)
        {
            activeLoadingTransition = lt;
            // Skipping goes straight to the loading stage without playing TransitionIn; the
            // transition is stored first either way, because AnimateOut needs it.
            if ((AppContent.Instance.SkipIntroInEditor && Application.isEditor) ||
                (Debug.isDebugBuild && AppContent.Instance.SkipIntroInDevBuilds))
                AnimatingInComplete();
            else
                StartCoroutine(AnimateIn());
        }

        public IEnumerator AnimateIn()
        {
            // A call while already animating in does nothing, so overlapping starts don't play the
            // animation twice.
            if (currentState != CurrentState.AnimatingIn)
            {
                currentState = CurrentState.AnimatingIn;

                if (animationStarted == false)
                {
                    animationStarted = true;
                    yield return StartCoroutine(activeLoadingTransition.TransitionIn());
                    AnimatingInComplete();
                }
                else
                {
                    AnimatingInComplete();
                }
            }
        }

        public IEnumerator AnimateOut()
        {
            if (currentState != CurrentState.AnimatingOut)
            {
                currentState = CurrentState.AnimatingOut;
                // Needs activeLoadingTransition from RegisterTransition; calling this before any
                // transition has registered throws NullReferenceException.
                yield return StartCoroutine(activeLoadingTransition.TransitionOut());
                AnimatingOutComplete();
            }
        }

        public void AnimatingInComplete()
        {
            // Guarding on Loading means ReadyToLoad is sent only once per pass, even if more than
            // one path reaches here.
            if (currentState != CurrentState.Loading)
            {
                currentState = CurrentState.Loading;
                AppController.Instance.SetNewLoadingState(AppController.LoadingState.ReadyToLoad);
            }
        }

        public void AnimatingOutComplete()
        {
            if (currentState != CurrentState.Complete)
            {
                currentState = CurrentState.Complete;
                AppController.Instance.SetNewLoadingState(AppController.LoadingState.ReadyToPlay);
                // Cleared here so the next load loads its transition and plays its in-animation
                // again.
                animationStarted = false;
                transitionLoaded = false;
                // Lower-cased as when the scene was loaded.
                SceneManager.UnloadSceneAsync("LT_" + activeTransitionType.ToString().ToLower());
                // gs_loading is unloaded under a fixed name; both unloads are started without
                // waiting for them.
                SceneManager.UnloadSceneAsync("gs_loading");
            }
        }
    }
}
