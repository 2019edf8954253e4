/*
 * Wraps PlayerPrefs for settings and saved data, keyed by the names of DataType.Name values, and
 * uses RSManager to store two serialized objects in PlayerPrefs. A lazily created singleton serves
 * all callers. Every save method ends with PlayerPrefs.Save, so each write reaches storage
 * immediately.
 */
using UnityEngine;
using GameFramework.Core.Manifest;
using VoxelBusters.RuntimeSerialization;
using VoxelBusters;

namespace GameFramework.Core.Controllers {
    public class DataController : MonoBehaviour {
        private static DataController instance;
        /// <summary>
        /// Adds the component to a new GameObject on first access; instance is assigned only here,
        /// so a DataController added any other way is never returned by Instance.
        /// </summary>
        public static DataController Instance {
            get {
                if (instance == null) {
                    GameObject loadedObject = new GameObject ();
                    instance = loadedObject.AddComponent<DataController> ();
                    loadedObject.name = "DataController";
                }
                return instance;
            }
        }

        private DataController () {
        }

        public void DeleteAll () {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save ();
        }

        /// <summary>
        /// Keys are the enum name, so for example DataType.Name.MusicState is stored under
        /// MusicState.
        /// </summary>
        public void SaveData (GameFramework.Core.Manifest.DataType.Name myData, int myValue) {
            PlayerPrefs.SetInt(myData.ToString (), myValue);
            WriteDataToDisk ();
        }

        public void SaveData (GameFramework.Core.Manifest.DataType.Name myData, string myValue) {
            PlayerPrefs.SetString(myData.ToString (), myValue);
            WriteDataToDisk ();
        }

        public void SaveData (GameFramework.Core.Manifest.DataType.Name myData, float myValue) {
            PlayerPrefs.SetFloat(myData.ToString (), myValue);
            WriteDataToDisk ();
        }

        public void SaveLibrarySize (string languageID, int myValue) {
            // The key joins the LibrarySize name with the lowercased language id, so EN is stored
            // as LibrarySize_en, and reads with en or EN share it.
            PlayerPrefs.SetInt(GameFramework.Core.Manifest.DataType.Name.LibrarySize + "_" + languageID.ToLower(), myValue);
            WriteDataToDisk ();
        }

        /// <summary>
        /// Returns 0, the PlayerPrefs default, when no size has been saved for that language.
        /// </summary>
        public int GetLibrarySize (string languageID) {
            return PlayerPrefs.GetInt(GameFramework.Core.Manifest.DataType.Name.LibrarySize + "_" + languageID.ToLower());
        }

        public void SaveCurrentLanguage (string id) {
            SaveData (GameFramework.Core.Manifest.DataType.Name.CurrentLanguage, id.ToString());
        }


        public string LoadCurrentLanguage () {
            return GetDataString (DataType.Name.CurrentLanguage);
        }


        /// <summary>
        /// Serialized into PlayerPrefs under the lowercased enum name, appcontent.
        /// </summary>
        public void SaveAppContent (SavedAppContent content) {
            RSManager.Serialize(content, GameFramework.Core.Manifest.DataType.Name.AppContent.ToString().ToLower(), eSaveTarget.PLAYER_PREFS);
            WriteDataToDisk ();
        }

        /// <summary>
        /// Fills a fresh SavedAppContent from the appcontent key and returns it.
        /// </summary>
        public SavedAppContent LoadAppContent () {
            SavedAppContent savedContent = new SavedAppContent();
            RSManager.Deserialize (GameFramework.Core.Manifest.DataType.Name.AppContent.ToString().ToLower(), savedContent);
            return savedContent;
        }


        public void SaveAssetBundleData (DownloadedAssetBundles data) {
            // Stored under assetbundledownloads, the lowercased enum name, the same way
            // SaveAppContent stores its object.
            RSManager.Serialize (data, GameFramework.Core.Manifest.DataType.Name.AssetBundleDownloads.ToString().ToLower(), eSaveTarget.PLAYER_PREFS);
            WriteDataToDisk ();
        }

        public DownloadedAssetBundles LoadDownloadedAssetBundles () {
    		DownloadedAssetBundles assetBundles = new DownloadedAssetBundles ();
            RSManager.Deserialize (GameFramework.Core.Manifest.DataType.Name.AssetBundleDownloads.ToString().ToLower(), assetBundles);
    		return assetBundles;
        }

        /// <summary>
        /// Sets music and SFX on (1), data opt-in off (0) and the language to EN; each SaveData
        /// already saves, so the final call writes once more.
        /// </summary>
        public void SetDefaultStates () {
            SaveData (DataType.Name.MusicState, 1);
            SaveData (DataType.Name.SFXState, 1);
            SaveData (DataType.Name.OptInToData, 0);
            SaveCurrentLanguage ("EN");
            WriteDataToDisk ();
        }

        public int GetDataInt (GameFramework.Core.Manifest.DataType.Name myData) {
            return PlayerPrefs.GetInt(myData.ToString ());
        }

        public string GetDataString (GameFramework.Core.Manifest.DataType.Name myData) {
            return PlayerPrefs.GetString(myData.ToString ());
        }

        public float GetDataFloat (GameFramework.Core.Manifest.DataType.Name myData) {
            return PlayerPrefs.GetFloat(myData.ToString ());
        }

        /// <summary>
        /// Reads an int stored under the raw level name, returning 0 when it is absent.
        /// </summary>
        public int ReturnLevelToLoad (string levelName) {

            return PlayerPrefs.GetInt (levelName);

        }

        public void WriteDataToDisk () {
            PlayerPrefs.Save();
        }
    }
}
