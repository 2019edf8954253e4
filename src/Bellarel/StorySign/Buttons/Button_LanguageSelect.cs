/*
 * Shows one selectable language per button and keeps its tick icon in step with the chosen
 * language. A tap broadcasts the button's languageID on the static LanguageSelected event, which
 * every enabled instance also listens to. Each instance compares that ID with its own, so only the
 * match shows its icon. PanelChangeLanguage.PrepareLanguageChange re-runs setup, refreshing the
 * localised label and re-reading the current language from GameController.
 */
using UnityEngine;
using GameFramework.UI.Buttons;
using TMPro;
using GameFramework.Audio;
using Bellarel.StorySign.Core.Manifest;

namespace Bellarel.StorySign.Buttons {
    public class Button_LanguageSelect : GameButton {

        public delegate void OnLanguageSelected(string id);
        static OnLanguageSelected languageSelected;

        public static event OnLanguageSelected LanguageSelected  {
            add { languageSelected += value; }
            remove { languageSelected -= value; }
        }

        public string languageID = "EN";
        public Manifest.APPCOPY localisedLabel = Manifest.APPCOPY.label_british;
        public TextMeshProUGUI label_language;
        public RectTransform languageStateIcon;
        public RectTransform languageState_Backplate;
        /// <summary>
        /// Tracks whether the icon is currently shown. It starts false, so a button that is already
        /// selected at first setup animates its icon in, while the others snap to zero.
        /// </summary>
        bool iconState;
        float scaleTo_time_in = 0.5f;
        float scaleTo_time_out = 0.25f;

        void Start () {
            SetupButton ();
        }

        public void SetLangaugeID (string lang) {
            languageID = lang;
            SetupButton ();
        }

        void NewLanguageSelected (string lang) {
            if (lang.Equals(languageID)) {
                SetButtonState (true);
            } else {
                SetButtonState (false);
            }
        }

        // PanelChangeLanguage delegate
        void SetupButton () {
            label_language.text = AppContent.Instance.ReturnLocalisedString (localisedLabel);
            string currentLanguage = GameController.Instance.CurrentLanguage ();
            if(currentLanguage.Equals(languageID)) {
                 SetButtonState (true);
             } else {
                 SetButtonState (false);
            }
        }

        public override void OnEnable () {
            PanelChangeLanguage.PrepareLanguageChange += SetupButton;
            LanguageSelected += NewLanguageSelected;
            base.OnEnable();
        }

        public override void OnDisable () {
            PanelChangeLanguage.PrepareLanguageChange -= SetupButton;
            LanguageSelected -= NewLanguageSelected;
            base.OnDisable();
        }

        /// <summary>
        /// The icon animates only when its visibility changes and otherwise snaps. Going from
        /// hidden to shown scales it to 1 over 0.5 s, going from shown to hidden scales it to 0
        /// over 0.25 s, and a repeat of the same state just sets the scale directly.
        /// </summary>
        void SetButtonState (bool state) {
            if (state) {
                if (!iconState) {
                    AnimateIconScale (1f, scaleTo_time_in);
                } else {
                    SetScale (1f);
                }
            } else {
                if (iconState) {
                    AnimateIconScale (0f, scaleTo_time_out);
                } else {
                    SetScale (0f);
                }
            }

            iconState = state;
        }

        public void SelectLanguage () {
             AudioPlaybackController.Instance.Play(Manifest.AUDIO.Button_Click.ToString());
             BounceBackplate();
             if (languageSelected != null) { languageSelected (languageID); }
        }

        void SetScale (float scale) {
            languageStateIcon.localScale = Vector3.one * scale;
        }

        void AnimateIconScale (float scale, float time) {
            LeanTween.scale (languageStateIcon, Vector3.one * scale, time).setEaseInOutSine ();
        }

        void BounceBackplate () {
            // Shrinks the backplate to 0.8 over 0.2 s and plays the tween back once, giving a
            // short press bounce.
            LeanTween.scale (languageState_Backplate, Vector3.one * 0.8f, 0.2f).setEaseInOutSine ().setLoopPingPong (1);
        }
    }
}
