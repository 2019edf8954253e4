/*
 * Launch and input tests. A first launch asks for the camera, loads both main menu scenes and
 * unloads the first scene. An offline first launch still reaches the language screen. A later
 * launch shows one carousel panel per book. Other checks cover buttons sending their up events and
 * panels following the app state.
 */
using System.IO;
using System.Linq;
using Example;
using GameFramework.Menus;
using GameFramework.PlayerInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchLoadsTheMainMenuAndAsksForALanguage()
    {
        string data = App.Launch();
        App.WaitForScreen("Choose your sign language");

        // The camera permission is requested during launch, and the host grants it.
        Assert.Contains(Host.Effects, e => e.StartsWith("permission android.permission.CAMERA asked: granted"));
        Assert.True(SceneManager.GetSceneByName("GS_MainMenu").isLoaded);
        Assert.True(SceneManager.GetSceneByName("UI_MainMenu").isLoaded);
        Host.Wait(3f);
        // After three seconds the scene at build index 0 has been unloaded, leaving the main menu
        // scenes.
        Assert.False(SceneManager.GetSceneByBuildIndex(0).isLoaded);
        Assert.True(PlayerPrefs.HasKey("ReserializedData"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FirstLaunchOfflineGoesOnWithoutTheUpdate()
    {
        // Null data makes this a fresh first launch, run with the offline setting.
        App.Launch(null, "UNITY_OFFLINE=1");
        App.WaitForScreen("Choose your sign language");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LaterLaunchShowsHomeWithABookPanelPerBook()
    {
        string data = App.LaunchToHome();
        Host.PressKey(KeyCode.Alpha0);
        App.Launch(data);
        Assert.True(Host.WaitUntil(() => App.Shown("Button_Book"), 30), App.Screen);

        // One CarouselPanel_Book exists per book, in the order checked below.
        var names = Host.Objects.Select(g => g.GetComponent<CarouselPanel_Book>()).Where(p => p != null)
            .Select(p => p.label_bookName_carousel.text).ToList();
        Assert.Equal(new[] { "The Sleepy Mole", "Luna and the Balloon", "Benji Bakes Bread" }, names);
        Assert.Contains("The Sleepy Mole", App.Screen);
        Assert.DoesNotContain("Choose your sign language", App.Screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AQuickTapOnAClickOnlyButtonAndARemovedButtonStillSendTheirUpEvents()
    {
        App.Launch();
        App.WaitForScreen("Choose your sign language");
        var confirm = Commands.FindTarget("Button_ConfirmLanguage").GetComponent<UIInputObject>();
        // Even with this set, a quick tap on Confirm must still send its up event and bring up the
        // opt-in.
        confirm.upEventsAndReset.ignoreIfNotEligibleForClick = true;
        App.Tap("Button_ConfirmLanguage");
        Assert.True(Host.WaitUntil(() => App.Shown("Button_Agree"), 5), App.Screen);

        var agree = Commands.FindTarget("Button_Agree");
        // Agree is set to remove itself on release. Its up event still has to reach the app, which
        // goes on to Home.
        agree.GetComponent<UIInputObject>().SetNewReleaseAction(UIInputObject.ReleaseAction.Remove);
        App.Tap("Button_Agree");
        Assert.True(Host.WaitUntil(() => App.Shown("Button_Book"), 60), App.Screen);
        // A destroyed Unity object compares as false, so this checks that Agree was removed.
        Assert.False(agree);
    }

    [Fact]
    public void PanelsFollowTheAppStateAndButtonsReachTheirEvents()
    {
        App.LaunchToHome();

        App.Tap("Button_Menu");
        App.Tap("Button_Settings");
        Assert.True(Host.WaitUntil(() => App.Shown("Button_Sound"), 5), App.Screen);
        // Settings replaces Home's panel, and Done brings it back while hiding the Settings
        // switches.
        Assert.False(App.Shown("Button_Book"));

        App.Tap("Button_Done");
        Assert.True(Host.WaitUntil(() => App.Shown("Button_Book"), 5), App.Screen);
        Assert.False(App.Shown("Button_Sound"));
    }
}
