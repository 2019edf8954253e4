/*
 * Keeps a per-menu registry of MenuPanel instances keyed by panel type and switches which one is
 * shown. Panels add themselves through RegisterPanel, and a primary panel becomes both the active
 * and the initial panel. SetActivePanel hides the previous panel and shows the new one in sequence
 * through coroutines, then calls PanelNowActive. On Awake the menu registers with MenusController,
 * swaps its canvas camera for the shared one and caches the active game mode controller. Static
 * game-flow and loading events are subscribed in OnEnable and removed in OnDisable, and derived
 * menus override the virtual hooks to react to them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameFramework.Core;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.UI.Buttons;
using GameFramework.UI;

namespace GameFramework.Menus
{
    /// <summary>
    /// Base Game Menu handling the active panel and to directing the game controller
    /// </summary>
	public class GameMenu : MonoBehaviour
	{
        /// <summary>
        /// Snapshot of a panel's type and primary flag, taken when the panel is registered or
        /// activated.
        /// </summary>
        [System.Serializable]
        public class MenuPanelObject
        {
            public MenuPanel panel;

            public MenuType.Panel panelType;

            public bool isPrimary;
        }

        public MenuType.Main menuType;

        Canvas baseCanvas;
        
        /// <summary>
        /// Every panel this menu can switch to; lookups by type stop at the first panel with that
        /// type.
        /// </summary>
        List<MenuPanelObject> availablePanel = new List<MenuPanelObject>();

        /// <summary>
        /// activeMenuPanel is what the show and hide calls act on, prevMenuPanel is the panel
        /// replaced by the last switch, and initialPanel is the primary panel that ShowInitialPanel
        /// returns to.
        /// </summary>
        MenuPanelObject activeMenuPanel;

        MenuPanelObject prevMenuPanel;

        MenuPanelObject initialPanel;

        GameModeController gmc;

        public void RegisterPanel(MenuPanel p)
        {
            MenuPanelObject po = new MenuPanelObject();
            po.panel = p;
            po.panelType = p.panelType;
            po.isPrimary = p.isPrimaryPanel;

            availablePanel.Add(po);

            // If several panels are primary, the last one registered becomes both active and
            // initial.
            if (po.isPrimary)
            {
                activeMenuPanel = po;
                initialPanel = po;
            }
        }

        void GoToPanel(MenuPanel mp)
        {
            if (!isMenuPanelAvailable(mp))
            {
                return;
            }

            SetActivePanel(mp);
        }

        /// <summary>
        /// Matches on the panel's current panelType rather than the stored snapshot, and logs an
        /// error when no registered panel has that type.
        /// </summary>
        public virtual void GoToPanel(MenuType.Panel panelType)
        {
            MenuPanel mp = null;

            foreach (MenuPanelObject t in availablePanel)
            {
                if (t.panel.panelType == panelType)
                {
                    mp = t.panel;

                    break;
                }
            }

            if (mp != null)
            {
                GoToPanel(mp);
            }
            else
            {
                Debug.LogError("Trying to go to panel from sub menu. Can't find panel for : " + panelType.ToString() + "(" + gameObject.name + ")");
            }
        }

        public virtual void SetPanelInteractivityState(MenuType.Panel panelType, bool state)
        {
            MenuPanel p = null;

            foreach (MenuPanelObject t in availablePanel)
            {
                if(t.panel.panelType == panelType)
                {
                    p = t.panel;

                    break;
                }
            }

            // A type with no registered panel is silently ignored.
            if(p != null)
            {
                p.SetInteractable(state);
            }
        }

        public virtual void HideActivePanel()
        {
            if (activeMenuPanel != null)
            {
                if (activeMenuPanel.panel != null)
                {
                    activeMenuPanel.panel.HideRequested();

                    StartCoroutine(activeMenuPanel.panel.Hide());
                }
            }
        }

        /// <summary>
        /// Assumes an active panel exists, which needs a primary panel to have registered or
        /// SetActivePanel to have run.
        /// </summary>
        public virtual void ShowActivePanel()
        {
            Debug.Log("active panel: " + activeMenuPanel);

            if (activeMenuPanel.panel != null)
            {
                activeMenuPanel.panel.ShowRequested();

                StartCoroutine(activeMenuPanel.panel.Show());
            }
        }

        public void LoadGameMode(GameScene.Name gameMode)
        {
            AppController.Instance.LoadGameScene(gameMode);
        }

        public void LoadGameMode(GameScene.Name gameMode, Transitions.Name transitionType)
        {
            AppController.Instance.LoadGameScene(gameMode, transitionType);
        }

        /// <summary>
        /// Unlike GoToPanel, this compares the stored snapshot type, and it returns null when
        /// nothing matches.
        /// </summary>
        MenuPanel ReturnSubPanelFromType(MenuType.Panel sub)
        {
            MenuPanel p = null;

            foreach (MenuPanelObject po in availablePanel)
            {
                if (po.panelType == sub)
                {
                    p = po.panel;

                    break;
                }
            }

            return p;
        }

        public virtual void Awake()
        {
            baseCanvas = GetComponentInChildren<Canvas>();

            if(baseCanvas == null)
            {
                Debug.LogError("No Base Canvas Found in:" + gameObject.name + ",ensure there is a canvas available");
            }

            // Registration happens before the camera swap, so MenusController knows about this
            // menu as soon as it wakes.
            MenusController.Instance.RegisterNewActiveMiniGameMenu(this);

            //disable existing mini game canvas camera
            if(baseCanvas.worldCamera != null)
            {
                baseCanvas.worldCamera.gameObject.SetActive(false);
            }
            
            // Each menu's canvas renders through the single camera supplied by MenusController.
            baseCanvas.worldCamera = MenusController.Instance.ReturnCanvasCamera();

            // Cached once here; ReturnGameModeController hands out this value even if the active
            // mode changes later.
            gmc = AppController.Instance.ReturnActiveGameModeController();
        }

        public GameModeController ReturnGameModeController()
        {
            return gmc;
        }

        public virtual void LoadingComplete()
        {

        }

        /// <summary>
        /// The events are static, so subscribing in OnEnable and removing in OnDisable keeps
        /// disabled or destroyed menus from receiving them.
        /// </summary>
        public virtual void OnEnable()
        {
            RegisterEvents();
        }

        public virtual void OnDisable()
        {
            DeRegisterEvents();
        }

        public MenuPanelObject ReturnActiveMenuPanel()
        {
            return activeMenuPanel;
        }

        public virtual void ShowInitialPanel()
        {
            if (initialPanel != null)
            {
                // Resets the active panel to the primary one without hiding whatever was showing
                // and without setting prevMenuPanel.
                activeMenuPanel = initialPanel;
                activeMenuPanel.panel.ShowRequested();
                StartCoroutine(activeMenuPanel.panel.Show());
            }
            else
            {
                Debug.LogError("Attempting to load initial panel, but initial panel is null. Check that this menu has a panel with 'primary panel' set to true");
            }
        }

        public bool isMenuPanelAvailable(MenuPanel mp)
        {
            bool isAvailable = false;

            foreach (MenuPanelObject t in availablePanel)
            {
                // Availability is decided by type, not identity, so any panel whose type matches a
                // registered one passes.
                if (t.panelType == mp.panelType)
                {
                    isAvailable = true;

                    break;
                }
            }

            return isAvailable;
        }

        /// <summary>
        /// Finds the first registered entry with that snapshot type and activates its panel; if
        /// nothing matches, nothing happens.
        /// </summary>
        public void SetActivePanel(MenuType.Panel panelType)
        {
            for (int i = 0; i < availablePanel.Count; i++)
            {
                if (availablePanel[i].panelType.Equals(panelType))
                {   
                    SetActivePanel(availablePanel[i].panel);

                    break;
                }
            }               
        }

        public virtual void SetActivePanel(MenuPanel mp)
        {
            if (!isMenuPanelAvailable(mp))
            {
                return;
            }

            // When a panel is already active, the switch is animated: the old panel is told to
            // hide, the new one is told to show, and the coroutine runs the hide to completion
            // before the show. Choosing the panel that is already active hides it and shows it
            // again.
            if (activeMenuPanel != null)
            {
                prevMenuPanel = activeMenuPanel;

                // A fresh entry is built so that prevMenuPanel keeps pointing at the old one.
                activeMenuPanel = new MenuPanelObject();

                activeMenuPanel.panel = mp;

                activeMenuPanel.panelType = mp.panelType;

                activeMenuPanel.isPrimary = mp.isPrimaryPanel;

                if(prevMenuPanel != null)
                {
                    prevMenuPanel.panel.HideRequested();
                }

                activeMenuPanel.panel.ShowRequested();

                StartCoroutine(TransitionBetweenPanels());
            }
            else
            {
                // When no panel is active yet, the new one is shown directly and PanelNowActive is
                // not called.
                MenuPanelObject mpo = new MenuPanelObject();
                mpo.panel = mp;
                mpo.panelType = mp.panelType;
                mpo.isPrimary = mp.isPrimaryPanel;

                activeMenuPanel = mpo;
                activeMenuPanel.panel.ShowRequested();

                Debug.Log("new menu panel: " + activeMenuPanel.panel);

                StartCoroutine(activeMenuPanel.panel.Show());
            }
        }

        /// <summary>
        /// Runs the hide and then the show strictly in order, and calls PanelNowActive only once
        /// the new panel is fully shown.
        /// </summary>
        public virtual IEnumerator TransitionBetweenPanels()
        {
            if(prevMenuPanel != null)
            {
                yield return StartCoroutine(prevMenuPanel.panel.Hide());
            }

            yield return StartCoroutine(activeMenuPanel.panel.Show());

            PanelNowActive(activeMenuPanel.panel);
        }

        public virtual void PanelNowActive(MenuPanel p)
        {
            
        }

        /// <summary>
        /// Valid only after a switch from an existing active panel; before that, prevMenuPanel is
        /// null.
        /// </summary>
        public MenuType.Panel ReturnPreviousPanelType()
        {
            return prevMenuPanel.panelType;
        }

        #region Miniame delegates

        public virtual void TimeAdjusted(float f)
        {

        }

        public virtual void TimeUpdated(float f)
        {

        }

        public virtual void LivesUpdated(int l)
        {

        }

        public virtual void PointsUpdated(int f)
        {

        }

        /// <summary>
        /// Replays the initial panel's show only when the current active panel is flagged to
        /// animate on start.
        /// </summary>
        public virtual void GameReady()
        {
            if(activeMenuPanel != null && activeMenuPanel.panel.shouldAnimateOnStart)
            {
                ShowInitialPanel();
            }
        }

        /// <summary>
        /// Game has started event
        /// </summary>
        public virtual void GameStarted()
        {

        }

        /// <summary>
        /// Game Is Over event
        /// </summary>
        public virtual void GameComplete()
        {

        }

        /// <summary>
        /// Game has been restarted
        /// </summary>
        public virtual void GameRestarted()
        {
            // A restart or a replay hides whatever panel is active; HideActivePanel does nothing
            // when there is no active panel.
            HideActivePanel();
        }

        #endregion

        public void Clear()
        {

        }

        /// <summary>
        /// Called when the exit game button is pressed
        /// </summary>
        public virtual void ExitGame()
        {

        }

        #region Region for use in derived classes

        public virtual void RegisterEvents()
        {
            GameModeController.GameIsReady += GameReady;
            GameModeController.GameIsStarted += GameStarted;
            GameModeController.GameIsComplete += GameComplete;
            MiniGameMenuButton.GameIsRestarting += GameRestarted;
            MiniGameMenuButton.GameReplay += GameRestarted;
            AppController.LoadingComplete += LoadingComplete;
        }

        public virtual void DeRegisterEvents()
        {
            GameModeController.GameIsReady -= GameReady;
            GameModeController.GameIsStarted -= GameStarted;
            GameModeController.GameIsComplete -= GameComplete;
            MiniGameMenuButton.GameIsRestarting -= GameRestarted;
            MiniGameMenuButton.GameReplay -= GameRestarted;
            AppController.LoadingComplete -= LoadingComplete;
        }
				

        #endregion
    }
}
