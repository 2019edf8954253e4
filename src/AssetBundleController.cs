/*
 * Loads and tracks Unity asset bundles, keeps a saved record of the downloaded ones, compares that
 * record with live crc values and downloads what differs. It holds three bundle slots: the UI
 * bundle from streaming assets, the covers bundle for the current language, and one book bundle.
 * An update pass runs CheckForRequiredAssetBundleUpdates, which fills requiredBundleUpdates, then
 * UpdateBundles, which downloads each entry and raises UpdateCheckCompleted. Each remote step ends
 * in a callback that clears checkInProgress or updateInProgress, and the coroutines poll those
 * flags. The coroutines and callbacks share bundleBeingChecked, so only one pass should run at a
 * time.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Storage;
using UnityEngine.Networking;
using Firebase.Database;
using GameFramework.Core.Controllers;
using Bellarel.StorySign.Core.Manifest;
using UnityEngine.Video;

public sealed class AssetBundleController : MonoBehaviour {
  
    /// <summary>
    /// Singleton reference, set in Awake or by the Instance getter when no component exists yet.
    /// </summary>
    private static AssetBundleController i;
    /// <summary>
    /// Saved record of downloaded bundles, loaded in Awake; every change made here is written back
    /// through SaveBundleData.
    /// </summary>
    private DownloadedAssetBundles localBundles;

    //bundles
    private AssetBundle coversBundle;
    private AssetBundle uiBundle;
    private AssetBundle bookBundle;

    //update vars
    private bool checkInProgress = false;
    /// <summary>
    /// Polled by UpdateBundles; cleared when the download chain for the current entry ends, whether
    /// or not it succeeded.
    /// </summary>
    private bool updateInProgress = false;
    /// <summary>
    /// CheckForRequiredCoversBundle waits while this is true before it queues the covers entry.
    /// </summary>
    private bool gettingCoverDownloadData = false;
    /// <summary>
    /// Download URL kept between DownloadBundle and UpdateCRCCurrentUpdateBundle while the live crc
    /// is fetched first.
    /// </summary>
    private string bundleURL = string.Empty;
    /// <summary>
    /// During the check phase this is the saved record itself; during updates it is the copy in
    /// requiredBundleUpdates, so crc writes in UpdateCRCCurrentUpdateBundle touch only the copy.
    /// </summary>
    private LocalAssetBundle bundleBeingChecked = null;
    /// <summary>
    /// Rebuilt on every check; entries are copies carrying the live crc, so the saved record only
    /// changes when a download succeeds.
    /// </summary>
    private List<LocalAssetBundle> requiredBundleUpdates = new List<LocalAssetBundle>();

    public delegate void OnAssetBundleEvent();
    public static event OnAssetBundleEvent CoversBundleLoaded;

    /// <summary>
    /// The arguments are a 1-based position and a total, e.g. the second of five bundles is
    /// reported as (2, 5).
    /// </summary>
    public delegate void OnContentUpdateProgress(int i, int of);
    public static event OnAssetBundleEvent UpdateCheckCompleted;
    public static event OnContentUpdateProgress CheckingForContentUpdate;
    public static event OnContentUpdateProgress DownloadingContentUpdate;

    /// <summary>
    /// Creates a persistent GameObject with this component on first access. AddComponent runs
    /// Awake, which also sets the reference, and DontDestroyOnLoad keeps the object across scene
    /// loads.
    /// </summary>
    public static AssetBundleController Instance {
        get {
            if (i == null) {
                GameObject controller = new GameObject();
                controller.name = "AssetBundleController";
                i = controller.AddComponent<AssetBundleController>();
                DontDestroyOnLoad(controller);
            }
            return i;
        }
    }

    /// <summary>
    /// Overwrites the singleton reference with this component and reads the saved bundle record
    /// before anything queries it. It then loads the UI bundle so UI lookups work at once.
    /// </summary>
    void Awake() {
        i = this;
        localBundles = DataController.Instance.LoadDownloadedAssetBundles();
        LoadDefaultUIBundle();
    }

    /// <summary>
    /// Null when no covers bundle is loaded, or when the asset is missing or is not a Sprite.
    /// </summary>
    public Sprite ReturnBookCoverAsset(string assetID) {
        if (coversBundle != null) {
            return coversBundle.LoadAsset(assetID, typeof(Sprite)) as Sprite;
        }
        return null;
    }

    /// <summary>
    /// Depends on the UI bundle loaded in Awake.
    /// </summary>
    public Sprite ReturnUIAsset(string assetID) {
        return uiBundle.LoadAsset(assetID, typeof(Sprite)) as Sprite;
    }

    public VideoClip ReturnVideoAsset(string assetID) {
        return uiBundle.LoadAsset(assetID, typeof(VideoClip)) as VideoClip;
    }

    /// <summary>
    /// Clearing the fields lets later loads and null checks see that nothing is loaded; called when
    /// the game language changes.
    /// </summary>
    public void UnloadCurrentBookAndCoverBundles() {
        if (coversBundle != null) {
            UnloadBundle(coversBundle);
            coversBundle = null;
        }
        if (bookBundle != null) {
            UnloadBundle(bookBundle);
            bookBundle = null;
        }
    }

    public void UnloadBookBundle() {
        if (bookBundle != null) {
            UnloadBundle(bookBundle);
            bookBundle = null;
        }
    }

    /// <summary>
    /// The covers bundle name is the book bundle prefix plus the lowercased language, e.g. language
    /// EN gives prefix + "en". The file path comes from the saved record, and if none exists only a
    /// warning is logged. CoversBundleLoaded is raised in both cases, so listeners must cope with
    /// no covers being loaded.
    /// </summary>
    public void LoadRequiredCoversBundle() {
        if (coversBundle != null) {
            UnloadBundle(coversBundle);
        }
        var bundleName = Bellarel.StorySign.Core.Manifest.Manifest.BookBundlePrefix() + GameController.Instance.CurrentLanguage().ToString().ToLower();
        var path = ReturnPathToBundle(bundleName);
        if (path != null && path.Length > 0) {
            coversBundle = AssetBundle.LoadFromFile(path);
        } else {
            Debug.LogWarning("No Books Bundle Availble");
        }
        if (CoversBundleLoaded != null) {
            CoversBundleLoaded();
        }
    }

    /// <summary>
    /// The path is streamingAssetsPath + "/Android/" + the UI bundle name from Manifest.
    /// </summary>
    void LoadDefaultUIBundle() {
        string path = Application.streamingAssetsPath + "/Android/" + Manifest.UIBundleName();
        uiBundle = AssetBundle.LoadFromFile(path);
    }

    /// <summary>
    /// Only one book bundle is held, so the previous one is unloaded before the file at path is
    /// loaded. On a failed load null is returned and bookBundle stays null.
    /// </summary>
    public AssetBundle ReturnBookBundle(string path) {
        if (bookBundle != null) {
            UnloadBundle(bookBundle);
            bookBundle = null;
        }
        var loadedBundle = AssetBundle.LoadFromFile(path);
        if (loadedBundle == null) {
            return null;
        }
        bookBundle = loadedBundle;
        return loadedBundle;
    }

    /// <summary>
    /// Scans every loaded bundle, including ones not held in this class's fields, and returns the
    /// first whose name equals bundleID exactly; null if none matches.
    /// </summary>
    public AssetBundle ReturnAssetBundle(string bundleID) {
        var loadedBundles = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles());
        for (int i = 0; i < loadedBundles.Count; i++) {
            if (loadedBundles[i].name.Equals(bundleID)) {
                return loadedBundles[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Uses the same ID rule as LoadRequiredCoversBundle. When no saved record exists, it queues an
    /// entry with no crc, which makes DownloadBundle fetch the live crc before downloading.
    /// </summary>
    IEnumerator CheckForRequiredCoversBundle() {
        string requiredCoversID = Manifest.BookBundlePrefix() + GameController.Instance.CurrentLanguage().ToString().ToLower();
        if (!IsBundleAvailable(requiredCoversID)) {
            //required covers bundle isn't available, add it to the updates list
            LocalAssetBundle requiredBundle = new LocalAssetBundle {
                bundleID = requiredCoversID,
                bundleType = Manifest.BundleType.Covers
            };
            while (gettingCoverDownloadData) {
                yield return 0;
            }
            requiredBundleUpdates.Add(requiredBundle);
        }
    }

    public void Initialise() {

    }

    /// <summary>
    /// Paired with OnDisable, so a disabled controller stops reacting to downloads and language
    /// changes.
    /// </summary>
    private void OnEnable() {
        AppContent.BundleDownloadComplete += BundleDownloadedAndSaved;
        GameController.SetNewGameLanguage += LanguageChanged;
    }

    private void OnDisable() {
        AppContent.BundleDownloadComplete -= BundleDownloadedAndSaved;
        GameController.SetNewGameLanguage -= LanguageChanged;
    }

    /// <summary>
    /// The new language ID is not used; unloading makes the next covers and book loads pick the
    /// bundles for the new language.
    /// </summary>
    void LanguageChanged(string id) {
        UnloadCurrentBookAndCoverBundles();
    }

    /// <summary>
    /// Upserts the saved record by bundle ID. An existing entry gets only its crc replaced and
    /// keeps its path and type, while a new ID gets a full entry. The record is saved after each
    /// call, which is reached both from AppContent.BundleDownloadComplete and from
    /// DownloadAndSaveComplete.
    /// </summary>
    public void BundleDownloadedAndSaved(string id, string check, string assetPath, Manifest.BundleType bT) {
        bool alreadyExists = false;
        for (int i = 0; i < localBundles.bundleData.Count; i++) {
            if (localBundles.bundleData[i].bundleID.Equals(id)) {
                localBundles.bundleData[i].crc = check;
                alreadyExists = true;
                break;
            }
        }
        if (!alreadyExists) {
            LocalAssetBundle newBundle = new LocalAssetBundle() { bundleID = id, crc = check, path = assetPath, bundleType = bT };
            localBundles.bundleData.Add(newBundle);
        }
        SaveBundleData();
    }
    
    public void SaveBundleData() {
        DataController.Instance.SaveAssetBundleData(localBundles);
    }

    /// <summary>
    /// Deletes the file of the first entry with this ID and drops that entry; the record is saved
    /// even when no entry matched.
    /// </summary>
    public void RemoveSavedAssetBundle(string bundleID) {
        //loop through and find the AB, remove it from the list, then delete the associated file
        LocalAssetBundle loadedBundle = null;
        for (int i = 0; i < localBundles.bundleData.Count; i++) {
            if (localBundles.bundleData[i].bundleID.Equals(bundleID)) {
                loadedBundle = localBundles.bundleData[i];
                DeleteLocalFile(loadedBundle.path);
                break;
            }
        }
        if (loadedBundle != null) {
            localBundles.bundleData.Remove(loadedBundle);
        }
        SaveBundleData();
    }

    /// <summary>
    /// A bundle counts as available when a saved record exists; the file on disk is not checked.
    /// </summary>
    public bool IsBundleAvailable(string bundleID) {
        for (int i = 0; i < localBundles.bundleData.Count; i++) {
            if (localBundles.bundleData[i].bundleID.Equals(bundleID)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null when the ID has no saved record.
    /// </summary>
    public string ReturnPathToBundle(string bundleID) {
        for(int i = 0; i < localBundles.bundleData.Count; i++) {
            if (localBundles.bundleData[i].bundleID.Equals(bundleID)) {
                return localBundles.bundleData[i].path;
            }
        }
        return null;
    }

    /// <summary>
    /// File.Exists returns false for null or empty paths, so entries without a path are skipped
    /// without an exception.
    /// </summary>
    private void DeleteLocalFile(string file) {
        if (File.Exists(file)) {
            File.Delete(file);
        }
    }

    //check data
    public IEnumerator CheckForRequiredAssetBundleUpdates() {
        requiredBundleUpdates.Clear();
        //check covers bundle first, because we need to add it to the variable 
        yield return StartCoroutine(CheckForRequiredCoversBundle());
        //now check the bundles we currently have
        for (int i = 0; i < localBundles.bundleData.Count; i++) {
            bundleBeingChecked = localBundles.bundleData[i];
            checkInProgress = true;
            //send message back to loading screen
            if (CheckingForContentUpdate != null) {
                CheckingForContentUpdate(i + 1, localBundles.bundleData.Count);
            }
            GetFirebaseData.Instance.GetBundleManifestURL(bundleBeingChecked.bundleID, bundleBeingChecked.bundleType, ManifestURL);
            while (checkInProgress) {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
        }
        StartCoroutine(UpdateBundles());
        yield return null;
    }

    /// <summary>
    /// Downloads each queued entry in turn, waiting on updateInProgress and pausing 0.5 s between
    /// entries. UpdateCheckCompleted is raised after a final 0.5 s even when the list is empty.
    /// </summary>
    public IEnumerator UpdateBundles() {
        for (int i = 0; i < requiredBundleUpdates.Count; i++) {
            if (DownloadingContentUpdate != null) {
                DownloadingContentUpdate(i + 1, requiredBundleUpdates.Count);
            }
            updateInProgress = true;
            bundleBeingChecked = requiredBundleUpdates[i];
            GetFirebaseData.Instance.GetBundleURL(requiredBundleUpdates[i].bundleID, requiredBundleUpdates[i].crc, requiredBundleUpdates[i].bundleType, DownloadBundle);
            while (updateInProgress) {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(0.5f);
        UpdatesCompleted();
    }

    public void UpdatesCompleted() {
        if(UpdateCheckCompleted != null) {
            UpdateCheckCompleted();
        }
    }

    /// <summary>
    /// An empty URL ends this entry. A missing crc, as for a covers bundle queued by
    /// CheckForRequiredCoversBundle, means the manifest is fetched first to get the live crc.
    /// Otherwise the download starts with the crc found during the check.
    /// </summary>
    void DownloadBundle(string url, string bundleID, string crc, Manifest.BundleType bT) {
        if(url == null || url.Length <= 0) {
            updateInProgress = false;
            return;
        }
        if (crc == null || crc.Length == 0) {
            bundleURL = url;
            //get the online crc
            GetFirebaseData.Instance.GetBundleManifestURL(bundleID, bT, GetCRCAndUpdateCurrentUpdatingBundle);
        }else {
            StartCoroutine(GetFirebaseData.Instance.DownloadAndSaveAssetBundle(url, bundleID, crc, bT, DownloadAndSaveComplete));
        }
    }

    /// <summary>
    /// Second step of the missing-crc path: the manifest URL is used to read the live crc, and
    /// without a URL the entry ends.
    /// </summary>
    void GetCRCAndUpdateCurrentUpdatingBundle(string url, string bundleID, Manifest.BundleType bT) {
        if (url != null && url.Length > 0) {
            StartCoroutine(GetFirebaseData.Instance.GetLiveBundleCRC(url, bundleID, bT, UpdateCRCCurrentUpdateBundle));
        } else {
            updateInProgress = false;
            //error
        }
    }

    /// <summary>
    /// Last step of the missing-crc path: stores the live crc on the entry being updated and
    /// downloads from the URL kept in bundleURL.
    /// </summary>
    void UpdateCRCCurrentUpdateBundle(string crc, string bundle, string url, Manifest.BundleType bT) {
        if (crc != null && crc.Length > 0) {
            //download and save
            bundleBeingChecked.crc = crc;
            StartCoroutine(GetFirebaseData.Instance.DownloadAndSaveAssetBundle(bundleURL, bundle, crc, bT, DownloadAndSaveComplete));
        } else {
            updateInProgress = false;
        }
    }

    /// <summary>
    /// The third argument packs crc and bundle type joined by '_', e.g. "4821_Covers" gives crc
    /// "4821" and BundleType.Covers; Enum.Parse throws if the name is not a BundleType member. A
    /// failed download records nothing, but the flag is still cleared so UpdateBundles moves on.
    /// </summary>
    void DownloadAndSaveComplete(bool result, string bundleID, string crc_bundleType, string path) {
        if (result) {
            var parts = crc_bundleType.Split(new Char[] { '_' });
            string crc = parts[0];
            Manifest.BundleType bT = (Manifest.BundleType)Enum.Parse(typeof(Manifest.BundleType), parts[1]);
            BundleDownloadedAndSaved(bundleID, crc, path, bT);
        }
        updateInProgress = false;
    }

    /// <summary>
    /// A null manifest URL ends the check for this bundle with no update queued; otherwise the live
    /// crc is read with BundleUpdateResult as callback.
    /// </summary>
    void ManifestURL(string result, string bundleID, Manifest.BundleType bT) {
        if (result == null) {
            checkInProgress = false;
            updateInProgress = false;
            return;
        }
        StartCoroutine(GetFirebaseData.Instance.GetLiveBundleCRC(result, bundleID, bT, BundleUpdateResult));
    }

    /// <summary>
    /// Queues a copy carrying the live crc only when that crc is non-empty and differs from the
    /// saved one, so the saved record stays as is until a download succeeds. checkInProgress is
    /// cleared in every branch.
    /// </summary>
    void BundleUpdateResult(string crc, string bundleID, string url, Manifest.BundleType bT) {
        if (crc != null && crc.Length > 0) {
            if (!crc.Equals(bundleBeingChecked.crc)) {
                requiredBundleUpdates.Add(new LocalAssetBundle() { bundleID = bundleBeingChecked.bundleID, crc = crc, path = bundleBeingChecked.path, bundleType = bundleBeingChecked.bundleType });
                checkInProgress = false;
            } else {
                checkInProgress = false;
            }
        } else {
            checkInProgress = false;
        }
    }

    public IEnumerator CheckIfBundleRequiresUpdating(string bundleID, string crc, Manifest.BundleType bT) {
        string path = Manifest.LocalStoragePath() + bundleID;
        var bundle = AssetBundle.LoadFromFileAsync(path);
        yield return bundle;
        var loadedBundle = bundle.assetBundle;
        if (loadedBundle == null) {
        }
    }

    void UnloadBundle(string bundleID) {

    }

    /// <summary>
    /// Unload(true) also destroys assets already loaded from the bundle, so sprites or clips taken
    /// from it stop being valid. UnloadUnusedAssets then frees what nothing references.
    /// </summary>
    public void UnloadBundle(AssetBundle bundle) {
        bundle.Unload(true);
        bundle = null;
        Resources.UnloadUnusedAssets();
    }

}
