/*
 * A single button that shows Play, Pause or Replay according to the reading state and, when
 * tapped, asks for the matching change. ReadState.ReadStateUpdated sets currentState and its
 * sprite. A tap maps currentState to a ChangeReadState and raises this class's own static
 * SetReadState event, which is separate from the identically named event on Button_ReadState. The
 * tap itself never changes the icon; it waits for the next ReadStateUpdated.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using Bellarel.StorySign.Core.Manifest;
using UnityEngine.UI;

namespace Bellarel.StorySign.Buttons {
    public class Button_PauseReplay : GameButton {

        Manifest.ChangeReadState stateToSet;
        public delegate void OnSetReadState(Manifest.ChangeReadState readState);
        static OnSetReadState setReadState;
        public enum ButtonState { Replay, Pause, Play };
        ButtonState currentState;

        public UnityEngine.UI.Image icn_state;

        public Sprite sp_pause;
        public Sprite sp_play;
        public Sprite sp_replay;

        public Button_PauseReplay() {
            stateToSet = Manifest.ChangeReadState.Next;
            // Until the first ReadStateUpdated arrives the button acts as Play, so a tap sends
            // Resume, while the Image keeps whatever sprite it already had.
            currentState = ButtonState.Play;
        }

        public static event OnSetReadState SetReadState  {
            add { setReadState += value; }
            remove { setReadState -= value; }
        }

        public override void EventOne() {
            SetReadingState();
        }

        public override void EventTwo () {
        }

        public override void EventThree () {
        }

        public override void OnEnable () {
            ReadState.ReadStateUpdated += ReadStateUpdated;
            base.OnEnable ();
        }

        public override void OnDisable () {
            ReadState.ReadStateUpdated -= ReadStateUpdated;
            base.OnDisable ();
        }

        void ReadStateUpdated (Manifest.ChangeReadState newState) {
            // either Pause, Play or Replay depending on the new state
            switch (newState) {
                case Manifest.ChangeReadState.Pause:
                    UpdateButtonState(ButtonState.Play);
                break;
                case Manifest.ChangeReadState.Resume:
                    UpdateButtonState(ButtonState.Pause);
                break;
                case Manifest.ChangeReadState.Complete:
                    UpdateButtonState(ButtonState.Replay);
                break;
                case Manifest.ChangeReadState.Playing:
                    UpdateButtonState(ButtonState.Pause);
                break;
            }
        }

        void UpdateButtonState (ButtonState s) {
            currentState = s;
            UpdateStateIcon();
        }

        void UpdateStateIcon () {
            switch (currentState) {
                case ButtonState.Play:
                icn_state.sprite = sp_play;
                break;
                case ButtonState.Replay:
                icn_state.sprite = sp_replay;
                break;
                case ButtonState.Pause:
                icn_state.sprite = sp_pause;
                break;
            }
        }

        void SetReadingState () {
            // For example, after Complete the icon is Replay, and a tap sends Restart.
            switch (currentState) {
                case ButtonState.Play:
                    stateToSet = Manifest.ChangeReadState.Resume;
                break;
                case ButtonState.Replay:
                    stateToSet = Manifest.ChangeReadState.Restart;
                break;
                case ButtonState.Pause:
                    stateToSet = Manifest.ChangeReadState.Pause;
                break;
            }

            if (setReadState != null) { setReadState (stateToSet); }
        }

    }
}
