/*
 * Shows the download and availability state of one book card in the carousel through a bookmark
 * icon, a status banner, a darkening layer over the cover, a book-info layer and a delete button.
 * Callers set a state with SetBookState or StartTrackBookDownload, and UpdateStatusDisplay redraws
 * the elements for that state, mostly with LeanTween tweens and coroutines. While a download is
 * tracked, static progress, completion and failure events are filtered by downloadID; they drive
 * the fill bar and the switch to Available. Tapping the bookmark toggles between Available and
 * ViewBookInfo, or asks the parent panel to start a download.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using GameFramework.Audio;
using GameFramework.UI.ColourProfiles;
using Bellarel.StorySign.Core.Manifest;
using Bellarel.StorySign.UI;
namespace Bellarel.StorySign
{
    public sealed class BookStatusDisplay : MonoBehaviour
    {
        /// <summary>
        /// Awake replaces this with the CanvasGroup on this object. Its alpha is the status
        /// banner's visibility, and the show and hide checks compare it with exactly 0 and 1.
        /// </summary>
        public CanvasGroup cg;

        public CanvasGroupAlpha canvasGroupAlpha_cover_dark;
        public CanvasGroupAlpha canvasGroupAlpha_bookInfo;
        public UseColourProfile colourProfile_cover_dark;
        public RectTransform rect_cover_darken;

        /// <summary>
        /// Found among the parents in Awake. BookMarkTapped asks it to start a download when the
        /// book is not available.
        /// </summary>
        CarouselPanel_Book bookPanel;

        RectTransform thisRectTransform;
        /// <summary>
        /// Tints for the cover-darkening layer: DarkGreen while book info is shown, and Black when
        /// the book is not downloaded.
        /// </summary>
        Colours.Name colour_cover_dark_info = Colours.Name.DarkGreen;
        Colours.Name colour_cover_dark_notAvailable = Colours.Name.Black;
        float cover_dark_alpha_notavailable = 0.7f;
        /// <summary>
        /// Target alpha of the darkening layer in the ViewBookInfo state.
        /// </summary>
        float cover_dark_alpha_info = 1.0f;

        // Show different displays to indicate status
        public TextMeshProUGUI label_status;
        public GameObject display_status_download;
        public GameObject display_status_downloading;
        public GameObject display_status_comingsoon;
        public TextMeshProUGUI label_download;
        public TextMeshProUGUI label_downloading;
        public TextMeshProUGUI label_comingsoon;

        public GameObject bookmark;
        public Image icon_bookmark;

        public Image img_download_status;
        public GameObject downloadBar;
        public GameObject btn_delete;

        public Sprite sp_icon_downloading;
        public Sprite sp_icon_download;
        public Sprite sp_icon_info;
        public Sprite sp_icon_alert;
        public Sprite sp_icon_arrow;

        /// <summary>
        /// Read by UpdateStatusDisplay and BookMarkTapped. It starts as NotAvailable until a caller
        /// sets a state.
        /// </summary>
        public Manifest.BookState currentState = Manifest.BookState.NotAvailable;

        public TextMeshProUGUI label_info_bookName;
        public TextMeshProUGUI label_info_author;
        public TextMeshProUGUI label_info_synposis;

        public Image cover;

        /// <summary>
        /// Id of the bundle being tracked. It is empty until StartTrackBookDownload runs, and
        /// events for any other id are ignored.
        /// </summary>
        private string downloadID = string.Empty;

        private void Awake()
        {
            // cg is taken from this object here, overriding any value assigned in the inspector.
            thisRectTransform = this.GetComponent<RectTransform>();
            cg = this.GetComponent<CanvasGroup>();
            bookPanel = this.GetComponentInParent<CarouselPanel_Book>();
        }

        void OnEnable()
        {
            // This is paired with the removal in OnDisable, so a disabled card does not react to
            // selections.
            Carousel_Books.BookHasBeenSelected += BookSelected;
        }

        /// <summary>
        /// Any book selection in the carousel stops and straightens this card's bookmark icon,
        /// including a download spin.
        /// </summary>
        void BookSelected(BookData book)
        {
            ResetBookMarkIconRotation();
        }

        public void SetBookState(Manifest.BookState state)
        {
            // The state is stored before redrawing because UpdateStatusDisplay reads currentState
            // rather than taking a parameter.
            currentState = state;
            UpdateStatusDisplay();
        }

        void HideStatusBanner()
        {
            // No tween starts when the banner is already hidden. Otherwise the fade always starts
            // from 1, so a banner at partial alpha jumps to full before fading out over half a
            // second.
            if (cg.alpha == 0)
                return;

            LeanTween.value(1, 0, .5f).setOnUpdate(SetStatusBannerAlpha);
        }

        void ShowStatusBanner()
        {
            // No tween starts when the banner is already fully shown. Otherwise the fade always
            // starts from 0.
            if (cg.alpha == 1)
                return;

            LeanTween.value(0, 1, .5f).setOnUpdate(SetStatusBannerAlpha);
        }

        void SetStatusBannerAlpha(float v)
        {
            cg.alpha = v;
        }

        public void StartTrackBookDownload(string id)
        {
            // Setting the state first redraws the card as Downloading. The id and an empty fill
            // bar are then set before the handlers are attached, so no progress event can be
            // handled before them.
            SetBookState(Manifest.BookState.Downloading);
            downloadID = id;
            img_download_status.fillAmount = 0;
            // These static events keep this object alive until StopTrackBookDownload runs, which
            // happens when a matching download completes or fails, or the display is destroyed;
            // an earlier tracking is stopped first so handlers are not added twice.
            StopTrackBookDownload();
            GetFirebaseData.UpdateDownloadProgress += DownloadProgressUpdate;
            AppContent.BundleDownloadComplete += BundleDownloadComplete;
            GetFirebaseData.DownloadFail += BundleDownloadFailed;
            AppContent.DownloadBundleError += BundleDownloadFailed;
        }

        void StopTrackBookDownload()
        {
            GetFirebaseData.UpdateDownloadProgress -= DownloadProgressUpdate;
            AppContent.BundleDownloadComplete -= BundleDownloadComplete;
            GetFirebaseData.DownloadFail -= BundleDownloadFailed;
            AppContent.DownloadBundleError -= BundleDownloadFailed;
        }

        void BundleDownloadFailed(string bundleID)
        {
            // Only a failure for the tracked id stops tracking. currentState is not changed here.
            if (bundleID.Equals(downloadID))
            {
                StopTrackBookDownload();
            }
        }

        void BundleDownloadComplete(string bundleID, string crc, string path, Manifest.BundleType bt)
        {
            // The length comparison rejects ids of a different length before the full string
            // comparison runs.
            if (bundleID.Length == downloadID.Length && bundleID.Equals(downloadID))
            {
                // Marking the book Available redraws the card, and the static events are released
                // afterwards.
                SetBookState(Manifest.BookState.Available);
                StopTrackBookDownload();
            }
        }

        void DownloadProgressUpdate(float v, string id)
        {
            if (id.Length == downloadID.Length && id.Equals(downloadID))
            {
                // Dividing by 100 treats the value as a percentage, so a reported 45 becomes a
                // fill of 0.45 on the Image.
                v = v / 100;
                img_download_status.fillAmount = v;
            }
        }

        void UpdateBookDownloadStatus(float v)
        {
            img_download_status.fillAmount = v;
        }

        public void UpdateStatusDisplay()
        {
            // Cancelling every tween on the bookmark icon and zeroing its rotation comes first.
            // This stops the endless spin started in the Downloading case, so any other state
            // shows a still icon.
            ResetBookMarkIconRotation();

            // Grey level for a cover that is not downloaded: 0.75 in each channel darkens the
            // sprite to three quarters.
            float cover_notAvailable_c = .75f;

            // Both labels are refreshed from localised copy on every redraw, so a language change
            // appears at the next state update.
            label_download.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloadbook);

            label_downloading.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloading);

            display_status_comingsoon.SetActive(false);

            switch (currentState)
            {
                case Manifest.BookState.Available:
                    bookmark.SetActive(true);

                    // The icon swap and fades run only when the bookmark is active in the whole
                    // hierarchy. Otherwise only the cover tint, banner and delete button below are
                    // set.
                    if (bookmark.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(ChangeBookmarkIcon(sp_icon_info, Colours.Name.DarkGreen));

                        // Each fade-out starts only for a layer whose object is active. The dark
                        // layer fades in 0.25 s and the info layer in 0.3 s.
                        if (canvasGroupAlpha_cover_dark.gameObject.activeSelf)
                        {
                            StartCoroutine(canvasGroupAlpha_cover_dark.TransitionCanvasGroupAlpha(0, .25f));
                        }
                        if (canvasGroupAlpha_bookInfo.gameObject.activeSelf)
                        {
                            StartCoroutine(canvasGroupAlpha_bookInfo.TransitionCanvasGroupAlpha(0, 0.3f));
                        }
                    }
                    // White restores the full cover colour after the 0.75 grey of NotAvailable.
                    cover.color = new Color(1, 1, 1);
                    HideStatusBanner();
                    HideDeleteButton();
                    display_status_comingsoon.SetActive(false);

                    break;

                case Manifest.BookState.ComingSoon:
                    // ComingSoon hides the bookmark and clears the dark layer at once, without a
                    // tween.
                    bookmark.SetActive(false);
                    canvasGroupAlpha_cover_dark.SetAlpha(0);
                    HideDeleteButton();
                    HideStatusBanner();
                    break;

                case Manifest.BookState.DownloadFailed:
                    // A failed download reuses the downloading display, with an alert icon in
                    // DarkRed and the error text.
                    StartCoroutine(ChangeBookmarkIcon(sp_icon_alert, Colours.Name.DarkRed));
                    
                    // Change the alignment so text is justified along the top
                    label_status.alignment = TextAlignmentOptions.TopJustified;
                    
                    display_status_downloading.SetActive(true);
                    display_status_download.SetActive(false);
                    SetStatusText(AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloadingerror));
                    break;

                case Manifest.BookState.Downloading:

                    downloadBar.SetActive(true);
                    // StartCoroutine runs ChangeBookmarkIcon up to its first yield. Its
                    // LeanTween.cancel therefore happens now, before the looping rotation below is
                    // created, so the spin survives the icon swap.
                    StartCoroutine(ChangeBookmarkIcon(sp_icon_downloading, Colours.Name.DarkGreen));
                    ShowStatusBanner();
                    
                    // Change the alignment so text is centred along the top
                    label_status.alignment = TextAlignmentOptions.Top;
                    
                    SetStatusText(AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloading));
                    display_status_downloading.SetActive(true);
                    display_status_download.SetActive(false);
                    // Rotates the icon by -360 degrees every 2 seconds and keeps looping until
                    // ResetBookMarkIconRotation cancels it.
                    LeanTween.rotateAroundLocal(icon_bookmark.rectTransform, Vector3.forward, -360, 2.0f).setLoopClamp();
                    break;

                case Manifest.BookState.NotAvailable:
                    // Instant setters, not tweens, put the card straight into its not-downloaded
                    // look: a Black dark layer at alpha 0, a grey cover and hidden info.
                    bookmark.SetActive(true);
                    SetBookmarkIcon(sp_icon_download);

                    downloadBar.SetActive(false);
                    display_status_downloading.SetActive(false);
                    display_status_download.SetActive(true);
                    display_status_downloading.SetActive(false);
                    colourProfile_cover_dark.SetColour(colour_cover_dark_notAvailable);
                    canvasGroupAlpha_cover_dark.SetAlpha(0);
                    cover.color = new Color(cover_notAvailable_c, cover_notAvailable_c, cover_notAvailable_c);
                    canvasGroupAlpha_bookInfo.SetAlpha(0);
                    ShowStatusBanner();
                    HideDeleteButton();
                    break;

                case Manifest.BookState.ViewBookInfo:
                    // The info view scales the delete button in. It fades the DarkGreen layer to
                    // full alpha in 0.5 s and the info text in over 0.75 s.
                    ShowDeleteButton();
                    colourProfile_cover_dark.SetColour(colour_cover_dark_info);
                    StartCoroutine(canvasGroupAlpha_cover_dark.TransitionCanvasGroupAlpha(cover_dark_alpha_info, .5f));
                    StartCoroutine(canvasGroupAlpha_bookInfo.TransitionCanvasGroupAlpha(1f, .75f));
                    StartCoroutine(ChangeBookmarkIcon(sp_icon_arrow, Colours.Name.DarkGreen));
                    break;
            }
        }

        /// <summary>
        /// Cancels any tween on the icon and waits for the end of the frame. It then shrinks the
        /// icon to zero over 0.2 s, swaps the sprite and bounces the icon back to full size. An
        /// inactive icon is left untouched.
        /// </summary>
        IEnumerator ChangeBookmarkIcon(Sprite icon, Colours.Name colour)
        {
            if (!icon_bookmark.gameObject.activeSelf)
                yield break;

            LeanTween.cancel(icon_bookmark.gameObject);
            float scaletime = 0.2f;

            yield return new WaitForEndOfFrame();

            LeanTween.scale(icon_bookmark.gameObject, Vector3.zero, scaletime).setEaseInOutSine();

            // Waiting for the shrink to finish means the sprite changes while the icon is at zero
            // scale.
            yield return new WaitForSeconds(scaletime);

            SetBookmarkIcon(icon);
            SetBookmarkColour(colour);

            LeanTween.scale(icon_bookmark.gameObject, Vector3.one, scaletime).setEaseOutBounce();

            yield return null;
        }

        void SetBookmarkColour(Colours.Name colour)
        {
        }

        void SetBookmarkIcon(Sprite icon)
        {
            icon_bookmark.sprite = icon;
        }

        void ResetBookMarkIconRotation()
        {
            LeanTween.cancel(icon_bookmark.gameObject);
            icon_bookmark.rectTransform.localRotation = Quaternion.identity;
        }

        public void SetStatusSize(float width, float height)
        {
            thisRectTransform.SetWidth(width);
        }

        public void SetStatusText(string s)
        {
            label_status.text = s;
        }

        /// <summary>
        /// Tapping toggles between Available and ViewBookInfo. In NotAvailable it only asks the
        /// panel to start a download and leaves currentState unchanged. Other states keep their
        /// value, but the click sound and the redraw still happen.
        /// </summary>
        public void BookMarkTapped()
        {
            switch (currentState)
            {
                case Manifest.BookState.ViewBookInfo:
                    currentState = Manifest.BookState.Available;
                    break;

                case Manifest.BookState.Available:
                    currentState = Manifest.BookState.ViewBookInfo;
                    break;

                case Manifest.BookState.NotAvailable:
                    bookPanel.StartBookDownload();
                    break;
            }
            AudioPlaybackController.Instance.Play("Button_Click");
            UpdateStatusDisplay();
        }

        public void ShowDeleteButton()
        {
            // The button is scaled between zero and full size over 0.3 s rather than activated or
            // deactivated.
            LeanTween.scale(btn_delete, Vector3.one, 0.3f).setEaseInOutSine();
        }

        public void HideDeleteButton()
        {
            LeanTween.scale(btn_delete, Vector3.zero, 0.3f).setEaseInOutSine();
        }

        /// <summary>
        /// Name and author are always overwritten, while a null synopsis keeps the previous text.
        /// </summary>
        public void SetBookInfo(string bookName, string author, string synopsis)
        {
            label_info_bookName.text = bookName;
            label_info_author.text = author;

            if (synopsis != null)
            {
                label_info_synposis.text = synopsis;
            }
        }

        void OnDisable()
        {
            Carousel_Books.BookHasBeenSelected -= BookSelected;
        }

        /// <summary>
        /// Download events are released on destroy rather than on disable, so a disabled card still
        /// follows its download.
        /// </summary>
        void OnDestroy()
        {
            StopTrackBookDownload();
        }
    }
}
