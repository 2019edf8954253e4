/*
 * Each time the panel is asked to show, it reloads the localised privacy policy text into its
 * label and logs a privacy-policy view before handing over to the base MenuPanel show.
 */
using UnityEngine;
using GameFramework.Menus;
using TMPro;
using Bellarel.StorySign.Core.Manifest;

class PrivacyPanel : MenuPanel
{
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
}
