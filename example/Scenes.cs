// What the app's scenes and prefabs hold, built in code: only the components and field values that
// the code looks up or binds. Scenes are registered in build order (the splash scene is index 0).
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using GameFramework.Cameras;
using GameFramework.Core;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Core.Utils;
using GameFramework.Menus;
using GameFramework.UI.CanvasPFX;
using GameFramework.UI.ColourProfiles;
using GameFramework.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class Scenes
    {
        public const string SplashScene = "Splash";
        public const string BookPanelPrefab = "prefabs/p_carousel_panel_book";

        /// <summary>Registers every prefab (Resources paths) and every scene, the splash scene first (build index 0).</summary>
        public static void RegisterAll()
        {
            RegisterPrefabs();
            Host.RegisterScene(SplashScene, Splash);
            Host.RegisterScene("GS_Loading", Loading);
            Host.RegisterScene("LT_default", TransitionDefault);
            Host.RegisterScene("GS_MainMenu", MainMenuGame);
            Host.RegisterScene("UI_MainMenu", MainMenu.Build);
        }

        /// <summary>The prefabs the code loads, and the book-panel prefab the carousel copies; ColourProfile and
        /// AudioGroups are components, so they are prefabs too.</summary>
        public static void RegisterPrefabs()
        {
            Host.RegisterPrefab("prefabs/CameraController", CameraControllerPrefab);
            Host.RegisterPrefab("prefabs/p_required_cameras", RequiredCameras);
            Host.RegisterPrefab("prefabs/AudioController", AudioController);
            Host.RegisterPrefab("prefabs/p_required_canvasPFX", RequiredCanvasPFX);
            Host.RegisterPrefab("prefabs/EventSystem", EventSystemPrefab);
            Host.RegisterPrefab("audio/AudioGroups", AudioGroups);
            Host.RegisterPrefab("data/ColourProfile", ColourProfilePrefab);
            Host.RegisterPrefab(BookPanelPrefab, BookPanel.Build);
        }

        // ---------- scenes ----------

        /// <summary>
        /// Build index 0: the splash screen, which loads the main menu once the content update has
        /// finished or failed, and the persistent services (Firebase, content, camera).
        /// </summary>
        public static void Splash()
        {
            // The Firebase services share one object, which FirebaseConnection keeps across scenes.
            var firebase = Plain("Firebase", null);
            var data = firebase.AddComponent<GetFirebaseData>();
            firebase.AddComponent<FirebaseConnection>();
            firebase.AddComponent<FirebaseAnalytics>();
            firebase.AddComponent<FirebaseMessaging>();

            Plain("AppContent", null).AddComponent<AppContent>();

            // The device camera's feed, shown behind the menus (the camera object lives on).
            var camera = Node("StorySignCamera", null, typeof(Canvas));
            camera.GetComponent<Canvas>().sortingOrder = -10;
            var preview = Node("CameraPreview", camera.transform, typeof(RawImage), typeof(AspectRatioFitter), typeof(CameraPreview));
            camera.AddComponent<StorySignCamera>().preview = preview.GetComponent<RawImage>();

            var canvas = Node("Canvas_Splash", null, typeof(Canvas));
            Img("Splash_Logo", canvas.transform, "sp_splash_logo");

            var splash = Plain("SplashScreen", null).AddComponent<SplashScreen>();
            splash.sceneToLoad = GameScene.Name.MainMenu;
            splash.firebaseData = data;
        }

        /// <summary>GS_Loading: the loading controller that plays the transition scene in and out.</summary>
        public static void Loading()
        {
            Plain("LoadingController", null).AddComponent<LoadingController>();
        }

        /// <summary>LT_default: a curtain that fades in (TransitionIn) and out (TransitionOut).</summary>
        public static void TransitionDefault()
        {
            var root = Node("LT_default", null, typeof(Canvas));
            root.GetComponent<Canvas>().sortingOrder = 100;
            var curtain = Img("Transition_Curtain", root.transform, "sp_transition").gameObject;
            Group(curtain, 0f, false);
            var fader = Fader(curtain, 0.5f);
            Flow(root, "TransitionIn", In(fader));
            Flow(root, "TransitionOut", Out(fader));
            root.AddComponent<LoadingTransition>().transitionType = Transitions.Name.Default;
        }

        /// <summary>GS_MainMenu: the game mode controller, which asks for the main menu.</summary>
        public static void MainMenuGame()
        {
            var gmc = Plain("GameModeController", null).AddComponent<GMC_Generic>();
            gmc.gametype = GameScene.Name.MainMenu;
            gmc.descriptiveGameName = "Main Menu";
            gmc.requiredMenus = new List<MenuType.Main> { MenuType.Main.MainMenu };
        }

        // ---------- prefabs ----------

        static GameObject CameraControllerPrefab()
        {
            var go = Plain("CameraController", null);
            go.AddComponent<CameraController>();
            return go;
        }

        /// <summary>The game camera (registered with the camera controller) and the menus' canvas camera.</summary>
        static GameObject RequiredCameras()
        {
            var root = Plain("p_required_cameras", null, typeof(DontDestroyThisOnLoad));
            var game = Plain("GameCamera", root.transform, typeof(Camera));
            game.tag = "MainCamera";
            var cam = game.GetComponent<Camera>();
            cam.orthographic = true;
            game.AddComponent<RegisterCamera>().thisCamera = cam;
            var canvasCamera = Plain("CanvasCamera", root.transform, typeof(Camera));
            canvasCamera.tag = "MainCanvasCamera";
            canvasCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            return root;
        }

        /// <summary>Master Audio, which plays the sound groups by name.</summary>
        static GameObject AudioController() => Plain("AudioController", null, typeof(DontDestroyThisOnLoad), typeof(MasterAudio));

        /// <summary>The front and back particle canvases and their cameras, registered with the PFX manager.</summary>
        static GameObject RequiredCanvasPFX()
        {
            var root = Plain("p_required_canvasPFX", null, typeof(DontDestroyThisOnLoad));
            foreach (var order in new[] { CanvasPFXManager.DisplayOrder.Front, CanvasPFXManager.DisplayOrder.Back })
            {
                string side = order.ToString().ToLowerInvariant();
                var cam = Plain("pfx_camera_" + side, root.transform, typeof(Camera));
                var camReg = cam.AddComponent<RegisterToCanvasPFXManager>();
                camReg.registerType = RegisterToCanvasPFXManager.RegisterType.NewCamera;
                camReg.registerAs = order;
                var canvas = Node("pfx_canvas_" + side, root.transform, typeof(Canvas));
                var canvasReg = canvas.AddComponent<RegisterToCanvasPFXManager>();
                canvasReg.registerType = RegisterToCanvasPFXManager.RegisterType.NewCanvas;
                canvasReg.registerAs = order;
            }
            return root;
        }

        static GameObject EventSystemPrefab() => Plain("EventSystem", null, typeof(EventSystem));

        static GameObject AudioGroups() => Plain("AudioGroups", null, typeof(GameAudio));

        static GameObject ColourProfilePrefab()
        {
            var profile = Plain("ColourProfile", null).AddComponent<ColourProfile>();
            void Add(Colours.Name name, Color c) => profile.profiles.Add(new ColourProfile.Profile { colourName = name, c = c });
            Add(Colours.Name.White, Color.white);
            Add(Colours.Name.Turquoise, new Color(0.22f, 0.78f, 0.76f));
            Add(Colours.Name.DarkGreen, new Color(0.07f, 0.33f, 0.31f));
            Add(Colours.Name.DarkRed, new Color(0.55f, 0.09f, 0.12f));
            Add(Colours.Name.Black, Color.black);
            return profile.gameObject;
        }
    }
}
