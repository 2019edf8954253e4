/*
 * Tests the app end to end: each launches it through App with FIREBASE_STORAGE_FOLDER pointing at
 * a private temporary copy of the server's storage, changes that copy (republishing, deleting or
 * moving bundle files) to steer the update screen, home and book downloads, then checks the screen
 * text, the files saved in the data folder and the bundle records. Host and the event fields are
 * static, so a test restores what it changes (FrameStep, event handlers) in finally blocks. Book
 * and Records read live app objects, so they are called only after a launch has reached home.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using GameFramework.Core.Controllers;
using UnityEngine;
using UnityEngine.Video;
using Xunit;
using Manifest = Bellarel.StorySign.Core.Manifest.Manifest;

public class BookTests
{
    /// <summary>A copy of the server's storage that a test may change (no underscores in the path).</summary>
    static string Storage()
    {
        // Every file under the project's storage folder is copied with its relative path kept, so
        // a test's deletes and republishes touch only its own copy.
        string from = Path.Combine(Host.ProjectFolder, "stubs", "Firebase", "storage");
        string to = Path.Combine(Path.GetTempPath(), "bookstorage" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return to;
    }

    static string BookData(string storage, string name) => Path.Combine(storage, "AppData", "BookData", name);

    /// <summary>The server gets a new version of a bundle: new content and a new CRC in its manifest.</summary>
    static void Republish(string file, long crc)
    {
        // Appending a newline makes the server's bytes differ from any saved copy; the manifest is
        // rewritten to hold only the CRC, e.g. crc 0xBEEF writes {"CRC": 48879}, which the last
        // test expects to find in the record as "BEEF".
        File.AppendAllText(file, "\n");
        File.WriteAllText(file + ".manifest", "{\"CRC\": " + crc + "}");
    }

    /// <summary>
    /// Only active panels with book data count; First throws when no such panel exists, so this is
    /// called only once home shows.
    /// </summary>
    static CarouselPanel_Book Book(string id) => Host.Objects.Select(g => g.GetComponent<CarouselPanel_Book>())
        .First(p => p != null && p.gameObject.activeInHierarchy && p.bookData != null && p.bookData.ID == id);

    /// <summary>Whether the display is still among the handlers of the download events it tracks.</summary>
    static bool Tracking(Bellarel.StorySign.BookStatusDisplay display) =>
        new[] { (typeof(AppContent), "BundleDownloadComplete"), (typeof(GetFirebaseData), "UpdateDownloadProgress"), (typeof(AppContent), "DownloadBundleError"), (typeof(GetFirebaseData), "DownloadFail") }
            .Select(e => (Delegate)e.Item1.GetField(e.Item2, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))
            .Any(d => d != null && d.GetInvocationList().Any(h => ReferenceEquals(h.Target, display)));

    /// <summary>
    /// Reloads the records as DataController has them saved; the tests compare their order, not
    /// just their contents.
    /// </summary>
    static List<LocalAssetBundle> Records() => DataController.Instance.LoadDownloadedAssetBundles().bundleData;

    static void WaitForHome()
    {
        if (!Host.WaitUntil(() => App.Shown("Button_Book"), 60)) throw new Exception("Home never showed:\n" + App.Screen);
    }

    [Fact]
    public void UpdateScreenFetchesTheCoversThenDownloadsChangedBundlesAndGoesHome()
    {
        string storage = Storage();
        // The same setting goes to every launch in this test, so each start reads the same server
        // copy.
        string server = "FIREBASE_STORAGE_FOLDER=" + storage;
        string data = App.Launch(null, server);
        App.WaitForScreen("Choose your sign language");
        App.Tap("Button_Language_FR");
        App.Tap("Button_ConfirmLanguage");
        App.Tap("Button_Agree");
        // French was chosen, so the labels are French; "1 sur 1" is a single bundle, the covers.
        App.WaitForScreen("Label_Progress: \"Téléchargement 1 sur 1\"");
        WaitForHome();
        string covers = Path.Combine(storage, "AppData", "Covers", "covers_fr");
        Assert.Equal(File.ReadAllText(covers), File.ReadAllText(Path.Combine(data, "covers_fr")));
        // Guards against the covers being written beside the data folder through a path joined
        // without a separator.
        Assert.False(File.Exists(data + "covers_fr"));
        Assert.Contains("[cover_sleepymole_fr]", App.Screen);

        // CRC 42 differs from the saved record, so the next start first checks ("Vérification")
        // and then downloads again.
        Republish(covers, 42);
        App.Launch(data, server);
        App.WaitForScreen("Label_Progress: \"Vérification 1 sur 1\"");
        App.WaitForScreen("Label_Progress: \"Téléchargement 1 sur 1\"");
        WaitForHome();
        Assert.Equal(File.ReadAllText(covers), File.ReadAllText(Path.Combine(data, "covers_fr")));

        App.Launch(data, server, "UNITY_OFFLINE=1");
        bool checkedOffline = false;
        // The |= runs on every poll, so seeing Label_Progress even once before home ends the wait
        // with checkedOffline set and fails the next assertion.
        Assert.True(Host.WaitUntil(() => (checkedOffline |= App.Screen.Contains("Label_Progress")) || App.Shown("Button_Book"), 30), App.Screen);
        Assert.False(checkedOffline, "the update screen counted bundles while offline");
        Assert.Contains("[cover_sleepymole_fr]", App.Screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UpdateScreenGoesHomeWhenTheServerLacksTheCoversManifest()
    {
        string storage = Storage();
        // Without the covers manifest the covers cannot be checked, yet home must still open with
        // blank covers and no covers record.
        File.Delete(Path.Combine(storage, "AppData", "Covers", "covers_en.manifest"));
        App.LaunchToHome("FIREBASE_STORAGE_FOLDER=" + storage);
        Assert.Contains("Cover: [sp_ui_cover_blank]", App.Screen);
        Assert.DoesNotContain(Records(), r => r.bundleID == "covers_en");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HomeShowsTheCoversThePresenterAndTheNewContentPopup()
    {
        // Offline, the first visit knows only the bundled library (two books) and has no covers bundle.
        string data = App.LaunchToHome("UNITY_OFFLINE=1");
        Host.Wait(2f);
        Assert.Contains("Cover: [sp_ui_cover_blank]", App.Screen);
        Assert.Contains("Label_Book: \"The Sleepy Mole\"", App.Screen);
        Assert.DoesNotContain("New books are available!", App.Screen);

        // Online, the server's library has a third book, and the covers bundle is fetched.
        App.Launch(data);
        WaitForHome();
        // Over 600 steps the loop records a frame only while the player plays and only when it
        // differs from the last one recorded, so played is the sequence of distinct frames shown.
        var player = Host.Find("Video_Presenter").GetComponent<VideoPlayer>();
        var played = new List<long>();
        for (int i = 0; i < 600; i++)
        {
            if (player.isPlaying && (played.Count == 0 || played[played.Count - 1] != player.frame)) played.Add(player.frame);
            Host.Step();
        }
        var screen = App.Screen;
        Assert.Contains("Image_Presenter: [v_mainmenu_unpremult frame", screen);
        Assert.Contains("Cover: [cover_benjibread_en]", screen);
        Assert.DoesNotContain("sp_ui_cover_blank", screen);
        Assert.Contains("Label_PopupMain: \"New books are available!\"", screen);

        // The presenter skids in and waves, then plays whole idle ranges, never jumping out.
        var range = MainMenu.PresenterAnimations.ToDictionary(a => a.anim, a => (first: a.start, last: a.end - 1));
        long skidIn = range[Manifest.Animations.SkidIn].first;
        // This count assumes Wave follows SkidIn directly: played must begin with every frame from
        // SkidIn's first to Wave's last, none skipped.
        int skidAndWave = (int)(range[Manifest.Animations.Wave].last - skidIn + 1);
        Assert.Equal(Enumerable.Range(0, skidAndWave).Select(f => skidIn + f), played.Take(skidAndWave));
        var idling = played.Skip(skidAndWave).ToList();
        var idles = new[] { Manifest.Animations.Point, Manifest.Animations.Idle_1, Manifest.Animations.Idle_2 }.Select(a => range[a]).ToList();
        // Every later frame lies inside an idle range, and each idle range must show both its
        // first and its last frame at least once.
        Assert.All(idling, f => Assert.Contains(idles, r => r.first <= f && f <= r.last));
        Assert.All(idles, r => Assert.True(idling.Contains(r.first) && idling.Contains(r.last), r + " never played whole"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OnADeviceThatSkipsFramesThePresenterStillIdlesWithoutJumpingOut()
    {
        // At 15 frames a second the 30 fps clip moves two frames a step, so an odd end frame is skipped.
        Host.FrameStep = 1f / 15f;
        try
        {
            App.LaunchToHome();
            var player = Host.Find("Video_Presenter").GetComponent<VideoPlayer>();
            var seen = new List<long>();
            for (int i = 0; i < 300; i++) { seen.Add(player.frame); Host.Step(); }
            // No sampled frame may pass the start of JumpOut, even when stepping by two frames
            // jumps over an idle range's odd last frame.
            long jumpOut = MainMenu.PresenterAnimations.First(a => a.anim == Manifest.Animations.JumpOut).start;
            Assert.True(player.isPlaying);
            Assert.DoesNotContain(seen, f => f > jumpOut);
        }
        finally { Host.FrameStep = 1f / 30f; }
    }

    [Fact]
    public void TappingABookDownloadsItWithAProgressBarAndTheBookmarkInfoDeletesIt()
    {
        // The server's book is large enough (about 1 MB) to take several frames to arrive.
        string storage = Storage();
        string bundle = BookData(storage, "sleepymole-en");
        // 1 << 20 is 1,048,576 leading spaces, enough that the fill amount can be caught strictly
        // between 0 and 1.
        File.WriteAllText(bundle, new string(' ', 1 << 20) + File.ReadAllText(bundle));
        string data = App.LaunchToHome("FIREBASE_STORAGE_FOLDER=" + storage);
        string saved = Path.Combine(data, "sleepymole-en");

        var book = Book("sleepymole");
        var fill = book.bookStatusDisplay.img_download_status;
        var tap = Commands.FindTarget("Button_Book");
        // The name Button_Book resolves to this book's container, so tapping it starts this book's
        // download.
        Assert.Same(book.rect_book_container.gameObject, tap);
        Assert.True(Host.WaitUntil(() => Host.Tappable(tap), 10) && Host.Tap(tap));
        var progress = new List<float>();
        Assert.True(Host.WaitUntil(() =>
        {
            // The fill amount is sampled only while its image is visible, until the book becomes
            // Available.
            if (Host.Visible(fill.gameObject)) progress.Add(fill.fillAmount);
            return book.bookState == Manifest.BookState.Available;
        }, 10), App.Screen);
        Assert.Contains(progress, p => p > 0f && p < 1f);
        Assert.Equal(File.ReadAllBytes(bundle), File.ReadAllBytes(saved));
        Host.Wait(1f);
        // After the download has finished, and a second has passed, the download label is hidden.
        Assert.False(Host.Visible(book.bookStatusDisplay.label_download.gameObject));

        // A fresh start must rebuild Available from the saved file and record alone.
        App.Launch(data, "FIREBASE_STORAGE_FOLDER=" + storage);
        WaitForHome();
        book = Book("sleepymole");
        Assert.Equal(Manifest.BookState.Available, book.bookState);

        App.Tap("Button_Bookmark");
        App.WaitForScreen("Label_Info_BookName: \"The Sleepy Mole\"");
        App.WaitForScreen("Label_Info_Author: \"Ada Finch\"");
        App.Tap("Button_Book");
        Host.Wait(2f);
        Assert.True(App.Shown("Button_Delete"), App.Screen);
        App.Tap("Button_Delete");
        App.WaitForScreen("Label_PopupMain: \"Delete this book?\"");
        // The file still exists while the confirmation popup shows; only Button_Confirm deletes
        // it.
        Assert.True(File.Exists(saved));
        App.Tap("Button_Confirm");
        Assert.True(Host.WaitUntil(() => book.bookState == Manifest.BookState.NotAvailable, 5));
        Assert.False(File.Exists(saved));
        Assert.DoesNotContain(Records(), r => r.bundleID == "sleepymole-en");
        Host.Wait(1f);
        Assert.True(Host.Visible(book.bookStatusDisplay.label_download.gameObject), App.Screen);
        Assert.Empty(Host.Errors);

        // A display destroyed (here by a new start of the app) while its download runs follows it no more.
        var display = book.bookStatusDisplay;
        tap = book.rect_book_container.gameObject;
        Assert.True(Host.WaitUntil(() => Host.Tappable(tap), 10) && Host.Tap(tap));
        // Tracking is checked before the new launch, so the later false result comes from the
        // display being destroyed, not from the download never having started.
        Assert.True(Host.WaitUntil(() => Tracking(display), 1));
        App.Launch(data, "FIREBASE_STORAGE_FOLDER=" + storage);
        Assert.False(Tracking(display), "a destroyed display still follows its download");
    }

    [Fact]
    public void ABookTheServerLacksShowsTheDownloadErrorAndCanBeTriedAgain()
    {
        string storage = Storage();
        string aside = Path.Combine(storage, "aside");
        Directory.CreateDirectory(aside);
        // Both the bundle and its manifest are moved aside, so the server lacks the book entirely;
        // moving them back lets Try Again succeed.
        foreach (var name in new[] { "sleepymole-en", "sleepymole-en.manifest" })
            File.Move(BookData(storage, name), Path.Combine(aside, name));
        string data = App.LaunchToHome("FIREBASE_STORAGE_FOLDER=" + storage);
        var book = Book("sleepymole");

        App.Tap("Button_Book");
        App.WaitForScreen("Label_PopupMain: \"The book could not be downloaded.\"");
        Assert.Equal(Manifest.BookState.NotAvailable, book.bookState);
        Assert.False(Tracking(book.bookStatusDisplay), "the display still follows the failed download");

        foreach (var name in new[] { "sleepymole-en", "sleepymole-en.manifest" })
            File.Move(Path.Combine(aside, name), BookData(storage, name));
        App.Tap("Button_TryAgain");
        Assert.True(Host.WaitUntil(() => book.bookState == Manifest.BookState.Available, 10), App.Screen);
        Assert.True(File.Exists(Path.Combine(data, "sleepymole-en")));
        Assert.Contains(Records(), r => r.bundleID == "sleepymole-en");
        Assert.False(Tracking(book.bookStatusDisplay), "the display still follows the finished download");
    }

    [Fact]
    public void ABookWhoseFileTheServerLacksShowsTheDownloadError()
    {
        string storage = Storage();
        // Only the bundle file is deleted; the manifest stays, so the error comes from the
        // download of the file itself.
        File.Delete(BookData(storage, "sleepymole-en"));
        App.LaunchToHome("FIREBASE_STORAGE_FOLDER=" + storage);
        var book = Book("sleepymole");

        App.Tap("Button_Book");
        App.WaitForScreen("Label_PopupMain: \"The book could not be downloaded.\"");
        Assert.Equal(Manifest.BookState.NotAvailable, book.bookState);
        App.Tap("Button_Close");
    }

    [Fact]
    public void BundleRecordsAreUpdatedNotAddedOnlyChangedCRCsAreQueuedAndRemovalDeletesFileAndRecord()
    {
        string storage = Storage();
        string data = App.LaunchToHome("FIREBASE_STORAGE_FOLDER=" + storage);
        var controller = AssetBundleController.Instance;
        // Host.Run calls the download directly, skipping the home screen's tap.
        Host.Run(() => AppContent.Instance.DownloadBundle("sleepymole-en", Manifest.BundleType.BookData));
        Assert.True(Host.WaitUntil(() => controller.IsBundleAvailable("sleepymole-en"), 10));
        // The covers CRC is kept to show that a check that does not change the covers leaves their
        // record alone.
        string coversCrc = Records().Single(r => r.bundleID == "covers_en").crc;

        // Only the book changes on the server; the check downloads it alone and updates its record.
        string bundle = BookData(storage, "sleepymole-en");
        Republish(bundle, 0xBEEF);
        var downloads = new List<(int, int)>();
        bool done = false;
        // Both handlers go on static events, and each subscription is removed in a finally block
        // so a failed assertion cannot leave a handler attached for later tests.
        AssetBundleController.OnContentUpdateProgress onDownload = (i, of) => downloads.Add((i, of));
        AssetBundleController.OnAssetBundleEvent onDone = () => done = true;
        void CheckForUpdates()
        {
            done = false;
            // The completion handler is attached before the check starts, so a check that
            // completes at once is still seen.
            AssetBundleController.UpdateCheckCompleted += onDone;
            try
            {
                Host.Run(() => controller.StartCoroutine(controller.CheckForRequiredAssetBundleUpdates()));
                Assert.True(Host.WaitUntil(() => done, 30));
            }
            finally
            {
                AssetBundleController.UpdateCheckCompleted -= onDone;
            }
        }
        AssetBundleController.DownloadingContentUpdate += onDownload;
        try { CheckForUpdates(); }
        finally { AssetBundleController.DownloadingContentUpdate -= onDownload; }
        // (1, 1) means one download of one: only the republished book was queued, not the covers.
        Assert.Equal(new[] { (1, 1) }, downloads);
        var records = Records();
        // The book's record stays second, in its old place: it was updated, not removed and
        // appended again.
        Assert.Equal(new[] { "covers_en", "sleepymole-en" }, records.Select(r => r.bundleID));
        Assert.Equal(new[] { coversCrc, "BEEF" }, records.Select(r => r.crc));
        string saved = Path.Combine(data, "sleepymole-en");
        Assert.Equal(File.ReadAllText(bundle), File.ReadAllText(saved));

        // Both change again, but the book's new file is not on the server yet: the covers are
        // saved, and the book keeps its old CRC so that a later check fetches it again.
        Republish(Path.Combine(storage, "AppData", "Covers", "covers_en"), 0xC0DE);
        Republish(bundle, 0xF00D);
        // The manifest now announces CRC F00D but the file is gone, so that download fails and the
        // book's record must keep BEEF.
        File.Delete(bundle);
        CheckForUpdates();
        Assert.Equal(new[] { "C0DE", "BEEF" }, Records().Select(r => r.crc));

        // Removing the book deletes its file and record but leaves the covers file and record in
        // place.
        Host.Run(() => controller.RemoveSavedAssetBundle("sleepymole-en"));
        Assert.False(File.Exists(saved));
        Assert.Equal(new[] { "covers_en" }, Records().Select(r => r.bundleID));
        Assert.True(File.Exists(Path.Combine(data, "covers_en")));
    }
}
