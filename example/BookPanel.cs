// The book-panel prefab that Carousel_Books copies once per book: the cover (the tap target), the
// book's name, its status display (download banner, bookmark button, info and delete button).
using Bellarel.StorySign;
using GameFramework.PlayerInput;
using GameFramework.UI.Buttons;
using GameFramework.UI.ColourProfiles;
using GameFramework.UI.GUIDreams;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;
using APPCOPY = Bellarel.StorySign.Core.Manifest.Manifest.APPCOPY;

namespace Example
{
    /// <summary>
    /// Builds one book panel and returns its root. The root carries CarouselPanel_Book, and every
    /// field of it that is set below points into this hierarchy.
    /// </summary>
    public static class BookPanel
    {
        public static GameObject Build()
        {
            var root = Node("Panel_Book", null);
            var panel = root.AddComponent<CarouselPanel_Book>();
            ((RectTransform)root.transform).sizeDelta = new Vector2(500, 500);

            // The book itself: tapping it opens (or downloads) the book.
            var book = Node("Button_Book", root.transform);
            ((RectTransform)book.transform).sizeDelta = new Vector2(256, 256);
            Group(book, 1f);
            var bookElement = Get<UIElement>(book);
            Animate(bookElement.animationIn, Scale(1f, 0.3f));
            Animate(bookElement.animationOut, Scale(0.6f, 0.3f));
            var pulse = Scale(1.1f, 0.25f);
            // The highlight pulse loops ping-pong, with a loop count of 1.
            pulse.loop = true; pulse.looptype = UIElement.LoopType.PingPong; pulse.loopCount = 1;
            Animate(bookElement.animatehighlight, pulse);
            Input(book, false, CallButton());
            var button = book.AddComponent<Button_Carousel>();
            button.useCase = Button_Carousel.UseCase.ContentTapped;
            // Ties taps on the cover back to this panel's CarouselPanel_Book.
            button.parentPanel = panel;

            var cover = Img("Cover", book.transform, null);
            var labelBook = Label("Label_Book", book.transform);

            var dark = Img("Cover_Dark", book.transform, "sp_cover_dark").gameObject;
            Group(dark, 0f, false);
            var darkAlpha = dark.AddComponent<CanvasGroupAlpha>();
            var darkColour = dark.AddComponent<UseColourProfile>();
            darkColour.assetType = UseColourProfile.AssetType.Image;
            darkColour.colourToUse = Colours.Name.Black;

            var info = Node("Book_Info", book.transform);
            Group(info, 0f);
            var infoAlpha = info.AddComponent<CanvasGroupAlpha>();
            var infoName = Label("Label_Info_BookName", info.transform);
            var infoAuthor = Label("Label_Info_Author", info.transform);
            var infoSynopsis = Copy("Label_Info_Synopsis", info.transform, APPCOPY.label_synopsis);
            // "DeleteBook" is sent to the root, the object that holds CarouselPanel_Book, so the
            // receiving method has to be on a component there.
            var delete = Button("Button_Delete", info.transform, "icon_delete", Send(root, "DeleteBook"));
            // Starts at zero scale, so it is not seen until something scales it up. The status
            // display holds it as btn_delete.
            delete.transform.localScale = Vector3.zero;

            // The status banner (faded by BookStatusDisplay) and the bookmark button beside it.
            var statusGo = Node("Status", book.transform);
            Group(statusGo, 0f, false);
            var status = statusGo.AddComponent<BookStatusDisplay>();
            status.display_status_download = Node("Status_Download", statusGo.transform);
            status.label_download = Label("Label_Download", status.display_status_download.transform);
            status.display_status_downloading = Node("Status_Downloading", statusGo.transform);
            // The status text (downloading, download error) belongs to the downloading display.
            status.label_status = Label("Label_Status", status.display_status_downloading.transform);
            status.label_downloading = Label("Label_Downloading", status.display_status_downloading.transform);
            status.display_status_comingsoon = Node("Status_ComingSoon", statusGo.transform);
            status.label_comingsoon = Copy("Label_ComingSoon", status.display_status_comingsoon.transform, APPCOPY.label_book_empty);
            status.downloadBar = Node("Download_Bar", statusGo.transform);
            status.img_download_status = Img("Download_Fill", status.downloadBar.transform, "sp_download_fill");
            // Only a Filled image honours fillAmount. Starting at 0 shows an empty bar, and the
            // bar stays hidden until a download.
            status.img_download_status.type = Image.Type.Filled;
            status.img_download_status.fillAmount = 0f;
            status.downloadBar.SetActive(false);

            status.bookmark = Node("Bookmark", book.transform);
            // The tap message goes to statusGo, where BookStatusDisplay sits. The button starts on
            // icon_download, the same sprite as sp_icon_download.
            var bookmarkButton = Button("Button_Bookmark", status.bookmark.transform, "icon_download", Send(statusGo, "BookMarkTapped"));
            status.icon_bookmark = bookmarkButton.GetComponent<Image>();
            status.sp_icon_download = Art("icon_download");
            status.sp_icon_downloading = Art("icon_downloading");
            status.sp_icon_info = Art("icon_info");
            status.sp_icon_alert = Art("icon_alert");
            status.sp_icon_arrow = Art("icon_arrow");
            status.btn_delete = delete;

            status.canvasGroupAlpha_cover_dark = darkAlpha;
            status.canvasGroupAlpha_bookInfo = infoAlpha;
            status.colourProfile_cover_dark = darkColour;
            status.rect_cover_darken = (RectTransform)dark.transform;
            status.label_info_bookName = infoName;
            status.label_info_author = infoAuthor;
            status.label_info_synposis = infoSynopsis;
            status.cover = cover;

            // The book's name under it, shown while this panel is the current one.
            var text = Node("Text_Group", book.transform);
            Group(text, 0f);
            var name = Label("Label_BookName", text.transform);

            // Reads the CanvasGroup that Group gave text above. It has to stay after that call, or
            // GetComponent finds nothing.
            panel.canvasGroup_text = text.GetComponent<CanvasGroup>();
            panel.label_bookName_carousel = name;
            panel.label_book = labelBook;
            panel.rect_book_container = (RectTransform)book.transform;
            panel.cover = cover;
            panel.uiElement = bookElement;
            panel.bookStatusDisplay = status;
            panel.button_Carousel = button;
            return root;
        }
    }
}
