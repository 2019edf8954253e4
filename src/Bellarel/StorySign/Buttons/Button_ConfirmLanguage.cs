/*
 * Turns a confirm or cancel tap on the language screen into the static ConfirmLanguageSelection or
 * CancelLanguageSelection events. A confirmation popup comes in between unless the language is
 * being set on first launch.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using Bellarel.StorySign.Core.Manifest;

namespace Bellarel.StorySign.Buttons {
    public class Button_ConfirmLanguage : GameButton {

        public Manifest.Confirmations stateToSet;

        public delegate void OnConfirmLanguageButton();
        /// <summary>
        /// The private backing delegates let only this class raise the events, while outside code
        /// can only add or remove handlers.
        /// </summary>
        static OnConfirmLanguageButton languageConfirmed;
        static OnConfirmLanguageButton languageSelectionCancelled;

        public static event OnConfirmLanguageButton ConfirmLanguageSelection {
			add { languageConfirmed += value; }
			remove { languageConfirmed -= value; }
        }

		public static event OnConfirmLanguageButton CancelLanguageSelection {
			add { languageSelectionCancelled += value; }
			remove { languageSelectionCancelled -= value; }
        }

        public override void EventOne () {
            SetState ();
        }

        void SetState () {
            switch (stateToSet) {
                case Manifest.Confirmations.Confirm:
                      // check and see if this is the first time the app is launched. 
                if (GameController.Instance.settingLanguageOnFirstLaunch) {
                    if (languageConfirmed != null) { languageConfirmed (); }
                    // Clearing the flag makes every later confirmation go through the popup.
                    GameController.Instance.settingLanguageOnFirstLaunch = false;
                } else {
                   Popup.Instance.ShowPopup(Manifest.PopupMessage.ChangeLanguage);
                   // Both popup handlers are attached together and each one removes both, so
                   // whichever answer comes first detaches them as a pair. A popup cancel raises
                   // no CancelLanguageSelection.
                   Popup.OnCancelAction += LanguageSelectionCancelled;
                   Popup.OnCofirmAction += LanguageSelectConfirmed;
                } break;

                case Manifest.Confirmations.Cancel:
                    if (languageSelectionCancelled != null) { languageSelectionCancelled (); }
                    break;
            }
        }

        void LanguageSelectConfirmed() {
           if (languageConfirmed != null) { languageConfirmed (); }
           Popup.OnCancelAction -= LanguageSelectionCancelled;
           Popup.OnCofirmAction -= LanguageSelectConfirmed;
        }

        void LanguageSelectionCancelled() {
           Popup.OnCancelAction -= LanguageSelectionCancelled;
           Popup.OnCofirmAction -= LanguageSelectConfirmed;
        }

    }
}
