/*
 * Tests for turning one page's JSON into a PageData and for matching scanned text to a book's
 * pages with PageRecogniser. Page builds a page from hand-made JSON, and Book wraps pages into a
 * BookContent. Recognise feeds scans in order and collects every page id raised through the static
 * PageRecognised event. Because that event is static, a test running alongside another could add
 * ids to the other's list, so the assembly attribute below runs all tests one at a time.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PageRecognitionTests
{
    // No app runs beside these tests: its scan and read screens listen for recognised pages too.
    public PageRecognitionTests() => UnityEngine.Host.Reset();

    /// <summary>
    /// The JSON is joined by hand with no escaping, so id, text and detection must hold no quote
    /// marks. Each page gets the video id "v_" plus its id plus ".webm", two word highlights and
    /// one letter highlight, each written as id,start,end and separated by semicolons.
    /// </summary>
    static PageData Page(string id, string text, string detection, string duplicate = null)
    {
        // With no duplicate given, the key is left out of the JSON entirely, so a page read this
        // way shows how a missing flag reads (false, per the last check below).
        string dup = duplicate == null ? "" : ",\"contains_duplicate_line\":\"" + duplicate + "\"";
        var json = new JSONObject("{\"PageID\":\"" + id + "\",\"Text\":\"" + text + "\",\"DetectionText\":\"" + detection +
            "\",\"videoID\":\"v_" + id + ".webm\",\"highlight_word\":\"1,6,18;2,18,29\",\"highlight_letter\":\"1,6,12\"" + dup + "}");
        var page = new PageData();
        page.ReadPageData(json, "book");
        return page;
    }

    /// <summary>
    /// The handler is removed in finally so that a scan that throws does not leave it on the static
    /// event. A scan that matches nothing adds nothing, so an empty result means no page was
    /// recognised.
    /// </summary>
    static List<float> Recognise(PageRecogniser recogniser, params string[] scans)
    {
        var found = new List<float>();
        PageRecogniser.OnPageRecognised handler = id => found.Add(id);
        PageRecogniser.PageRecognised += handler;
        try { foreach (var scan in scans) recogniser.RecognisePage(scan); }
        finally { PageRecogniser.PageRecognised -= handler; }
        return found;
    }

    static BookContent Book(params PageData[] pages) => new BookContent { pages = new List<PageData>(pages) };

    [Fact]
    public void ReadsOnePageFromItsJson()
    {
        // The leading space and the trailing bar check that the detection text is split at bars,
        // each part trimmed and the empty part after the last bar dropped.
        var page = Page("1.2", "The birds sing but Mo does not wake up.", " The birds sing but | Mo does not wake up.|", "true");

        // The id string "1.2" comes back as the float 1.2.
        Assert.Equal(1.2f, page.ReturnPageId());
        Assert.Equal("The birds sing but Mo does not wake up.", page.PageText());
        Assert.Equal("v_1.2.webm", page.VideoID());
        Assert.Equal(new[] { "The birds sing but", "Mo does not wake up." }, page.DetectionText());
        Assert.True(page.Contains_duplicate_line());
        var words = page.ReturnWordHighlights();
        Assert.Equal(2, words.Count);
        // The second word entry, "2,18,29", gives id 2, start frame 18 and end frame 29.
        Assert.Equal((2, 18, 29), (words[1].HighlightId(), words[1].StartFrame(), words[1].EndFrame()));
        var letter = Assert.Single(page.ReturnCharacterHighlights());
        Assert.Equal((1, 6, 12), (letter.HighlightId(), letter.StartFrame(), letter.EndFrame()));
        Assert.False(Page("2", "x", "x").Contains_duplicate_line());
    }

    [Fact]
    public void MatchesTheScanToThePageItMostResembles()
    {
        var recogniser = new PageRecogniser(Book(
            Page("1", "Mo the mole lives under the garden.", "Mo the mole lives|under the garden."),
            Page("2", "At night the moon comes out.", "At night the moon comes out.")));

        Assert.Equal(new[] { 2f }, Recognise(recogniser, "At night the moon comes out."));
        // A misspelled copy of page 1's second detection line still picks page 1, so a match does
        // not need exact text.
        Assert.Equal(new[] { 1f }, Recognise(recogniser, "undar the gardn."));
        Assert.Empty(Recognise(recogniser, "A whale swims in the deep blue sea."));
    }

    [Fact]
    public void IgnoresScansTooShortOrLongerThanEveryCandidate()
    {
        var recogniser = new PageRecogniser(Book(Page("1", "Up.", "Up.")));

        // A one-letter scan and a scan far longer than the only line are both ignored, while the
        // exact line matches.
        Assert.Empty(Recognise(recogniser, "U"));
        Assert.Empty(Recognise(recogniser, "Up. And away over the hills we go."));
        Assert.Equal(new[] { 1f }, Recognise(recogniser, "Up."));
    }

    [Fact]
    public void HandsOutPagesThatShareALineInTurn()
    {
        var recogniser = new PageRecogniser(Book(
            Page("1", "Knock knock, who is there?", "Knock knock, who is there?", "true"),
            Page("2", "The sun is hot today.", "The sun is hot today."),
            Page("3", "Knock knock, who is there?", "Knock knock, who is there?", "true")));

        // Pages 1 and 3 share a line and are both flagged. Three identical scans give 1, 3, 1:
        // each scan goes to the next flagged page in book order, wrapping after the last, and page
        // 2 is never chosen.
        Assert.Equal(new[] { 1f, 3f, 1f }, Recognise(recogniser,
            "Knock knock, who is there?", "Knock knock, who is there?", "Knock knock, who is there?"));

        // Reading the book again (its reset) starts the turns over at the first page.
        recogniser.resetDuplicatesCount();
        // After the reset the turns start at page 1, even though the last scan before it also gave
        // page 1.
        Assert.Equal(new[] { 1f, 3f }, Recognise(recogniser, "Knock knock, who is there?", "Knock knock, who is there?"));
    }
}
