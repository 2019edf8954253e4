/*
 * Holds one page of a book: text, float page ID, video ID, detection phrases, and word and
 * character highlight lists. ReadPageData fills every field from a JSON object, passing each
 * string through ContentFormatter.ReturnFormattedString first. Missing text, page ID or video ID
 * is logged only when AppContent's ShowBookDataErrorsInConsole is set. Detection text is split on
 * '|', and highlights on ';' and then ','. The getters return the stored lists themselves, not
 * copies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class PageData {

    [RuntimeSerializeField]
    private float pageID;
    [RuntimeSerializeField]
    private string pageText = string.Empty;
    [RuntimeSerializeField]
    private List<string> detectionText = new List<string>();
    [RuntimeSerializeField]
    private List<HighlightData> highlight_words = new List<HighlightData>();
    [RuntimeSerializeField]
    private List<HighlightData> highlight_characters = new List<HighlightData>();
    [RuntimeSerializeField]
    private string videoId = string.Empty;
    [RuntimeSerializeField]
    private string contains_duplicate_line = string.Empty;

    public string PageText() {
        return pageText;
    }

    public string VideoID() {
        return videoId;
    }

    /// <summary>
    /// True only for the exact lowercase string "true"; the empty default gives false.
    /// </summary>
    public bool Contains_duplicate_line() {
        return contains_duplicate_line == "true";
    }

    public List<HighlightData> ReturnWordHighlights() {
        return highlight_words;
    }

    public List<HighlightData> ReturnCharacterHighlights() {
        return highlight_characters;
    }

    public List<string> DetectionText() {
        return detectionText;
    }

    public float ReturnPageId() {
        return pageID;
    }

    //READ DATA FUNCTIONS
    public void ReadPageData(JSONObject data, string bookID) {
        pageText = Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("Text").ToString());
        if (string.IsNullOrEmpty(pageText) && AppContent.Instance.ShowBookDataErrorsInConsole) {
            Debug.LogError("Page text is missing for Book: " + bookID + ". Check the book database. " + data.ToString());
        }
        var pageIDString = Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("PageID").ToString());
        // Invariant culture makes "2.5" parse the same on every device locale, and AllowThousands
        // also accepts "1,000". On failure TryParse leaves pageID at 0.
        if (!float.TryParse(pageIDString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pageID) && AppContent.Instance.ShowBookDataErrorsInConsole) {
            Debug.LogError("A PageID is either empty or not a number for Book: " + bookID + ". Check the book database. " + data.ToString());
        }
        videoId = Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("videoID").ToString());
        if (string.IsNullOrEmpty(videoId) && AppContent.Instance.ShowBookDataErrorsInConsole) {
            Debug.LogError("A VideoID is missing for Book: " + bookID + ". Check the book database. " + data.ToString());
        }
        // This field is optional; when it is absent the empty default stays, so
        // Contains_duplicate_line returns false.
        var containsDupeLine = data.GetField("contains_duplicate_line");
        if (containsDupeLine != null) {
            contains_duplicate_line = Bellarel.Utils.ContentFormatter.ReturnFormattedString(containsDupeLine.ToString());
        }
        // Detection phrases are appended to the existing list, so reading into the same object
        // twice repeats them.
        ReadDetectionText(Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("DetectionText").ToString()));
        // Highlights are parsed after videoId is set because ParseHighlightData puts the video ID
        // in its error messages. Both lists are replaced, not appended.
        highlight_characters = new List<HighlightData>(ParseHighlightData(Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("highlight_letter").ToString())));
        highlight_words = new List<HighlightData>(ParseHighlightData(Bellarel.Utils.ContentFormatter.ReturnFormattedString(data.GetField("highlight_word").ToString())));
    }

    //READ DATA FUNCTIONS
    private void ReadHighlightData(Firebase.Database.DataSnapshot data, List<HighlightData> to) {
        to = new List<HighlightData>(ParseHighlightData(data.Value.ToString()));
    }

    /// <summary>
    /// Splits on '|', skips empty parts and trims spaces from each, e.g. "cat | the dog|" adds
    /// "cat" and "the dog"; a part made only of spaces is added as an empty string. Text without
    /// '|' is added whole without trimming, and empty text adds nothing.
    /// </summary>
    private void ReadDetectionText(string data) {
        if (data.Length > 0) {
            if (data.Contains("|")) {
                string[] parts = data.Split(new char[] { '|' });
                if (parts.Length > 0) {
                    for (int i = 0; i < parts.Length; i++) {
                        if (parts[i].Length > 0) {
                            string td = parts[i].TrimStart(new char[] { ' ' });
                            td = td.TrimEnd(new char[] { ' ' });
                            detectionText.Add(td);
                        }
                    }
                }
            } else {
                detectionText.Add(data);
            }
        }
    }

    /// <summary>
    /// Each ';'-separated group is one highlight of three comma-separated integers, e.g.
    /// "1,10,20;2,21,30;" gives two highlights and skips the trailing empty group. Text without ';'
    /// is read as a single highlight, and empty text gives an empty list.
    /// </summary>
    private List<HighlightData> ParseHighlightData(string rawString) {
        List<HighlightData> data = new List<HighlightData>();
        if (rawString.Length > 0) {
            if (rawString.Contains(";")) {
                string[] highlights = rawString.Split(new char[] { ';' });
                for (int i = 0; i < highlights.Length; i++) {
                    if (highlights[i].Length > 0) {
                        string[] values = highlights[i].Split(new char[] { ',' });
                        HighlightData newHighlight = new HighlightData();
                        newHighlight.ReadHighlightData(values, videoId);
                        data.Add(newHighlight);
                    }
                }
            } else {
                string[] values = rawString.Split(new char[] { ',' });
                HighlightData newHighlight = new HighlightData();
                newHighlight.ReadHighlightData(values, videoId);
                data.Add(newHighlight);
            }
        }
        return data;
    }
}
