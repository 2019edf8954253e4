/*
 * Fills a TextMeshProUGUI with the localised copy for labelType from AppContent and refreshes it
 * whenever GameController announces a new game language. It can also open a localised link, taken
 * from linkCopy, when the line is selected.
 */
using UnityEngine;
using TMPro;
using Bellarel.StorySign.Core.Manifest;

namespace Bellarel.ObjectHunt.UI
{
    public class LocalisedString : MonoBehaviour
    {
        public Manifest.APPCOPY labelType;
        public Manifest.APPCOPY linkCopy = Manifest.APPCOPY.link_privacy;

        private TextMeshProUGUI label;

        public bool updateTextOnEnabled;
        public bool wrapTextAsLink;
        public bool matchSizeOfOtherText;
        public TextMeshProUGUI textToMatchSizeWith;
        public CanvasGroup parentCanvasGroup;


        /// <summary>
        /// Awake fills the text once even when updateTextOnEnabled is off; with it on, the first
        /// enable refreshes the text a second time.
        /// </summary>
        private void Awake()
        {
            label = GetComponent<TextMeshProUGUI>();
            UpdateLabel();
        }

        private void OnEnable()
        {
            // The handler is subscribed only while enabled, so a disabled label misses language
            // changes until it is enabled again with updateTextOnEnabled set.
            GameController.SetNewGameLanguage += LanguageUpdated;

            if (updateTextOnEnabled)
            {
                UpdateLabel();
            }

        }

        private void OnDisable()
        {
            GameController.SetNewGameLanguage -= LanguageUpdated;
        }

        private void LanguageUpdated(string activeLanguage)
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // None marks a label whose text is left as authored.
            if(labelType.Equals(Manifest.APPCOPY.None))
            {
                return;
            }
        

            label.text = AppContent.Instance.ReturnLocalisedString(labelType);
           
            // Copies the other label's size limits and font size, with auto sizing off so the
            // copied size is kept and both labels match. textToMatchSizeWith must be set when this
            // is on.
            if(matchSizeOfOtherText)
            {
                label.fontSizeMax = textToMatchSizeWith.fontSizeMax;
                label.fontSizeMin = textToMatchSizeWith.fontSizeMin;
                label.enableAutoSizing = false;
                label.fontSize = textToMatchSizeWith.fontSize;
            }
        }

        public void LineSelected()
        {
            // With no parent group, or while that group is not interactable, selecting the line
            // opens nothing.
            if (parentCanvasGroup == null)
            {
                return;
            }

            if (parentCanvasGroup.interactable == false)
            {
                return;
            }

            Application.OpenURL(AppContent.Instance.ReturnLocalisedString(linkCopy));
        }

    }
}
