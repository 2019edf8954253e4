/*
 * Before the finished panel shows, calls UpdateCanvasGroupAlpha with 0 and makes each listed
 * button transparent at half its full scale. It then continues with the base show.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GameFramework.Menus;

namespace Bellarel.StorySign
{
    class FinishedState : MenuPanel
    {
        public List<CanvasGroup> canvasGroup_buttons = new List<CanvasGroup>();

        /// <summary>
        /// Scale factor applied to every button before the panel shows; 0.5 means half size.
        /// </summary>
        float buttons_startScale = .5f;

        protected override IEnumerator BeforePanelShow()
        {
            PrepareButtons();
            return base.BeforePanelShow();
        }

        public override void OnHideComplete()
        {
            base.OnHideComplete();
        }

        void PrepareButtons()
        {
            UpdateCanvasGroupAlpha(0);

            for (int i = 0; i < canvasGroup_buttons.Count; i++)
            {
                canvasGroup_buttons[i].alpha = 0;
                canvasGroup_buttons[i].transform.localScale = Vector3.one * buttons_startScale;
            }
        }
    }
}
