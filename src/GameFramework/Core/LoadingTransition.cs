/*
 * A component in a transition scene that plays that scene's in and out animations through its
 * GUIFlow. On Awake it gets the flow controller and raises the static TransitionLoaded event with
 * itself, which is how LoadingController learns the transition is ready. TransitionIn and
 * TransitionOut each play the flow chart of the matching name, wait for it to finish, then wait
 * one more frame.
 */
using System.Collections;
using GameFramework.Core.Manifest;
using GameFramework.UI.GUIDreams;
using UnityEngine;

namespace GameFramework.Core
{
    [RequireComponent(typeof(GUIFlow))]
    public class LoadingTransition : MonoBehaviour
    {
        public delegate void OnTransitionLoaded(LoadingTransition transition);

        /// <summary>
        /// Static, so each subscriber hears every transition that wakes, whichever scene it is in.
        /// </summary>
        private static OnTransitionLoaded onTransitionLoaded;

        public static event OnTransitionLoaded TransitionLoaded
        {
            add { onTransitionLoaded = (OnTransitionLoaded) System.Delegate.Combine(onTransitionLoaded, value); }
            remove { onTransitionLoaded = (OnTransitionLoaded) System.Delegate.Remove(onTransitionLoaded, value); }
        }


        private const string transitionName_in = "TransitionIn";
        private const string transitionName_out = "TransitionOut";


        private GUIFlow flowController;

        private void Awake()
        {
            if (flowController == null) SetupFlowController();
            if (onTransitionLoaded != null)
            {
                onTransitionLoaded(this);
            }
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, so the two flow
        /// charts exist before play.
        /// </summary>
        private void Reset()
        {
            if (flowController == null) SetupFlowController();
        }

        private void SetupFlowController()
        {
            flowController = GetComponent<GUIFlow>();
            // Charts are added only when none exist, so a GUIFlow that already has charts keeps
            // them even if none is named TransitionIn or TransitionOut.
            if (flowController.flowChart.Count == 0)
            {
                flowController.AddNewFlowChart(transitionName_in);
                flowController.AddNewFlowChart(transitionName_out);
            }
        }

        public Transitions.Name transitionType;

        public virtual IEnumerator TransitionIn()
        {
            yield return StartCoroutine(flowController.PlayFlowAndWait(transitionName_in));
            yield return null;
        }

        public virtual IEnumerator TransitionOut()
        {
            yield return StartCoroutine(flowController.PlayFlowAndWait(transitionName_out));
            yield return null;
        }
    }
}
