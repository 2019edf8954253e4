/*
 * Turns Unity pointer, drag and Escape-key input on a UI object into input phases (Down, Up, Drag,
 * Drop), and each phase can run a list of delayed messages: panel navigation, scene loading,
 * SendMessage, GameButton calls, UIElement animations or opening a URL. OnPointerDown feeds
 * Register and OnPointerUp feeds InteractionUp, and both end in SetNewPhase. SetNewPhase starts
 * the CheckEvents coroutine for that phase and passes the phase to a registered icon-and-animation
 * component. A shared isActive flag gates input; events can clear it, and ResetButton sets it
 * again after a delay or when the parent MenuPanel becomes active. On release, the chosen
 * ReleaseAction decides whether the object drops, is destroyed, tweens or snaps back to snapToPos,
 * or waits.
 */
using System;
using System.Collections;
using GameFramework.Menus;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using GameFramework.Audio;
using GameFramework.Core.Manifest;
using GameFramework.UI.Buttons;
using GameFramework.UI.GUIDreams;
using GameFramework.UI.Utils;
using UnityEngine.SceneManagement;
using MenuType = GameFramework.Menus.MenuType;

namespace GameFramework.PlayerInput
{
    public class UIInputObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum Tweening
        {
            Off,
            On
        }

        public enum InputPhase
        {
            None,
            Down,
            Up,
            Drag,
            Drop
        }

        public enum FollowType
        {
            Standard,
            Lerp
        }

        public enum SpaceType
        {
            World,
            ScreenSpace,
            Canvas
        }

        public enum InteractionEnabled
        {
            Yes,
            No
        }

        [Serializable]
        public enum GameButtonEvent
        {
            OnDown,
            OnUp,
            OnDrag,
            OnDrop,
            EventOne,
            EventTwo,
            EventThree
        }

        [Serializable]
        public class GameButtonCall
        {
            public GameButton gameButton;
            public GameButtonEvent gameButtonEvent = GameButtonEvent.EventOne;
        }


        /// <summary>
        /// One queued action. CheckEvents reads only the fields that match messageType. Before the
        /// action runs it waits eventDelay seconds, counted from when the previous message in the
        /// same list ran.
        /// </summary>
        [Serializable]
        public class PhaseMessage
        {
            public enum MessageType
            {
                GoToPanel,
                LoadGame,
                SendMessage,
                CallGameButton,
                UIElement,
                OpenURL
            }

            [Header("What type of message to send")] public MessageType messageType = MessageType.SendMessage;

            [Header("Event Specific Data (based on what is selected above, choose one of these drop downs)")]
            [Header("GO TO PANEL ")] public MenuType.Panel panelToGoTo;

            [Header("LOAD GAME SCENE : ")] [Tooltip("The Scene To Load")]
            public GameScene.Name gameToLoad;

            [Tooltip("The Transition To Use When Loading")]
            public Transitions.Name loadingTransition;

            [Header("Send Message Details")] public GameObject messageObject;

            public string methodToInvoke;
            [Header("Game Button Call")] public GameButtonCall gameButtonCall;
            [Header("Game Button Call")] public UIElement.Action guiElementAction;
            [Header("URL To Open")] public string urlToOpen;


            public UIElement guiElement;

            [Header("Should there be a delay in this event?")]
            [Tooltip("Adds a delay before this event is triggred")]
            public float eventDelay = 0.2f;
        }


        /// <summary>
        /// When deActivateOnEvent is set, CheckEvents clears isActive as soon as the phase fires.
        /// That blocks later SetNewPhase, InteractionUp and Register calls until ResetButton runs,
        /// either through Invoke after resetDelayTime or through PanelActive.
        /// </summary>
        [Serializable]
        public class ResetAndDeactivation
        {
            [Tooltip("If true, this button will deactivate when this event is fired. Deactivation could affect subsequent events (ie, deactivating on down could stop onUp firing)")]
            public bool deActivateOnEvent;

            [Tooltip("After de-activating, should we reset after a time limit? if not, we rely on the panel being made active again, or the button only fires once.")]
            public bool resetAfterDelay;

            [Tooltip("Time in which to reset button")]
            public float resetDelayTime = 1.0f;
        }

        /// <summary>
        /// Settings for one phase. The audio group plays only when the message list is non-empty.
        /// ignoreIfNotEligibleForClick is read only from upEventsAndReset, in OnPointerUp.
        /// </summary>
        [Serializable]
        public class PhaseInteractionEventAndReset
        {
            [Header("Only Click? (Only used on Up events)")]
            public bool playMasterAudioSoundOnInteract;
            public string audioGroupName = "Button_Click";
            public bool ignoreIfNotEligibleForClick; // are we one click only?

            public List<PhaseMessage> phaseMessage = new List<PhaseMessage>();

            public ResetAndDeactivation resetAndDeactivation;

        }

        /// <summary>
        /// onDown gates both Register's Down phase and the Down events, and onUp gates the Up
        /// events. An Up phase is still recorded and forwarded when onUp is No.
        /// </summary>
        [Header("Interaction Events")] [Header("Down")]
        public InteractionEnabled onDown = InteractionEnabled.No;

        public PhaseInteractionEventAndReset downEventsAndReset;

        [Header("Up")]
        public InteractionEnabled onUp = InteractionEnabled.No;

        public PhaseInteractionEventAndReset upEventsAndReset;

        [Header("Drag Start")]
        public InteractionEnabled OnMove = InteractionEnabled.No;
        public PhaseInteractionEventAndReset dragEventsAndReset;

        [Header("Drag Easing And follow")]
        public FollowType followType = FollowType.Standard;

        /// <summary>
        /// With Lerp following, this is multiplied by Time.deltaTime to give the per-frame Lerp
        /// fraction. For example, 10 at 60 fps gives about 0.167, so the object closes about a
        /// sixth of the remaining gap each frame. Vector3.Lerp clamps the fraction to 1, so large
        /// values snap straight to the target.
        /// </summary>
        public float followAccuracy = 1.0f;
        public LeanTweenType easing;

        [Header("Drag Release")]
        public ReleaseAction onReleaseAction = ReleaseAction.Drop;

        /// <summary>
        /// Duration in seconds of the LeanTween move used by ReturnToOriginalPos.
        /// </summary>
        public float tweenTime = 0.2f;

        public PhaseInteractionEventAndReset dropEventsAndReset;

        [Header("Back Button Settings")] public bool isHardwareBackButton;

        [Tooltip("If this button is de-acivated on an event, then it will force reset when the panel becomes active again.")]
        public bool resetOnPanelActive = true;

        /// <summary>
        /// ProcessBackButton handles only Up and Down. Any other value makes the Escape key do
        /// nothing for this object.
        /// </summary>
        public InputPhase interactionTypeToActionOnHardwareBackButtonEvent = InputPhase.Up;
 
        private Canvas canvas;
        private enum HasSelectionComponent { No, Yes};

        private HasSelectionComponent iconAndAnimationComponentAttached;
        private UIInputObject_IconsAndAnimation selectionComponent;

        [HideInInspector]
        public InputPhase inputPhase;

        /// <summary>
        /// Not reassigned in this class. With Canvas, Start looks up the parent Canvas that
        /// SetDraggedPosition projects onto.
        /// </summary>
        private SpaceType spaceType = SpaceType.Canvas;

        /// <summary>
        /// While On, InteractionDown leaves snapToPos alone, so a running return tween keeps its
        /// target.
        /// </summary>
        private Tweening tweening;

        private MenuPanel parentPanel;

        private Transform thisTransform;
        private Vector3 desiredLerpDragPos;
        private Vector3 offset;
        private bool isActive = true;
        /// <summary>
        /// Home position for SnapToOriginalPos and ReturnToOriginalPos. Start takes it first,
        /// InteractionDown refreshes it on each press when no tween is running, and UpdateSnapToPos
        /// overrides it.
        /// </summary>
        private Vector3 snapToPos;

        private bool draggedOffIcon;
        private bool userSwipe;

        /// <summary>
        /// Maximum seconds between press and release for OnPointerUp to still count an Up when
        /// ignoreIfNotEligibleForClick is set.
        /// </summary>
        private float tapWindowTime = 0.2f;
        /// <summary>
        /// Added in OnBeginDrag and removed by Release, which every release path except
        /// WaitForMessage calls.
        /// </summary>
        private IgnoreRaycast ignoreRaycast;

        /// <summary>
        /// parentPanel must be found here, because OnEnable runs after Awake and subscribes to its
        /// events. Without a parent panel nothing is subscribed, and GoToPanel, LoadGame and
        /// ProcessBackButton will dereference a null panel.
        /// </summary>
        private void Awake()
        {
            parentPanel = GetComponentInParent<MenuPanel>();
        }

        /// <summary>
        /// Caches the transform that InteractionDown, the release actions and the drag code all
        /// use.
        /// </summary>
        private void Start()
        {
            thisTransform = transform;

            if (spaceType == SpaceType.Canvas)
            {
                GetCanvas();
            }
            snapToPos = thisTransform.position;
        }


        public void UpdateSnapToPos(Vector3 newPos)
        {
            snapToPos = newPos;
        }

        /// <summary>
        /// Subscriptions last only while the object is enabled, so a disabled button is not reset
        /// by PanelActive. OnDisable removes the same handlers, so re-enabling does not
        /// double-subscribe.
        /// </summary>
        private void OnEnable()
        {
            if (parentPanel == null) return;

            parentPanel.PanelActive += PanelActive;
            parentPanel.PanelNotActive += PanelNotActive;
        }

        private void OnDisable()
        {
            if (parentPanel == null) return;

            parentPanel.PanelActive -= PanelActive;
            parentPanel.PanelNotActive -= PanelNotActive;
        }

        /// <summary>
        /// On failure it only logs and leaves canvas null. SetDraggedPosition calls this again on
        /// each drag while canvas is still null.
        /// </summary>
        private void GetCanvas()
        {
            canvas = gameObject.GetComponentInParent<Canvas>();

            if (canvas == null)
            {
                Debug.LogError("InputObject : " + gameObject.name +
                               "Set to SpaceType:Canvas, but no canvas found in parent");
            }
        }

        /// <summary>
        /// Records the current position as home at the start of a press, unless a return tween is
        /// moving the object.
        /// </summary>
        public void InteractionDown()
        {
            if (tweening != Tweening.On)
            {
                snapToPos = thisTransform.position;
            }
        }

        /// <summary>
        /// When inactive, the call is dropped entirely: inputPhase keeps its old value, no events
        /// start and the selection component is not told. Each call starts a new coroutine, so
        /// repeating a phase reruns its list. MoveOnScreenSpace, for example, sets Drag on every
        /// move.
        /// </summary>
        private void SetNewPhase(InputPhase newPhase)
        {
            if (!isActive) return;

            inputPhase = newPhase;

            switch (newPhase)
            {
                case InputPhase.Down:

                    if (onDown == InteractionEnabled.Yes)
                    {
                        StartCoroutine(CheckEvents(downEventsAndReset));
                    }
                    break;

                case InputPhase.Up:

                    if (onUp == InteractionEnabled.Yes)
                    {
                        StartCoroutine(CheckEvents(upEventsAndReset));
                    }
                    break;

                case InputPhase.Drag:

                        StartCoroutine(CheckEvents(dragEventsAndReset));

                    break;

                case InputPhase.Drop:

                    StartCoroutine(CheckEvents(dropEventsAndReset));

                    break;
            }

            // The phase is forwarded even when that phase's events are disabled, so animations
            // still follow every recorded phase.
            if (iconAndAnimationComponentAttached == HasSelectionComponent.Yes && selectionComponent != null)
            {
                selectionComponent.NewInputPhase(inputPhase);
            }
        }

        /// <summary>
        /// Deactivation is applied before any message and even when the list is empty, so a phase
        /// with no messages can still disable the button. Messages run in list order, each after
        /// its own delay: delays 0.2 and 0.5 run them 0.2 s and 0.7 s after the phase. The sound
        /// plays at once, before the first delay. Deactivating or destroying the GameObject stops
        /// the coroutine, so messages not yet sent are lost.
        /// </summary>
        private IEnumerator CheckEvents(PhaseInteractionEventAndReset eventList)
        {
            if (eventList.resetAndDeactivation.deActivateOnEvent)
            {
                isActive = false;
               
                if (eventList.resetAndDeactivation.resetAfterDelay)
                {
                    // Invoke finds the method by its string name, so renaming ResetButton would
                    // silently stop the timed reset.
                    Invoke("ResetButton",eventList.resetAndDeactivation.resetDelayTime);
                }

            }

            if (eventList.phaseMessage.Count > 0)
            {
                if (eventList.playMasterAudioSoundOnInteract)
                {
                    AudioPlaybackController.Instance.Play(eventList.audioGroupName);
                }

                foreach (var pm in eventList.phaseMessage)
                {
                    // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the remaining
                    // messages wait until time runs again.
                    yield return new WaitForSeconds(pm.eventDelay);

                    switch (pm.messageType)
                    {
                        case PhaseMessage.MessageType.GoToPanel:
                            parentPanel.PanelMenu().GoToPanel(pm.panelToGoTo);
                            break;
                        case PhaseMessage.MessageType.LoadGame:
                            parentPanel.PanelMenu().LoadGameMode(pm.gameToLoad, pm.loadingTransition);
                            break;
                        case PhaseMessage.MessageType.SendMessage:
                            // Unity looks up methodToInvoke by name on the components of
                            // messageObject, with no arguments.
                            pm.messageObject.SendMessage(pm.methodToInvoke);
                            break;
                        case PhaseMessage.MessageType.CallGameButton:
                            if (pm.gameButtonCall.gameButton == null) //try to find a game button if none is assigned...
                            {
                                // The component found here is stored back into the PhaseMessage,
                                // so later runs skip the lookup.
                                pm.gameButtonCall.gameButton = GetComponent<GameButton>();
                            }

                            if (pm.gameButtonCall.gameButton != null)
                            {
                                switch (pm.gameButtonCall.gameButtonEvent)
                                {
                                    case GameButtonEvent.OnDown:
                                        pm.gameButtonCall.gameButton.OnDown();
                                        break;
                                    case GameButtonEvent.OnUp:
                                        pm.gameButtonCall.gameButton.OnUp();
                                        break;
                                    case GameButtonEvent.OnDrag:
                                        pm.gameButtonCall.gameButton.OnDrag();
                                        break;
                                    case GameButtonEvent.OnDrop:
                                        pm.gameButtonCall.gameButton.OnDrop();
                                        break;
                                    case GameButtonEvent.EventOne:
                                        pm.gameButtonCall.gameButton.EventOne();
                                        break;
                                    case GameButtonEvent.EventTwo:
                                        pm.gameButtonCall.gameButton.EventTwo();
                                        break;
                                    case GameButtonEvent.EventThree:
                                        pm.gameButtonCall.gameButton.EventThree();
                                        break;
                                }
                            }
                            else
                            {
                                Debug.LogError("UIInputObject:Game Button Not Found...Object : " + gameObject.name);
                            }

                            break;
                        case PhaseMessage.MessageType.OpenURL:
                            Application.OpenURL(pm.urlToOpen);
                            break;
                        case PhaseMessage.MessageType.UIElement:

                            if (pm.guiElement != null)
                            {
                                    switch (pm.guiElementAction)
                                    {
                                        case UIElement.Action.AnimateDown:
                                            pm.guiElement.AnimateOnDown();
                                            break;
                                        case UIElement.Action.AnimateIn:
                                            pm.guiElement.AnimateIn();
                                            break;
                                        case UIElement.Action.AnimateOut:
                                            pm.guiElement.AnimateOut();
                                            break;
                                        case UIElement.Action.AnimateUp:
                                            pm.guiElement.AnimateOnUp();
                                            break;
                                        case UIElement.Action.Highlight:
                                            pm.guiElement.Highlight_Bridge();
                                            break;
                                    }
                            }
                            else
                            {
                                Debug.LogError("No GUI Element attached to UIInputObject:" + gameObject.name);
                            }


                            break;

                            

                    }

                }
            }
        }

        /// <summary>
        /// External switch for the same isActive gate that deactivation and ResetButton use.
        /// </summary>
        public void SetActiveState(bool state)
        {
            isActive = state;
        }


        /// <summary>
        /// Each branch except WaitForMessage sets the final phase, which fires its events, and then
        /// calls Release. WaitForMessage changes nothing and leaves any IgnoreRaycast in place
        /// until another action is started, for example through StartSpecificReleaseAction.
        /// </summary>
        public void StartReleaseAction(ReleaseAction action)
        {
            switch (action)
            {
                case ReleaseAction.Drop:
                    // A release after a drag becomes a Drop phase, and a plain tap becomes an Up
                    // phase.
                    if (inputPhase == InputPhase.Drag)
                    {
                        SetNewPhase(InputPhase.Drop);
                    }
                    else
                    {
                        SetNewPhase(InputPhase.Up);
                    }

                    Release();
                    break;
                case ReleaseAction.Remove:
                    // The object is destroyed only once the Up events' delays have run, so their
                    // messages are still sent; until then it takes no more input.
                    StartCoroutine(DestroyAfterUpEvents());
                    SetNewPhase(InputPhase.Up);
                    // This is cleared only after SetNewPhase, because SetNewPhase returns early
                    // when inactive and the Up events would never start.
                    isActive = false;
                    Release();
                    break;
                case ReleaseAction.ReturnToOriginalPos:
                    // The tween runs only after a drag, since inputPhase still holds Drag until
                    // SetNewPhase(Up) on the following line.
                    if (inputPhase == InputPhase.Drag)
                    {
                        TweenToOriginalPos();
                    }

                    SetNewPhase(InputPhase.Up);
                    Release();
                    break;
                case ReleaseAction.SnapToOriginalPos:
                    if (inputPhase == InputPhase.Drag)
                    {
                        SetPosition(snapToPos);
                    }

                    SetNewPhase(InputPhase.Up);
                    Release();
                    break;
                case ReleaseAction.WaitForMessage:
                    break;
            }
        }

        /// <summary>
        /// Waits the same delays as the Up events, started in the same frame, then one frame more.
        /// </summary>
        private IEnumerator DestroyAfterUpEvents()
        {
            // Delays add up: 0.2 and 0.3 wait 0.5 s, plus one frame. The wait happens even if onUp
            // is No and no Up events ran.
            foreach (var pm in upEventsAndReset.phaseMessage)
            {
                yield return new WaitForSeconds(pm.eventDelay);
            }
            yield return null;
            // Destroys the whole GameObject, not just this component.
            Destroy(thisTransform.gameObject);
        }

        /// <summary>
        /// Inactive objects ignore the release. A set draggedOffIcon consumes this one release, is
        /// cleared, and skips the release action.
        /// </summary>
        public void InteractionUp()
        {
            if (!isActive) return;

            if (draggedOffIcon)
            {
                draggedOffIcon = false;
                return;
            }

            StartReleaseAction(onReleaseAction);

        }

        /// <summary>
        /// tweening stays On until LeanTween calls TweenComplete, so presses during the tween keep
        /// snapToPos unchanged.
        /// </summary>
        public void TweenToOriginalPos()
        {
            SetNewTweenState(Tweening.On);

            LeanTween.move(gameObject, snapToPos, tweenTime).setEase(easing).setOnComplete(TweenComplete);
        }

        /// <summary>
        /// Called from OnPointerDrag. With the Canvas space type used here it moves nothing; only
        /// ScreenSpace moves the object, via MoveOnScreenSpace.
        /// </summary>
        public void InteractionDrag()
        {
            if (OnMove == InteractionEnabled.Yes)
            {
                switch (spaceType)
                {

                    case SpaceType.ScreenSpace:
                        MoveOnScreenSpace();
                        break;
                    case SpaceType.Canvas:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Follows the mouse through Camera.main, taking only x and y and keeping the object's own
        /// z. The Lerp branch moves the object here directly instead of going through
        /// desiredLerpDragPos and LateUpdate.
        /// </summary>
        private void MoveOnScreenSpace()
        {
            var screenMousePos = Input.mousePosition;

            var mousePos = Camera.main.ScreenToWorldPoint(screenMousePos);

            switch (followType)
            {
                case FollowType.Standard:
                    SetPosition(new Vector3(mousePos.x, mousePos.y, thisTransform.position.z));
                    break;
                case FollowType.Lerp:

                    thisTransform.position = Vector3.Lerp(thisTransform.position,
                        new Vector3(mousePos.x, mousePos.y, thisTransform.position.z),
                        followAccuracy * Time.deltaTime);
                    break;
            }

            SetNewPhase(InputPhase.Drag);
        }


        /// <summary>
        /// Unity calls this for each pointer move during a drag that began on this object.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            if (OnMove == InteractionEnabled.Yes)
            {
                SetDraggedPosition(data);
            }
        }

        /// <summary>
        /// Projects the pointer onto the plane of the RectTransform under the pointer, falling back
        /// to the canvas. If the projection fails, nothing moves. Standard following moves the
        /// object at once; Lerp only stores the target, and LateUpdate moves toward it.
        /// </summary>
        private void SetDraggedPosition(PointerEventData data)
        {
            if (canvas == null)
            {
                GetCanvas();
            }

            var rt = canvas.transform as RectTransform;

            if (data.pointerEnter != null)
            {
                if (data.pointerEnter.transform as RectTransform != null)
                {
                    rt = data.pointerEnter.transform as RectTransform;
                }
            }

            Vector3 position;

            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position,
                data.pressEventCamera, out position))
            {
                desiredLerpDragPos = position;

                //we don't want to lerp on a drag...do we?
                if (followType == FollowType.Standard)
                {
                    thisTransform.position = position;
                }
            }
        }

        /// <summary>
        /// With resetOnPanelActive, showing the panel again re-enables a button that an event
        /// deactivated.
        /// </summary>
        private void PanelActive()
        {
            if (resetOnPanelActive)
            {
                ResetButton();
            }
        }

        private void PanelNotActive()
        {
        }

        private void ResetButton()
        {
            isActive = true;
        }

        private void SetPosition(Vector3 newPos)
        {
            thisTransform.position = newPos;
        }

        private void TweenComplete()
        {
            SetNewTweenState(Tweening.Off);
        }

        private void SetNewTweenState(Tweening newState)
        {
            tweening = newState;
        }

        /// <summary>
        /// Does nothing unless the parent panel is interactable. Up goes through InteractionUp, so
        /// isActive, draggedOffIcon and the release action all apply. Down repeats Register's phase
        /// steps without changing the EventSystem selection or checking onDown; SetNewPhase still
        /// checks onDown before running events.
        /// </summary>
        private void ProcessBackButton()
        {
            if (!parentPanel.IsInteractable()) return;

            switch (interactionTypeToActionOnHardwareBackButtonEvent)
            {
                case InputPhase.Up:
                    InteractionUp();
                    break;
                case InputPhase.Down:
                    InteractionDown();
                    SetNewPhase(InputPhase.Down);
                    break;
            }
        }

        public void StartSpecificReleaseAction(ReleaseAction newAction)
        {
            StartReleaseAction(newAction);
        }


        /// <summary>
        /// Makes this the EventSystem's selected object. When onDown is No there is no Down phase,
        /// so inputPhase stays unchanged and the selection component gets no Down.
        /// </summary>
        public void Register()
        {
            if (!isActive) return;

            EventSystem.current.SetSelectedGameObject(gameObject);

            if (onDown == InteractionEnabled.Yes)
            {
                InteractionDown();
                SetNewPhase(InputPhase.Down);
            }
        }

        public void SetNewReleaseAction(ReleaseAction newRA)
        {
            onReleaseAction = newRA;
        }

        /// <summary>
        /// Removing the component and nulling the field makes repeated calls harmless.
        /// </summary>
        public void Release()
        {
            if (ignoreRaycast != null)
            {
                Destroy(ignoreRaycast);
                ignoreRaycast = null;
            }
        }

        public void RegisterSelectionComponent(UIInputObject_IconsAndAnimation sel)
        {
            selectionComponent = sel;
            iconAndAnimationComponentAttached = HasSelectionComponent.Yes;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Register();
        }

        /// <summary>
        /// Release runs first, so the component added for a drag is removed even when the tap is
        /// rejected. clickTime is when the press happened: pressing at 10.0 and releasing at 10.3
        /// gives 0.3 &gt; 0.2, so the Up is skipped when ignoreIfNotEligibleForClick is set.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            Release();

            if (upEventsAndReset.ignoreIfNotEligibleForClick &&
                (Time.unscaledTime - eventData.clickTime > tapWindowTime))
            {
                return;
            }

            InteractionUp();
        }

        /// <summary>
        /// Enters the Drag phase, which runs the drag events, and adds IgnoreRaycast until Release
        /// removes it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (OnMove == InteractionEnabled.Yes)
            {
                SetNewPhase(InputPhase.Drag);
                ignoreRaycast = gameObject.AddComponent<IgnoreRaycast>();
            }
        }

        public void OnPointerDrag(PointerEventData eventData)
        {
            InteractionDrag();
        }

        /// <summary>
        /// Release and drop handling happen in OnPointerUp, not here.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Every enabled object with isHardwareBackButton reacts to the same Escape release, each
        /// gated by its own panel. Lerp drag-following runs here once per frame while the phase is
        /// Drag. It stops as soon as a release sets another phase.
        /// </summary>
        private void LateUpdate()
        {

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (isHardwareBackButton)
                {
                    ProcessBackButton();
                }
            }

            if (Input.touchCount == 0)
            {
                if (userSwipe)
                {
                    userSwipe = false;
                }
            }

            if (inputPhase == InputPhase.Drag)
            {
                if (followType == FollowType.Lerp)
                {
                    thisTransform.position = Vector3.Lerp(thisTransform.position,
                        new Vector3(desiredLerpDragPos.x, desiredLerpDragPos.y, thisTransform.position.z),
                        followAccuracy * Time.deltaTime);
                }
            }

        
        }

        /// <summary>
        /// Chosen per object in onReleaseAction and applied by StartReleaseAction when the pointer
        /// is released.
        /// </summary>
        public enum ReleaseAction
        {
            SnapToOriginalPos,
            ReturnToOriginalPos,
            Remove,
            Drop,
            WaitForMessage
        }

    }

}
