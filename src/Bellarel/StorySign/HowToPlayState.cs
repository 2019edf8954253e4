/*
 * Plays a how-to-play sequence, then moves the app to a chosen state. Before each show every group
 * is made transparent at 90% scale. After the show completes, the groups fade in over 1 s and grow
 * over 2 s one at a time, 0.75 s apart, with a sound for each. Two seconds after the last wait,
 * the app switches to nextPanel. With three groups the waits total 2.25 s, so the switch comes at
 * 4.25 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Audio;
using GameFramework.Menus;
using Bellarel.StorySign.Core.Manifest;
namespace Bellarel.StorySign
{
    class HowToPlayState : MenuPanel
    {
        /// <summary>
        /// Points at the instance that ran Awake most recently.
        /// </summary>
        public static HowToPlayState Instance;
        public List<CanvasGroupAlpha> groups = new List<CanvasGroupAlpha>();

        /// <summary>
        /// State entered after the sequence: Scan, unless SetNextPanel was called.
        /// </summary>
        Manifest.AppState nextPanel = Manifest.AppState.Scan;

        public override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override IEnumerator BeforePanelShow()
        {
            SetupPanels();
            return base.BeforePanelShow();
        }

        public override void OnShowComplete()
        {
            StartCoroutine(AnimateInPanels());
            base.OnShowComplete();
        }

        void SetupPanels()
        {
            for (int i = 0; i < groups.Count; i++)
            {
                groups[i].SetAlpha(0);
                groups[i].transform.localScale = Vector3.one * 0.9f;
            }
        }

        public void SetNextPanel(Manifest.AppState nextState)
        {
            nextPanel = nextState;
        }

        IEnumerator AnimateInPanels()
        {
            for (var i = 0; i < groups.Count; i++)
            {
                AudioPlaybackController.Instance.Play(Manifest.AUDIO.HTP_Appear.ToString());
                StartCoroutine(groups[i].TransitionCanvasGroupAlpha(1, 1.0f));
                LeanTween.scale(groups[i].gameObject, Vector3.one, 2f).setEaseInOutSine();
                yield return new WaitForSeconds(0.75f);
            }

            yield return new WaitForSeconds(2f);
            GoToNextPanel();
        }

        void GoToNextPanel()
        {
            GameController.Instance.SetState(nextPanel);
        }
    }
}
