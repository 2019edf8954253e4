/*
 * Keeps the app's downloaded content in memory as a singleton that survives scene loads:
 * per-language book libraries, localised book text, language names and interface copy. Lookups
 * read the active language from GameController each time, so the same call can return different
 * data after a language change. Two cache lists, refilled by GetAllBooksForCurrentLanguage, hold
 * the active language's library entries; the book and bundle lookups read those caches. Content is
 * saved and restored through DataController. Fetching a bundle is a chain of callbacks: manifest
 * URL, live CRC, local file check, then an update check or a download. The chain ends with a
 * completion or error event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Core.Controllers;
using Bellarel.StorySign.Core.Manifest;

public sealed class AppContent : MonoBehaviour
{
    public delegate void OnNewBundleDownloadComplete(string bundleID, string crc, string path, Manifest.BundleType bT);
    public static event OnNewBundleDownloadComplete BundleDownloadComplete;

    public delegate void OnDownloadBundleError(string bundleID);
    public static event OnDownloadBundleError DownloadBundleError;

    #region PROPERTIES
    public static AppContent Instance { get; private set; }

    [Tooltip("Doesn't affect builds")]
    public bool SkipIntroInEditor;
    public bool SkipIntroInDevBuilds;
    public bool ShowBookDataErrorsInConsole = true;

    /// <summary>
    /// One BookLibrary per language; each holds that language's entries.
    /// </summary>
    List<BookLibrary> bookLibrary = new List<BookLibrary>();
    /// <summary>
    /// Cache of the active language's library entries, filled only by GetAllBooksForCurrentLanguage
    /// and read by ReturnLocalBundleID and ReturnLocalCoverID.
    /// </summary>
    List<BookLibraryEntry> localBookLibrary = new List<BookLibraryEntry>();
    List<Languages> languages = new List<Languages>();
    List<LocalisedBookData> bookContent = new List<LocalisedBookData>();
    List<AppCopyEntry> appCopy = new List<AppCopyEntry>();
    /// <summary>
    /// The BookData of the entries in localBookLibrary, in the same order.
    /// </summary>
    List<BookData> allBooksForCurrentLangauge = new List<BookData>();
    #endregion

    #region UNITY_FUNCTIONS
    void Awake()
    {
        // The most recently woken instance becomes Instance, and DontDestroyOnLoad keeps it across
        // scene changes.
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        // Relies on AssetBundleController.Instance already existing when this object wakes.
        AssetBundleController.Instance.Initialise();
    }
    #endregion

    #region APP_COPY
    public void SetAppCopy(List<AppCopyEntry> copy)
    {
        appCopy = new List<AppCopyEntry>();
    }

    public void AddToAppCopy(AppCopyEntry copy)
    {
        appCopy.Add(copy);
    }
    #endregion

    #region BOOKLIBRARY
    public void SetBookLibrary(List<BookLibrary> lib)
    {
        bookLibrary = new List<BookLibrary>(lib);
    }

    public void AddToBookLibrary(BookLibrary book)
    {
        bookLibrary.Add(book);
    }

    public void AddToLanguages(Languages language)
    {
        languages.Add(language);
    }
    #endregion

    #region BOOKDATA
    public void UpdateBookContent(LocalisedBookData bookData)
    {
        bookContent.Add(bookData);
    }
    #endregion

    #region GET_CONTENT
    public List<string> AllLanguageIDs()
    {
        List < string > langs= new List<string>();

        for (int i = 0; i < languages.Count; i++)
        {
            langs.Add(languages[i].language);
        }

        return langs;
    }

    public string ReturnLocalisedString(Manifest.APPCOPY copyType)
    {
        var returnString = string.Empty;
        var activeLanguage = GameController.Instance.CurrentLanguage();

        // The outer loop does not stop on a match, so if two entries share a copyType, the last
        // one that has the active language wins. The result is an empty string when nothing
        // matches.
        for (int i = 0; i < appCopy.Count; i++)
        {
            if (appCopy[i].copyType.Equals(copyType))
            {
                for (int j = 0; j < appCopy[i].copy.Count; j++)
                {
                    if (appCopy[i].copy[j].language.Equals(activeLanguage))
                    {
                        returnString = appCopy[i].copy[j].copy;
                        break;
                    }
                }
            }
        }

        return returnString;
    }

    public BookContent ReturnContentForBook(BookData bd)
    {
        var lang = GameController.Instance.CurrentLanguage();

        // Returns the first entry that matches both the book ID and the active language, or null.
        for (int i = 0; i < bookContent.Count; i++)
        {
            if (bookContent[i].bookID.Equals(bd.ID))
            {
                for (int j = 0; j < bookContent[i].books.Count; j++)
                {
                    if (bookContent[i].books[j].language.Equals(lang))
                        return bookContent[i].books[j];
                }
            }
        }
        return null;
    }
    #endregion

    #region SAVE_LOAD
    public void SaveAppContent()
    {
        SavedAppContent newAppContent = new SavedAppContent();
        // Only the four source lists are saved; the two per-language caches are rebuilt from
        // bookLibrary.
        newAppContent.SetSaveData(bookLibrary, languages, bookContent, appCopy);
        DataController.Instance.SaveAppContent(newAppContent);
    }

    public void LoadAppContent()
    {
        SavedAppContent savedAppContent = DataController.Instance.LoadAppContent();
        // Each list is rebuilt as a new List, so later edits here don't change the collections
        // that were returned. The caches are not refilled here.
        bookLibrary = new List<BookLibrary>(savedAppContent.BookLibrary());
        languages = new List<Languages>(savedAppContent.Languages());
        bookContent = new List<LocalisedBookData>(savedAppContent.BookContent());
        appCopy = new List<AppCopyEntry>(savedAppContent.AppCopy());
    }
    #endregion

    #region LOCALISED_CONTENT
    public void GetAllBooksForCurrentLanguage()
    {
        // Both caches are cleared first, so a language with no library leaves them empty.
        allBooksForCurrentLangauge.Clear();
        localBookLibrary.Clear();

        var activeLanguage = GameController.Instance.CurrentLanguage();

        for (int i = 0; i < bookLibrary.Count; i++)
        {
            // Entries from every library whose language matches are appended.
            if (bookLibrary[i].language.Equals(activeLanguage))
            {
                for (int j = 0; j < bookLibrary[i].library.Count; j++)
                {
                    localBookLibrary.Add( bookLibrary[i].library[j] );
                    allBooksForCurrentLangauge.Add( bookLibrary[i].library[j].bookData );
                }
            }
        }
    }

    public bool UpdateCarouselSizeForLibrary()
    {
        var currentLanguage = GameController.Instance.CurrentLanguage();
        // The saved size is read before the new count is stored. For example, with 5 saved and 7
        // now, it returns true and stores 7, so the next call returns false. A saved size of 0
        // always gives false.
        var applibsize = DataController.Instance.GetLibrarySize(currentLanguage.ToString());

        DataController.Instance.SaveLibrarySize(currentLanguage.ToString(), localBookLibrary.Count);

        return applibsize > 0 && localBookLibrary.Count > applibsize;
    }

    public List<BookData> ReturnAllBookDataForCurrentLangauge()
    {
        // The cache is refilled only when it is empty, so after a language change
        // GetAllBooksForCurrentLanguage must be called to replace it. The live list is returned,
        // not a copy.
        if (allBooksForCurrentLangauge.Count <= 0)
        {
            GetAllBooksForCurrentLanguage();
        }
        return allBooksForCurrentLangauge;
    }

    public int NumberOfBooksForActiveLanguage()
    {
        var retVal = 0;
        var activeLanguage = GameController.Instance.CurrentLanguage();

        // Counts only the first matching library, while GetAllBooksForCurrentLanguage appends
        // entries from every matching one.
        for (int i = 0; i < bookLibrary.Count; i++)
        {
            if (bookLibrary[i].language.Equals(activeLanguage))
            {
                retVal = bookLibrary[i].library.Count;
                break;
            }
        }
        return retVal;
    }

    public BookData ReturnLocalisedBookData(string bookID)
    {
        if (allBooksForCurrentLangauge.Count <= 0)
        {
            GetAllBooksForCurrentLanguage();
        }

        for (int i = 0; i < allBooksForCurrentLangauge.Count; i++)
        {
            if (allBooksForCurrentLangauge[i].ID.Equals(bookID))
            {
                return allBooksForCurrentLangauge[i];
            }
        }
        return null;
    }

    public string ReturnLocalisedBookName(string bookID)
    {
        BookData b = ReturnLocalisedBookData(bookID);
        return b.name;
    }

    public string ReturnLocalisedBookAuthor(string bookID)
    {
        BookData b = ReturnLocalisedBookData(bookID);
        return b.author;
    }

    public void ClearCurrentData()
    {
        // The two per-language caches are not cleared, so bundle and cover lookups keep returning
        // the old entries until GetAllBooksForCurrentLanguage runs again.
        bookContent.Clear();
        bookLibrary.Clear();
        languages.Clear();
        appCopy.Clear();
    }

    public string ReturnLocalisedLanguageID(string id)
    {
        var returnString = string.Empty;

        // Finds the active language's list of language names, then the display name for id within
        // it. An empty string is returned when either step fails.
        for (int i = 0; i < languages.Count; i++)
        {
            if (languages[i].language.Equals(GameController.Instance.CurrentLanguage()))
            {
                for (int j = 0; j < languages[i].languageData.Count; j++)
                {
                    if (languages[i].languageData[j].language.Equals(id))
                    {
                        returnString = languages[i].languageData[j].name;
                        break;
                    }
                }
            }
        }

        return returnString;
    }
    #endregion

    #region Bundles
    public string ReturnLocalBundleID(string bookID)
    {
        // Searches only the cached active-language entries, so it returns null until
        // GetAllBooksForCurrentLanguage has run.
        for (int i = 0; i < localBookLibrary.Count; i++)
        {
            if (localBookLibrary[i].bookData.ID.Equals(bookID))
            {
                return localBookLibrary[i].bundleID;
            }
        }

        return null;
    }

    public string ReturnLocalCoverID(string bookID)
    {
        for (int i = 0; i < localBookLibrary.Count; i++)
        {
            if (localBookLibrary[i].bookData.ID.Equals(bookID))
            {
                return localBookLibrary[i].coverID;
            }
        }

        return null;
    }

    public void DownloadBundle(string bundleID, Manifest.BundleType bundleType)
    {
        // Starts the fetch chain. The callback passed here is ManifestURL, and each later step is
        // started by the callback of the one before.
        GetFirebaseData.Instance.GetBundleManifestURL(bundleID, bundleType, ManifestURL);
    }

    void ManifestURL(string result, string bundleID, Manifest.BundleType bT)
    {
        
        // A null or empty manifest URL shows the DownloadError popup and raises
        // DownloadBundleError; no further steps run.
        if (result == null ||result.Length == 0)
        {
            //Error Downloading manifest. Can't continue.
            Popup.Instance.ShowPopup(Manifest.PopupMessage.DownloadError);
            if (DownloadBundleError != null)
            {
                DownloadBundleError(bundleID);
            }
            return;
        }

        // The CRC coroutine passes its result to CheckIfBundleExistsLocally.
        StartCoroutine(GetFirebaseData.Instance.GetLiveBundleCRC(result, bundleID, bT, CheckIfBundleExistsLocally));
    }
    //Step 2. Check if we already have this bundle available
    void CheckIfBundleExistsLocally(string crc, string bundleID, string url, Manifest.BundleType bT)
    {
        // Only the file's existence is checked. When it exists, AssetBundleController decides
        // whether to update, and no event from this class is raised on that path.
        if (IsBundleDownloaded(bundleID))
        {
            StartCoroutine(AssetBundleController.Instance.CheckIfBundleRequiresUpdating(bundleID, crc, bT));
        }
        else
        {
            // The method group DownloadBundle resolves by the delegate's signature to the
            // four-argument overload below, not to the public entry point.
            GetFirebaseData.Instance.GetBundleURL(bundleID, crc, bT, DownloadBundle);
        }
    }
    //Step 3. Download and save the bundle
    void DownloadBundle(string url, string bundleID, string crc, Manifest.BundleType bT)
    {
        // A null URL ends the chain, and listeners get the error event.
        if (url == null)
        {
            if (DownloadBundleError != null)
            {
                DownloadBundleError(bundleID);
            }
            return;
        }
        // The save coroutine reports back to DownloadAndSaveComplete.
        StartCoroutine(GetFirebaseData.Instance.DownloadAndSaveAssetBundle(url, bundleID, crc, bT, DownloadAndSaveComplete));
    }

    void DownloadAndSaveComplete(bool result, string bundleID, string crc_bundleType, string path)
    {
        if (result)
        {
            // The combined string is expected as crc, underscore, BundleType name. For example,
            // "12345_Covers" gives crc "12345" and BundleType.Covers. Enum.Parse throws if the
            // second part is not a member name.
            string[] split = crc_bundleType.Split('_');
            string crc = split[0];
            Manifest.BundleType bT = (Manifest.BundleType)Enum.Parse(typeof(Manifest.BundleType), split[1]);

            if (BundleDownloadComplete != null)
            {
                BundleDownloadComplete(bundleID,crc,path, bT);
            }
        }
        else if (DownloadBundleError != null)
        {
            DownloadBundleError(bundleID);
        }
    }

    #endregion

    #region BOOL_FUNCTIONS

    bool IsBundleDownloaded(string bundleID)
    {
        // The path is the persistent data folder plus the bundle ID, the same one
        // GetAssetBundleFromLocalStorage loads from.
        return System.IO.File.Exists(Manifest.LocalStoragePath() + bundleID);
    }

    #endregion

    #region COROUTINES

    //get bundle
    IEnumerator GetAssetBundleFromLocalStorage(string bundleID, System.Action<AssetBundle> result)
    {
        string path = Manifest.LocalStoragePath() + bundleID;
        result(null);
        AssetBundleCreateRequest bundle = AssetBundle.LoadFromFileAsync(path);
        // Yielding the request suspends the coroutine until the asynchronous load finishes.
        yield return bundle;

        // A file that isn't a readable bundle yields a null assetBundle, and null is passed to the
        // callback.
        AssetBundle loadedBundle = bundle.assetBundle;
        if (loadedBundle == null)
        {
            result(null);
        }
        else
        {
            result(loadedBundle);
        }        
    }
    #endregion
}
