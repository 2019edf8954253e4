/*
 * Builds a carousel of book panels from the book list for the current language, and reports which
 * book the user taps. SetupCarouselPanels destroys the old panels, fetches the books and creates
 * one prefab per book under contentPanel. It binds each panel to its book and index, then lets the
 * base class size them. A language change reruns that setup and jumps to the first panel. A
 * finished content update check jumps to the default position and requests the covers bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lean.Touch;
using Bellarel.StorySign.Core;
using GameFramework.Core.Manifest.UI;
using static GameFramework.Core.Manifest.UI.CarouselManifest;

namespace Bellarel.StorySign.UI
{
    public class Carousel_Books : GameFramework.UI.Carousel
    {
        public CarouselPanel_Book bookPanelPrefab;

        private List<BookData> carouselBooks = new List<BookData>();

        public delegate void OnBookHasBeenSelected(BookData book);
        /// <summary>
        /// Static, so subscribers hear selections from every Carousel_Books instance without
        /// holding a reference to one.
        /// </summary>
        public static event OnBookHasBeenSelected BookHasBeenSelected;

        #region Panel Setup

        private void AssignNumberOfPanels()
        {
            for (int i = 0; i < carouselBooks.Count; i++)
            {
                // The panel's button is pointed at this carousel, which its tap handling calls
                // back into.
                CarouselPanel_Book newPanel = Instantiate(bookPanelPrefab, contentPanel.gameObject.transform.position, Quaternion.identity, contentPanel.gameObject.transform);
                carouselPanels.Add(newPanel);
                newPanel.button_Carousel.carousel = this;
            }
        }

        #endregion

        public override void OnEnable()
        {
            GameController.SetNewGameLanguage += GameLanguageChanged;
            AssetBundleController.UpdateCheckCompleted += ContentUpdateComplete;

            base.OnEnable();

        }

        public override void OnDisable()
        {
            GameController.SetNewGameLanguage -= GameLanguageChanged;
            AssetBundleController.UpdateCheckCompleted -= ContentUpdateComplete;

            base.OnDisable();
        }

        private void GetBookData()
        {
            carouselBooks = new List<BookData>(AppContent.Instance.ReturnAllBookDataForCurrentLangauge());
        }

        public override void SetupCarouselPanels()
        {
            // Panels are destroyed and the list cleared first, so panel indexes line up with
            // carouselBooks again from zero.
            DestroyAnyExistingPanels();
            GetBookData();
            AssignNumberOfPanels();

            for (int i = 0; i < carouselPanels.Count; i++)
            {
                if (i < carouselBooks.Count)
                {
                    carouselPanels[i].SetBookData(carouselBooks[i]);
                    carouselPanels[i].gameObject.SetActive(true);
                    carouselPanels[i].SetButtonID(i);

                }
                else
                {
                    carouselPanels[i].gameObject.SetActive(false);
                }
            }

            base.SetupCarouselPanels();
        }

        void DestroyAnyExistingPanels()
        {
            for (int i = 0; i < carouselPanels.Count; i++)
            {
                GameObject book = carouselPanels[i].gameObject;
                Destroy(book);
            }
            carouselPanels.Clear();
        }

        #region Overides - Carousel
        public override void ContentTapped(int id)
        {
            // id indexes carouselBooks directly, so it must be below the current book count; the
            // highlight then follows CarouselPosition, not id.
            BookHasBeenSelected?.Invoke(carouselBooks[id]);
            HighlightSelectedBook();
        }

        void HighlightSelectedBook()
        {
            for (int i = 0; i < carouselPanels.Count; i++)
            {
                if (i == CarouselPosition())
                {
                    carouselPanels[i].HighlightPanel();
                }
                else
                {
                    carouselPanels[i].HidePanel();
                }
            }
        }
        #endregion
        #region Game Controller Events

        private void GameLanguageChanged(String id)
        {
            // Rebuilds the panels for the new language, then jumps to panel 0, which needs at
            // least one book because JumpToCarouselPos indexes carouselPanels[0].
            SetupCarouselPanels();
            SetupCarousel();
            JumpToCarouselPos(0);
        }

        private void ContentUpdateComplete()
        {
            JumpToCarouselPos(defaultCarouselPos);
            AssetBundleController.Instance.LoadRequiredCoversBundle();
        }

        #endregion
    }
}
