/*
 * Drives the startup sequence. On Start it checks camera permission and orientation while, in
 * parallel, it updates launch bookkeeping and local content and then asks GetFirebaseData to check
 * for updates. When that check reports completion or failure, the main game scene is loaded once,
 * and the scene at build index 0 is unloaded two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using Manifest = GameFramework.Core.Manifest;
using UnityEngine.UI;

namespace GameFramework.Core
{    
    public class SplashScreen : MonoBehaviour {
        public GameFramework.UI.GUIDreams.GUIFlow flowController;

        public Manifest.GameScene.Name sceneToLoad;

        public GetFirebaseData firebaseData;

        /// <summary>
        /// Guards LoadMainGame so that repeated update-state events start only one scene load.
        /// </summary>
        bool startedLoadingScene;

        string reserializedDataID = "ReserializedData";

        int appCopyVersion = 5;

         void Awake()
        {
            // Keeps the screen from dimming or sleeping while the splash runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        void OnEnable()
        {
            GetFirebaseData.StateChange += ContentUpdateChange;
        }

        void OnDisable()
        {
            GetFirebaseData.StateChange -= ContentUpdateChange;
        }

        /// <summary>
        /// A failed update and a completed update both continue into the game, so a failed content
        /// check doesn't block startup.
        /// </summary>
        void ContentUpdateChange(DatabaseStates.UpdateState state)
        {
            if(state == DatabaseStates.UpdateState.UpdateFailed || state == DatabaseStates.UpdateState.UpdateComplete)
            {
                LoadMainGame();
            }
        }

        IEnumerator CheckForUpdates()
        {
            yield return new WaitForEndOfFrame();

            firebaseData.CheckForUpdates();
        }

        void LoadMainGame()
        {
            if(startedLoadingScene)
            {
                return;
            }

            startedLoadingScene = true;

            AppController.Instance.LoadGameScene(sceneToLoad);

            // This call is made by method name, so renaming UnloadScene silently breaks it.
            Invoke("UnloadScene", 2.0f);

        }

        IEnumerator TrackLaunches()
        {
            int launches = DataController.Instance.GetDataInt(Manifest.DataType.Name.AmountOfLaunches);

            // Zero launches marks a first run: the reserialize flag and the copy version are
            // stored, default states are set and content comes from local data.
            if(launches == 0)
            {
                PlayerPrefs.SetInt(reserializedDataID, 1);

                DataController.Instance.SaveData(Manifest.DataType.Name.AppCopyVersion, appCopyVersion);

                DataController.Instance.SetDefaultStates();

                GetFirebaseData.Instance.LoadFromLocalData();
            }
            else
            {
                // Reloads local data when the flag was never set or the stored copy version is
                // older. For example, a stored value of 4 against appCopyVersion 5 triggers a
                // reload and saves 5.
                if(PlayerPrefs.GetInt(reserializedDataID) == 0 || appCopyVersion > DataController.Instance.GetDataInt(DataType.Name.AppCopyVersion))
                {
                    PlayerPrefs.SetInt(reserializedDataID, 1);

                    GetFirebaseData.Instance.LoadFromLocalData();

                    DataController.Instance.SaveData(Manifest.DataType.Name.AppCopyVersion, appCopyVersion);
                }

                AppContent.Instance.LoadAppContent();
            }    

            int soundSetting = DataController.Instance.GetDataInt(DataType.Name.SFXState);

            // An SFXState of 0 mutes all audio at startup.
            if(soundSetting == 0)
            {
                DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 0f;
            }

            // The update check begins one second after the launch bookkeeping, and the launch
            // count is saved only after that wait.
            yield return new WaitForSeconds(1f);

            StartCoroutine(CheckForUpdates());

            launches = launches + 1;

            DataController.Instance.SaveData(Manifest.DataType.Name.AmountOfLaunches, launches);
        }

        private void Start()
        {
          StartCoroutine(CheckCameraOrientation());

          StartCoroutine(TrackLaunches());
        }

        IEnumerator CheckCameraOrientation()
        {
            string permission = "android.permission.CAMERA";

            AndroidRuntimePermissions.Permission result = AndroidRuntimePermissions.CheckPermission(permission);

            // Requests the permission again every frame until it is granted; the orientation check
            // below runs only after that.
            while(result != AndroidRuntimePermissions.Permission.Granted)
            {
                AndroidRuntimePermissions.RequestPermission(permission);
                yield return null;
                result = AndroidRuntimePermissions.CheckPermission(permission);
            }

            WebCamTexture webcamTexture = new WebCamTexture(400, 640);

            webcamTexture.Play();

            yield return new WaitForEndOfFrame();

            // A camera feed reported as rotated 180 degrees switches the screen to LandscapeRight;
            // any other angle keeps the current orientation.
            if(webcamTexture.videoRotationAngle == 180)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }

            webcamTexture.Stop();

            // The texture exists only for this check, so it is stopped and destroyed, and unused
            // assets are released.
            Destroy(webcamTexture);

            Resources.UnloadUnusedAssets();
        }

        void UnloadScene()
        {
            SceneManager.UnloadSceneAsync(0);
        }
    }
}
