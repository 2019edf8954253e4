/*
 * Drives the reading screen for one scanned page. When shown, it loads the active book's entries
 * for the stored page ID, sets the sentence text and the frame ranges used for highlighting, and
 * loads the matching clip into a render texture. It then animates the text in and plays the video.
 * While the video plays, LateUpdate compares the current frame with those ranges to bold
 * characters or words. Button presses arrive through UpdateReadState, which ignores repeats for
 * 0.2 s and rebroadcasts the final state through ReadStateUpdated. Sentences are addressed by
 * float IDs that step by 0.1 and are matched with Mathf.Approximately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bellarel.StorySign;
using Bellarel.StorySign.UI;
using Bellarel.StorySign.Core.Manifest;
using Bellarel.StorySign.Video;
using UnityEngine.UI;
using TMPro;
using GameFramework.Audio;
using Bellarel.StorySign.Buttons;
using System;
using UnityEngine.Video;
using DG.Tweening;

[RequireComponent(typeof(VideoPlayer))]
internal class ReadState : GameFramework.Menus.MenuPanel {


	/// <summary>
	/// Raised at the end of every accepted UpdateReadState call; a Resume request is reported to
	/// listeners as Playing.
	/// </summary>
	public delegate void OnReadStateUpdated (Manifest.ChangeReadState readState);
	public static event OnReadStateUpdated ReadStateUpdated;
	public TextMeshProUGUI label_sentence;
	public Text[] Words;
	private BookContent bookContent;
	private VideoPlayer VideoPlayer;
	public VideoPlayer video_wave;
	public RawImage img_videoPlayback;
	private RectTransform rect_videoPlayback;
	public RectTransform rect_video_wave;
	private RenderTexture rt_video;
	public List<HighlightData> highlightdata_words = new List<HighlightData> ();
	public List<HighlightData> highlightData_characters = new List<HighlightData> ();
	/// <summary>
	/// ID of the sentence on screen, for example 3.1; GoToNext and GoToPreviousSentence step it by
	/// 0.1.
	/// </summary>
	private float currentPage;
	private bool highlightWords;
	private bool updatedReadState;
	public PauseScreen pauseScreen;
	public TextHighlighting textHighlighting;
	public CanvasGroupAlpha groupAlpha_video;
	public CanvasGroupAlpha canvasGroup_video_wave;
	public CanvasGroupAlpha canvasGroupAlpha_bg_turq;
	public SentenceTextAnimation sentenceTextAnimation;
	public List<CanvasGroup> canvasGroup_actionButtons = new List<CanvasGroup> ();
	public ParticleSystem pfx_finish;
	public CanvasGroup canvasGroup_buttons;
	/// <summary>
	/// Kept equal to the ID whose highlight data is loaded.
	/// </summary>
	float CurrentSentence;
	private bool showingBookTitle;
	private bool pageSetupComplete;
	/// <summary>
	/// Page ID that the next BeforePanelShow passes to SetPage: set by OnPageRecognised and reset
	/// to 0 by BookSelected and RestartCurrentBookFromTitle.
	/// </summary>
	float pageID;
	private bool bookComplete;
	/// <summary>
	/// Sentence IDs shown since the last page scan; OnPageRecognised empties it.
	/// </summary>
	List<float> pagesRead = new List<float> ();
	bool hasReadNextPage;
	List<PageData> pageSentences;
	/// <summary>
	/// When true, pressing next past the page's last sentence (and not at the book's end) returns
	/// to the Scan state.
	/// </summary>
	bool ScanEachPage = true;
	/// <summary>
	/// Last video frame that EmboldenWords processed, so repeated frames are skipped.
	/// </summary>
	long lastFrame = 999;
	/// <summary>
	/// Flow names passed to PanelGUIFlow().PlayFlow to show or hide the playback, home and pause
	/// buttons.
	/// </summary>
	private string flow_buttons_show = "ShowPlaybackButtons";
	private string flow_buttons_hide = "HidePlaybackButtons";
	private string flow_home_show_button = "ShowHome";
	private string flow_home_hide_button = "HideHome";
	private string flow_pause_show_button = "ShowPause";
	private string flow_pause_hide_button = "HidePause";
	private float actionButtons_defaultScale = 0.5f;


	public override void Awake ()
	{
		base.Awake ();
		// Always present because of the RequireComponent attribute on the class.
		VideoPlayer = GetComponent<VideoPlayer> ();
		// Preparing the wave clip here lets TransitionToFinished play it without waiting.
		video_wave.Prepare ();
		rect_videoPlayback = img_videoPlayback.GetComponent<RectTransform>();
	}

	protected override IEnumerator BeforePanelShow ()
	{

		bookComplete = false;
		pageSetupComplete = false;
		// SetPage starts SetupPageSentence as a coroutine; that coroutine sets pageSetupComplete
		// once the text, highlights and clip are ready, and the loop below waits for that flag.
		SetPage (pageID);

		sentenceTextAnimation.SetTextCanvasGroupAlpha (1);

		while (!pageSetupComplete) {
			yield return 0;
		}

		yield return new WaitForEndOfFrame ();

		yield return StartCoroutine (sentenceTextAnimation.SetupTransition ());



		yield return new WaitForSeconds (1f);

		pauseScreen.SnapHide ();

		// Action buttons start hidden and non-interactive; OnVideoComplete or StartShowingText
		// enables them later.
		PrepareActionButtons ();

		yield return base.BeforePanelShow ();



	}

	protected override IEnumerator BeforePanelHide ()
	{

		// Stopping playback and highlighting here keeps LateUpdate from touching the text while
		// the panel hides.
		VideoPlayer.Stop ();
		highlightWords = false;
		showingBookTitle = false;

		return base.BeforePanelHide ();
	}

	public override void OnHideComplete ()
	{
		canvasGroupAlpha_bg_turq.SetAlpha (0);
		base.OnHideComplete ();
	}

	void PrepareActionButtons ()
	{

		canvasGroup_buttons.interactable = false;
		canvasGroup_buttons.blocksRaycasts = false;

		// Each button is reset to alpha 0 and actionButtons_defaultScale (0.5) on every show.
		for (int i = 0; i < canvasGroup_actionButtons.Count; i++) {
			canvasGroup_actionButtons [i].alpha = 0;
			canvasGroup_actionButtons [i].transform.localScale = (Vector3.one * actionButtons_defaultScale);
		}
	}

	public override void OnEnable ()
	{

		base.OnEnable ();
		// Every subscription here is removed in OnDisable, so a disabled panel receives no events.
		PageRecogniser.PageRecognised += OnPageRecognised;
		Button_ReadState.SetReadState += UpdateReadState;
		Button_PauseReplay.SetReadState += UpdateReadState;
		Carousel_Books.BookHasBeenSelected += BookSelected;
		VideoPlayer.loopPointReached += OnVideoComplete;
	}


	public override void OnDisable ()
	{
		base.OnDisable ();

		PageRecogniser.PageRecognised -= OnPageRecognised;
		Button_ReadState.SetReadState -= UpdateReadState;
		Button_PauseReplay.SetReadState -= UpdateReadState;
		Carousel_Books.BookHasBeenSelected -= BookSelected;
		VideoPlayer.loopPointReached -= OnVideoComplete;
	}


	public void BookSelected (BookData book)
	{
		// While the title is showing, Next leads to HowToPlay and Previous leads back to Home.
		showingBookTitle = true;
		pageID = 0;
		StartCoroutine (ShowBookTitle ());
	}


	IEnumerator ShowBookTitle ()
	{

		// Requests the Read app state; pageID is already 0 at this point.
		GameController.Instance.SetState (Manifest.AppState.Read);
		yield return null;
	}

	public override void OnShowComplete ()
	{
		// Text animation and playback start only after the show animation has finished.
		PanelGUIFlow ().PlayFlow (flow_pause_show_button);
		PanelGUIFlow ().PlayFlow (flow_home_show_button);
		StartCoroutine (StartShowingText ());
		base.OnShowComplete ();
	}

	void ResetUpdateReadState ()
	{
		updatedReadState = false;
	}

	bool HasAlreadyReadPage (float pageID)
	{
		for (int i = 0; i < pagesRead.Count; i++) {
			// Approximate comparison, because IDs built by adding 0.1 may not equal the stored
			// float exactly.
			if (Mathf.Approximately (pageID, pagesRead [i])) {
				return true;
			}
		}
		return false;
	}

	void UpdateReadState (Manifest.ChangeReadState newState)
	{

		// Debounce: a second request within 0.2 s is dropped. Internal callers (PlayVideo,
		// OnVideoComplete, TransitionToFinished) clear the flag first, so their requests always go
		// through.
		if (updatedReadState) {
			return;
		}

		updatedReadState = true;
		// Invoked by string name, so the method ResetUpdateReadState must keep that name.
		this.Invoke ("ResetUpdateReadState", 0.2f);

		switch (newState) {

		case Manifest.ChangeReadState.Next:
			GoToNext ();
			break;

		case Manifest.ChangeReadState.Previous:

			if (showingBookTitle) {
				showingBookTitle = false;
				GameController.Instance.SetState (Manifest.AppState.Home);
			} else {
				GoToPreviousSentence ();
			}
			break;

		case Manifest.ChangeReadState.Restart:
			RestartCurrentSentence ();
			break;

		case Manifest.ChangeReadState.Pause:
			VideoPlayer.Pause ();
			break;

		case Manifest.ChangeReadState.Resume:
			FirebaseAnalytics.Instance.ReplayButtonEvent ();
			VideoPlayer.Play ();
			highlightWords = true;
			// Listeners see Playing rather than Resume.
			newState = Manifest.ChangeReadState.Playing;
			break;

		case Manifest.ChangeReadState.Complete:
			highlightWords = false;
			textHighlighting.ClearAllHighlighting ();
			break;

		case Manifest.ChangeReadState.Playing:
			VideoPlayer.Play ();
			highlightWords = true;
			break;

		}

		if (ReadStateUpdated != null) {
			ReadStateUpdated (newState);
		}
	}


	void GoToNext ()
	{
		if (showingBookTitle) {
			HowToPlayState.Instance.SetNextPanel (Manifest.AppState.Scan);
			GameController.Instance.SetState (Manifest.AppState.HowToPlay);
			return;
		}

		// Example: on sentence 2.0 the candidate is 2.1. If 2.1 exists on this page, it plays
		// next. If 2.0 is the book's final ID, the finish sequence runs. Otherwise the app goes
		// back to scanning for the next page.
		float nextPageID = currentPage + 0.1f;

		if (DoesPageExist (nextPageID)) {
			// Buttons are hidden only for a sentence not yet seen, so revisiting a sentence keeps
			// them usable.
			if (!HasAlreadyReadPage (nextPageID)) {
				canvasGroup_buttons.interactable = false;
				canvasGroup_buttons.blocksRaycasts = false;
				PanelGUIFlow ().PlayFlow (flow_buttons_hide);
			}
			FirebaseAnalytics.Instance.NextButtonEvent ();
			StartCoroutine (GoToNextPage (nextPageID));
		} else if (IsLastPage (currentPage)) {
			FirebaseAnalytics.Instance.BookCompleteEvent (bookContent.bookData.ID);
			StartCoroutine (TransitionToFinished ());
		} else if (ScanEachPage) {
			GameController.Instance.SetState (Manifest.AppState.Scan);
		}
	}

	/// <summary>
	/// Used for both forward and backward moves: fade out for 0.3 s, swap text, highlight ranges
	/// and clip, fade in, then play after 0.75 s.
	/// </summary>
	IEnumerator GoToNextPage (float nextPageID)
	{
		CurrentSentence = nextPageID;
		currentPage = nextPageID;

		StartCoroutine (groupAlpha_video.TransitionCanvasGroupAlpha (0, 0.3f));
		sentenceTextAnimation.FadeCanvasGroup (0, 0.3f);

		yield return new WaitForSeconds (0.3f);

		PageData data = ReturnPageDataForPageID (nextPageID);
		textHighlighting.SetInitialSentence (data.PageText ());
		highlightdata_words = new List<HighlightData> (HighlightDataForPage (CurrentSentence));
		highlightData_characters = new List<HighlightData> (CharacterHighlightDataForPage (CurrentSentence));
		// Waits until the new clip is prepared and paused on frame 1.
		yield return StartCoroutine (LoadVideoClip (data.VideoID ()));



		sentenceTextAnimation.FadeCanvasGroup (1, 0.5f);
		StartCoroutine (groupAlpha_video.TransitionCanvasGroupAlpha (1, 0.5f));

		yield return new WaitForSeconds (0.75f);
		PlayVideo ();

		// Recorded only after playback starts, so GoToNext checks the state of the target ID
		// before this move.
		if (!HasAlreadyReadPage (nextPageID)) {
			pagesRead.Add (nextPageID);
		}
	}

	bool DoesPageExist (float pageId)
	{
		for (int i = 0; i < pageSentences.Count; i++) {
			if (Mathf.Approximately (pageId, pageSentences [i].ReturnPageId ())) {
				return true;
			}
		}
		return false;
	}

	bool IsLastPage (float currentPageID)
	{
		// The last element of bookContent.pages is taken as the final sentence of the whole book.
		if (Mathf.Approximately (currentPageID, bookContent.pages [(bookContent.pages.Count - 1)].ReturnPageId ())) {
			return true;
		}
		return false;
	}

	IEnumerator TransitionToFinished ()
	{

		// Runs once per show; bookComplete also makes OnVideoComplete ignore clip ends from here
		// on.
		if (bookComplete) {
			yield break;
		}

		bookComplete = true;
		updatedReadState = false;

		VideoPlayer.Stop ();
		// Timeline from here: the wave clip starts after one frame, the main video hides after 0.2
		// s, fades begin 2.5 s later, the Finished state follows 0.8 s after that, and the wave
		// stops 3 s later.
		canvasGroup_video_wave.SetAlpha (1);

		// The Complete state switches highlighting off and clears any bold text.
		UpdateReadState (Manifest.ChangeReadState.Complete);
		canvasGroup_buttons.interactable = false;
		canvasGroup_buttons.blocksRaycasts = false;

		PanelGUIFlow ().PlayFlow (flow_home_hide_button);
		PanelGUIFlow ().PlayFlow (flow_buttons_hide);

		StartCoroutine (sentenceTextAnimation.AnimateCharactersOff ());

		AudioPlaybackController.Instance.Play (Manifest.AUDIO.BookFinished.ToString ());

		yield return new WaitForEndOfFrame ();
		video_wave.Play ();

		yield return new WaitForSeconds (.2f);

		groupAlpha_video.SetAlpha (0);

		yield return new WaitForSeconds (2.5f);

		sentenceTextAnimation.FadeCanvasGroup (0, 0.4f);
		StartCoroutine (canvasGroup_video_wave.TransitionCanvasGroupAlpha (0, 0.6f));
		StartCoroutine (groupAlpha_video.TransitionCanvasGroupAlpha (0, 0.6f));
		StartCoroutine (canvasGroupAlpha_bg_turq.TransitionCanvasGroupAlpha (1, 0.5f));


		yield return new WaitForSeconds (0.8f);
		GameController.Instance.SetState (Manifest.AppState.Finished);

		yield return new WaitForSeconds (3f);
		video_wave.Stop ();
	}

	void GoToPreviousSentence ()
	{
		// Example: 2.1 goes back to 2.0. From the page's first sentence there is no earlier ID, so
		// the app returns to scanning.
		float previousPageID = currentPage - 0.1f;

		if (DoesPageExist (previousPageID)) {

			FirebaseAnalytics.Instance.BackButtonEvent ();
			StartCoroutine (GoToNextPage (previousPageID));
		} else {
			GameController.Instance.SetState (Manifest.AppState.Scan);
		}
	}


	void RestartCurrentSentence ()
	{
		PlayVideo ();
	}


	public void RestartCurrentBookFromTitle ()
	{
		Debug.Log ("RestartCurrentBookFromTitle");
		showingBookTitle = true;
		pageID = 0;

		// Resets the duplicate counter on the page recogniser before the title is shown again.
		GameController.Instance.ReturnPageRecogniser ().resetDuplicatesCount ();
		StartCoroutine (ShowBookTitle ());
	}



	void OnVideoComplete (VideoPlayer vp)
	{

		// After the finish sequence has started, clip ends are ignored.
		if (bookComplete) {
			return;
		}
		updatedReadState = false;
		UpdateReadState (Manifest.ChangeReadState.Complete);
		// Buttons become usable only once a sentence has played to its end.
		canvasGroup_buttons.interactable = true;
		canvasGroup_buttons.blocksRaycasts = true;

		PanelGUIFlow ().PlayFlow (flow_buttons_show);
	}


	IEnumerator BookTitleComplete ()
	{
		showingBookTitle = false;

		StartCoroutine (sentenceTextAnimation.FadeOutallText ());
		StartCoroutine (groupAlpha_video.TransitionCanvasGroupAlpha (0, 1f));
		yield return new WaitForSeconds (1.5f);
		HowToPlayState.Instance.SetNextPanel (Manifest.AppState.Scan);
		GameController.Instance.SetState (Manifest.AppState.HowToPlay);
	}



	//********************************************************************************
	// PAGE RECOGNISED
	//********************************************************************************

	internal void OnPageRecognised (float page)
	{

		// A newly scanned page starts with no sentences marked as read.
		pagesRead.Clear ();
		// Stored for the next BeforePanelShow, which loads this page.
		pageID = page;

		FirebaseAnalytics.Instance.PageScannedEvent (bookContent.bookData.name, page);
	}


	/// <summary>
	/// Runs after the frame's updates, so it sees the video frame reached this frame.
	/// </summary>
	void LateUpdate ()
	{
		if (highlightWords) {
			EmboldenWords (VideoPlayer.frame);

		}
	}

	void EmboldenWords (long frame)
	{

		// The lists below are rebuilt only when the frame changes.
		if (frame == lastFrame) {
			return;
		}
		lastFrame = frame;

		List<int> wordsToHighlight = new List<int> ();
		List<int> charactersToHighlight = new List<int> ();

		// Character ranges take priority; word ranges are checked only when no character range
		// matches.
		if (highlightData_characters.Count > 0) {
			for (int i = 0; i < highlightData_characters.Count; i++) {
				// Both bounds are exclusive: a range with start 10 and end 20 matches frames 11 to
				// 19.
				if (VideoPlayer.frame > highlightData_characters [i].StartFrame ()
				    && VideoPlayer.frame < highlightData_characters [i].EndFrame ()) {
					charactersToHighlight.Add (highlightData_characters [i].HighlightId ());
				} 
			}
			if (charactersToHighlight.Count > 0) {
				textHighlighting.UpdateCharacterHighlighting (charactersToHighlight);
			}
		}

		if (charactersToHighlight.Count <= 0 && highlightdata_words.Count > 0) {

			for (int i = 0; i < highlightdata_words.Count; i++) {

				if (VideoPlayer.frame > highlightdata_words [i].StartFrame ()
				    && VideoPlayer.frame < highlightdata_words [i].EndFrame ()) {
					wordsToHighlight.Add (highlightdata_words [i].HighlightId ());
				} 

			}
			if (wordsToHighlight.Count > 0) {
				textHighlighting.UpdateWordHighlighting (wordsToHighlight);
			}

		}

		// When neither list matches, for example between words, all bold text is cleared.
		if (wordsToHighlight.Count == 0 && charactersToHighlight.Count == 0) {
			textHighlighting.ClearAllHighlighting ();
		}

	}


	void SetPage (float page)
	{

		bookContent = GameController.Instance.ReturnActiveBook ();
		currentPage = page;

		// Copies every content entry for the page; each entry is one sentence with its own ID.
		pageSentences = new List<PageData> (bookContent.GetAllContentForPage (page));

		SetSentence (currentPage);
	}

	List<HighlightData> HighlightDataForPage (float pageID)
	{

		// Returns null when no entry has a matching ID.
		for (int i = 0; i < pageSentences.Count; i++) {
			if (Mathf.Approximately (pageID, pageSentences [i].ReturnPageId ())) {
				return pageSentences [i].ReturnWordHighlights ();
			}
		}

		return null;
	}

	List<HighlightData> CharacterHighlightDataForPage (float pageID)
	{

		for (int i = 0; i < pageSentences.Count; i++) {
			if (Mathf.Approximately (pageID, pageSentences [i].ReturnPageId ())) {
				return pageSentences [i].ReturnCharacterHighlights ();
			}
		}

		return null;
	}

	String PageTextFromPageID (float pageID)
	{
		for (int i = 0; i < pageSentences.Count; i++) {
			if (pageSentences [i].ReturnPageId ().Equals (pageID)) {
				return pageSentences [i].PageText ();
			}
		}

		return null;
	}

	float PageNumberForPageIndex (int index)
	{
		return pageSentences [index].ReturnPageId ();
	}

	PageData ReturnPageDataForPageID (float pageID)
	{
		for (int i = 0; i < pageSentences.Count; i++) {
			if (Mathf.Approximately (pageID, pageSentences [i].ReturnPageId ())) {
				return pageSentences [i];
			}
		}

		return null;
	}

	// --- SETUP PAGE SENTENCE -------

	void SetSentence (float pageID)
	{
		// Runs as a coroutine; BeforePanelShow waits on pageSetupComplete rather than on this
		// call.
		StartCoroutine (SetupPageSentence (pageID));
	}


	IEnumerator SetupPageSentence (float id)
	{

		// Removes the previous sentence's word objects before the new text is set.
		ClearOldSentenceUI ();
		CurrentSentence = id;
		// Both video layers start invisible; StartShowingText fades the main video in later.
		canvasGroup_video_wave.SetAlpha (0);
		groupAlpha_video.SetAlpha (0);
		yield return new WaitForEndOfFrame ();

		PageData data = ReturnPageDataForPageID (id);
		textHighlighting.SetInitialSentence (data.PageText ());

		highlightdata_words = new List<HighlightData> (HighlightDataForPage (CurrentSentence));
		highlightData_characters = new List<HighlightData> (CharacterHighlightDataForPage (CurrentSentence));

		yield return new WaitForEndOfFrame ();
		yield return StartCoroutine (LoadVideoClip (data.VideoID ()));

		// Releases the wait loop in BeforePanelShow.
		pageSetupComplete = true;
	}

	IEnumerator StartShowingText ()
	{

		// LoadVideoClip has normally prepared the clip already; this wait also covers a slow
		// prepare.
		while (!VideoPlayer.isPrepared) {
			yield return 0;
		}

		yield return new WaitForEndOfFrame ();

		yield return StartCoroutine (sentenceTextAnimation.AnimateCharactersOn ());

		yield return StartCoroutine (groupAlpha_video.TransitionCanvasGroupAlpha (1, 1f));

		// On the title screen the buttons appear at once, without waiting for the clip to end.
		if (showingBookTitle) {
			canvasGroup_buttons.interactable = true;
			canvasGroup_buttons.blocksRaycasts = true;
			PanelGUIFlow ().PlayFlow (flow_buttons_show);
		}



		if (!HasAlreadyReadPage (pageID)) {
			pagesRead.Add (pageID);
		}

		PlayVideo ();
	}

	IEnumerator LoadVideoClip (string id)
	{

		if (VideoPlayer.clip != null) {
			VideoPlayer.Stop ();
			VideoPlayer.clip = null;
		}

		// Any earlier clip is stopped and detached before the new clip is assigned.
		VideoPlayer.clip = VideoContentController.Instance.ReturnBookVideo (id);


		// The render texture is twice the clip size: a 640×360 clip gives 1280×720.
		int width = Convert.ToInt16 (VideoPlayer.clip.width) * 2;
		int height = Convert.ToInt16 (VideoPlayer.clip.height) * 2;

		// A new texture is created only when none exists or the size has changed; the old one is
		// destroyed first.
		if (rt_video == null) {
			rt_video = new RenderTexture (width, height, 0);
		} else if (rt_video.width != width || rt_video.height != height) {
			Destroy (rt_video);
			rt_video = null;
			Resources.UnloadUnusedAssets ();
			rt_video = new RenderTexture (width, height, 0);
		}


		VideoPlayer.targetTexture = rt_video;
		img_videoPlayback.texture = rt_video;

		rect_videoPlayback.SetWidth (width);


		float percentageOfVideoWidthToOffsetPos = 16.3f;
		// The image is shifted right by 16.3 % of its width: 1280 wide gives x = 208.64.
		float xPos = (percentageOfVideoWidthToOffsetPos / 100) * (width);
		rect_videoPlayback.anchoredPosition = new Vector2 (xPos, rect_videoPlayback.anchoredPosition.y);

		VideoPlayer.Prepare ();

		while (!VideoPlayer.isPrepared) {
			yield return 0;
		}

		// Play followed by Pause and frame 1 leaves the player paused at frame 1 until PlayVideo
		// runs.
		VideoPlayer.Play ();
		VideoPlayer.Pause ();
		VideoPlayer.frame = 1;


		yield return null;
	}

	void PlayVideo ()
	{
		// Logs the replay analytics event on every play, including the first play of a sentence.
		FirebaseAnalytics.Instance.ReplayButtonEvent ();
		VideoPlayer.Play ();

		// Clearing the debounce flag makes sure the Playing state, which turns highlighting on, is
		// never dropped.
		updatedReadState = false;
		UpdateReadState (Manifest.ChangeReadState.Playing);

	}

	void ClearOldSentenceUI ()
	{
		if (Words.Length > 0) {
			for (int i = 0; i < Words.Length; i++) {
				// Destroys the GameObjects only; the Words array still holds the references
				// afterwards.
				Destroy (Words [i].gameObject);
			}
		}
	}

}
