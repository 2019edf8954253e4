/*
 * On the button's first event, optionally plays the named audio group and then asks GameController
 * to switch to the configured AppState.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Audio;

namespace Bellarel.StorySign.Buttons {
    public class Button_SetState : GameButton {

        public Manifest.AppState stateToSet;

        public bool playAudio;
        public string audioGroupName = "Button_Click";

        public override void EventOne () {
            // The click sound starts before the state change is requested.
            if(playAudio) AudioPlaybackController.Instance.Play(audioGroupName);
            SetGameState ();
        }

         public override void EventTwo () {
        }

        public override void EventThree () {
        }

        void SetGameState () {
            GameController.Instance.SetState (stateToSet);
        }
    }
}
