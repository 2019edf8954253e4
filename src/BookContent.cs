/*
 * Holds one book's content in one language, with pages keyed by a float page ID so that fractional
 * IDs such as 3.5 sit under whole page 3.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class BookContent {
    public BookData bookData;
    public string language;
    public List<PageData> pages = new List<PageData>();

    /// <summary>
    /// Collects every page whose ID lies in [floor(pageID), floor(pageID) + 1), in list order, e.g.
    /// 3.7 gives pages 3 and 3.5 but not 4.
    /// </summary>
    public List<PageData> GetAllContentForPage(float pageID) {
        List<PageData> data = new List<PageData>();

        var basePage = Mathf.Floor(pageID);
        for (int i = 0; i < pages.Count; i++) {
            var pageIDCheck = pages[i].ReturnPageId();
            if (pageIDCheck >= basePage && pageIDCheck < basePage + 1) {
                data.Add(pages[i]);
            }
        }
        return data;
    }

    /// <summary>
    /// Matches the page ID as an exact float; the first match wins, and null is returned when none
    /// matches.
    /// </summary>
    public string GetPageText(float pageID) {
        for (int i = 0; i < pages.Count; i++) {
            if (pages[i].ReturnPageId().Equals(pageID)) {
                return pages[i].PageText();
            }
        }
        return null;
    }

    /// <summary>
    /// Same exact-match rule as GetPageText, returning the video ID.
    /// </summary>
    public string GetVideoId(float pageID) {
        for (int i = 0; i < pages.Count; i++) {
            if (pages[i].ReturnPageId().Equals(pageID)) {
                return pages[i].VideoID();
            }
        }
        return null;
    }
}
