/*
 * Sends a fixed ChangeReadState, Next by default, to subscribers of this class's static
 * SetReadState event whenever the button's first event fires. This event is distinct from
 * Button_PauseReplay's, so listeners must subscribe to each one.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using Bellarel.StorySign.Core.Manifest;

namespace Bellarel.StorySign.Buttons {
    public class Button_ReadState : GameButton {

        public Manifest.ChangeReadState stateToSet = Manifest.ChangeReadState.Next;
        public delegate void OnSetReadState(Manifest.ChangeReadState readState);
        static OnSetReadState setReadState;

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

        void SetReadingState () {
            if (setReadState != null) { setReadState (stateToSet); }
        }

    }
}
