/*
 * SetLanguage passes languageToSet to AppLanguage, which raises AppLanguageUpdated for listeners.
 */
using UnityEngine;
using Bellarel.Localisation;

public sealed class LanguageSwitcher : MonoBehaviour {

    public string languageToSet = "EN";

    public void SetLanguage()
    {
        AppLanguage.SetActiveLanguage(languageToSet);
    }



}
