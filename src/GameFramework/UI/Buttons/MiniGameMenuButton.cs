/*
 * Turns a menu button press into one game action chosen by buttonAction, for windows such as win
 * and pause. EventOne is the entry point. StartGame calls the active game mode controller
 * directly, while the other actions raise static events shared by every instance of this class, so
 * a listener hears presses from any such button. Each event is null-checked, so with no
 * subscribers the press does nothing. The overrides of Awake, ShowButton, HideButton and the
 * enable hooks only pass through to GameButton.
 */
using System;
using GameFramework.Core.Controllers;
using UnityEngine;

namespace GameFramework.UI.Buttons
{
    // Counterpart to the GameButton, this one is built to be designed to handled behaviors within Mini Games, mainly WinWindow and PauseWindow
    // The button actions are being built with the the Buttons on the WinWindow and PauseWindow in mind, like the unpause, continue and replay

    public class MiniGameMenuButton : GameButton
    {
        [System.Serializable]
        public enum ButtonAction
        {
            StartGame,
            RestartGame,
            PauseGame,
            Quit,
            Unpause,
            Continue,
            Replay
        }

        public int levelIndex;
        public ButtonAction buttonAction;
        public delegate void OnGameIsReadyToStart();

        public static event OnGameIsReadyToStart GameIsReadyToStart;

        public delegate void OnGameIsRestarting();

        public static event OnGameIsRestarting GameIsRestarting;

        /// <summary>
        /// PauseGame raises this with true and UnPauseGame with false, so one handler covers both
        /// states.
        /// </summary>
        public delegate void OnGameIsPaused(bool pauseState);

        public static event OnGameIsPaused GameIsPaused;

        public delegate void OnGameIsQuitting();

        public static event OnGameIsQuitting GameIsQuitting;

        public delegate void OnGameContinue();

        public static event OnGameContinue GameContinue;

        public delegate void OnGameReplay();

        public static event OnGameReplay GameReplay;
        private void StartGame()
        {
            // This reaches the controller directly rather than through an event, so AppController
            // must have an active game mode controller when the button is pressed.
            AppController.Instance.ReturnActiveGameModeController().StartGame();
        }
        private void RestartGame()
        {
        }
        private void PauseGame()
        {
            if (GameIsPaused != null)
            {
                GameIsPaused(true);
            }

        }

        private void UnPauseGame()
        {
            if (GameIsPaused != null)
            {
                GameIsPaused(false);
            }
        }
        private void QuitGame()
        {
            if (GameIsQuitting != null)
            {
                GameIsQuitting();
            }
        }

        public override void OnDown()
        {
        }

        public override void OnUp()
        {
        }

        public override void OnDrag()
        {
        }

        public override void OnDrop()
        {
        }

        public override void EventOne()
        {
            // A value not listed here falls through the switch with no effect.
            switch (buttonAction)
            {
                case ButtonAction.StartGame:
                    StartGame();
                    break;
                case ButtonAction.RestartGame:
                    // Listeners are told before RestartGame runs, so they act ahead of anything
                    // done there.
                    if (GameIsRestarting != null)
                    {
                        GameIsRestarting();
                    }

                    RestartGame();
                    break;
                case ButtonAction.PauseGame:
                    PauseGame();
                    break;
                case ButtonAction.Quit:
                    QuitGame();
                    break;
                case ButtonAction.Unpause:
                    UnPauseGame();
                    break;
                case ButtonAction.Continue:
                    if (GameContinue != null)
                    {
                        GameContinue();
                    }
                    break;
                case ButtonAction.Replay:
                    if (GameReplay != null)
                    {
                        GameReplay();
                    }
                    break;
            }
        }

        public override void EventTwo()
        {
        }

        public override void EventThree()
        {
        }

        public override void Awake()
        {
            // Keeps GameButton's component caching; without this call, ShowButton and HideButton
            // would have no UIElement.
            base.Awake();
        }
        public override void ShowButton()
        {
            base.ShowButton();
        }
        public override void HideButton()
        {
            base.HideButton();
        }
        public override void OnEnable()
        {
            base.OnEnable();
        }
        public override void OnDisable()
        {
            base.OnDisable();
        }
        #region Standard Monobehavior Functions
        void Start()
        {
        }

        void Update()
        {
        }
        void LateUpdate()
        {
        }
        void FixedUpdate()
        {
        }
        void OnDestroy()
        {
        }
        #endregion
    }
}
