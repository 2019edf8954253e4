/*
 * Holds downloaded app content for local caching: book libraries, languages, per-book content and
 * app copy. All four are set together through SetSaveData and read back through getters that
 * return the stored lists themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;

[RuntimeSerializable]
public sealed class SavedAppContent {

    [RuntimeSerializeField]
    private List<BookLibrary> bookLibrary = new List<BookLibrary>();
    [RuntimeSerializeField]
    private List<Languages> languages = new List<Languages>();
    [RuntimeSerializeField]
    private List<LocalisedBookData> bookContent = new List<LocalisedBookData>();
    [RuntimeSerializeField]
    private List<AppCopyEntry> appCopy = new List<AppCopyEntry>();

    /// <summary>
    /// Each list is copied into a new List, so adding to or removing from the caller's lists later
    /// leaves the saved data unchanged, though the elements are the same objects. A null argument
    /// makes the List constructor throw.
    /// </summary>
    public void SetSaveData(List<BookLibrary> libraryData, List<Languages> languageData, List<LocalisedBookData> bookContentData, List<AppCopyEntry> copy) {
        //for mobile we want to cache data locally
        bookLibrary = new List<BookLibrary>(libraryData);
        languages = new List<Languages>(languageData);
        bookContent = new List<LocalisedBookData>(bookContentData);
        appCopy = new List<AppCopyEntry>(copy);
    }

    public List<BookLibrary> BookLibrary() {
        return bookLibrary;
    }

    public List<Languages> Languages() {
        return languages;
    }

    public List<LocalisedBookData> BookContent() {
        return bookContent;
    }

    public List<AppCopyEntry> AppCopy() {
        return appCopy;
    }

}
