/*
 * Drives one book tile in a carousel. SetBookData fills the labels and marks the reserved
 * coming-soon entry. UpdateBookState then sets Available or NotAvailable depending on whether the
 * book's local bundle is stored. UpdateBookCover swaps in the language-specific cover each time
 * the covers bundle reports it has loaded. Downloads and deletes run through static events:
 * StartBookDownload subscribes a completion handler and two failure handlers, and whichever
 * handler matches removes them again. The failure and delete paths show a popup whose confirm and
 * cancel handlers stay subscribed only until one of them runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellarel.StorySign;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Audio;
using TMPro;
using GameFramework.UI.Buttons;
using GameFramework.UI.GUIDreams;

public class CarouselPanel_Book : CarouselPanel
{
    public CanvasGroup               canvasGroup_text;
    public TextMeshProUGUI           label_bookName_carousel;
    public TextMeshProUGUI           label_book;
    public RectTransform             rect_book_container;
    public Image                     cover;

    // animation
    public UIElement                 uiElement;

    [HideInInspector]
    public float                     xPosInCarousel;

    // status
    public BookStatusDisplay         bookStatusDisplay;
    public Button_Carousel           button_Carousel;
    [HideInInspector] public BookData bookData;
    /// <summary>
    /// Starts as NotAvailable. Once SetBookData sets it to ComingSoon it stays there, because
    /// UpdateBookState only recomputes the other states.
    /// </summary>
    public Manifest.BookState        bookState = Manifest.BookState.NotAvailable;

    /// <summary>
    /// Fade durations in seconds for the text group: 0.25 to show and 0.1 to hide.
    /// </summary>
    float                            tweenTime_in  = 0.25f;
    float                            tweenTime_out = 0.1f;

    /// <summary>
    /// Local bundle ID of the download this panel started. The completion and failure handlers
    /// compare incoming IDs against it, so events for other panels' downloads are ignored.
    /// </summary>
    string                           downloadID    = string.Empty;




    public override void Awake()
    {
        GetButton();
        base.Awake();
    }

    private void GetButton ()
    {
        button_Carousel = GetComponentInChildren<Button_Carousel>();
    }

    /// <summary>
    /// The static event is subscribed only while the object is enabled. Removing it in OnDisable
    /// stops it from reaching a disabled or destroyed panel.
    /// </summary>
    void OnEnable () 
    {
        AssetBundleController.CoversBundleLoaded += UpdateBookCover;
    }

    void OnDisable ()
    {
        AssetBundleController.CoversBundleLoaded -= UpdateBookCover;
    }

    /// <summary>
    /// Builds the cover path from the lowercased language and book ID, and needs bookData to be set
    /// already. For example, language EN and ID Book01 give BundleAssetLocation() followed by
    /// en/cover_book01_en.png.
    /// </summary>
    void UpdateBookCover ()
    {
        string lang = GameController.Instance.CurrentLanguage().ToString().ToLower();
        string coverPath = Manifest.BundleAssetLocation() + lang + "/" + "cover_" + bookData.ID.ToLower() + "_" + lang + ".png";
        Sprite sp = AssetBundleController.Instance.ReturnBookCoverAsset(coverPath);

        if (sp != null)
        {
            cover.sprite = sp;
            // The status display and the container take the cover texture's pixel size, so the
            // tile matches the image.
            bookStatusDisplay.SetStatusSize(sp.texture.width,sp.texture.height);

            rect_book_container.SetWidth(sp.texture.width);
            rect_book_container.SetHeight(sp.texture.height);

            label_book.gameObject.SetActive(false);
        }
        else 
        {
            // Without a book-specific cover, the shared default cover is used and the text label
            // is shown on the tile.
            cover.sprite = AssetBundleController.Instance.ReturnUIAsset(Manifest.DefaultCoverAssetID());
            bookStatusDisplay.SetStatusSize(cover.sprite.texture.width,cover.sprite.texture.height);

            rect_book_container.SetWidth(cover.sprite.texture.width);
            rect_book_container.SetHeight(cover.sprite.texture.height);

            label_book.gameObject.SetActive(true);
        }
        cover.preserveAspect = true;
    }

    public override void PanelActive () 
    {
        base.PanelActive();

        // fade in text
        LeanTween.value (canvasGroup_text.gameObject, canvasGroup_text.alpha, 1f, tweenTime_in).setOnUpdate (SetCanvasGroupAlpha);
    }

    public override void PanelNotActive () 
    {
        base.PanelNotActive();

        // fade out text
        LeanTween.value (canvasGroup_text.gameObject, canvasGroup_text.alpha, 0f, tweenTime_out).setOnUpdate (SetCanvasGroupAlpha);
    }

    void SetCanvasGroupAlpha (float v) 
    {
        canvasGroup_text.alpha = v;
    }

    public void HidePanel()
    {
        uiElement.AnimateOut();
    }

    public void ShowPanel ()
    {
        uiElement.AnimateIn();
    }

    public void HighlightPanel ()
    {
        uiElement.Highlight_Bridge();
    }

    public void SetButtonID (int id) 
    {
        button_Carousel.SetCarouselPos(id);
    }

    public void SetBookData (BookData bd)
    {
        bookData = bd;

        label_bookName_carousel.text = bd.name;
        label_book.text = bd.name;
        bookStatusDisplay.SetBookInfo(bd.name,bd.author,null);

        // SetBookData can run before Awake, for example while the object is still inactive, so the
        // button is looked up here as well.
        if (button_Carousel == null) 
        {
            GetButton();
        }

        // The coming-soon placeholder replaces both labels with the localised empty-book text and
        // locks the state to ComingSoon.
        if (bd.ID.Equals(Manifest.ComingSoonID()))
        {
            label_book.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_book_empty);
            bookState = Manifest.BookState.ComingSoon;
            label_bookName_carousel.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_book_empty);

            button_Carousel.IsComingSoonState(true);
        }
        else 
        {
            button_Carousel.IsComingSoonState(false);
        }
        UpdateBookState();
    }

    public void UpdateBookState ()
    {
        // Any state other than ComingSoon, including Downloading or DownloadFailed, is replaced by
        // Available or NotAvailable according to whether the local bundle is present.
        if (!bookState.Equals(Manifest.BookState.ComingSoon)) 
        {
            bool bundleAvailable = AssetBundleController.Instance.IsBundleAvailable(AppContent.Instance.ReturnLocalBundleID(bookData.ID));

            if (!bundleAvailable)
            {
                bookState = Manifest.BookState.NotAvailable;
            }
            else 
            {
                bookState = Manifest.BookState.Available;
            }
        }
        bookStatusDisplay.SetBookState(bookState);
    }

    public void StartBookDownload ()
    {
        AudioPlaybackController.Instance.Play(Manifest.AUDIO.Button_Click.ToString());
        // Each call subscribes the three handlers once. The complete or failed handler
        // unsubscribes all of them, so a retry after a failure subscribes afresh.
        bookState = Manifest.BookState.Downloading;
        downloadID = AppContent.Instance.ReturnLocalBundleID(bookData.ID);

        AppContent.Instance.DownloadBundle(downloadID, Manifest.BundleType.BookData);
        bookStatusDisplay.StartTrackBookDownload(downloadID);
        GetFirebaseData.DownloadFail += BundleDownloadFailed;
        AppContent.DownloadBundleError += BundleDownloadFailed;
        AppContent.BundleDownloadComplete += BundleDownloadComplete;
    }

    void BundleDownloadComplete (string bundleID, string crc, string path, Manifest.BundleType bt)
    {
        // Only an exact match with the ID this panel requested counts; the length check just
        // rejects IDs of another length before Equals runs.
        if (bundleID.Length == downloadID.Length) 
        {
            if(bundleID.Equals(downloadID)) 
            {
                AudioPlaybackController.Instance.Play(Manifest.AUDIO.BookDownloaded.ToString());
                bookState = Manifest.BookState.Available;
                FirebaseAnalytics.Instance.BookDownloadedEvent(bookData.ID);

                AppContent.BundleDownloadComplete -= BundleDownloadComplete;
                GetFirebaseData.DownloadFail -= BundleDownloadFailed;
                AppContent.DownloadBundleError -= BundleDownloadFailed;
            }
        }
    }

    void BundleDownloadFailed (string bundleID)
    {
        Debug.Log("bundle download failed : " + bundleID);
        // Both failure events route here, and the first match removes both subscriptions, so one
        // failure shows the popup only once.
        if (bundleID.Equals(downloadID)) 
        {
            Popup.OnCancelAction += DontRetryDownload;
            Popup.OnCofirmAction += RetryDownload;
            Popup.Instance.ShowPopup(Manifest.PopupMessage.DownloadError);
            bookState = Manifest.BookState.DownloadFailed;
            AppContent.BundleDownloadComplete -= BundleDownloadComplete;
            AppContent.DownloadBundleError -= BundleDownloadFailed;
            GetFirebaseData.DownloadFail -= BundleDownloadFailed;
            // UpdateBookState immediately replaces DownloadFailed with Available or NotAvailable
            // from the bundle check, and that result is what the status display shows.
            UpdateBookState();
        }
    }

    void DontRetryDownload ()
    {
        Popup.OnCancelAction -= DontRetryDownload;
        Popup.OnCofirmAction -= RetryDownload;
        bookState = Manifest.BookState.NotAvailable;
        UpdateBookState();
    }

    void RetryDownload ()
    {
        // StartBookDownload sets the state back to Downloading and resubscribes the download
        // handlers before the popup handlers are removed.
        StartBookDownload();

        Popup.OnCancelAction -= DontRetryDownload;
        Popup.OnCofirmAction -= RetryDownload;
    }

    public void OpenBook ()
    {
    }

    public void ShowInfo ()
    {
    }

    public void DeleteBook ()
    {
        AudioPlaybackController.Instance.Play(Manifest.AUDIO.Button_DeleteBook.ToString());

        Popup.Instance.ShowPopup(Manifest.PopupMessage.DeleteBook);

        // The handlers are added after the popup is shown and are removed by whichever of confirm
        // or cancel runs first.
        Popup.OnCofirmAction += ConfirmDelete;
        Popup.OnCancelAction += CancelDelete;
    }

    void CancelDelete ()
    {
        Popup.OnCofirmAction -= ConfirmDelete;
        Popup.OnCancelAction -= CancelDelete;
    }

    /// <summary>
    /// Deletes the stored bundle and pushes NotAvailable straight to the display, without asking
    /// UpdateBookState to check the bundle again.
    /// </summary>
    public void ConfirmDelete ()
    {
        Popup.OnCofirmAction -= ConfirmDelete;
        Popup.OnCancelAction -= CancelDelete;
        
        bookState = Manifest.BookState.NotAvailable;

        FirebaseAnalytics.Instance.BookDeletedEvent(bookData.ID);
        AssetBundleController.Instance.RemoveSavedAssetBundle(AppContent.Instance.ReturnLocalBundleID(bookData.ID));
        bookStatusDisplay.SetBookState(bookState);
    }
}
