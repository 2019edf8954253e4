using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class ReadingTests
{
    const string Title = "The Sleepy Mole";
    const string Page1 = "Mo the mole lives under the garden.";
    const string Page1_1 = "He likes to sleep all day.";
    const string Page1_2 = "The birds sing but Mo does not wake up.";
    const string Page2 = "At night the moon comes out.";
    const string Page2_1 = "Now Mo is awake and ready to play.";

    /// <summary>The sentence on the Read screen as shown (letters not yet in are left out), or null.</summary>
    static string Sentence => Line("Label_Sentence: \"")?.Split('"')[1];

    static string Line(string start) => App.Screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(start))?.TrimStart();

    static void WaitFor(Func<bool> condition, string what, float seconds = 30f)
    {
        if (!Host.WaitUntil(condition, seconds)) throw new Exception(what + " never happened:\n" + App.Screen + string.Join("\n", Host.Errors));
    }

    static void WaitForSentence(string text, float seconds = 30f) => WaitFor(() => Sentence == text, "the sentence '" + text + "'", seconds);

    static bool Scanning => App.Screen.Contains("CameraPreview: [camera") && !App.Screen.Contains("[camera off]");

    /// <summary>
    /// Until the playback buttons can be tapped (for a sentence, at the end of its clip), and a
    /// moment more: a change of the read state ignores taps for 0.2 s after it.
    /// </summary>
    static void WaitForButtons()
    {
        WaitFor(() => Host.Tappable(Example.Commands.FindTarget("Button_Next")), "the playback buttons");
        Host.Wait(0.3f);
    }

    /// <summary>First launch to Home, downloads The Sleepy Mole and taps it open: its title shows.</summary>
    static void OpenBook(params string[] settings)
    {
        App.LaunchToHome(settings);
        App.Tap("Button_Book");
        App.WaitForScreen("Button_Bookmark: [icon_info]");
        App.Tap("Button_Book");
        WaitForSentence(Title);
    }

    /// <summary>From the title, Next through HowToPlay to Scan, the camera on and capture started.</summary>
    static void ToScan()
    {
        WaitForButtons();
        App.Tap("Button_Next");
        WaitFor(() => Scanning, "the scan");
        Host.Wait(5f);
    }

    /// <summary>Puts the text in front of the camera; the page's first sentence shows on Read.</summary>
    static void ScanTo(string text, string sentence)
    {
        App.Do("camera " + text);
        WaitForSentence(sentence);
        App.Do("camera ");
    }

    [Fact]
    public void OpeningABookShowsItsTitleThenHowToPlayThenTheScan()
    {
        App.LaunchToHome();
        App.Tap("Button_Book");
        App.WaitForScreen("Button_Bookmark: [icon_info]");
        App.Tap("Button_Book");

        // The presenter jumps out (the JumpOut frames of his clip), then Read shows the title with its clip.
        WaitFor(() => Line("Image_Presenter:") is string l && long.Parse(l.Split(' ').Last().TrimEnd(']')) > 376, "the presenter's jump");
        WaitForSentence(Title);
        Assert.False(App.Shown("Button_Book"));
        WaitFor(() => App.Screen.Contains("Video_Playback: [v_sleepymole_en_title frame"), "the title's clip");

        WaitForButtons();
        App.Tap("Button_Next");
        App.WaitForScreen("Open your book at the first page.");
        Assert.DoesNotContain("Watch the story being signed.", App.Screen);
        App.WaitForScreen("Watch the story being signed.");
        Assert.Null(Sentence);
        WaitFor(() => Scanning, "the scan");
        Assert.DoesNotContain("Watch the story being signed.", App.Screen);
        WaitFor(() => App.Shown("Scan_Prompt"), "the scan prompt", 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ScanningFindsThePageFromALineWithTyposButNotOtherText()
    {
        // A camera whose picture is turned: the app tells the plug-in, which reads it upright.
        OpenBook("UNITY_CAMERA_ROTATION=90");
        ToScan();

        App.Do("camera Luna has a red balloon.");
        WaitFor(() => !App.Shown("Scan_Prompt"), "the prompt's hiding", 10);
        Host.Wait(10f);
        Assert.False(App.Shown("Scan_Prompt"));
        // Twelve seconds of scanning without a match bring the prompt back.
        WaitFor(() => App.Shown("Scan_Prompt"), "the prompt's return", 5);
        Assert.True(Scanning);
        Assert.DoesNotContain("vibrate", Host.Effects);
        Assert.Null(Sentence);

        App.Do("camera undar the gardn.");
        WaitFor(() => Host.Effects.Contains("vibrate"), "the vibration", 3);
        WaitFor(() => App.Shown("Scan_Fill"), "the transition");
        WaitForSentence(Page1);
        Assert.Contains("[camera off]", App.Screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ReadingAPagePlaysEachSentenceWithItsHighlightsAndButtons()
    {
        OpenBook();
        ToScan();
        App.Do("camera Mo the mole lives");

        // The letters come on (the last ones first), then the clip plays with its words highlighted.
        WaitFor(() => Sentence != null, "the sentence");
        Assert.NotEqual(Page1, Sentence);
        Assert.EndsWith(Sentence, Page1);
        WaitForSentence(Page1);
        App.Do("camera ");
        App.WaitForScreen("highlighted \"mole\"");
        Assert.Contains("Button_PauseReplay: [icon_pause]", App.Screen);
        Assert.False(App.Shown("Button_Next"));

        App.Tap("Button_PauseReplay");
        Assert.Contains("Button_PauseReplay: [icon_play]", App.Screen);
        string paused = Line("Video_Playback:");
        Host.Wait(1f);
        Assert.Equal(paused, Line("Video_Playback:"));
        App.Tap("Button_PauseReplay");
        Assert.Contains("Button_PauseReplay: [icon_pause]", App.Screen);
        Host.Wait(0.2f);
        Assert.NotEqual(paused, Line("Video_Playback:"));

        // At the end: no highlight, the playback buttons, and Replay plays the clip again.
        WaitForButtons();
        Assert.Contains("Video_Playback: [v_sleepymole_en_p1_0 frame 89]", App.Screen);
        Assert.Contains("Button_PauseReplay: [icon_replay]", App.Screen);
        Assert.DoesNotContain("highlighted", App.Screen);
        App.Tap("Button_PauseReplay");
        Assert.Contains("Button_PauseReplay: [icon_pause]", App.Screen);
        App.WaitForScreen("Video_Playback: [v_sleepymole_en_p1_0 frame 3");

        // Next and Previous step through the page's sentences; past its last one, back to the scan.
        App.Tap("Button_Next");
        WaitForSentence(Page1_1);
        App.WaitForScreen("Video_Playback: [v_sleepymole_en_p1_1");
        WaitForButtons();
        App.Tap("Button_Previous");
        WaitForSentence(Page1);
        Host.Wait(1f);
        App.Tap("Button_Next");
        WaitForSentence(Page1_1);
        App.Tap("Button_Next");
        WaitForSentence(Page1_2);
        WaitForButtons();
        App.Tap("Button_Next");
        WaitFor(() => Scanning, "the scan");
        Assert.Null(Sentence);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PageIDsWithADotAreReadOnADeviceWhoseLocaleUsesADecimalComma()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            OpenBook();
            ToScan();
            ScanTo(Page1, Page1);
            WaitForButtons();
            App.Tap("Button_Next");
            WaitForSentence(Page1_1);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FinishingABookShowsFinishedWhereReadAgainStartsAtTheTitleAndHomeGoesHome()
    {
        OpenBook();
        ToScan();
        ScanTo(Page2, Page2);
        WaitForButtons();
        App.Tap("Button_Next");
        WaitForSentence(Page2_1);
        WaitForButtons();

        App.Tap("Button_Next");
        App.WaitForScreen("Video_Wave: [aa_ss_v_star_wave frame");
        WaitFor(() => App.Shown("BG_Turquoise"), "the turquoise background", 5);
        App.WaitForScreen("Read again");
        Assert.True(App.Shown("Image_Finished"));
        Assert.Null(Sentence);

        // Read again: the title, then on through the scan; the last sentence finishes the book again.
        App.Tap("Button_ReadAgain");
        WaitForSentence(Title);
        App.WaitForScreen("Video_Playback: [v_sleepymole_en_title frame");
        ToScan();
        ScanTo("and ready to play.", Page2_1);
        WaitForButtons();
        App.Tap("Button_Next");
        App.WaitForScreen("Read again");

        App.Tap("Button_Home");
        WaitFor(() => App.Shown("Button_Book"), "Home");
        Assert.Contains("Label_BookName: \"The Sleepy Mole\"", App.Screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLastSentenceOnTwoLinesLeavesLineByLine()
    {
        // The server's last sentence breaks onto a second line; a scan of that line opens it.
        string database = Path.Combine(App.NewDataFolder(), "database.json");
        var tree = JsonNode.Parse(File.ReadAllText(Path.Combine(Host.ProjectFolder, "stubs", "Firebase", "database.json")));
        tree["BookContent"]["sleepymole"]["en"]["Pages"].AsArray().First(p => (string)p["PageID"] == "2.1")["Text"] = "Now Mo is awake<br>and ready to play.";
        File.WriteAllText(database, tree.ToJsonString());
        OpenBook("FIREBASE_DATABASE_FILE=" + database);
        ToScan();
        App.Do("camera and ready to play.");
        App.WaitForScreen("and ready to play.");
        App.Do("camera ");
        WaitForButtons();

        // Finishing the book takes the letters off one a frame, each line from its own first letter: all are gone within 1.5 s.
        App.Tap("Button_Next");
        WaitFor(() => Sentence == null, "the letters' exit", 1f);
        App.WaitForScreen("Read again");
    }

    [Fact]
    public void HighlightsLightOnlyInsideTheirFrameRangesLettersBeforeWords()
    {
        OpenBook();
        ToScan();
        ScanTo(Page1, Page1);

        // Page 1: letters 1 and 2 over frames 6-12 and 12-18; words 1 over 6-18, 2 over 18-29, 3 over 29-40.
        var video = GameObject.Find("Panel_Read").GetComponent<VideoPlayer>();
        var label = GameObject.Find("Label_Sentence").GetComponent<TextMeshProUGUI>();
        var seen = new Dictionary<long, string>();
        WaitFor(() =>
        {
            if (video.isPlaying) seen[video.frame] = string.Join(",", label.GetMarkedText());
            return video.frame >= 31;
        }, "frame 31");

        Assert.Equal("", seen[6]);
        Assert.Equal("M", seen[7]);
        Assert.Equal("M", seen[11]);
        Assert.Equal("Mo", seen[12]);
        Assert.Equal("o", seen[13]);
        Assert.Equal("o", seen[17]);
        Assert.Equal("", seen[18]);
        Assert.Equal("the", seen[19]);
        Assert.Equal("the", seen[28]);
        Assert.Equal("", seen[29]);
        Assert.Equal("mole", seen[30]);
    }

    [Fact]
    public void PreviousLeavesTheTitleForHomeAndStepsBackFromAScannedSentenceToTheScan()
    {
        OpenBook();
        WaitForButtons();
        App.Tap("Button_Previous");
        WaitFor(() => App.Shown("Button_Book"), "Home");
        Assert.Null(Sentence);

        App.Tap("Button_Book");
        WaitForSentence(Title);
        ToScan();
        ScanTo("He likes to sleep all dya.", Page1_1);
        WaitForButtons();
        App.Tap("Button_Previous");
        WaitForSentence(Page1);
        App.WaitForScreen("Video_Playback: [v_sleepymole_en_p1_0");
        App.Tap("Button_Previous");
        WaitFor(() => Scanning, "the scan");
        Assert.Null(Sentence);
    }

    [Fact]
    public void ALaterScanOpensThePageItRecognised()
    {
        OpenBook();
        ToScan();
        ScanTo(Page2, Page2);
        WaitForButtons();
        App.Tap("Button_Previous");
        WaitFor(() => Scanning, "the scan");
        Host.Wait(2f);

        ScanTo("under the garden.", Page1);
        App.WaitForScreen("Video_Playback: [v_sleepymole_en_p1_0");
        Assert.Equal(2, Host.Effects.Count(e => e == "vibrate"));
    }
}
