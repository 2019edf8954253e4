/*
 * Prepares the about panel each time it is requested: it picks one of two logos from the current
 * language code, lays out the about text around an optional donate button driven by a localised
 * flag, logs the view to analytics, then hands on to the base panel. The donate link is read from
 * localised content only when the button is pressed.
 */
using GameFramework.Audio;
using GameFramework.Core;
using GameFramework.Menus;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using Bellarel.StorySign.Core.Manifest;
using static Bellarel.StorySign.Core.Manifest.Manifest;

class AboutState : MenuPanel
{
    public TextMeshProUGUI copy_about;

    public GameObject button_donate;
    public RectTransform rect_abouttext;

    public GameObject logo_bda;
    public GameObject logo_deafAustralia;

    float height_abouttext_donate_false = 483.7f;
    float height_abouttext_donate_true = 340f;

    float pos_y_about_donate_false = -25f;
    float pos_y_about_donate_true = 44.0f;

	public void OnDoneClick()
	{
	}
	
    public override void ShowRequested()
    {
        // Content and layout are updated before base.ShowRequested runs, so the base display logic
        // works on the current language's text and logo.
        UpdateAboutCopy();
        UpdateLocalisedLogos();
        FirebaseAnalytics.Instance.ShowAbout();
        base.ShowRequested();
    }

    void UpdateLocalisedLogos()
    {
        string locale = GameController.Instance.CurrentLanguage();

        // Exact, case-sensitive match: only the code AU shows logo_deafAustralia; any other code,
        // including au, shows logo_bda.
        if (locale.Equals("AU"))
        {
            logo_bda.SetActive(false);
            logo_deafAustralia.SetActive(true);
        }

        else
        {
            logo_bda.SetActive(true);
            logo_deafAustralia.SetActive(false);
        }
    }

    void UpdateAboutCopy(){

		string showDonateButton = AppContent.Instance.ReturnLocalisedString(Bellarel.StorySign.Core.Manifest.Manifest.APPCOPY.donate_show);

        // The flag is compared case-insensitively, so True or TRUE also show the button; then the
        // text box shrinks to 340 high at y 44, otherwise it is 483.7 high at y -25, and its width
        // is kept either way.
        if (showDonateButton.ToLower().Equals("true"))
        {
            RectTransformExtensions.SetSize(rect_abouttext, new Vector2(rect_abouttext.sizeDelta.x, height_abouttext_donate_true));
            rect_abouttext.anchoredPosition = new Vector2(rect_abouttext.anchoredPosition.x, pos_y_about_donate_true);
            button_donate.SetActive(true);
        }
        else
        {
            RectTransformExtensions.SetSize(rect_abouttext, new Vector2(rect_abouttext.sizeDelta.x, height_abouttext_donate_false));
            rect_abouttext.anchoredPosition = new Vector2(rect_abouttext.anchoredPosition.x, pos_y_about_donate_false);
            button_donate.SetActive(false);
        }

        copy_about.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_about_copy);
    }


	public void OpenDonatePage()
	{
        string donateUrl = AppContent.Instance.ReturnLocalisedString(APPCOPY.url_donate);

		Application.OpenURL(donateUrl);
	}
}
