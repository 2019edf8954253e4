/*
 * Runs a horizontal carousel that slides its content panel to bring the current panel to the
 * centre, driven by swipes and carousel buttons. Start caches the CanvasGroup, sets up the panels
 * and indicators, and jumps to the default position. Panel x positions come from
 * UpdatePanelSpacing once a content update check completes. Each move updates the shared
 * carouselPos, marks the panel there active and the rest inactive, and swaps indicator sprites.
 * The moving flag blocks new moves until the tween ends, and swipes are ignored until
 * SetCarouselState(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean.Touch;
using TMPro;
using Bellarel.StorySign.Core;
using GameFramework.Core.Manifest.UI;
using static GameFramework.Core.Manifest.UI.CarouselManifest;
using GameFramework.UI.Buttons;
using GameFramework.Audio;

namespace GameFramework.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class Carousel : MonoBehaviour
    {
        public delegate void OnCarouselClosed();
        public event OnCarouselClosed CarouselClosed;

        public delegate void OnCarouselIsClosed(CAROUSELTYPE carouselType);
        /// <summary>
        /// Static, so listeners learn which carousel type closed without a reference to the
        /// instance.
        /// </summary>
        public static event OnCarouselIsClosed CarouselIsClosed;

        public GameObject carousel_mainPanel;
        public RectTransform contentPanel;

        public List<CarouselPanel_Book> carouselPanels = new List<CarouselPanel_Book>();

        public CAROUSELTYPE carouselType;

        private CarouselInput inputModule;

        public float spacing_panels = 30f;
        public float yHeight;

        public Vector2 size = new Vector2(500, 500);

        /// <summary>
        /// Index of the current panel in carouselPanels; moves and jumps index the list with it, so
        /// SetCarouselPos and JumpToCarouselPos need a value from 0 to Count - 1.
        /// </summary>
        private int carouselPos;

        private float moveTime = 0.2f;
        private LeanTweenType easing = LeanTweenType.easeInOutSine;

        private bool moving;
        private bool reachedEnd;
        private bool isCarouselActive;

        protected int defaultCarouselPos;

        string sfx_swipe = "s_fx_ziprollover_03";

        //Panel Indiactors
        public Sprite indicator_inactive;
        public Sprite indicator_active;

        public List<Image> panelIndiactors = new List<Image>();

        [Header("Carousel Button")]
        public bool showButtonWhenEndReached;
        private bool buttonVisible;
        public TextMeshProUGUI label_button;
        public Button_Carousel button_close;

        /// <summary>
        /// Guards RegisterEvents and DeRegisterevents, so OnEnable and SetCarouselState together
        /// never add a handler twice or remove one that was never added.
        /// </summary>
        private bool registeredEvents;

        private CanvasGroup cg;

        #region Unity Functions
        private void Start()
        {
            cg = GetComponent<CanvasGroup>();

            SetupCarouselInput();
            SetupCarouselPanels();
            UpdatePanelIndicators();
            SetupCarousel();

            JumpToCarouselPos(defaultCarouselPos);

            // Subscribed here and removed in OnDestroy, so the static event does not keep calling
            // a destroyed carousel.
            AssetBundleController.UpdateCheckCompleted += ContentUpdateComplete;
        }

        private void OnDestroy()
        {
            AssetBundleController.UpdateCheckCompleted -= ContentUpdateComplete;
        }

        #endregion
        #region Carousel Setup

        public virtual void SetupCarousel()
        {
        }

        #endregion
        #region Carousel Controls

        public void SetCarouselState(bool state)
        {
            isCarouselActive = state;

            // cg is cached in Start, so this must not be called before Start runs.
            cg.interactable = state;
            cg.blocksRaycasts = state;

            if (isCarouselActive)
            {
                RegisterEvents();
            }
            else
            {
                DeRegisterevents();
            }
        }

        public bool IsCarouselActive()
        {
            return isCarouselActive;
        }

        public virtual void OnEnable()
        {
            RegisterEvents();
        }

        public virtual void OnDisable()
        {
            DeRegisterevents();
        }

        public virtual void RegisterEvents()
        {
            if (registeredEvents)
                return;

            registeredEvents = true;

            LeanTouch.OnFingerSwipe += FingerSwipe;

            if (button_close != null)
            {
                button_close.CarouselButtonPushed += CloseCarousel;
            }

        }

        public virtual void DeRegisterevents()
        {
            if (!registeredEvents)
                return;

            registeredEvents = false;

            LeanTouch.OnFingerSwipe -= FingerSwipe;

            if (button_close != null)
            {
                button_close.CarouselButtonPushed -= CloseCarousel;
            }

        }

        void FingerSwipe(LeanFinger lf)
        {
            if (!isCarouselActive)
            {
                return;
            }

            if (moving)
                return;

            // A negative x delta, a finger moving left, advances to the next panel; a zero delta
            // does nothing.
            if (lf.SwipeDelta.x < 0)
            {
                SwipeLeft();
            }
            else if (lf.SwipeDelta.x > 0)
            {
                SwipeRight();
            }
        }

        void SwipeLeft()
        {

            // With 5 panels, positions 0 to 3 advance; position 4 is the last one and stays put.
            if (carouselPos < carouselPanels.Count - 1)
            {
                carouselPos++;
                StartCoroutine(MoveToActivePosPanel());
            }
        }



        public virtual void CloseCarousel(int id)
        {
            CarouselIsClosed?.Invoke(carouselType);
            CarouselClosed?.Invoke();
        }

        private void ReachedEndOfCarousel()
        {
            // reachedEnd is never cleared, so this runs once per instance; the button appears only
            // if configured and not shown already.
            reachedEnd = true;

            if (!buttonVisible && showButtonWhenEndReached)
            {
                ShowButton();
            }
        }

        public void ShowButton()
        {     
            buttonVisible = true;
            // Requires button_close to be assigned.
            button_close.ShowButton();
        }

        public void SetButtonLabel(string label_btn)
        {
            label_button.text = label_btn;
        }
        void SwipeRight()
        {

            if (carouselPos > 0)
            {
                carouselPos--;
                StartCoroutine(MoveToActivePosPanel());
            }

        }

        public void SetCarouselPos(int p)
        {
            // Requests made during a move are dropped, not queued, and the target is not
            // range-checked here.
            if (!moving)
            {

                carouselPos = p;
                StartCoroutine(MoveToActivePosPanel());
            }
        }

        public void ResetCarouselToCurrentPos()
        {
            SetCarouselPos(carouselPos);
        }

        public void JumpToCarouselPos(int p)
        {
            carouselPos = p;
            // Sets the content x directly to the negated panel x, with no tween or sound, and
            // clears moving so new moves are accepted at once.
            contentPanel.localPosition = new Vector3(-carouselPanels[carouselPos].xPosInCarousel, 0, 0);
            UpdatePanelIndicators();
            SetPanelActiveStates();
            moving = false;
        }




        public virtual void ContentTapped(int id)
        {




        }


        IEnumerator MoveToActivePosPanel()
        {
            moving = true;



            // Negating the panel's x slides the content so that panel lands at x 0 of the
            // content's parent; a panel x of 250 gives a content x of -250.
            LeanTween.moveX(contentPanel, -carouselPanels[carouselPos].xPosInCarousel, moveTime).setEase(easing);

            GameFramework.Audio.AudioPlaybackController.Instance.Play(sfx_swipe);

            // Indicators and panel states switch when the slide starts, not when it ends.
            UpdatePanelIndicators();
            SetPanelActiveStates();

            // Waiting 1.1 times moveTime, 0.22 s by default, lets the 0.2 s tween finish before
            // moving clears and new swipes are accepted.
            yield return new WaitForSeconds(moveTime * 1.1f);
            moving = false;

            if (!reachedEnd)
            {
                if (carouselPos == carouselPanels.Count - 1)
                {
                    ReachedEndOfCarousel();
                }
            }

        }

        void SetPanelActiveStates()
        {
            for (int i = 0; i < carouselPanels.Count; i++)
            {
                if (i == carouselPos)
                {
                    carouselPanels[i].PanelActive();
                }
                else
                {
                    carouselPanels[i].PanelNotActive();
                }
            }
        }

        void UpdatePanelIndicators()
        {
            if (panelIndiactors.Count <= 0)
                return;

            for (int i = 0; i < panelIndiactors.Count; i++)
            {

                if (i == carouselPos)
                {
                    panelIndiactors[i].sprite = indicator_active;
                }
                else
                {
                    panelIndiactors[i].sprite = indicator_inactive;
                }
            }
        }



        #endregion
        #region Carousel Input
        private void SetupCarouselInput()
        {
            inputModule = carousel_mainPanel.AddComponent<CarouselInput>();
        }

        #endregion
        #region Panel Setup

        public virtual void SetupCarouselPanels()
        {
            PositionAllPanels();
        }

        /// <summary>
        /// Despite its name, this only sets each panel's sizeDelta to size; the x positions are set
        /// by UpdatePanelSpacing.
        /// </summary>
        public void PositionAllPanels()
        {
            for (int i = 0; i < carouselPanels.Count; i++)
            {
                carouselPanels[i].SetPanelSize(size);
            }
        }

        private void ContentUpdateComplete()
        {
            UpdatePanelSpacing();
        }



        public void UpdatePanelSpacing()
        {
            // Each panel's centre is placed past the previous centre by half of each container
            // width plus the spacer, so the -50 spacer makes neighbouring book containers overlap
            // by 50.
            float spacer = -50f;//panel-to-panel spacing
            float previousPanelX = 0;
            float previousPanelWidth = 0;
            float bookcontainerWidth = 0;
            float XPos = 0;
            //position each menu panel evenly in X direction
            for (int i = 0; i < carouselPanels.Count; i++)
            {

                if (i > 0)
                {


                    // The previous panel's x is read back from its RectTransform, so panels must
                    // be placed in index order.
                    previousPanelX = carouselPanels[i - 1].thisRectTransform.anchoredPosition.x;
                    previousPanelWidth = RectTransformExtensions.GetWidth(carouselPanels[i - 1].rect_book_container);
                    bookcontainerWidth = RectTransformExtensions.GetWidth(carouselPanels[i].rect_book_container);
                }
                // For the first panel every term is 0 except the spacer, so it sits at -50. With
                // widths 400 then 300, panel 1 gets -50 + 200 - 50 + 150 = 250.
                XPos = previousPanelX + previousPanelWidth / 2 + spacer + bookcontainerWidth / 2;
                carouselPanels[i].xPosInCarousel = XPos;
                carouselPanels[i].SetPosition(new Vector2(XPos, yHeight));


            }
        }

        #endregion


        public int CarouselPosition()
        {
            return carouselPos;
        }

    }
}
