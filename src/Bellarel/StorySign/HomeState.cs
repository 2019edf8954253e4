/*
 * Runs the home menu panel: the book carousel, a popout menu and an animated character played from
 * a video clip. Each show resets the carousel and selection flags and unloads the book bundle. The
 * first successful show also loads the menu clip from the UI bundle, and once the clip is prepared
 * and the show has completed, the character skids in and waves. Selecting a book checks camera
 * permission and then plays JumpOut; hiding the panel waits until JumpOut reaches its loop point
 * or a two-second timer runs out.
 */
using System.Collections;
using UnityEngine.Video;
using UnityEngine;
using GameFramework.Audio;
using GameFramework.UI;
using GameFramework.Menus;
using Bellarel.StorySign.Buttons;
using Bellarel.StorySign.Core.Manifest;
using Bellarel.StorySign.UI;
namespace Bellarel.StorySign
{

    class HomeState : MenuPanel
    {
        public Carousel carousel_books;
        public MenuPopout menuPopout;

        /// <summary>
        /// Last state applied by SetState. Repeated requests for the same state are ignored.
        /// </summary>
        Manifest.ChangeHomeState currentHomeState;
        
        public VideoPlayer video_bookSelect;
        public VideoAnimations videoAnimations_menu;
        public VideoAnimationPlayer videoAnimationPlayer;

        /// <summary>
        /// Set when JumpOut reaches its loop point or the fallback timer expires. BeforePanelHide
        /// waits for it.
        /// </summary>
        bool characterAnimatedOut = false;
        /// <summary>
        /// Stays false when the UI bundle is missing, so the next show tries to load the clip
        /// again.
        /// </summary>
        bool menuVideoLoaded = false;
        /// <summary>
        /// True between loading the clip and the next OnShowComplete. It tells OnShowComplete that
        /// WaitForVideoPrepareComplete plays the intro.
        /// </summary>
        bool introLeftToVideoPrepare = false;

        public GameObject img_char_menu;
        private bool panelShowCompleted = false;
        private bool bookSelected = false;
        /// <summary>
        /// False when the character has jumped out or has never appeared. In that case
        /// OnShowComplete replays the skid-in.
        /// </summary>
        private bool characterOnScreen = false;

        private float selectedTimer;
        /// <summary>
        /// Seconds after a book is opened before the character counts as gone, even without a
        /// JumpOut loop event.
        /// </summary>
        private float timerMax = 2;

        /// <summary>
        /// Name of the GUI flow played when a book is opened.
        /// </summary>
        private string flow_hide_menu_button = "HideMenuButton";

        public override void Awake()
        {
            base.Awake();

            videoAnimationPlayer.ShouldShuffleIdles(false);

            videoAnimationPlayer.AddIdleAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.Point));
            videoAnimationPlayer.AddIdleAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.Idle_1));
            videoAnimationPlayer.AddIdleAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.Idle_2));
        }

        protected override IEnumerator BeforePanelShow()
        {
            // Cleared so that a pending WaitForVideoPrepareComplete waits for this show's
            // OnShowComplete.
            panelShowCompleted = false;
            carousel_books.ResetCarouselToCurrentPos();
            characterAnimatedOut = false;
            bookSelected = false;
            selectedTimer = 0;

            // Any loaded book bundle is released each time the home panel is about to show.
            AssetBundleController.Instance.UnloadBookBundle();

            if (!menuVideoLoaded)
                TestLoadVideoFromAssetBundle();

            yield return base.BeforePanelShow();
        }

        public override void OnShowComplete()
        {
            carousel_books.SetCarouselState(true);

            // Non-looping clips fall back to the idles again after OpenBook turned this off.
            videoAnimationPlayer.ShouldRevertToIdlesOnNonLoopingAnimationEnd(true);

            // Setting this releases the second wait loop in WaitForVideoPrepareComplete.
            panelShowCompleted = true;

            CheckAndUpdateCarouselSizes();

            // Only plays the skid-in when the character left through JumpOut (OpenBook) or has not
            // yet appeared; on the show that loaded the menu video, WaitForVideoPrepareComplete
            // plays SkidIn and Wave instead.
            if (!characterOnScreen)
            {
                videoAnimationPlayer.SetVideoFrame(0);
                AudioPlaybackController.Instance.Play(Manifest.AUDIO.CharacterSkid.ToString());
                if (!introLeftToVideoPrepare)
                {
                    videoAnimationPlayer.PlayVideoAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.SkidIn));
                    videoAnimationPlayer.PlayVideoAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.Wave));
                }

                characterOnScreen = true;
            }
            // Cleared after each show, so only the show that loaded the clip hands the intro to
            // the coroutine.
            introLeftToVideoPrepare = false;

            base.OnShowComplete();
        }

        /// <summary>
        /// Shows the new-content popup whenever UpdateCarouselSizeForLibrary returns true.
        /// </summary>
        void CheckAndUpdateCarouselSizes()
        {
            if (AppContent.Instance.UpdateCarouselSizeForLibrary())
            {
                Popup.Instance.ShowPopup(Manifest.PopupMessage.NewContentAvailable);
            }
        }

        /// <summary>
        /// These subscriptions are removed in OnDisable, so events are handled only while the panel
        /// is enabled.
        /// </summary>
        public override void OnEnable()
        {
            Button_HomeState.SetHomeState += SetState;
            Carousel_Books.BookHasBeenSelected += BookSelected;
            videoAnimationPlayer.LoopPointReached += AnimationLoopPointReached;

            base.OnEnable();
        }

        void Update()
        {
            // Fallback timer: with timerMax at 2, about two seconds of frames after OpenBook mark
            // the character as gone even if no JumpOut loop event arrives, so BeforePanelHide
            // stops waiting.
            if (bookSelected && !characterAnimatedOut)
            {
                selectedTimer += 1 * Time.deltaTime;

                if (selectedTimer >= timerMax)
                {
                    bookSelected = false;
                    characterAnimatedOut = true;
                }
            }
        }

        void TestLoadVideoFromAssetBundle()
        {
            AssetBundle myLoadedAssetBundle = AssetBundleController.Instance.ReturnAssetBundle(Manifest.UIBundleName());
            // A missing bundle only logs. menuVideoLoaded stays false, so the next show retries.
            if (myLoadedAssetBundle == null)
            {
                Debug.Log("Failed to load AssetBundle!");
                return;
            }

            VideoClip v = myLoadedAssetBundle.LoadAsset("v_mainmenu_unpremult.webm") as VideoClip;
            video_bookSelect.clip = v;
            video_bookSelect.Prepare();

            // Both flags are set before the coroutine starts, so the following OnShowComplete
            // skips its own skid-in.
            menuVideoLoaded = true;
            introLeftToVideoPrepare = true;

            StartCoroutine(WaitForVideoPrepareComplete());
        }

        /// <summary>
        /// Polls once per frame until the clip is prepared and OnShowComplete has run, in either
        /// order. It then plays SkidIn, plays Wave one frame later, and shows the menu character
        /// image.
        /// </summary>
        IEnumerator WaitForVideoPrepareComplete()
        {
            while (!video_bookSelect.isPrepared)
            {
                yield return 0;
            }
                
            while (!panelShowCompleted)
            {
                yield return 0;
            }

            yield return new WaitForEndOfFrame();

            videoAnimationPlayer.PlayVideoAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.SkidIn));

            yield return new WaitForEndOfFrame();

            videoAnimationPlayer.PlayVideoAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.Wave));

            img_char_menu.SetActive(true);
        }

        public override void OnDisable()
        {
            Button_HomeState.SetHomeState -= SetState;
            Carousel_Books.BookHasBeenSelected -= BookSelected;
            videoAnimationPlayer.LoopPointReached -= AnimationLoopPointReached;
            base.OnDisable();
        }

        void BookSelected(BookData book)
        {
            // Opening the selected book depends on camera permission.
            CheckWebcamAccess();
        }

        void OpenBook()
        {
            // Marks the selection that BeforePanelHide waits on and starts the two-second fallback
            // timer from zero.
            bookSelected = true;
            selectedTimer = 0;

            PanelGUIFlow().PlayFlow(flow_hide_menu_button);

            // The character is off screen after JumpOut, so the next OnShowComplete plays the
            // skid-in again. Reverting to idles is turned off so JumpOut is not followed by an
            // idle clip.
            characterOnScreen = false;
            videoAnimationPlayer.ShouldRevertToIdlesOnNonLoopingAnimationEnd(false);
            videoAnimationPlayer.PlayVideoAnimation(videoAnimations_menu.AnimationData(Manifest.Animations.JumpOut));
        }

        void CheckWebcamAccess()
        {

            // A granted permission opens the book now. Otherwise a request is issued and this
            // selection does not open the book.
            string p = "android.permission.CAMERA";

            AndroidRuntimePermissions.Permission result = AndroidRuntimePermissions.CheckPermission(p);

            if (result == AndroidRuntimePermissions.Permission.Granted)
            {
                OpenBook();
            }

            else
            {
                AndroidRuntimePermissions.RequestPermission(p);
            }
        }

        void SetState(Manifest.ChangeHomeState homeState)
        {
            // Unchanged states are ignored, so the popout is not shown twice.
            if (homeState == currentHomeState)
                return;

            switch (homeState)
            {
                case Manifest.ChangeHomeState.Home:
                    // The popout is hidden only when coming from Menu, but the carousel is
                    // re-enabled in either case.
                    if (currentHomeState.Equals(Manifest.ChangeHomeState.Menu))
                        HideMenuPopout();

                    carousel_books.SetCarouselState(true);
                    break;

                case Manifest.ChangeHomeState.Menu:
                    ShowMenuPopout();
                    break;

                // Settings and About only record the state.
                case Manifest.ChangeHomeState.Settings:
                    break;

                case Manifest.ChangeHomeState.About:
                    break;
            }
            currentHomeState = homeState;
        }

        protected override IEnumerator BeforePanelHide()
        {
            // Only a book selection delays the hide. The carousel is locked, and the hide waits
            // frame by frame for the character to leave.
            if (bookSelected)
            {
                carousel_books.SetCarouselState(false);

                while (!characterAnimatedOut)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return base.BeforePanelHide();
        }

        void AnimationLoopPointReached(Manifest.Animations animName)
        {
            // Only the JumpOut loop point marks the character as gone.
            if (animName.Equals(Manifest.Animations.JumpOut))
            {
                characterAnimatedOut = true;
            }
        }

        void ShowMenuPopout()
        {
            // Carousel input is turned off while the popout menu is open; the Home state turns it
            // back on.
            carousel_books.SetCarouselState(false);
            menuPopout.ShowPanel();
        }

        void HideMenuPopout()
        {
            menuPopout.HidePanel();
        }

        public void OnStartReadingClick()
        {
            SetPanel(MenuType.Panel.Scan);
        }

        public void OnHelpClick()
        {
            SetPanel(MenuType.Panel.Help);
        }

        public void OnSettingsClick()
        {
            SetPanel(MenuType.Panel.Settings);
        }

        public void OnAboutClick()
        {
            SetPanel(MenuType.Panel.About);
        }

        public void StopState()
        {
        }

        public void StartState()
        {
        }
    }
}
