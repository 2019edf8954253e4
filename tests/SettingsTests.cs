/*
 * End-to-end tests of language choice, the data opt-in, sound, the menu pages, push popups and
 * analytics. They drive the app by launching it, tapping named objects and reading the rendered
 * screen text. The helpers read state straight off the scene: the selected icon on a language row,
 * the names on book carousel panels, the sprite on a switch knob, and the recorded analytics
 * events. A launch returns its data, and passing that back to App.Launch restarts the app on the
 * same saved state, which is how the tests check what survives a relaunch. The last group checks
 * the rules underneath by calling GameController and AppContent directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Bellarel.StorySign.Core.Manifest;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Analytics = Firebase.Analytics.FirebaseAnalytics;

public class SettingsTests
{
    /// <summary>
    /// A language counts as chosen when the Icon_Selected child of its Button_Language_ row is
    /// visible.
    /// </summary>
    static bool Ticked(string language) =>
        Host.Visible(Host.Find("Button_Language_" + language).transform.Find("Icon_Selected").gameObject);

    /// <summary>
    /// Names come back in Host.Objects order, and the tests compare them with ordered arrays, so
    /// they depend on that order.
    /// </summary>
    static string[] BookNames() => Host.Objects.Select(g => g.GetComponent<CarouselPanel_Book>()).Where(p => p != null)
        .Select(p => p.label_bookName_carousel.text).ToArray();

    /// <summary>The icon on an on/off switch: "icon_on" or "icon_off".</summary>
    static string Switch(string name) => Host.Find(name).transform.Find("Knob/Icon").GetComponent<Image>().sprite.name;

    /// <summary>
    /// Only event names are kept, so a check that needs an event's parameters uses ToString on
    /// Analytics.Events instead.
    /// </summary>
    static string[] Events() => Analytics.Events.Select(e => e.Name).ToArray();

    static void WaitFor(Func<bool> condition, float seconds = 30f)
    {
        // On timeout the exception carries the whole screen and the host's errors, so a failure
        // shows where the app stopped.
        if (!Host.WaitUntil(condition, seconds)) throw new Exception("waited in vain:\n" + App.Screen + string.Join("\n", Host.Errors));
    }

    /// <summary>
    /// Home is taken as reached once Button_Book is shown.
    /// </summary>
    static void WaitForHome() => WaitFor(() => App.Shown("Button_Book"), 60);

    /// <summary>Taps a reading button once it has been there a moment, as a person would (a tap within 0.2 s of a state change is not taken).</summary>
    static void Press(string name)
    {
        WaitFor(() => Host.Tappable(Host.Find(name)));
        // The pause has to exceed 0.2 s, because a tap made as soon as the button becomes tappable
        // can land inside the window where taps are dropped.
        App.Do("wait 1");
        App.Tap(name);
    }

    static void OpenSettings()
    {
        App.Tap("Button_Menu");
        App.Tap("Button_Settings");
        // Returns only once the sound switch can be tapped, so callers can use the Settings
        // switches straight away.
        WaitFor(() => Host.Tappable(Host.Find("Button_Sound")), 5);
    }

    [Fact]
    public void LanguageIsChosenOnFirstLaunchAndChangedLaterFromSettings()
    {
        App.Launch();
        App.WaitForScreen("Choose your sign language");
        App.WaitForScreen("French Sign Language");
        Assert.Contains("British Sign Language", App.Screen);
        // On first launch English is preselected and no cancel button is offered.
        Assert.True(Ticked("EN"));
        Assert.False(Ticked("FR"));
        Assert.False(App.Shown("Button_CancelLanguage"));

        App.Tap("Button_Language_FR");
        WaitFor(() => Ticked("FR") && !Ticked("EN"), 2);
        App.Tap("Button_ConfirmLanguage");
        // After French is confirmed, the opt-in appears in French. Agreeing runs the update and
        // reaches Home with the French book names in carousel order.
        App.WaitForScreen("J'accepte");
        App.Tap("Button_Agree");
        WaitFor(() => App.Shown("Panel_Updating"), 5);
        WaitForHome();
        Assert.Equal(new[] { "La taupe qui dort", "Luna et le ballon", "Benji fait du pain" }, BookNames());
        Assert.Contains("[cover_sleepymole_fr]", App.Screen);

        App.Tap("Button_Menu");
        App.WaitForScreen("À propos");
        App.Tap("Button_Settings");
        App.WaitForScreen("Accueil");
        App.Tap("Button_Language");
        App.WaitForScreen("Langue des signes britannique");
        App.WaitForScreen("Annuler");
        // Cancelling leaves the language screen for Settings without changing the stored language.
        App.Tap("Button_CancelLanguage");
        WaitFor(() => App.Shown("Button_Sound"), 5);
        Assert.Equal("FR", PlayerPrefs.GetString("CurrentLanguage"));

        App.Tap("Button_Language");
        App.Tap("Button_Language_EN");
        App.Tap("Button_ConfirmLanguage");
        // Changing the language asks first, because it deletes the downloaded books. Confirming
        // reloads the books in English.
        App.WaitForScreen("Changer de langue supprime les livres téléchargés. Continuer ?");
        App.Tap("Button_Confirm");
        WaitFor(() => App.Shown("Button_Book") && BookNames().Contains("The Sleepy Mole"), 60);
        Assert.Equal(new[] { "The Sleepy Mole", "Luna and the Balloon", "Benji Bakes Bread" }, BookNames());
        Assert.Contains("[cover_sleepymole_en]", App.Screen);
        Assert.DoesNotContain("_fr]", App.Screen);
        // The opt-in was answered at first launch, so the language change does not ask it again.
        Assert.False(App.Shown("OptIn_Window"));
        App.Tap("Button_Menu");
        App.WaitForScreen("About");
        Assert.Equal("EN", PlayerPrefs.GetString("CurrentLanguage"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OptInAnswerIsSavedThePrivacyLinkComesBackAndTheDataToggleFlipsIt()
    {
        App.Launch();
        App.WaitForScreen("Choose your sign language");
        App.Tap("Button_ConfirmLanguage");
        // The privacy policy can be read from the opt-in itself, and Continue returns to the
        // opt-in so that it can still be answered.
        App.Tap("Button_ReadPrivacyPolicy");
        App.WaitForScreen("We do not ask for your name or contact details.");
        Assert.True(App.Shown("Panel_PrivacyPolicyStart"));
        App.Tap("Button_Continue");
        App.Tap("Button_Disagree");
        WaitForHome();
        // Declining stores OptInToData as 0 but leaves ShowOptInPopup at 1, and analytics
        // collection is off.
        Assert.Equal(0, PlayerPrefs.GetInt("OptInToData"));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowOptInPopup"));
        Assert.False(Analytics.CollectionEnabled);

        OpenSettings();
        Assert.Equal("icon_off", Switch("Button_Data"));
        // Each tap flips three things together: the knob icon, OptInToData and
        // Analytics.CollectionEnabled.
        App.Tap("Button_Data");
        WaitFor(() => Switch("Button_Data") == "icon_on", 1);
        Assert.Equal(1, PlayerPrefs.GetInt("OptInToData"));
        Assert.True(Analytics.CollectionEnabled);
        App.Tap("Button_Data");
        WaitFor(() => Switch("Button_Data") == "icon_off", 1);
        Assert.Equal(0, PlayerPrefs.GetInt("OptInToData"));
        Assert.False(Analytics.CollectionEnabled);
    }

    [Fact]
    public void SoundToggleSetsTheVolumeAndALaterLaunchStartsMuted()
    {
        string data = App.LaunchToHome();
        OpenSettings();
        Assert.Equal("icon_on", Switch("Button_Sound"));
        App.Tap("Button_Sound");
        // Muting is checked without any wait, so the volume and SFXState change within the tap
        // itself.
        Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(0, PlayerPrefs.GetInt("SFXState"));

        // Relaunching on the same data starts muted, and the switch shows off until it is tapped
        // back to full volume.
        App.Launch(data);
        WaitForHome();
        Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
        OpenSettings();
        Assert.Equal("icon_off", Switch("Button_Sound"));
        App.Tap("Button_Sound");
        Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("SFXState"));
    }

    [Fact]
    public void MenuPopoutOpensAboutHelpAndPrivacy()
    {
        App.LaunchToHome();
        App.Tap("Button_Menu");
        WaitFor(() => App.Shown("Button_About"), 2);
        App.Tap("Button_CloseMenu");
        WaitFor(() => !App.Shown("Button_About"), 2);

        App.Tap("Button_Menu");
        App.Tap("Button_About");
        App.WaitForScreen("Picture books for deaf children and their families");
        // The English About page shows the BDA logo, not the Deaf Australia one.
        Assert.True(App.Shown("Logo_BDA"));
        Assert.False(App.Shown("Logo_DeafAustralia"));
        App.Tap("Button_Donate");
        // Donate is checked through the URL-open effect the host records.
        Assert.Contains("open URL https://example.org/storybooks/en/donate", Host.Effects);
        App.Tap("Button_Done");
        WaitForHome();

        App.Tap("Button_Menu");
        App.Tap("Button_Help");
        App.WaitForScreen("Hold your phone over the page.");
        Assert.True(App.Shown("Panel_Help"));
        App.Tap("Button_Done");
        WaitForHome();

        OpenSettings();
        App.Tap("Button_HowToPlay");
        WaitFor(() => App.Shown("Panel_HowToPlay"), 5);
        // How to play returns to Settings on its own; the test waits up to 10 s for the sound
        // switch to be tappable again.
        WaitFor(() => Host.Tappable(Host.Find("Button_Sound")), 10);

        App.Tap("Button_PrivacyPolicy");
        App.WaitForScreen("You can change this at any time in Settings.");
        App.Tap("Button_Done");
        WaitFor(() => Host.Tappable(Host.Find("Button_Sound")), 5);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PushMessageShowsThePopupWithItsBody()
    {
        App.LaunchToHome();
        App.Do("push A new book is here!");
        App.WaitForScreen("Label_PopupMain: \"A new book is here!\"", 2);

        // Another message arriving just after the popup is closed shows as the first did.
        WaitFor(() => Host.Tappable(Host.Find("Button_Close")), 2);
        Host.Tap(Host.Find("Button_Close"));
        // The second message is delivered just after Close stops being tappable, to check that a
        // message arriving right after the popup closes still shows its own body.
        WaitFor(() => !Host.Tappable(Host.Find("Button_Close")), 1);
        Firebase.Messaging.FirebaseMessaging.Deliver("And one more!");
        Host.Wait(1f);
        Assert.Contains("Label_PopupMain: \"And one more!\"", App.Screen);
        App.Tap("Button_Close");
        WaitFor(() => !App.Shown("Popup_Window"), 2);
        WaitFor(() => Host.Tappable(Host.Find("Button_Menu")), 2);
    }

    [Fact]
    public void AnalyticsRecordsWhatThePersonDoesUntilTheyDecline()
    {
        string data = App.LaunchToHome();
        // A plain LaunchToHome leaves the person opted in, so every action below is recorded.
        Assert.Equal(1, PlayerPrefs.GetInt("OptInToData"));

        App.Tap("Button_Book");
        App.WaitForScreen("[icon_info]");
        App.Tap("Button_Book");
        Press("Button_Next");
        // The bar splits the camera text into two lines, matching page 1's two detection lines.
        App.Do("camera Mo the mole lives|under the garden.");
        App.WaitForScreen("Mo the mole lives under the garden.");
        Press("Button_Next");
        App.WaitForScreen("He likes to sleep all day.");
        Press("Button_Previous");
        Press("Button_PauseReplay");
        Press("Button_Home");
        WaitForHome();
        App.Tap("Button_Bookmark");
        App.Tap("Button_Delete");
        App.Tap("Button_Confirm");
        App.Tap("Button_Menu");
        App.Tap("Button_About");
        App.Tap("Button_Done");
        App.Tap("Button_Menu");
        App.Tap("Button_Help");
        App.Tap("Button_Done");
        OpenSettings();
        App.Tap("Button_PrivacyPolicy");
        App.Tap("Button_Done");
        App.Tap("Button_Language");
        App.Tap("Button_CancelLanguage");

        var seen = Events();
        // Each event name must be recorded at least once; neither order nor count is checked.
        foreach (var e in new[] { "event_H_book_downloaded", "event_H_book_opened", "event_B_page_scanned", "event_B_page_scanned_time",
            "event_P_forward", "event_P_back", "event_P_replay", "event_H_book_deleted",
            "event_S_about", "event_S_help", "event_S_privacy_policy", "event_S_language" })
            Assert.Contains(e, seen);
        // The book-opened event carries the book id with the language code as its parameter.
        Assert.Contains(Analytics.Events, e => e.ToString() == "event_H_book_opened sleepymole=EN");

        // Turning Data off stops recording: the event count must stay the same through the privacy
        // page, Home and a book tap.
        App.Tap("Button_Data");
        int before = Analytics.Events.Count;
        App.Tap("Button_PrivacyPolicy");
        App.Tap("Button_Done");
        App.Tap("Button_Done");
        WaitForHome();
        App.Tap("Button_Book");
        Assert.Equal(before, Analytics.Events.Count);

        App.Launch(data);
        WaitForHome();
        App.Tap("Button_Menu");
        App.Tap("Button_About");
        App.WaitForScreen("Picture books for deaf children");
        // After a relaunch on the same data the list is still empty once About has opened, so the
        // off choice carries across launches.
        Assert.Empty(Analytics.Events);
    }

    // ---------- the rules the jobs rest on ----------

    [Fact]
    public void CopyIsLookedUpInTheActiveLanguageOnly()
    {
        // The server rewords the About label; the update replaces the bundled copy.
        string database = Path.Combine(App.NewDataFolder(), "database.json");
        // The stub server database is copied into a fresh data folder with new About wording in
        // English and French, and the launch is pointed at the copy.
        var tree = JsonNode.Parse(File.ReadAllText(Path.Combine(Host.ProjectFolder, "stubs", "Firebase", "database.json")));
        var about = tree["Manifest"]["AppCopy"].AsArray().First(e => (string)e["Label"] == "label_about");
        about["EN"] = "About us";
        about["FR"] = "Qui sommes-nous";
        File.WriteAllText(database, tree.ToJsonString());

        App.LaunchToHome("FIREBASE_DATABASE_FILE=" + database);
        Assert.Equal("About us", AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_about));
        App.Tap("Button_Menu");
        App.WaitForScreen("\"About us\"");

        // ChangeLanguage runs on the app side through Host.Run. Afterwards lookups return French
        // copy, both server-changed and bundled, and the open menu relabels without leaving any
        // English wording.
        Host.Run(() => GameController.Instance.ChangeLanguage("FR"));
        Assert.Equal("Qui sommes-nous", AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_about));
        Assert.Equal("Annuler", AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_cancel));
        App.WaitForScreen("\"Qui sommes-nous\"");
        Assert.DoesNotContain("About us", App.Screen);
    }

    [Fact]
    public void AboutHidesTheDonateButtonWhenTheCopySaysSo()
    {
        App.LaunchToHome();
        Host.Run(() => GameController.Instance.ChangeLanguage("FR"));
        App.Tap("Button_Menu");
        App.Tap("Button_About");
        App.WaitForScreen("Des albums pour les enfants sourds");
        // In French the Donate button is hidden, while the logos stay as in English.
        Assert.False(App.Shown("Button_Donate"));
        Assert.True(App.Shown("Logo_BDA"));
        Assert.False(App.Shown("Logo_DeafAustralia"));
    }

    [Fact]
    public void OnlyTheFirstLaunchAsksForTheLanguageAndALaterLaunchKeepsTheChoice()
    {
        string data = App.Launch();
        App.WaitForScreen("Choose your sign language");
        // Before any answer, first launch sets the flag, sound on (SFXState 1) and no data opt-in
        // (OptInToData 0).
        Assert.True(GameController.Instance.settingLanguageOnFirstLaunch);
        Assert.Equal(1, PlayerPrefs.GetInt("SFXState"));
        Assert.Equal(0, PlayerPrefs.GetInt("OptInToData"));
        App.Tap("Button_Language_FR");
        App.Tap("Button_ConfirmLanguage");
        // Confirming the language clears the flag at once, before the opt-in is answered.
        Assert.False(GameController.Instance.settingLanguageOnFirstLaunch);
        Assert.False(App.Shown("Popup_Window"));
        App.Tap("Button_Agree");
        WaitForHome();

        // A later launch on the same data goes straight to Home, keeping French and asking
        // nothing.
        App.Launch(data);
        WaitForHome();
        Assert.False(GameController.Instance.settingLanguageOnFirstLaunch);
        Assert.Equal("FR", GameController.Instance.CurrentLanguage());
        Assert.Contains("La taupe qui dort", BookNames());
        Assert.False(App.Shown("OptIn_Window"));
    }

    [Fact]
    public void TheOptInIsAskedAtTheNextLanguageConfirmUntilItIsAnswered()
    {
        // The person closes the app while the opt-in is showing.
        string data = App.Launch();
        App.WaitForScreen("Choose your sign language");
        App.Tap("Button_ConfirmLanguage");
        // The first run stops here while the opt-in is up and still unanswered.
        WaitFor(() => Host.Tappable(Host.Find("Button_Agree")), 5);

        App.Launch(data);
        WaitForHome();
        Assert.False(App.Shown("OptIn_Window"));
        OpenSettings();
        App.Tap("Button_Language");
        // Confirming the language already chosen still shows the confirmation, and because the
        // opt-in was never answered it follows.
        App.Tap("Button_ConfirmLanguage");
        App.Tap("Button_Confirm");
        App.Tap("Button_Disagree");
        WaitForHome();
        Assert.Equal(1, PlayerPrefs.GetInt("ShowOptInPopup"));
        Assert.False(Analytics.CollectionEnabled);

        // Answered once, a later language change goes straight to the update.
        OpenSettings();
        App.Tap("Button_Language");
        App.Tap("Button_ConfirmLanguage");
        App.Tap("Button_Confirm");
        // Once the opt-in is answered, a language change goes straight from the confirmation to
        // Panel_Updating.
        WaitFor(() => App.Shown("Panel_Updating"), 5);
        Assert.False(App.Shown("OptIn_Window"));
        WaitForHome();
    }
}
