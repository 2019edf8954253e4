// UI_MainMenu: GM_MainMenu with its canvas and every panel the code goes to, each with the fields and
// GUIFlow flows its code uses, its buttons (UIInputObject + GameButton or a message), the popup and
// the data opt-in panel. Panels start hidden (CanvasGroup alpha 0) and fade in with "ShowPanel".
using System.Collections.Generic;
using Bellarel.Menus;
using Bellarel.StorySign.Buttons;
using Bellarel.StorySign.UI;
using GameFramework.Menus;
using GameFramework.UI.GUIDreams;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Example.Build;
using Manifest = Bellarel.StorySign.Core.Manifest.Manifest;
using APPCOPY = Bellarel.StorySign.Core.Manifest.Manifest.APPCOPY;
using AppState = Bellarel.StorySign.Core.Manifest.Manifest.AppState;
using Panel = GameFramework.Menus.MenuType.Panel;

namespace Example
{
    /// <summary>
    /// Builds the main menu hierarchy in code.
    /// </summary>
    public static class MainMenu
    {
        /// <summary>Frame ranges of the presenter's clip v_mainmenu_unpremult.webm (450 frames) in the ui bundle.</summary>
        public static readonly (Manifest.Animations anim, long start, long end)[] PresenterAnimations =
        {
            (Manifest.Animations.SkidIn, 0, 45),
            (Manifest.Animations.Wave, 45, 105),
            (Manifest.Animations.Idle_1, 105, 195),
            (Manifest.Animations.Idle_2, 195, 285),
            (Manifest.Animations.Point, 285, 375),
            (Manifest.Animations.JumpOut, 375, 435),
        };

        /// <summary>
        /// Later children of the canvas are drawn over earlier ones, which is why OptIn and Popup
        /// come last. Read is built before Finished because Finished's button sends to Read's
        /// object.
        /// </summary>
        public static void Build()
        {
            var root = Plain("UI_MainMenu", null);
            var menu = root.AddComponent<GM_MainMenu>();
            menu.menuType = MenuType.Main.MainMenu;
            var canvasGo = Node("Canvas_MainMenu", root.transform, typeof(Canvas));
            // Unity throws when a tag is not defined in the project's tag list.
            canvasGo.tag = "MainCanvas";
            var canvas = canvasGo.transform;

            Home(canvas);
            Scan(canvas);
            var read = Read(canvas);
            HowToPlay(canvas);
            Finished(canvas, read);
            Settings(canvas);
            About(canvas);
            Help(canvas);
            ChangeLanguage(canvas);
            Updating(canvas);
            Privacy(canvas);
            PrivacyStart(canvas, menu);
            OptIn(canvas, menu);
            Popup(canvas);
        }

        /// <summary>
        /// Appends to the flow's existing events rather than replacing them. Calling it in a loop
        /// adds one event per call.
        /// </summary>
        static void AddToFlow(MenuPanel panel, string flow, params GUIFlow.FlowEvent[] events) => Flow(panel, flow).newEvent.AddRange(events);

        // ---------- Home: the book carousel, the presenter and the menu popout ----------

        static MenuPanel Home(Transform canvas)
        {
            var panel = Panel<Bellarel.StorySign.HomeState>("Panel_Home", canvas, Panel.Home);
            var go = panel.gameObject;

            // The presenter: a video played in frame ranges, shown once its clip is prepared.
            var rt = new RenderTexture(512, 512, 0) { name = "rt_presenter" };
            var videoGo = Node("Video_Presenter", go.transform, typeof(VideoPlayer), typeof(VideoAnimationPlayer), typeof(VideoAnimations));
            var video = videoGo.GetComponent<VideoPlayer>();
            // The VideoPlayer renders into rt and the RawImage shows rt, so both must use the same
            // texture. The 0 means rt has no depth buffer.
            video.targetTexture = rt;
            var animations = videoGo.GetComponent<VideoAnimations>();
            // Each block starts where the previous one ends. For example, Wave runs 45 to 105,
            // which is 60 frames, and each Idle is 90. The last block ends at 435, so frames 435
            // onward of the 450 fall in no block.
            foreach (var (anim, start, end) in PresenterAnimations)
                animations.animationBlocks.Add(new VideoAnimationBlock { animation = anim, startFrame = start, endFrame = end });
            var presenter = Node("Image_Presenter", go.transform, typeof(RawImage));
            presenter.GetComponent<RawImage>().texture = rt;
            presenter.SetActive(false);

            // The carousel of books: one copy of the book-panel prefab per book.
            var carouselGo = Node("Carousel_Books", go.transform);
            Group(carouselGo, 1f);
            var content = Node("Carousel_Content", carouselGo.transform);
            var carousel = carouselGo.AddComponent<Carousel_Books>();
            carousel.carousel_mainPanel = carouselGo;
            carousel.contentPanel = (RectTransform)content.transform;
            // Resources.Load gives null if that path holds no CarouselPanel_Book.
            carousel.bookPanelPrefab = Resources.Load<CarouselPanel_Book>(Scenes.BookPanelPrefab);
            carousel.carouselType = GameFramework.Core.Manifest.UI.CarouselManifest.CAROUSELTYPE.Books;

            // The menu button and the popout it opens.
            var menuButton = GameButton<Button_HomeState>("Button_Menu", go.transform, "icon_menu");
            menuButton.stateToSet = Manifest.ChangeHomeState.Menu;
            var menuButtonFade = Fader(menuButton.gameObject, 0.2f);

            var popoutGo = Node("Menu_Popout", go.transform);
            Group(popoutGo, 0f, false);
            Fader(popoutGo, 0.25f);
            var popout = popoutGo.AddComponent<MenuPopout>();
            var close = GameButton<Button_HomeState>("Button_CloseMenu", popoutGo.transform, "icon_close");
            close.stateToSet = Manifest.ChangeHomeState.Home;
            // Each menu entry closes the popout first, then goes where it says.
            var settings = Button("Button_Settings", popoutGo.transform, "icon_settings", CallButton(close), CallButton()).AddComponent<Button_SetState>();
            settings.stateToSet = AppState.Settings;
            Button("Button_About", popoutGo.transform, "icon_about", CallButton(close), Send(go, "OnAboutClick")).Labelled(APPCOPY.label_about);
            Button("Button_Help", popoutGo.transform, "icon_help", CallButton(close), Send(go, "OnHelpClick")).Labelled(APPCOPY.label_help);

            // The menu button fades in with the panel's ShowPanel and fades out on HideMenuButton.
            AddToFlow(panel, "ShowPanel", In(menuButtonFade));
            Flow(go, "HideMenuButton", Out(menuButtonFade));

            panel.carousel_books = carousel;
            panel.menuPopout = popout;
            panel.video_bookSelect = video;
            panel.videoAnimations_menu = animations;
            panel.videoAnimationPlayer = videoGo.GetComponent<VideoAnimationPlayer>();
            panel.img_char_menu = presenter;
            return panel;
        }

        // ---------- Scan: the camera looks for the page ----------

        static MenuPanel Scan(Transform canvas)
        {
            var panel = Panel<ScanState>("Panel_Scan", canvas, Panel.Scan);
            var go = panel.gameObject;

            var fill = Img("Scan_Fill", go.transform, "sp_scan_fill").gameObject;
            Group(fill, 0f, false);
            var fillAlpha = fill.AddComponent<CanvasGroupAlpha>();
            var pfx = Node("PFX_ScanComplete", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            var prompt = Prompt("Scan_Prompt", go.transform, "sp_prompt_phone", APPCOPY.label_instruction_2, out var promptPhone);
            var scanPrompt = prompt.AddComponent<ScanPrompAnimation>();
            scanPrompt.canvasGroup_phone = promptPhone;
            // APPCOPY.None gives this prompt no label.
            var orientation = Prompt("Orientation_Prompt", go.transform, "sp_prompt_rotate", APPCOPY.None, out var orientationPhone);
            var orientationPrompt = orientation.AddComponent<OrientationPromptAnimation>();
            orientationPrompt.canvasGroup_phone = orientationPhone;

            var home = GameButton<Button_SetState>("Button_Home", go.transform, "icon_home");
            home.stateToSet = AppState.Home;
            var homeFade = Fader(home.gameObject, 0.2f);
            // The home button fades in with ShowPanel and fades out on HideHomeButton.
            AddToFlow(panel, "ShowPanel", In(homeFade));
            Flow(go, "HideHomeButton", Out(homeFade));

            panel.orientationPromptAnimation = orientationPrompt;
            panel.scanPrompt = scanPrompt;
            panel.pfx_transition = pfx;
            panel.canvasGroup_img_fill = fillAlpha;
            return panel;
        }

        /// <summary>A prompt shown by its flow 0 and hidden by flow 1, with a phone picture that fades with it.</summary>
        static GameObject Prompt(string name, Transform parent, string art, APPCOPY copy, out CanvasGroup phone)
        {
            var prompt = Node(name, parent);
            Group(prompt, 0f, false);
            var promptFade = Fader(prompt);
            var phoneGo = Img("Prompt_Phone", prompt.transform, art).gameObject;
            phone = Group(phoneGo, 0f, false);
            var phoneFade = Fader(phoneGo);
            // Only a prompt with real copy gets a label.
            if (copy != APPCOPY.None) Copy("Label_Prompt", prompt.transform, copy);
            // Created in this order, ShowPrompt and HidePrompt are the flows 0 and 1 named in the
            // summary. Swapping the two lines swaps those indices.
            Flow(prompt, "ShowPrompt", In(promptFade), In(phoneFade));
            Flow(prompt, "HidePrompt", Out(promptFade), Out(phoneFade));
            return prompt;
        }

        // ---------- Read: the sentence, its signed video and the playback buttons ----------

        static MenuPanel Read(Transform canvas)
        {
            // ReadState brings the VideoPlayer that plays the sentence videos.
            var panel = Panel<ReadState>("Panel_Read", canvas, Panel.Read);
            var go = panel.gameObject;

            var bg = Img("BG_Turquoise", go.transform, "sp_bg_turquoise").gameObject;
            Group(bg, 0f, false);
            var bgAlpha = bg.AddComponent<CanvasGroupAlpha>();

            var videoGroup = Node("Video_Group", go.transform);
            Group(videoGroup, 0f, false);
            var videoAlpha = videoGroup.AddComponent<CanvasGroupAlpha>();
            var playback = Node("Video_Playback", videoGroup.transform, typeof(RawImage)).GetComponent<RawImage>();

            // The presenter's wave at the end of a book, from the ui bundle.
            var wave = Node("Video_Wave", go.transform, typeof(VideoPlayer), typeof(RawImage));
            Group(wave, 0f, false);
            var waveAlpha = wave.AddComponent<CanvasGroupAlpha>();
            // The wave gets its own texture, apart from the presenter's rt_presenter.
            var waveTexture = new RenderTexture(512, 512, 0) { name = "rt_wave" };
            var wavePlayer = wave.GetComponent<VideoPlayer>();
            wavePlayer.targetTexture = waveTexture;
            // Null if the ui bundle is not loaded yet, if it has no asset of that name, or if the
            // asset is not a VideoClip, because "as" gives null.
            wavePlayer.clip = UiBundleAsset(Manifest.WaveVideoName()) as VideoClip;
            wave.GetComponent<RawImage>().texture = waveTexture;

            // The sentence: animated on letter by letter, its words highlighted as they are signed.
            var sentenceGo = Node("Label_Sentence", go.transform, typeof(TextMeshProUGUI), typeof(CanvasGroup), typeof(CanvasGroupAlpha),
                typeof(SentenceTextAnimation), typeof(TextHighlighting));
            sentenceGo.GetComponent<TextHighlighting>().highlightColour = new Color(1f, 0.78f, 0.18f);

            var pfxFinish = Node("PFX_Finish", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            var pauseGo = Node("Pause_Screen", go.transform);
            Group(pauseGo, 0f, false);
            var pauseFade = Fader(pauseGo);
            Img("Image_Paused", pauseGo.transform, "sp_paused");
            Flow(pauseGo, "ShowPause", In(pauseFade));
            Flow(pauseGo, "HidePause", Out(pauseFade));
            var pause = pauseGo.AddComponent<PauseScreen>();

            var buttons = Node("Playback_Buttons", go.transform);
            var buttonsGroup = Group(buttons, 1f, false);
            var previous = GameButton<Button_ReadState>("Button_Previous", buttons.transform, "icon_previous");
            previous.stateToSet = Manifest.ChangeReadState.Previous;
            var next = GameButton<Button_ReadState>("Button_Next", buttons.transform, "icon_next");
            next.stateToSet = Manifest.ChangeReadState.Next;

            var pauseReplay = GameButton<Button_PauseReplay>("Button_PauseReplay", go.transform, "icon_play");
            pauseReplay.icn_state = pauseReplay.GetComponent<Image>();
            pauseReplay.sp_pause = Art("icon_pause");
            pauseReplay.sp_play = Art("icon_play");
            pauseReplay.sp_replay = Art("icon_replay");

            var home = GameButton<Button_SetState>("Button_Home", go.transform, "icon_home");
            home.stateToSet = AppState.Home;

            var actionButtons = new List<CanvasGroup>();
            // All four buttons get a Group and a Popper. Only previous and next are children of
            // buttons, so actionButtons ends up holding just those two.
            foreach (var b in new Component[] { previous, next, pauseReplay, home })
            {
                Group(b.gameObject, 0f);
                Popper(b.gameObject);
                if (b.transform.parent == buttons.transform) actionButtons.Add(b.GetComponent<CanvasGroup>());
            }
            // Reads the UIElement that Popper added in the loop above, so these flows must come
            // after the loop.
            UIElement Pop(Component c) => c.GetComponent<UIElement>();
            Flow(go, "ShowPlaybackButtons", In(Pop(previous)), In(Pop(next)));
            Flow(go, "HidePlaybackButtons", Out(Pop(previous)), Out(Pop(next)));
            Flow(go, "ShowHome", In(Pop(home)));
            Flow(go, "HideHome", Out(Pop(home)));
            // These share their names with pauseGo's ShowPause and HidePause, but they are
            // separate flows on the panel's own object.
            Flow(go, "ShowPause", In(Pop(pauseReplay)));
            Flow(go, "HidePause", Out(Pop(pauseReplay)));

            panel.label_sentence = sentenceGo.GetComponent<TextMeshProUGUI>();
            // An empty array rather than null, so code looping over Words sees no entries.
            panel.Words = new Text[0];
            panel.video_wave = wavePlayer;
            panel.img_videoPlayback = playback;
            panel.rect_video_wave = (RectTransform)wave.transform;
            panel.pauseScreen = pause;
            panel.textHighlighting = sentenceGo.GetComponent<TextHighlighting>();
            panel.groupAlpha_video = videoAlpha;
            panel.canvasGroup_video_wave = waveAlpha;
            panel.canvasGroupAlpha_bg_turq = bgAlpha;
            panel.sentenceTextAnimation = sentenceGo.GetComponent<SentenceTextAnimation>();
            panel.canvasGroup_actionButtons = actionButtons;
            panel.pfx_finish = pfxFinish;
            panel.canvasGroup_buttons = buttonsGroup;
            return panel;
        }

        /// <summary>An asset of the ui bundle, which the splash scene's content loads at launch.</summary>
        static Object UiBundleAsset(string name)
        {
            // Returns the asset from the first loaded bundle whose name matches the manifest's ui
            // bundle name. It returns null when no such bundle is loaded.
            foreach (var bundle in AssetBundle.GetAllLoadedAssetBundles())
                if (bundle.name == Manifest.UIBundleName()) return bundle.LoadAsset(name);
            return null;
        }

        // ---------- HowToPlay: three steps that appear one after another ----------

        static MenuPanel HowToPlay(Transform canvas)
        {
            var panel = Panel<Bellarel.StorySign.HowToPlayState>("Panel_HowToPlay", canvas, Panel.HowToPlay);
            var steps = new List<CanvasGroupAlpha>();
            var art = new[] { "sp_help_book", "sp_help_phone", "sp_help_video" };
            var copy = new[] { APPCOPY.label_instruction_1, APPCOPY.label_instruction_2, APPCOPY.label_instruction_3 };
            // art and copy are read at the same index for steps 1 to 3. Both need at least three
            // entries, kept in step order, and groups ends up in that same order.
            for (int i = 0; i < 3; i++)
            {
                var step = Node("Step_" + (i + 1), panel.transform);
                Group(step, 0f, false);
                Img("Image", step.transform, art[i]);
                Copy("Label", step.transform, copy[i]);
                steps.Add(step.AddComponent<CanvasGroupAlpha>());
            }
            panel.groups = steps;
            return panel;
        }

        // ---------- Finished: the end of a book ----------

        static MenuPanel Finished(Transform canvas, MenuPanel read)
        {
            var panel = Panel<Bellarel.StorySign.FinishedState>("Panel_Finished", canvas, Panel.Finished);
            Img("Image_Finished", panel.transform, "sp_finished_star");
            // Sends to the Read panel's object, so read must already exist when this runs.
            var again = Button("Button_ReadAgain", panel.transform, "icon_read_again", Send(read.gameObject, "RestartCurrentBookFromTitle"))
                .Labelled(APPCOPY.label_restart);
            var home = GameButton<Button_SetState>("Button_Home", panel.transform, "icon_home").Labelled(APPCOPY.label_home);
            home.stateToSet = AppState.Home;
            var groups = new List<CanvasGroup>();
            // groups holds the buttons in this order: read again, then home.
            foreach (var b in new[] { again, home.gameObject })
            {
                groups.Add(Group(b, 0f));
                AddToFlow(panel, "ShowPanel", In(Popper(b)));
            }
            panel.canvasGroup_buttons = groups;
            return panel;
        }

        // ---------- Settings ----------

        static MenuPanel Settings(Transform canvas)
        {
            var panel = Panel<SettingsState>("Panel_Settings", canvas, Panel.Settings);
            var t = panel.transform;

            var sound = Toggle<Button_ToggleSound>("Button_Sound", t, APPCOPY.label_sound);
            var data = Toggle<Button_ToggleData>("Button_Data", t, APPCOPY.label_settings_data_optout);
            var language = Button("Button_Language", t, "icon_language", GoTo(Panel.ChangeLanguage)).Labelled(APPCOPY.lable_language);
            var howToPlay = Button("Button_HowToPlay", t, "icon_help", Send(panel.gameObject, "ShowHelp")).Labelled(APPCOPY.label_help);
            var privacy = Button("Button_PrivacyPolicy", t, "icon_privacy", GoTo(Panel.PrivacyPanel))
                .Labelled(APPCOPY.label_settings_data_collection_privacy_policy);
            var done = GameButton<Button_SetState>("Button_Done", t, "icon_done").Labelled(APPCOPY.label_home);
            done.stateToSet = AppState.Home;

            var groups = new List<CanvasGroup>();
            foreach (var b in new[] { sound.gameObject, data.gameObject, language, howToPlay, privacy, done.gameObject })
            {
                groups.Add(Group(b, 1f));
                AddToFlow(panel, "ShowPanel", In(Popper(b)));
            }
            panel.button_sound = sound;
            panel.buton_data = data;
            panel.canvasGroup_buttons = groups;
            return panel;
        }

        /// <summary>An on/off switch: a fill, and a knob carrying the on/off icon, beside its label.</summary>
        static T Toggle<T>(string name, Transform parent, APPCOPY copy) where T : GameFramework.UI.Buttons.GameButton
        {
            // Starts on the switch art with an empty fill and an off icon.
            var button = GameButton<T>(name, parent, "sp_switch").Labelled(copy);
            var fill = Img("Fill", button.transform, "sp_switch_fill");
            fill.type = Image.Type.Filled;
            fill.fillAmount = 0f;
            var knob = Node("Knob", button.transform);
            var icon = Img("Icon", knob.transform, "icon_off");
            // Fields are named as strings, so they must match T's field names exactly. The
            // compiler does not catch a rename.
            Set(button, "img_fill", fill);
            Set(button, "img_icn", icon);
            Set(button, "sp_icon_off", Art("icon_off"));
            Set(button, "sp_icon_on", Art("icon_on"));
            Set(button, "rect_btn", (RectTransform)knob.transform);
            return button;
        }

        // ---------- About and Help ----------

        static MenuPanel About(Transform canvas)
        {
            var panel = Panel<AboutState>("Panel_About", canvas, Panel.About);
            var t = panel.transform;
            var bda = Img("Logo_BDA", t, "sp_logo_bda").gameObject;
            var deafAustralia = Img("Logo_DeafAustralia", t, "sp_logo_deafaustralia").gameObject;
            var copy = Label("Label_About", t);
            var donate = Button("Button_Donate", t, "icon_donate", Send(panel.gameObject, "OpenDonatePage")).Labelled(APPCOPY.label_button_donate);
            // Goes straight to the Home panel, not through an AppState change like the Settings
            // Done button.
            Button("Button_Done", t, "icon_done", GoTo(Panel.Home)).Labelled(APPCOPY.label_home);
            panel.copy_about = copy;
            panel.button_donate = donate;
            panel.rect_abouttext = (RectTransform)copy.transform;
            panel.logo_bda = bda;
            panel.logo_deafAustralia = deafAustralia;
            return panel;
        }

        static MenuPanel Help(Transform canvas)
        {
            var panel = Panel<Bellarel.StorySign.HelpState>("Panel_Help", canvas, Panel.Help);
            var t = panel.transform;
            Copy("Label_Title", t, APPCOPY.label_help);
            Copy("Label_Step1", t, APPCOPY.label_instruction_1);
            Copy("Label_Step2", t, APPCOPY.label_instruction_2);
            Copy("Label_Step3", t, APPCOPY.label_instruction_3);
            Button("Button_Done", t, "icon_done", GoTo(Panel.Home)).Labelled(APPCOPY.label_home);
            return panel;
        }

        // ---------- ChangeLanguage: pick a sign language, confirm or cancel ----------

        /// <summary>The sign languages offered (the ones the content has) and their labels.</summary>
        public static readonly (string id, APPCOPY label)[] Languages = { ("EN", APPCOPY.label_british), ("FR", APPCOPY.label_french) };

        static MenuPanel ChangeLanguage(Transform canvas)
        {
            var panel = Panel<Bellarel.StorySign.PanelChangeLanguage>("Panel_ChangeLanguage", canvas, Panel.ChangeLanguage);
            var t = panel.transform;
            Copy("Label_Title", t, APPCOPY.label_select_language_title);
            foreach (var (id, label) in Languages)
            {
                // The send is added after the button is created because its target is the button
                // itself. SelectLanguage reaches the Button_LanguageSelect added just below.
                var b = Button("Button_Language_" + id, t, "btn_language");
                b.Sends(Send(b, "SelectLanguage"));
                var select = b.AddComponent<Button_LanguageSelect>();
                select.languageID = id;
                select.localisedLabel = label;
                select.label_language = Label("Label", b.transform);
                select.languageStateIcon = Img("Icon_Selected", b.transform, "icon_tick").rectTransform;
                select.languageState_Backplate = (RectTransform)b.transform;
            }
            var confirm = GameButton<Button_ConfirmLanguage>("Button_ConfirmLanguage", t, "icon_confirm").Labelled(APPCOPY.label_ok);
            // Confirm and cancel are the same component and differ only in stateToSet.
            confirm.stateToSet = Manifest.Confirmations.Confirm;
            var cancel = GameButton<Button_ConfirmLanguage>("Button_CancelLanguage", t, "icon_cancel").Labelled(APPCOPY.label_cancel);
            cancel.stateToSet = Manifest.Confirmations.Cancel;
            panel.btn_cancel = cancel.gameObject;
            return panel;
        }

        // ---------- Updating: the content check; the menu's first panel ----------

        static MenuPanel Updating(Transform canvas)
        {
            var panel = Panel<UpdateState>("Panel_Updating", canvas, Panel.Updating);
            // The only panel here marked primary.
            panel.isPrimaryPanel = true;
            panel.shouldAnimateOnStart = true;
            var t = panel.transform;
            panel.icon_update = Img("Icon_Update", t, "icon_update").gameObject;
            panel.label_updateState = Label("Label_UpdateState", t);
            panel.label_progress = Label("Label_Progress", t);
            panel.label_download = Label("Label_Download", t);
            return panel;
        }

        // ---------- Privacy policy (from Settings, and at the start from the opt-in) ----------

        static MenuPanel Privacy(Transform canvas)
        {
            var panel = Panel<PrivacyPanel>("Panel_PrivacyPolicy", canvas, Panel.PrivacyPanel);
            panel.copy_privacy_policy = Label("Label_PrivacyPolicy", panel.transform);
            // Always returns to Settings. The start-up path uses PrivacyStart instead.
            Button("Button_Done", panel.transform, "icon_done", GoTo(Panel.Settings)).Labelled(APPCOPY.label_ok);
            return panel;
        }

        static MenuPanel PrivacyStart(Transform canvas, GameMenu menu)
        {
            var panel = Panel<PrivacyPanelStart>("Panel_PrivacyPolicyStart", canvas, Panel.PrivacyPanelStart);
            panel.copy_privacy_policy = Label("Label_PrivacyPolicy", panel.transform);
            panel.gameMenu = menu;
            // showOptIn goes to this panel's own object, where PrivacyPanelStart sits with
            // gameMenu set.
            Button("Button_Continue", panel.transform, "icon_done", Send(panel.gameObject, "showOptIn")).Labelled(APPCOPY.label_ok);
            return panel;
        }

        // ---------- the data opt-in and the popup, over the panels ----------

        static void OptIn(Transform canvas, GameMenu menu)
        {
            // A plain node with its own CanvasGroup, not a MenuPanel.
            var go = Node("Panel_OptIn", canvas);
            var cg = Group(go, 0f, false);
            var alpha = go.AddComponent<CanvasGroupAlpha>();
            var window = Img("OptIn_Window", go.transform, "sp_popup_window").gameObject;
            // The window starts at zero scale, so it is not seen until something scales it up.
            window.transform.localScale = Vector3.zero;
            Copy("Label_OptIn", window.transform, APPCOPY.label_settings_data_optout);
            Copy("Label_OptInPrivacy", window.transform, APPCOPY.label_continue_accept_privacy);
            Button("Button_Agree", window.transform, "btn_agree", false, Send(go, "ConfirmOptIn")).Labelled(APPCOPY.label_agree);
            Button("Button_Disagree", window.transform, "btn_disagree", false, Send(go, "CancelOptIn")).Labelled(APPCOPY.label_disagree);
            Button("Button_ReadPrivacyPolicy", window.transform, "btn_privacy", false, Send(go, "VisitPrivacyPolicy"))
                .Labelled(APPCOPY.label_settings_data_collection_privacy_policy);
            var optIn = go.AddComponent<Panel_OptIn>();
            optIn.cg = cg;
            optIn.canvasGroupAlpha = alpha;
            optIn.panel = window;
            optIn.gameMenu = menu;
        }

        static void Popup(Transform canvas)
        {
            var go = Node("Popup", canvas);
            Group(go, 0f, false);
            var window = Img("Popup_Window", go.transform, "sp_popup_window").gameObject;
            window.transform.localScale = Vector3.zero;
            var main = Label("Label_PopupMain", window.transform);
            var small = Label("Label_PopupSmall", window.transform);
            var confirmations = Node("Buttons_Confirmation", window.transform);
            Button("Button_Confirm", confirmations.transform, "btn_confirm", false, Send(go, "ConfirmAction")).Labelled(APPCOPY.label_ok);
            Button("Button_Cancel", confirmations.transform, "btn_cancel", false, Send(go, "CanceAction")).Labelled(APPCOPY.label_cancel);
            // Try again sends the same message as Confirm, and close sends the same as Cancel.
            var tryAgain = Button("Button_TryAgain", window.transform, "btn_try_again", false, Send(go, "ConfirmAction")).Labelled(APPCOPY.label_try_again);
            var close = Button("Button_Close", window.transform, "icon_close", false, Send(go, "CanceAction"));
            // Inside MainMenu the name Popup finds this method, so the type needs global::.
            var popup = go.AddComponent<global::Popup>();
            popup.buttons_confirmation = confirmations;
            popup.button_close = close;
            popup.button_tryAgain = tryAgain;
            popup.panel = window;
            popup.label_text_main = main;
            popup.label_text_small = small;
        }
    }
}
