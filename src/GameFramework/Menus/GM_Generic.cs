using UnityEngine;
using System.Collections;

namespace GameFramework.Menus {
    /// <summary>
    /// This is an exemplar of extending GameMenu for a custom use. 
    /// Doesn't do much, but does let you understand the
    /// pipeline of loading, showing first panel and actual game play, 
    /// even transitions between one panel to another.
    /// 
    /// \ingroup user_interface
    /// </summary>
    public class GM_Generic : GameMenu {

        /// <summary>
        /// Neither this enum nor SetActiveMenu acts on anything in this class.
        /// </summary>
        public enum Menu
        {
            MainMenu,
            Settings
        }

        public override void LoadingComplete() {
            base.LoadingComplete();
        }

        public override void GameReady() {
            base.GameReady();
        }

        public override void GameStarted() {
            base.GameStarted();
        }

        public override void GameComplete() {
            base.GameComplete();
        }

        public override void GameRestarted() {
            // The base handler is not called here; restarting only hides the active panel.
            HideActivePanel();
        }

        public override void ExitGame() {
            base.ExitGame();
        }

        public override void SetActivePanel(MenuPanel newPanel) {
            base.SetActivePanel(newPanel);
        }

        public override void ShowInitialPanel() {
            base.ShowInitialPanel();
        }

        public override IEnumerator TransitionBetweenPanels() {
            return base.TransitionBetweenPanels();
        }

        public override void OnEnable() {
            base.OnEnable();

        }

        public override void OnDisable() {
            base.OnDisable();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        public override void DeRegisterEvents()
        {
            base.DeRegisterEvents();
        }


        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
        }

        public void SetActiveMenu( Menu newActiveMenu) {

        }


    }
}
