/*
 * Sends app usage events to Firebase Analytics through a scene singleton whose Awake stores the
 * instance and logs a login event. Each public method logs one named event. Book events tag it
 * with the current language from GameController, either as a separate string parameter or appended
 * to the book name after an underscore. Callers reach it through Instance, which stays null until
 * Awake has run.
 */
using UnityEngine;
using Bellarel.StorySign.Core.Manifest;
using Firebase.Analytics;
using Firebase.Messaging;

public sealed class FirebaseAnalytics : MonoBehaviour
{
    private static FirebaseAnalytics i;

    public static FirebaseAnalytics Instance
    {
        get
        {
            if (i == null)
                return null;

            return i;
        }
    }

    void Awake()
    {
        i = this;

        // Logs the login event once per Awake, so each instance that wakes sends one more login.
        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLogin);

    }

    public void SendEvent(Manifest.ANALYTICS eventType)
    {
    }

    /// <summary>
    /// The event name is the enum member's name, as produced by ToString.
    /// </summary>
    public void SendEvent(Manifest.ANALYTICS eventType,  string parameter)
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent(eventType.ToString());

        
}
    public void BookOpenedEvent(string bookName)
    {
        // Book_Name - Language
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_H_book_opened", bookName, GameController.Instance.CurrentLanguage().ToString());


    }

    public void BookDownloadedEvent(string bookName)
    {
        // Book_Name - Language
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_H_book_downloaded", bookName, GameController.Instance.CurrentLanguage().ToString());
    }

    public void BookDeletedEvent(string bookName)
    {
        // Book_Name - Language
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_H_book_deleted", bookName, GameController.Instance.CurrentLanguage().ToString());
    }

    public void PageScannedEvent(string bookName, float pageNumber)
    {
        Debug.Log("PageScannedEvent:" + bookName + " " + pageNumber);
        // The language joins the book name, so book "X" in a language whose enum name is "Y" is
        // logged as "X_Y", and the page number is widened to double as the value.
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_B_page_scanned", bookName + "_" + GameController.Instance.CurrentLanguage().ToString(), (double)pageNumber);
    }

    public void BookCompleteEvent(string bookName)
    {

        // Uses the same book-language name as PageScannedEvent, with a fixed value of 0.
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_B_book_complete", bookName + "_" + GameController.Instance.CurrentLanguage().ToString(), 0);
    }

    public void BookScanTime(float time, int reminders)
    {
        // The time text becomes the parameter name and reminders becomes its value, so each
        // distinct time gives a distinct parameter name.
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_B_page_scanned_time", time.ToString(), reminders);
    }
    public void NextButtonEvent()
    {

        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_P_forward");
    }

    public void BackButtonEvent()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_P_back");
    }

    public void ReplayButtonEvent()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_P_replay");
    }

    /// <summary>
    /// Sound changes have their own settings events, so they are not counted as replays.
    /// </summary>
    public void SoundOff()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_sound_off");
    }

    public void SoundOn()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_sound_on");
    }



    public void ShowHelp()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_help");
    }

    public void ShowAbout()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_about");
    }
    public void ShowPrivacyPolicy()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_privacy_policy");
    }

    public void ChangeLanguage()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_S_language");
    }


    public void LanguageChanged()
    {
        // Logs the language that is current when it is called, so call it after GameController has
        // switched language; the value is always 1.
        Firebase.Analytics.FirebaseAnalytics.LogEvent("event_L_language_changed", GameController.Instance.CurrentLanguage().ToString(), 1d);
    }
 

}
