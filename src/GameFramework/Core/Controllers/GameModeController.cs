/*
 * Base component for a game scene that registers itself with AppController at Start, asks it to
 * load the game mode, and reacts as loading moves on. Start marks the state Initialising,
 * registers, hooks events, then calls LoadGameMode. When AppController raises LoadingComplete,
 * LoadingIsCompleted copies any chosen reference-camera settings to CameraController and calls the
 * LoadingCompleted hook. ModeDataLoaded, GameReady and StartGame advance a private state and raise
 * static events shared by every instance, while menu-button events are hooked only for the flags
 * set in gameEventSubscription. Clear undoes the hooks and can reset the camera, and a
 * splash-screen game type skips all setup.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core.Easing;
using GameFramework.Cameras;
using GameFramework.Core.Manifest;
using GameFramework.Menus;
using GameFramework.UI.Buttons;
using GameFramework.UI.GUIDreams;
using UnityEngine.UI;

namespace GameFramework.Core.Controllers
{
    public class GameModeController : MonoBehaviour
    {
        /// <summary>
        /// Lifecycle stage kept in currentState; the code here sets Initialising, ModeDataLoaded,
        /// ReadyToPlay and GameStarted.
        /// </summary>
        [System.Serializable]
        public enum CurrentState
        {
            None,
            Initialising,
            LoadingModeData,
            ModeDataLoaded,
            ReadyToPlay,
            GameStarted,
            Restarting
        }
        
        /// <summary>
        /// Each flag decides whether RegisterEvents and DeregisterEvents hook the matching
        /// MiniGameMenuButton event to its virtual handler; only the pause flag starts true, so a
        /// fresh component reacts to pause and nothing else.
        /// </summary>
        [System.Serializable]
        public class GameEventSubscription
        {
            public bool onGameStarted;
            public bool onGameIsRestarting;
            public bool onGameIsQuitting;
            public bool OnGameContinue;
            public bool onGameReplay;
            public bool onGameIsPaused = true;
        }

        /// <summary>
        /// Inspector entry pairing an environment name with a custom-position flag and a 2D
        /// position.
        /// </summary>
        [System.Serializable]
        public class RequiredEnvironments
        {
            public Environments.Name environmentType;
            public bool useCustomPosition;
            public Vector2 customPosition = new Vector2();
        }

        public delegate void OnGameIsReady();

        public delegate void OnGameIsStarted();

        public delegate void OnGameIsComplete();

        /// <summary>
        /// Static, so handlers added through GameIsReady are shared by all instances and stay
        /// attached after the raising controller is destroyed, until they are removed.
        /// </summary>
        private static OnGameIsReady onGameIsReady;

        /// <summary>
        /// Custom add and remove build the multicast chain by hand; removing a handler that was
        /// never added leaves the chain unchanged.
        /// </summary>
        public static event OnGameIsReady GameIsReady
        {
            add { onGameIsReady = (OnGameIsReady) System.Delegate.Combine(onGameIsReady, value); }
            remove { onGameIsReady = (OnGameIsReady) System.Delegate.Remove(onGameIsReady, value); }
        }

        private static OnGameIsStarted onGameIsStarted;

        public static event OnGameIsStarted GameIsStarted
        {
            add { onGameIsStarted = (OnGameIsStarted) System.Delegate.Combine(onGameIsStarted, value); }
            remove { onGameIsStarted = (OnGameIsStarted) System.Delegate.Remove(onGameIsStarted, value); }
        }

        private static OnGameIsComplete onGameIsComplete;

        public static event OnGameIsComplete GameIsComplete
        {
            add { onGameIsComplete = (OnGameIsComplete) System.Delegate.Combine(onGameIsComplete, value); }
            remove { onGameIsComplete = (OnGameIsComplete) System.Delegate.Remove(onGameIsComplete, value); }
        }

        /// <summary>
        /// Read here only by ModeDataLoaded, to drop repeat calls within the same stage.
        /// </summary>
        private CurrentState currentState;

        [Tooltip(
            "The game type this game scene should register itselft as. The scene name should be GS_ + the gametype. You can add new game types by editing GameScene in the core manifest.")]
        [Header("Game Setup")]
        public GameScene.Name gametype;

        [Header("Game Descriptions")]
        [Tooltip(
            "The description for the game. You may want to return this for a menu to display the name of the game. eg 'Alien 3'")]
        public string descriptiveGameName;


        [Tooltip(
            "The tagline for the game. You may want to return this for a menu to display the tagline of the game. eg 'The Bitch Is Back'")]
        public string gameTagline;

        [Header("Camera Settings")]
        [Tooltip(
            "The reference camera can be used to help with scene setup and composition when not in runtime. Transform properties from this camera will be passed to the main camera at Awake and the reference camera will be deactivated.")]
        public Camera referenceCamera;

        /// <summary>
        /// Each flag picks one reference-camera property for LoadingIsCompleted to copy; when
        /// referenceCamera is null, none is copied.
        /// </summary>
        public bool useReferenceCameraPosition;
        public bool useReferenceCameraColour;
        public bool useReferenceCameraSize;

        [Tooltip(
            "If true, the game camera will return to it's default settings when this game mode has finished. If false, the current camera setings are maintained, unless the next game mode uses a reference camera")]
        public bool resetCameraToDefaultOnClear;

        [Tooltip("The required menus for this game scene")]
        public System.Collections.Generic.List<MenuType.Main> requiredMenus =
            new System.Collections.Generic.List<MenuType.Main>();

        [Tooltip("The required environments for this game scene")]
        public System.Collections.Generic.List<RequiredEnvironments> requiredEnvrionemnts =
            new System.Collections.Generic.List<RequiredEnvironments>();

        public GameEventSubscription gameEventSubscription = new GameEventSubscription();

        public virtual void Awake()
        {
            // Splash-screen scenes keep their reference camera active and skip the rest of setup,
            // and Start returns early for them too.
            if (gametype == GameScene.Name.SplashScreen) return;
            if (referenceCamera != null)
            {
                // Only the object is deactivated; the Camera component stays readable, so
                // LoadingIsCompleted can still copy its settings.
                referenceCamera.gameObject.SetActive(false);
            }
        }

        public virtual void Start()
        {
            if (gametype == GameScene.Name.SplashScreen) return;
            currentState = CurrentState.Initialising;
            // Registration comes first so AppController knows this controller before loading
            // starts, and RegisterEvents runs before LoadGameMode so LoadingIsCompleted is already
            // subscribed when LoadingComplete fires.
            AppController.Instance.RegisterNewGameModeController(this);
            RegisterEvents();
            AppController.Instance.LoadGameMode(gametype);
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        /// <summary>
        /// Returns the list itself, not a copy, so a caller that changes it changes this
        /// component's required menus.
        /// </summary>
        public System.Collections.Generic.List<MenuType.Main> ReturnRequiredMenus()
        {
            return requiredMenus;
        }

        public void ModeDataLoaded()
        {
            // Only the first call per stage forwards to AppController and repeats are dropped;
            // once GameReady or StartGame moves the state on, a later call would forward again.
            if (currentState != CurrentState.ModeDataLoaded)
            {
                currentState = CurrentState.ModeDataLoaded;
                AppController.Instance.GameModeSpecificDataLoaded();
            }
        }

        public string ReturnDescriptiveGameName()
        {
            return descriptiveGameName;
        }

        public string ReturnGameTagline()
        {
            return gameTagline;
        }

        /// <summary>
        /// Handler for AppController.LoadingComplete, subscribed in RegisterEvents.
        /// </summary>
        public void LoadingIsCompleted()
        {
            if (referenceCamera != null)
            {
                if (useReferenceCameraColour)
                {
                    CameraController.Instance.SetCameraColour(
                        referenceCamera.backgroundColor);
                }

                if (useReferenceCameraPosition)
                {
                    CameraController.Instance.SetCameraPosition(
                        referenceCamera.transform.position);
                }

                if (useReferenceCameraSize)
                {
                    CameraController.Instance.SetCameraSize(referenceCamera.orthographicSize);
                }
            }

            // The subclass hook runs after the camera copy, so overrides see the final camera
            // settings.
            LoadingCompleted();
        }

        public virtual void LoadingCompleted()
        {
        }

        public virtual void LoadModeSpecificData()
        {
        }

        //Optional Functions - you don't need to code these, they exist so games can respond to stuff
        public virtual void GameReady()
        {
            // The null check avoids invoking an empty chain, which would throw
            // NullReferenceException.
            if (onGameIsReady != null)
            {
                onGameIsReady();
            }

            currentState = CurrentState.ReadyToPlay;
        }

        public virtual void StartGame()
        {
            if (onGameIsStarted != null)
            {
                onGameIsStarted();
            }

            currentState = CurrentState.GameStarted;
        }

        /// <summary>
        /// Unlike GameReady and StartGame, this raises its event without changing currentState.
        /// </summary>
        public virtual void GameComplete()
        {
            if (onGameIsComplete != null)
            {
                onGameIsComplete();
            }
        }

        public virtual void RestartGame()
        {
        }

        public virtual void EndEventCount(int eventcount)
        {
        }

        public virtual void Clear()
        {
            // The subscription flags must not change between RegisterEvents and Clear, because
            // DeregisterEvents reads them again to decide which handlers to remove.
            DeregisterEvents();
            if (resetCameraToDefaultOnClear) CameraController.Instance.ResetGameCameraToDefaultSettings();
        }

        public virtual void RegisterEvents()
        {
            // LoadingComplete is hooked whatever the flags say; only the MiniGameMenuButton events
            // depend on them.
            AppController.LoadingComplete += LoadingIsCompleted;
            if (gameEventSubscription.OnGameContinue)
            {
                MiniGameMenuButton.GameContinue += GameContinue;
            }

            if (gameEventSubscription.onGameIsPaused)
            {
                MiniGameMenuButton.GameIsPaused += GamePause;
            }

            if (gameEventSubscription.onGameIsQuitting)
            {
                MiniGameMenuButton.GameIsQuitting += GameQuitting;
            }

            if (gameEventSubscription.onGameIsRestarting)
            {
                MiniGameMenuButton.GameIsRestarting += GameRestarting;
            }

            if (gameEventSubscription.onGameReplay)
            {
                MiniGameMenuButton.GameReplay += GameReplay;
            }

            if (gameEventSubscription.onGameStarted)
            {
                // GameIsReadyToStart is routed to GameStarted, not StartGame, so it neither raises
                // GameIsStarted nor changes currentState.
                MiniGameMenuButton.GameIsReadyToStart += GameStarted;
            }
        }

        /// <summary>
        /// Mirror of RegisterEvents; removing a handler that is not currently subscribed has no
        /// effect.
        /// </summary>
        public virtual void DeregisterEvents()
        {
            AppController.LoadingComplete -= LoadingIsCompleted;
            if (gameEventSubscription.OnGameContinue)
            {
                MiniGameMenuButton.GameContinue -= GameContinue;
            }

            if (gameEventSubscription.onGameIsPaused)
            {
                MiniGameMenuButton.GameIsPaused -= GamePause;
            }

            if (gameEventSubscription.onGameIsQuitting)
            {
                MiniGameMenuButton.GameIsQuitting -= GameQuitting;
            }

            if (gameEventSubscription.onGameIsRestarting)
            {
                MiniGameMenuButton.GameIsRestarting -= GameRestarting;
            }

            if (gameEventSubscription.onGameReplay)
            {
                MiniGameMenuButton.GameReplay -= GameReplay;
            }

            if (gameEventSubscription.onGameStarted)
            {
                MiniGameMenuButton.GameIsReadyToStart -= GameStarted;
            }
        }

        public virtual void GameContinue()
        {
        }

        public virtual void GamePause(bool state)
        {
        }

        public virtual void GameQuitting()
        {
        }

        /// <summary>
        /// Restarting and replay both end in ResetGameSettings, so a subclass that resets state
        /// there covers both paths.
        /// </summary>
        public virtual void GameRestarting()
        {
            Debug.Log("Game Restarting");

            ResetGameSettings();
        }

        public virtual void GameReplay()
        {
            ResetGameSettings();
        }

        public virtual void GameStarted()
        {
        }

        public virtual void ResetGameSettings()
        {
            // Cancels every pending Invoke or InvokeRepeating on this component for a method named
            // AdjustTimeCounter; with none scheduled it does nothing.
            CancelInvoke("AdjustTimeCounter");
        }

        public virtual int ReturnStarCount()
        {
            // The base returns 0, and subclasses override it to report a star count.
            return default(int);
        }
    }
}
