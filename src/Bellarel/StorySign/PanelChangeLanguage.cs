/*
 * Lets the user pick a language and then confirm or cancel it. Before each show it logs to
 * analytics, raises PrepareLanguageChange and hides the cancel button while the language is being
 * set on first launch. It also sets the pending choice to the current language. Selection button
 * events only change the pending id. Confirm raises LanguageChanging, applies the id, then shows
 * the opt-in popup or goes to the Updating panel; cancel returns to Settings without applying
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Menus;
using Bellarel.StorySign.Buttons;

namespace Bellarel.StorySign
{

    class PanelChangeLanguage : MenuPanel
    {
        public GameObject btn_cancel;

        public delegate void OnChangeLanguagePanelEvent();
        /// <summary>
        /// Raised in PreparePanel before each show, and only when there are subscribers.
        /// </summary>
        public static event OnChangeLanguagePanelEvent PrepareLanguageChange;
        /// <summary>
        /// Raised just before the chosen language is applied.
        /// </summary>
        public static event OnChangeLanguagePanelEvent LanguageChanging;

        private string originalLanguage = "EN";
        /// <summary>
        /// Pending choice. Confirming without selecting anything reapplies the current language.
        /// </summary>
        private string languageToSet = "EN";

        public List<CanvasGroup> canvasGroup_buttons = new List<CanvasGroup>();

        protected override IEnumerator BeforePanelShow()
        {
            FirebaseAnalytics.Instance.ChangeLanguage();
            
            PreparePanel();
            return base.BeforePanelShow();
        }

        void PreparePanel()
        {
            if (PrepareLanguageChange != null)
                PrepareLanguageChange();

            // With no cancel button on first launch, the only way out of the panel is to confirm a
            // language.
            if(GameController.Instance.settingLanguageOnFirstLaunch)
            {
                btn_cancel.SetActive(false);
            }
            else
            {
                btn_cancel.SetActive(true);
            }

            originalLanguage = GameController.Instance.CurrentLanguage();
            languageToSet = originalLanguage;
        }

        public override void OnEnable()
        {
            // These handlers exist only while the panel is enabled; OnDisable removes them.
            Button_LanguageSelect.LanguageSelected += LanguageSelected;
            Button_ConfirmLanguage.CancelLanguageSelection += OnCancelChange;
            Button_ConfirmLanguage.ConfirmLanguageSelection += OnConfirmSelection;

            base.OnEnable();
        }

        public override void OnDisable()
        {
            Button_LanguageSelect.LanguageSelected -= LanguageSelected;
            Button_ConfirmLanguage.CancelLanguageSelection -= OnCancelChange;
            Button_ConfirmLanguage.ConfirmLanguageSelection -= OnConfirmSelection;

            base.OnDisable();
        }

        void LanguageSelected(string id)
        {
            languageToSet = id;
        }

        public void OnConfirmSelection()
        {
            // Call any delegates
            if (LanguageChanging != null)
                LanguageChanging();

            GameController.Instance.ChangeLanguage(languageToSet);

            // Show the opt-in popup while its flag is unset, otherwise go on to updating
            if(DataController.Instance.GetDataInt(DataType.Name.ShowOptInPopup) == 0)
            {
                Panel_OptIn.Instance.ShowOptIn();
            }
            else
            {
            PanelMenu().GoToPanel(MenuType.Panel.Updating);

            }

            // Analytics are logged again after the change, in addition to the call made when the
            // panel shows.
            FirebaseAnalytics.Instance.ChangeLanguage();
        }

        public void OnCancelChange()
        {
            // Cancel discards languageToSet; the next show resets it from the current language.
            PanelMenu().GoToPanel(MenuType.Panel.Settings);
        }
    }
}
