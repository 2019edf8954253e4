/*
 * Handles presses on a button that belongs to a carousel panel. Awake caches the UI element and
 * input object and casts the parent panel to a book panel. While enabled, the button follows its
 * parent's PanelStateChange, so it only accepts input while that panel is the active one. A press
 * goes through only if the button is not coming soon, is active, and its carousel is active. It
 * then acts by useCase: raise CarouselButtonPushed to close, run the book-state checks for a
 * content tap, or move the carousel to this button's position.
 */
using GameFramework.PlayerInput;
using GameFramework.Audio;
using GameFramework.UI.GUIDreams;
using GameFramework.Core.Manifest.UI;
using UnityEngine;
using Bellarel.StorySign.Core.Manifest;
using static global::Bellarel.StorySign.Core.Manifest.Manifest;

namespace GameFramework.UI.Buttons
{
    public class Button_Carousel : GameButton
    {

        public delegate void OnCarouselButtonPushed(int id);
        public event OnCarouselButtonPushed CarouselButtonPushed;
        public event OnCarouselButtonPushed CarouselContentTapped;

        private bool isActive;
        private int carouselPos;
        public Carousel carousel;
        public CarouselPanel parentPanel;
        private CarouselPanel_Book bookPanel;

        private GameFramework.UI.GUIDreams.UIElement uIElement;

        public UseCase useCase;

        public enum UseCase
        {
            CloseCarousel, ContentTapped, GoToPosition, MoveRight, MoveLeft
        }

        private GameFramework.PlayerInput.UIInputObject inputObject;

        private bool isComingSoon;

        string sfx_use = "s_fx_glossy_click_07";

        public override void Awake()
        {
            base.Awake();
            uIElement = ThisGUIElement();
            inputObject = GetComponent<GameFramework.PlayerInput.UIInputObject>();
            // Null when the parent is not a CarouselPanel_Book; the ContentTapped use case then
            // throws when it reads bookState.
            bookPanel = parentPanel as CarouselPanel_Book;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // parentPanel must be assigned before the button is enabled, since it is dereferenced
            // here.
            parentPanel.PanelStateChange += SetButtonState;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            parentPanel.PanelStateChange -= SetButtonState;
        }


        private void DownloadBundleError(string bundleID)
        {
        }

        void SetButtonState(bool state)
        {
            inputObject.SetActiveState(state);
            isActive = state;
        }

        public void IsComingSoonState(bool state)
        {
            isComingSoon = state;
        }


        public override void ShowButton()
        {
            if (useCase.Equals(UseCase.GoToPosition))
            {
                // Position buttons become usable as soon as they are shown, without waiting for a
                // panel state change.
                isActive = true;
            }
            uIElement.AnimateIn();
        }

        public void SetCarouselPos(int i)
        {
            carouselPos = i;

        }

        public override void EventOne()
        {
            if (isComingSoon)
                return;

            if (!isActive || !carousel.IsCarouselActive())
            {
                return;
            }

            DetermineBehaviour();
        }

        private void DetermineBehaviour()
        {

            // MoveRight and MoveLeft have no case, so a press on a button with either use case
            // does nothing.
            switch (useCase)
            {

                case UseCase.CloseCarousel:
                    CarouselButtonPushed?.Invoke(carouselPos);
                    AudioPlaybackController.Instance.Play(sfx_use);
                    break;

                case UseCase.ContentTapped:
                    BookContentTapped();
                    break;

                case UseCase.GoToPosition:
                    carousel.SetCarouselPos(carouselPos);
                    break;


            }
        }

        private void BookContentTapped()
        {
            // Cases that return stop the tap here, and a download is started for failed or
            // unavailable books. Only Available books that are not showing their info, or a state
            // with no case, reach the carousel notification below.
            switch (bookPanel.bookState) 
            {
                case BookState.Available:
                    // The status display, not the panel, is in ViewBookInfo while the book's info
                    // is shown; the book is not selected then.
                    if (bookPanel.bookStatusDisplay.currentState.Equals(BookState.ViewBookInfo))
                    {
                        return;
                    }
                    AudioPlaybackController.Instance.Play(AUDIO.BookSelected.ToString());
                    break;

                case BookState.ComingSoon:
                    return;

                case BookState.DownloadFailed:
                    bookPanel.StartBookDownload();
                    return;

                case BookState.Downloading:
                    return;

                case BookState.NotAvailable:
                    bookPanel.StartBookDownload();
                    return;
            }

            // The carousel is told first, then instance listeners hear the same position.
            carousel.ContentTapped(carouselPos);
            CarouselContentTapped?.Invoke(carouselPos);
        }


    }
}
