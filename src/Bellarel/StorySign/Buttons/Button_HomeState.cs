/*
 * Broadcasts the configured ChangeHomeState value to every SetHomeState subscriber when the
 * button's first event fires; with no subscribers the tap does nothing.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using Bellarel.StorySign.Core.Manifest;

namespace Bellarel.StorySign.Buttons {
    public class Button_HomeState : GameButton {

        public Manifest.ChangeHomeState stateToSet;
        public delegate void OnSetHomeState(Manifest.ChangeHomeState homeState);
        /// <summary>
        /// This private backing delegate means only this class can raise SetHomeState.
        /// </summary>
        static OnSetHomeState setHomeState;

        public static event OnSetHomeState SetHomeState  {
			add { setHomeState += value; }
			remove { setHomeState -= value; }
        }
        public override void EventOne () {
            SetNewHomeState ();
        }

        void SetNewHomeState () {
            if (setHomeState != null) { setHomeState (stateToSet); }
        }
    }
}
