using UnityEngine;
using System.Collections;
using GameFramework.UI.GUIDreams;

namespace GameFramework.Menus {

    /// <summary>
    /// A menu panel is used on a menu (Including the Main Menu, Game Menu or Pause Menu) to 
    /// dynamically show and hide elements on screen, as well as elements to change the menu
    /// to different panels. Panels can also be setup to work via a callback path, so when a
    /// panel is hidden or shown it can triggered animations on other game object elements.
    /// 
    /// Panels only need to exist within the scope of a GameMenu parent in order to be used.
    /// 
    /// To add this to another game menu it needs to be within the scope of this new parent, be
    /// assigned a type to manage which panels can navigate to one another and have the canvas
    /// group set.
    /// 
    /// \ingroup user_interface
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(GUIFlow))]
    public class MenuPanel : MonoBehaviour {
        public delegate void OnPanelActive();

        /// <summary>
        /// A delegate used to wire into when ShouldShowPanel() is triggered.
        /// </summary>
        public event OnPanelActive PanelActive;

        public delegate void OnPanelNotActive();

        /// <summary>
        /// A delegate used to wire into when ShouldHidePanel() is triggered.
        /// </summary>
        public event OnPanelNotActive PanelNotActive;

        public delegate void OnPanelTypeNowActive ( MenuType.Panel panelType);

        /// <summary>
        /// Static, so one subscription hears every panel that finishes showing, whichever menu it
        /// belongs to; the argument tells listeners which panel type it was.
        /// </summary>
        public static event OnPanelTypeNowActive PanelTypeNowActive;


        /// <summary>
        /// The MenuType.Panel type of this panel. It's used to register with the menu controller
        ///  for these panels. Any time GoToPanel is called then the panelType here should match the 
        /// panel you want and the parent GameMenu needs to have a panel registered that matches.
        /// </summary>
        [Tooltip("The MenuType.Panel type of this panel.It's used to register with the menu controller for these panels. Any time GoToPanel is called then the panelType here should match the panel you want and the parent GameMenu needs to have a panel registered that matches.")]
        public MenuType.Panel panelType;

        /// <summary>
        /// Is this the primary panel for the menu? If so, this will be made the first 'active'
        /// (or initial) panel that is set in the parent GameMenu.
        /// </summary>
        [Tooltip("Is this the primary panel for the menu? If so, this will be made the first 'active' (or initial) panel that is set in the parent GameMenu")]
        public bool isPrimaryPanel;

        /// <summary>
        /// if true, then the panel will animate in automatically
        /// when loading has finished
        /// </summary>
        [Tooltip("if true, then the panel will animate in automatically when loading has finished")]
        public bool shouldAnimateOnStart;

        /// <summary>
        /// If 'shouldAnimateOnStart' is true, then you can 
        /// add a delay to when the animation can start.
        /// </summary>
        [Tooltip("If 'shouldAnimateOnStart' is true, then you can add a delay to when the animation can start.")]
        public float shouldAnimateOnStartDelay;

        GUIFlow guiflow;

        GameMenu gm;

        [SerializeField]
        CanvasGroup cg;

        const string showPanelFlowName = "ShowPanel";
        const string hidePanelFlowName = "HidePanel";

        /// <summary>
        /// Awake and perform default wiring for panel interaction within the parent game menu.
        /// </summary>
        public virtual void Awake()
        {
            AssignMenuReferences();
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        public virtual void OnEnable() {

        }

        /// <summary>
        /// Raises the disable event.
        /// </summary>
        public virtual void OnDisable() {

        }

        /// <summary>
        /// Called when ShowPanel command is issued within a menu.
        /// </summary>
        public void ShowPanel()
        {
            StartCoroutine( Show());
        }

        /// <summary>
        /// Called when HidePanel command is issued within a menu.
        /// </summary>
        public void HidePanel()
        {
            StartCoroutine( Hide());
        }

        /// <summary>
        /// Show the specified coroutine.
        /// </summary>
        public IEnumerator Show()
        {
            // Subclasses can hold back the show flow until their own work has finished.
            yield return StartCoroutine( BeforePanelShow());

            // The panel only becomes interactable after the show flow has finished playing, so
            // input cannot reach it while it is still animating in.
            yield return StartCoroutine( guiflow.PlayFlowAndWait( showPanelFlowName));

            // enable panel interactions..
            SetInteractable(true);

            // notify anyone listening for OnPanelActive
            if (PanelActive != null) PanelActive();

            // notify anyone listening for this specific panel to show..
            if (PanelTypeNowActive != null) PanelTypeNowActive(panelType);

            // Runs only after the show flow and both events, so overrides can rely on the panel
            // being interactable.
            OnShowComplete();

            yield return null;
        }

        /// <summary>
        /// Hide the specified coroutine.
        /// </summary>
        public IEnumerator Hide() {

            // Interaction is switched off before anything else, so the panel stops taking input
            // and blocking raycasts for the whole hide sequence, including the BeforePanelHide
            // wait.
            SetInteractable(false);

            yield return StartCoroutine(BeforePanelHide());

            if (PanelNotActive != null)
                PanelNotActive();

			// Listeners hear PanelNotActive before the hide flow plays, whereas PanelActive is
			// raised only after the show flow has finished.
			yield return StartCoroutine( guiflow.PlayFlowAndWait( hidePanelFlowName));

            // Runs after the hide flow has finished, by which point the panel is no longer
            // interactable.
            OnHideComplete();

            yield return null;
        }

        /// <summary>
        /// Called when the parent GameMenu has been determined and determines what GameMenu this panel can work 
        /// within.
        /// </summary>
        public GameMenu PanelMenu() {
            if (gm == null) {
                // This looks for a GameMenu on this same object, while GetGameMenu searches the
                // parents. The result is cached, so whichever lookup runs first decides which menu
                // is returned.
                gm = GetComponent<GameMenu>();
            }
            return gm;
        }

        /// <summary>
        /// Sets the interactable property of the Canvas Group AND if the panel can block raycasts.
        /// </summary>
        /// <param name="state">State.</param>
        public void SetInteractable( bool state) {
            cg.interactable = state;
            // Blocking raycasts is switched together with interactable, so a hidden or inactive
            // panel neither takes input nor stops clicks from reaching whatever lies beneath it.
            cg.blocksRaycasts = state;
        }

        /// <summary>
        /// Determines whether this instance is interactable the specified state.
        /// </summary>
        public bool IsInteractable() {
            return cg.interactable;
        }

        /// <summary>
        /// Registers with game menu based on type.
        /// </summary>
        void RegisterWithGameMenu()
        {
            if (gm != null)
            {
                gm.RegisterPanel(this);
            }
        }

        /// <summary>
        /// Determines whether this instance is canvas group available.
        /// </summary>
        public bool IsCanvasGroupAvailable()
        {
            if (cg == null)
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether this instance is game menu available.
        /// </summary>
        public bool IsGameMenuAvailable() {
            if (gm == null)
                return false;

            return true;
        }

        /// <summary>
        /// Sets the panel.
        /// </summary>
        /// <param name="panelType">Panel type.</param>
        public void SetPanel( MenuType.Panel panelType ) {
            // This needs a parent GameMenu; if none was found, gm is null here.
            gm.SetActivePanel(panelType);
        }


        /// <summary>
        /// Updates the canvas group alpha value. This is an easier method to use for animating alpha from
        /// the likes of a tweener.
        /// </summary>
        /// <param name="v">V.</param>
        public void UpdateCanvasGroupAlpha( float v) {
            cg.alpha = v;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset()
        {
            // Reset runs when the component is added or reset in the editor. It fills in the
            // references there, and the closing AssignMenuReferences call also registers with the
            // menu and adds the default flow charts.
            GetGameMenu();
            GetCanvasGroup();
            AssignMenuReferences();
        }

        /// <summary>
        /// Gets the game menu.
        /// </summary>
        void GetGameMenu()
        {
            // force an assign..
            if (gm == null)
            {
                gm = GetComponentInParent<GameMenu>();
            }
        }

        /// <summary>
        /// Panels the GU flow.
        /// </summary>
        /// <returns>The GU flow.</returns>
        public GUIFlow PanelGUIFlow()
        {
            if (guiflow == null)
            {
                // A warning is logged each time guiflow has to be looked up late, which happens
                // when it was never assigned in Awake or Reset.
                Debug.LogWarning("MenuPanel:PanelGUIFlow:No GUI Flow assigned, acquiring on " + this.gameObject.name);

                guiflow = GetComponent<GUIFlow>();
            }
            return guiflow;
        }

        /// <summary>
        /// Returns the game menu assigned to this panel.
        /// </summary>
        /// <returns>The game menu.</returns>
        public GameMenu ReturnGameMenu()
        {
            GetGameMenu();
            return gm;
        }

        /// <summary>
        /// Gets the canvas group.
        /// </summary>
        public void GetCanvasGroup()
        {
            if (cg == null)
            {
                cg = GetComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// Assigns all references to collaborating systems.
        /// </summary>
        void AssignMenuReferences() {

            GetCanvasGroup();
            GetGameMenu();

            if (guiflow == null)
            {
                // GUIFlow is a required component, so this lookup finds it on the same object.
                // Skipping the assignment would leave guiflow null when Show and Hide use it.
                guiflow = GetComponent<GUIFlow>();
                
                // The two default flow charts are added only when the GUIFlow has none at all. A
                // GUIFlow that already has any flow chart is left as it is, so it must contain
                // flows named ShowPanel and HidePanel for Show and Hide to play anything.
                if ( guiflow.flowChart.Count == 0)
                {
                    guiflow.AddNewFlowChart( showPanelFlowName);
                    guiflow.AddNewFlowChart( hidePanelFlowName);
                }
            }

            // Registration needs gm, which GetGameMenu has just looked up among the parents, so it
            // must stay after that call. Without a parent GameMenu the panel is never registered.
            RegisterWithGameMenu();
        }

        // optional methods that can be overridden to add in 
        // menu panel specific logic..

        /// <summary>
        /// Optional hook for panel specific logic when hiding is requested.
        /// </summary>
        public virtual void HideRequested()
        {
        }

        /// <summary>
        /// Optional hook for panel specific logic when showing is requested.
        /// </summary>
        public virtual void ShowRequested()
        {
        }

        /// <summary>
        /// This gets called within Show(), but after animation logic and a ShowPanel request 
        /// has taken place.
        /// </summary>
        public virtual void OnShowComplete()
        {

        }

        /// <summary>
        /// This gets called within Hide(), but after animation logic and a HidePanel request 
        /// has taken place.
        /// </summary>
        public virtual void OnHideComplete()
        {

        }

        /// <summary>
        /// This gets called within Show. If you want to wait for any animation to complete before
        /// showing the panel then put that logic in here. 
        /// </summary>
        protected virtual IEnumerator BeforePanelShow()
        {
            yield return null;
        }

        /// <summary>
        /// This gets called within Hide. If you want to wait for any animation to complete before
        /// hiding the panel then put that logic in here. 
        /// </summary>
        protected virtual IEnumerator BeforePanelHide()
        {
            yield return null;
        }




    }
}
