/*
 * Reloads the localised privacy policy text and logs a view on every show, as PrivacyPanel does,
 * and can also move on to the language panel and the opt-in prompt.
 */
using UnityEngine;
using GameFramework.Menus;
using GameFramework.Core.Manifest;
using TMPro;
using UnityEngine.UI;
using GameFramework.Core.Controllers;
using Bellarel.StorySign.Core.Manifest;

class PrivacyPanelStart : MenuPanel
{   public GameMenu gameMenu;
    public TextMeshProUGUI copy_privacy_policy;

    public override void ShowRequested()
    {
        UpdatePrivacyPolicyCopy();
        FirebaseAnalytics.Instance.ShowPrivacyPolicy();
        base.ShowRequested ();
    }

   void UpdatePrivacyPolicyCopy() {
        Debug.Log("Privacy text function is being called!");
        string privacyText = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_privacy_policy);
        copy_privacy_policy.text = privacyText;
    }

    /// <summary>
    /// Switches the assigned gameMenu to the ChangeLanguage panel before asking Panel_OptIn to
    /// show, so both happen in one call; gameMenu must be set or this throws.
    /// </summary>
    public void showOptIn()
    {
        gameMenu.GoToPanel(MenuType.Panel.ChangeLanguage);
        Panel_OptIn.Instance.ShowOptIn(); 
    }

}
