/*
 * Drives a persistent load pipeline that swaps game modes, game scenes, environment scenes and
 * menu scenes in and out, loading them additively. Callers start it with LoadGameMode or
 * LoadGameScene. Each step then calls SetNewLoadingState, whose switch starts the next step,
 * giving chains such as ReadyToLoad, Loading, ClearOldData, LoadRequiredData, DataLoaded and
 * LoadingComplete. Before anything is cleared, the Check methods compare what the newest game mode
 * controller requires with what is loaded, and they fill the pending load and clear lists that
 * ClearOldData and LoadRequiredData consume. Environment scenes report back through
 * RegisterEnvironment, and positions are applied once every required environment has registered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using GameFramework.Core.Manifest;

namespace GameFramework.Core.Controllers {
    /// <summary>
    /// One component on a GameObject kept across scene loads; instance is set in Awake and cleared
    /// in OnDestroy and GameExited.
    /// </summary>
    public class AppController : MonoBehaviour {
        public delegate void OnLoadingCompleted ();
        public delegate void OnLoadingNewGame ();
        public delegate void OnLoadingStarted ();

        /// <summary>
        /// Current pipeline step, starting at None as the enum default; LoadGameMode treats only
        /// None as idle, and LoadGameScene also accepts ReadyToPlay.
        /// </summary>
        LoadingState loadingState;
        EnvironmentState environmentState;

		/// <summary>
		/// One record per registered environment scene; useCustomPosition and customPosition are
		/// refreshed by CheckRequiredEnvironments when a loaded environment stays required.
		/// </summary>
		[System.Serializable]
		public class LoadedEnvironments
		{
			public EnvironmentController envController;
			public GameObject environmentParentGO;
			public GameFramework.Core.Manifest.Environments.Name environmentType;
			public bool useCustomPosition;
			public Vector2 customPosition;
		}

		[SerializeField]
        public List<LoadedEnvironments> loadedEnvironments = new List<LoadedEnvironments> ();
        /// <summary>
        /// Pending work from CheckRequiredEnvironments: the load list is reset at the start of each
        /// check, and the clear list is emptied at the end of ClearOldData.
        /// </summary>
        List<GameModeController.RequiredEnvironments> environmentsToLoad = new List<GameModeController.RequiredEnvironments> ();
        List<GameFramework.Core.Manifest.Environments.Name> environmentsToClear = new List<GameFramework.Core.Manifest.Environments.Name> ();

		/// <summary>
		/// Menu diffs from CheckRequiredMenus; menusToLoad is emptied at the end of
		/// LoadRequiredData and menusToClear at the end of ClearOldData, so an entry lasts one
		/// pass.
		/// </summary>
		[SerializeField]
		public List<GameFramework.Menus.MenuType.Main> menusToLoad = new List<GameFramework.Menus.MenuType.Main>();
		public List<GameFramework.Menus.MenuType.Main> menusToClear = new List<GameFramework.Menus.MenuType.Main>();

		/// <summary>
		/// Game mode controllers in registration order, with index 0 treated as active; when a
		/// second one registers, the older entry is cleared and removed at the next load, so the
		/// newest moves to index 0.
		/// </summary>
		public List<GameModeController> activeMiniGameController = new List<GameModeController>();
        GameFramework.Core.Manifest.Transitions.Name transitionType;

        private static AppController instance;
        public LoadingType loadingType;
        GameObject sceneLoadObjectsToDelete;
        GameObject eventSystem;

        int requiredRoom;
        string sceneToLoadName;
        MenusController menuController;
        GameModeController controllerToLoad;
        GameFramework.Core.Manifest.GameScene.Name activeGameScene;
        LoadingController loadingController;
        public static event OnLoadingNewGame LoadingNewGame;
        bool debugoutput;
        /// <summary>
        /// Lazily creates the host GameObject; AddComponent runs Awake at once, and Awake sets
        /// instance, so the freshly built controller is what gets returned. The AudioListener is
        /// added only on this path.
        /// </summary>
        public static AppController Instance {
            get {
                if (instance == null) {
                    GameObject loadedObject = new GameObject ();
                    loadedObject.name = "AppController";
                    loadedObject.AddComponent<AppController> ();
                    loadedObject.AddComponent<AudioListener> ();
                    return instance;
                } else
                    return instance;
            }
        }

        public static event OnLoadingCompleted LoadingComplete;
        public static event OnLoadingStarted LoadingStarted;

		public enum LoadingState {
			None,
			CreatingLoader,
			LoadGameScene,
			PrepareToLoad,
			ClearOldData,
			ReadyToLoad,
			LoadRequiredData,
			DataLoaded,
			Loading,
			LoadingComplete,
			ReadyToPlay
		}

		private enum EnvironmentState {
			Empty,
			Loading,
			Loaded
		}

		[System.Serializable]
		public enum InputsEnabled {
			No,
			Yes
		}

		public enum LoadingType {
			GameMode,
			GameScene
		}

		/// <summary>
		/// Sets the static reference before spawning the required prefabs, and marks the object to
		/// survive scene loads so the pipeline outlives the scenes it swaps.
		/// </summary>
		void Awake () {
            instance = this;
            CreateRequiredItems ();
            DontDestroyOnLoad (gameObject);
        }

        /// <summary>
        /// Drops every subscriber of the three static events, since those events outlive the
        /// instance, then releases and destroys the singleton so the next Instance access builds a
        /// new one.
        /// </summary>
        void GameExited () {
            LoadingComplete = null;
            LoadingNewGame = null;
            LoadingStarted = null;
            instance = null;
            Destroy (gameObject);
        }

        /// <summary>
        /// Loads GS_Loading additively when no loading controller is registered. If the state is
        /// still CreatingLoader afterwards, it re-enters PrepareToLoad so the transition branch can
        /// run with a controller that has registered by then.
        /// </summary>
        IEnumerator CreateLoadingScene () {
            if (loadingController == null) {
                AsyncOperation async = SceneManager.LoadSceneAsync ("GS_Loading", LoadSceneMode.Additive);
                yield return async;
            }

            if (loadingState == LoadingState.CreatingLoader)
                SetNewLoadingState (LoadingState.PrepareToLoad);
        }


        /// <summary>
        /// Each prefab is loaded from Resources and instantiated once per AppController created;
        /// the returned objects are not kept.
        /// </summary>
        void CreateRequiredItems () {
            Instantiate (Resources.Load ("prefabs/CameraController"));
            Instantiate (Resources.Load ("prefabs/p_required_cameras"));
            Instantiate (Resources.Load ("prefabs/AudioController"));
            Instantiate (Resources.Load ("prefabs/p_required_canvasPFX"));
        }

        /// <summary>
        /// Records the requested scene and switches to the game mode path. From None the loader is
        /// prepared first; otherwise ReadyToLoad moves straight to Loading, which starts StartLoad.
        /// Example: a call while the state is Loading gives ReadyToLoad, then Loading, then
        /// StartLoad.
        /// </summary>
        public void LoadGameMode (GameFramework.Core.Manifest.GameScene.Name gameType) {
            activeGameScene = gameType;
            loadingType = LoadingType.GameMode;

            if (loadingState == LoadingState.None)
                SetNewLoadingState (LoadingState.PrepareToLoad);
            else
                SetNewLoadingState (LoadingState.ReadyToLoad);
        }

        /// <summary>
        /// Assigns the state before running its behaviour, and that behaviour may call this method
        /// again, so chains run recursively inside one call. The debug line is written after the
        /// nested steps return, so ReadyToLoad is logged after Loading.
        /// </summary>
        public void SetNewLoadingState (LoadingState newState) {
            loadingState = newState;
            DetermineLoadingBehaviour ();
            DebugOutput ("SetNewLoadingState:" + newState);
        }

        private void DetermineLoadingBehaviour () {

            switch (loadingState) {
                case LoadingState.None:
                    break;

                // Never rests here: the state immediately becomes Loading.
                case LoadingState.ReadyToLoad:
                    SetNewLoadingState (LoadingState.Loading);
                    break;

                case LoadingState.LoadGameScene:
                    break;

                // The loading type chosen by LoadGameMode or LoadGameScene decides which coroutine
                // runs.
                case LoadingState.Loading:
                    switch (loadingType) {
                        case LoadingType.GameMode:
                            StartCoroutine (StartLoad ());
                            break;

                        case LoadingType.GameScene:
                            StartCoroutine (ContinueSceneLoad ());
                            break;
                    }
                    break;

                case LoadingState.ClearOldData:
                    StartCoroutine (ClearOldData ());
                    break;

                case LoadingState.LoadRequiredData:
                    StartCoroutine (LoadRequiredData ());
                    break;

                case LoadingState.DataLoaded:
                    LoadModeSpecificData ();
                    break;

                // Subscribers are notified before the loading controller starts animating out;
                // this case expects a loading controller to be registered.
                case LoadingState.LoadingComplete:
                    if (LoadingComplete != null)
                        LoadingComplete ();

                    StartCoroutine (loadingController.AnimateOut ());
                    break;

                // With a loading controller, its transition coroutine runs; without one, the
                // loading scene is requested and the state becomes CreatingLoader. That assignment
                // happens once StartCoroutine returns at the coroutine's first yield, which is
                // still before CreateLoadingScene checks for CreatingLoader.
                case LoadingState.PrepareToLoad:
                    if (loadingController != null) {
                        StartCoroutine (loadingController.ShowTransition (transitionType));
                    } else if (loadingController == null) {
                        StartCoroutine (CreateLoadingScene ());
                        loadingState = LoadingState.CreatingLoader;
                    }

                    // Raised only when a loading controller exists, so the pass that must create
                    // one stays silent and the re-entered PrepareToLoad raises it.
                    if (LoadingStarted != null && loadingController != null)
                        LoadingStarted ();
                    break;


                // StartGameMode resets the state to None through SetNewLoadingState before telling
                // the active controller it is ready; the assignment that follows sets None again.
                case LoadingState.ReadyToPlay:
                    StartGameMode ();
                    loadingState = LoadingState.None;
                    break;

            }
        }

        /// <summary>
        /// Hands off to the active game mode controller; the pipeline resumes when
        /// GameModeSpecificDataLoaded is called.
        /// </summary>
        public void LoadModeSpecificData () {
            ReturnActiveGameModeController ().LoadModeSpecificData ();
        }

        /// <summary>
        /// Only raises LoadingNewGame; the loading state does not change here.
        /// </summary>
        public void GameStartedQuitting () {
            if (LoadingNewGame != null)
                LoadingNewGame ();
        }

        public void GameModeSpecificDataLoaded () {
            SetNewLoadingState (LoadingState.LoadingComplete);
        }

        /// <summary>
        /// Creates the EventSystem prefab the first time only; later calls reuse the kept
        /// reference.
        /// </summary>
        void CreateEventSystem () {
            if (eventSystem == null) {
                eventSystem = (GameObject)Instantiate (Resources.Load ("prefabs/EventSystem"));
            }
        }

		/// <summary>
		/// Removes stale menus one at a time, waiting for each RemoveMenu coroutine, then unloads
		/// each stale environment scene named ENV_ plus the lowercased environment name and drops
		/// its record. Frame waits separate list clearing, asset unloading and garbage collection
		/// before the pipeline moves on to LoadRequiredData.
		/// </summary>
		IEnumerator ClearOldData(){

			foreach (var menu in menusToClear) {
				yield return StartCoroutine (MenusController.Instance.RemoveMenu (menu));
			}

			for (int i = 0; i < environmentsToClear.Count; i++) {
				for (int x = 0; x < loadedEnvironments.Count; x++) {
					if (environmentsToClear[i] == loadedEnvironments[x].environmentType)
					{
						yield return SceneManager.UnloadSceneAsync ("ENV_" + environmentsToClear[i].ToString().ToLower());
						loadedEnvironments.RemoveAt (x);
						yield return new WaitForEndOfFrame ();
						x = 0;
					}
				}
			}

			yield return new WaitForEndOfFrame();
			menusToClear.Clear ();
			environmentsToClear.Clear ();
			yield return new WaitForEndOfFrame ();
			Resources.UnloadUnusedAssets ();
			yield return new WaitForEndOfFrame ();
			System.GC.Collect ();
			yield return new WaitForEndOfFrame ();
			SetNewLoadingState (LoadingState.LoadRequiredData);

		}

        /// <summary>
        /// Loads missing environment scenes (ENV_ plus the name) and then missing menu scenes (UI_
        /// plus the name), additively and one at a time. With no new environments,
        /// RegisterEnvironment does not run, so positions are applied directly here; otherwise each
        /// EnvironmentController's Awake registers and can trigger them.
        /// </summary>
        IEnumerator LoadRequiredData () {

            if (environmentsToLoad.Count == 0) {
                ApplyCustomEnvironmentPositions ();
            } else {
                foreach (var env in environmentsToLoad) {
                    string sceneName = env.environmentType.ToString ();

                    AsyncOperation loadEnvironment = SceneManager.LoadSceneAsync ("ENV_" + sceneName, LoadSceneMode.Additive);
                    yield return loadEnvironment;
                    yield return new WaitForEndOfFrame ();
                }
			}
				
			foreach (var menu in menusToLoad) {
				AsyncOperation loadMenu = SceneManager.LoadSceneAsync ("UI_" + menu.ToString (), LoadSceneMode.Additive);
				yield return loadMenu;
				yield return new WaitForEndOfFrame ();
			}

			// The menu list is cleared here after loading, whereas the environment load list is
			// reset at the next CheckRequiredEnvironments.
			menusToLoad.Clear ();
			yield return new WaitForEndOfFrame ();
            Resources.UnloadUnusedAssets ();
            SetNewLoadingState (LoadingState.DataLoaded);
        }

        /// <summary>
        /// Game mode path: retires the older of two registered controllers and unloads its gs_
        /// scene (named from its lowercased game type), builds the environment and menu diffs,
        /// ensures an EventSystem exists, then moves to ClearOldData. Example: with controllers
        /// [old, new], old is cleared and unloaded, and new becomes index 0.
        /// </summary>
        IEnumerator StartLoad () {

            if (activeMiniGameController.Count > 1) {
                activeMiniGameController [0].Clear ();
                yield return SceneManager.UnloadSceneAsync ("gs_" + activeMiniGameController [0].gametype.ToString ().ToLower());
                activeMiniGameController.RemoveAt (0);
            }

            Resources.UnloadUnusedAssets ();
            yield return StartCoroutine (CheckRequiredEnvironments ());
            yield return StartCoroutine (CheckRequiredMenus ());
            yield return new WaitForEndOfFrame ();
            CreateEventSystem ();
            yield return new WaitForEndOfFrame ();
            SetNewLoadingState (LoadingState.ClearOldData);
        }

        /// <summary>
        /// Diffs loaded environments against the requirements of controllerToLoad. Example: loaded
        /// {A, B} and required {B, C} put A on the clear list and C on the load list, while B stays
        /// and takes the new custom position values.
        /// </summary>
        IEnumerator CheckRequiredEnvironments () {
            environmentsToLoad.Clear ();

            List<GameModeController.RequiredEnvironments> requiredEnvironments = new List<GameModeController.RequiredEnvironments> (controllerToLoad.requiredEnvrionemnts);

            foreach (var loadedEnv in loadedEnvironments) {
                bool found = false;

                foreach (var requiredEnv in requiredEnvironments) {
                    if (loadedEnv.environmentType == requiredEnv.environmentType) {
                        found = true;
                        break;
                    }
                }

                if (found == false) {
                    environmentsToClear.Add (loadedEnv.environmentType);
                }
            }

            foreach (var requiredEnv in requiredEnvironments) {
                bool found = false;
                foreach (var loadedEnv in loadedEnvironments) {
                    if (loadedEnv.environmentType == requiredEnv.environmentType) {
                        loadedEnv.useCustomPosition = requiredEnv.useCustomPosition;
                        loadedEnv.customPosition = requiredEnv.customPosition;
                        found = true;
                        break;
                    }
                }

                if (found == false) {
                    environmentsToLoad.Add (requiredEnv);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Clears the static reference so that Instance builds a new controller after this one is
        /// destroyed.
        /// </summary>
        void OnDestroy () {
            instance = null;
        }

        /// <summary>
        /// Called from EnvironmentController.Awake. Each call appends a record, even for a type
        /// already listed, then checks whether every required environment has arrived.
        /// </summary>
        public void RegisterEnvironment (GameFramework.Core.Manifest.Environments.Name envType, GameObject parentObject, EnvironmentController envController) {
            LoadedEnvironments loadEnvironmt = new LoadedEnvironments ();
            loadEnvironmt.envController = envController;
            loadEnvironmt.environmentType = envType;
            loadEnvironmt.environmentParentGO = parentObject;

            loadedEnvironments.Add (loadEnvironmt);

            CheckLoadedEnvironmentsCount();
        }

        /// <summary>
        /// Applies positions only when the registered count equals the active controller's required
        /// count. Example: with three required environments, the third registration triggers it;
        /// with no active controller, nothing happens.
        /// </summary>
        void CheckLoadedEnvironmentsCount () {
            if (activeMiniGameController.Count > 0 && loadedEnvironments.Count == activeMiniGameController [0].requiredEnvrionemnts.Count) {
                ApplyCustomEnvironmentPositions ();
            }
        }

        /// <summary>
        /// For each loaded environment, the first matching requirement decides its position. A
        /// custom position sets x and y and keeps z; otherwise the parent moves to (0, 0, 0.6).
        /// Loaded environments with no match keep their position.
        /// </summary>
        void ApplyCustomEnvironmentPositions () {
            foreach (var loadedEnvironment in loadedEnvironments) {
                foreach (var requiredEnvironment in activeMiniGameController[0].requiredEnvrionemnts) {
                    if (loadedEnvironment.environmentType == requiredEnvironment.environmentType) {
                        if (requiredEnvironment.useCustomPosition == true) {
                            loadedEnvironment.environmentParentGO.transform.position = new Vector3 (requiredEnvironment.customPosition.x, requiredEnvironment.customPosition.y, loadedEnvironment.environmentParentGO.transform.position.z);
                            break;
                        } else {
                            loadedEnvironment.environmentParentGO.transform.position = new Vector3 (0, 0, 0.6f);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Stores a room id that RequiredRoomID returns unchanged.
        /// </summary>
        public void SetRequiredRoomID (int id) {
            requiredRoom = id;
        }

        public int RequiredRoomID () {
            return requiredRoom;
        }

        /// <summary>
        /// Returns the controller of the first registered environment of that type, or null when
        /// none is registered.
        /// </summary>
        public EnvironmentController ReturnEnvironmentController (GameFramework.Core.Manifest.Environments.Name envType) {
            foreach (var env in loadedEnvironments) {
                if (env.environmentType == envType) {
                    return env.envController;
                }
            }
            return null;
        }

		/// <summary>
		/// Same diff as CheckRequiredEnvironments, applied to the menus that MenusController
		/// reports: active but not required go to menusToClear, and required but not active go to
		/// menusToLoad.
		/// </summary>
		IEnumerator CheckRequiredMenus () {
			List<GameFramework.Menus.MenuType.Main> requiredMenus = new List<GameFramework.Menus.MenuType.Main> (controllerToLoad.requiredMenus);
			List<MenusController.ActiveMenus> activeGameMenus = new List<MenusController.ActiveMenus> (MenusController.Instance.ReturnAllMenus());

			foreach (var loadedMenu in activeGameMenus) {
				bool found = false;

				foreach (var requiredMenu in requiredMenus) {
					if (loadedMenu.menuType == requiredMenu) {
						found = true;
						break;
					}
				}

				if (found == false) {
					menusToClear.Add(loadedMenu.menuType);
				}
			}

			foreach (var requiredMenu in requiredMenus) {

				bool found = false;

				if (activeGameMenus.Count > 0) {
					foreach (var loadedMenu in activeGameMenus) {
						if (requiredMenu == loadedMenu.menuType) {
							found = true;
							break;
						}
					}
				}


				if (found == false) {
					menusToLoad.Add (requiredMenu);

				}
			}

			yield return null;
		}
			
        EnvironmentState GetEnvironmentState () {
            return environmentState;
        }

        void StartGameMode () {
            SetNewLoadingState (LoadingState.None);
            activeMiniGameController [0].GameReady ();
        }

        /// <summary>
        /// Returns the current instance without creating one, unlike Instance, so the result can be
        /// null.
        /// </summary>
        public AppController Get () {
            return instance;
        }

        /// <summary>
        /// Stores the transition that PrepareToLoad passes to the loading controller; it is stored
        /// even when the request that follows is ignored.
        /// </summary>
        public void LoadGameScene (GameFramework.Core.Manifest.GameScene.Name gameScene, GameFramework.Core.Manifest.Transitions.Name transition) {
            transitionType = transition;
            LoadGameScene (gameScene);
        }

        /// <summary>
        /// Accepts a request only when the scene differs from the active one, with MainMenu the
        /// exception that can reload itself, and only while idle (None or ReadyToPlay); any other
        /// call is silently ignored. An accepted request enters PrepareToLoad with the GameScene
        /// loading type.
        /// </summary>
        public void LoadGameScene (GameFramework.Core.Manifest.GameScene.Name gameScene) {
            if (activeGameScene != gameScene || (activeGameScene == GameFramework.Core.Manifest.GameScene.Name.MainMenu && gameScene == GameFramework.Core.Manifest.GameScene.Name.MainMenu)) {
                if (loadingState == LoadingState.None || loadingState == LoadingState.ReadyToPlay) {
                    activeGameScene = gameScene;
                    loadingType = LoadingType.GameScene;
                    sceneToLoadName = gameScene.ToString ();
                    SetNewLoadingState (LoadingState.PrepareToLoad);
                }
            }
        }

        /// <summary>
        /// Scene path reached from Loading: retires the older controller without unloading a scene,
        /// waits 0.3 seconds and collects garbage, then loads GS_ plus the scene name additively.
        /// Making that scene active puts newly created objects into it. No new loading state is set
        /// here.
        /// </summary>
        IEnumerator ContinueSceneLoad () {

            if (activeMiniGameController.Count > 1) {
                activeMiniGameController [0].Clear ();
                activeMiniGameController.RemoveAt (0);
            }

            Resources.UnloadUnusedAssets ();
            yield return new WaitForSeconds (0.3f);
            yield return new WaitForEndOfFrame ();
            System.GC.Collect ();
            yield return new WaitForEndOfFrame ();

            //Loads the scene asynchronously from the build settings
            AsyncOperation async = SceneManager.LoadSceneAsync ("GS_" + sceneToLoadName, LoadSceneMode.Additive);
            yield return async;

            SceneManager.SetActiveScene(SceneManager.GetSceneByName("GS_" + sceneToLoadName));

        }

        public void RegisterLoadingController (LoadingController newController) {
            loadingController = newController;
        }

        public LoadingController ReturnLoadingController () {
            return loadingController;
        }

        public void RegisterMenuController (MenusController newController) {
            menuController = newController;
        }

        /// <summary>
        /// Each new controller becomes controllerToLoad, whose requirements the next StartLoad
        /// checks, while index 0 stays active until the older entry is retired.
        /// </summary>
        public void RegisterNewGameModeController(GameModeController newController) {
            activeMiniGameController.Add (newController);
            controllerToLoad = newController;
        }

        /// <summary>
        /// Logs a warning when the first slot is null; the list needs at least one entry to be
        /// indexed.
        /// </summary>
        public GameModeController ReturnActiveGameModeController () {
            if (activeMiniGameController [0] == null) {
                Debug.LogWarning ("active mini game controller Requested, but no Controller registered with AppController");
            }
            return activeMiniGameController [0];
        }

        /// <summary>
        /// Retires the older of two controllers the same way StartLoad does, and also clears the
        /// menu controller if one is registered.
        /// </summary>
        void ClearExistingControllers () {
            if (activeMiniGameController.Count > 1) {
                activeMiniGameController [0].Clear ();
                activeMiniGameController.RemoveAt (0);
            }
            if (menuController != null)
                menuController.Clear ();
        }

        void Update () {
            // In the editor and development builds, pressing the 0 key wipes all PlayerPrefs.
            if (Debug.isDebugBuild && Input.GetKeyUp (KeyCode.Alpha0)) {
                PlayerPrefs.DeleteAll ();
            }
        }

        /// <summary>
        /// Logs only while debugoutput is true, prefixing each message with AppController:.
        /// </summary>
        void DebugOutput (string log) {
            if (debugoutput)
                Debug.Log ("AppController:" + log);
        }
    }
}
