/*
 * Runs the main menu's panel changes. Once loading completes, it activates the menu scene and
 * picks the first panel from the launch count. After that, it switches panels whenever
 * GameController announces a new AppState. The GameStateChange handler is attached in
 * RegisterEvents and detached in DeRegisterEvents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.UI.GUIDreams;
using GameFramework.Menus;
using GameFramework.Core.Manifest;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.UI.Buttons;
using UnityEngine.SceneManagement;
using GameFramework.Audio;
using GameFramework.Core.Controllers;

namespace Bellarel.Menus {
	// Game Manager class for the main menu
    public class GM_MainMenu : GameMenu {

	    public enum Menu {MainMenu, Settings } // types of menus
        
        #region Init old

        public override void LoadingComplete() {
            // Activating this scene before the base handler runs places any GameObjects created
            // from then on into the menu scene.
            Scene scene = SceneManager.GetSceneByName("ui_mainmenu");
            SceneManager.SetActiveScene(scene);
            base.LoadingComplete();
        }

		public override void GameReady () {
	        base.GameReady();
		}

		public override void GameStarted () {

			base.GameStarted ();
		}

		public override void GameComplete () {

			base.GameComplete ();
		}

		/// <summary>
		/// A restart skips the base handler and only hides the open panel.
		/// </summary>
		public override void GameRestarted () {

			HideActivePanel ();
		}

		public override void ExitGame () {

			base.ExitGame ();
		}

        public override void SetActivePanel (MenuPanel newPanel) {
            
            base.SetActivePanel (newPanel);
        }

			/// <summary>
			/// A launch count of exactly 1 sends the user to the language panel and sets
			/// settingLanguageOnFirstLaunch, which Button_ConfirmLanguage reads so it can confirm
			/// without a popup. A count of 0, 2 or more shows the base initial panel.
			/// </summary>
			public override void ShowInitialPanel () {
				// Check to see how many times the app has been launched
				int timesAppHasBeenLaunched = DataController.Instance.GetDataInt(DataType.Name.AmountOfLaunches);
				// if this is the first time it's been launched show the language panel instead
				if (timesAppHasBeenLaunched == 1) {
					GameController.Instance.settingLanguageOnFirstLaunch = true;
					GoToPanel (MenuType.Panel.ChangeLanguage);
				} else {
						base.ShowInitialPanel ();
				}
			}

		public override IEnumerator TransitionBetweenPanels () {

			return base.TransitionBetweenPanels ();
		}

        public override void OnEnable () {
			base.OnEnable();
        }

        public override void OnDisable () {
            base.OnDisable();
        }

        public override void RegisterEvents () {
			base.RegisterEvents();
			GameController.NewGameState += GameStateChange;
		}

        public override void DeRegisterEvents () {
			base.DeRegisterEvents();
			GameController.NewGameState -= GameStateChange;
        }

		/// <summary>
		/// Each listed AppState selects the panel of the same name; any other value leaves the
		/// current panel in place.
		/// </summary>
		void GameStateChange (Manifest.AppState newState) {
			switch (newState) {

				case Manifest.AppState.Home:
					SetActivePanel(MenuType.Panel.Home);
				break;

				case Manifest.AppState.Scan:
					SetActivePanel(MenuType.Panel.Scan);
				break;

				case Manifest.AppState.Read:
					SetActivePanel(MenuType.Panel.Read);
				break;

				case Manifest.AppState.HowToPlay:
					SetActivePanel(MenuType.Panel.HowToPlay);
				break;

				case Manifest.AppState.Settings:
					SetActivePanel(MenuType.Panel.Settings);
				break;

				case Manifest.AppState.Finished:
					SetActivePanel(MenuType.Panel.Finished);
				break;
			}
		}

        #endregion

		void Start () {

		}

		void Update () {

		}

		public void SetActiveMenu (Menu newActiveMenu) {

		}
    }
}
