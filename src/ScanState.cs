/*
 * Runs the page-scanning screen. On show it starts the camera feed and, after a prompt delay, the
 * Capture coroutine, which passes the camera's native texture pointer to TextDetector every half
 * second. When PageRecogniser reports a page, it stops scanning, logs the scan time and reminder
 * count, and plays a particle transition. That transition is longer for the first scan since
 * Intro. It then switches to the Read state. While scanning, Update shows the prompt again every
 * 12 s and counts each reminder. Camera start and stop wait while TextDetector reports it is
 * blocked.
 */
using System.Collections;
using System.Collections.Generic;
using GameFramework.Core;
using GameFramework.Menus;
using UnityEngine;
using Bellarel.StorySign.Core.Manifest;
using UnityEngine.UI;
using GameFramework.Audio;
using DG.Tweening;

internal class ScanState : MenuPanel {

	private Color32[] colors;
	private byte[] bytes;
	private RawImage image;
	private bool scanning;
	public OrientationPromptAnimation orientationPromptAnimation;
	private DeviceOrientation currentOrientation;
	private bool orientationCorrect;
	TextDetector TextDetector;
	public ScanPrompAnimation scanPrompt;
	public ParticleSystem pfx_transition;
	public CanvasGroupAlpha canvasGroup_img_fill;

	bool cameraActive;
	/// <summary>
	/// Successful scans since the last Intro state; it decides which transition length is used.
	/// </summary>
	int scans;
	/// <summary>
	/// Set false after the first PreScanDelay, and only NewGameState-independent: it is never set
	/// back to true.
	/// </summary>
	private bool isFirstScan = true;
	/// <summary>
	/// Seconds of scanning before the prompt is shown again.
	/// </summary>
	private float showPromptScanTime = 12;
	float scanTime;
	float totalScanTime;
	int reminders;
	private float pfx_transition_time_long = 1.2f;
	private float pfx_transition_time_short = 0.8f;
	/// <summary>
	/// Set while the panel hides, so PreScanDelay does not start Capture.
	/// </summary>
	bool hiding;

	public override void Awake ()
	{
		base.Awake ();
		TextDetector = TextDetector.GetInstance ();
	}

	public override void OnEnable ()
	{
		PageRecogniser.PageRecognised += OnPageRecognised;
		GameController.NewGameState += NewGameState;
		base.OnEnable ();
	}

	public override void OnDisable ()
	{
		PageRecogniser.PageRecognised -= OnPageRecognised;
		GameController.NewGameState -= NewGameState;
		base.OnDisable ();
	}

	void NewGameState (Manifest.AppState state)
	{
		if (state == Manifest.AppState.Intro) {
			scans = 0;
		}
	}

	protected override IEnumerator BeforePanelShow ()
	{
		hiding = false;

		// Prompt, camera start and the 1 s show delay all run at the same time.
		StartCoroutine (StartState ());
		scanTime = 0;
		totalScanTime = 0;
		canvasGroup_img_fill.SetAlpha (0);
		StartCoroutine (StartCamera ());

		yield return new WaitForSeconds (1f);

		yield return base.BeforePanelShow ();

	}

	protected override IEnumerator BeforePanelHide ()
	{

		hiding = true;
		return base.BeforePanelHide ();
	}

	public override void OnHideComplete ()
	{
		StopState ();
		canvasGroup_img_fill.SetAlpha (0);
		base.OnHideComplete ();
	}

	public IEnumerator StartState ()
	{
		yield return new WaitForSeconds (.5f);

		if (isFirstScan) {
			scanPrompt.ShowPrompt ();
		}
		StartCoroutine (PreScanDelay ());
	}

	public void StopState ()
	{
		StartCoroutine (StopCamere ());
		// Stopping by string name works only because Capture is started by name in PreScanDelay.
		StopCoroutine ("Capture");
		scanPrompt.HidePrompt ();
	}

	public IEnumerator StopCamere ()
	{

		// cameraActive pairs StartCamera with StopCamere, so repeated calls do not start or stop
		// the feed twice.
		if (!cameraActive) {
			yield break;
		}

		cameraActive = false;
		scanning = false;
		scanTime = 0;

		// The feed stops only once the detector is no longer blocked.
		while (TextDetector.IsBlocked ()) {
			yield return new WaitForEndOfFrame ();
		}

		StorySignCamera.Instance.StopCameraFeed ();
	} 

	public IEnumerator StartCamera ()
	{

		if (cameraActive) {
			yield break;
		}

		scanning = false;
		scanTime = 0;
		reminders = 0;
		cameraActive = true;

		yield return new WaitForEndOfFrame ();

		while (TextDetector.IsBlocked ()) {
			yield return new WaitForEndOfFrame ();
		}

		StorySignCamera.Instance.StartCameraFeed ();
	}

	public void OnPageRecognised (float page)
	{
		PanelGUIFlow ().PlayFlow ("HideHomeButton");

		scanning = false;

		scanTime = 0;

		FirebaseAnalytics.Instance.BookScanTime (totalScanTime, reminders);

		scanPrompt.HidePrompt ();
		// TransitionToRead reads scans before its first yield, so it sees the count before the
		// increment below; the first scan after Intro therefore gets the long transition.
		StartCoroutine (TransitionToRead ());

		scans++;
		reminders = 0;
		totalScanTime = 0;


		Handheld.Vibrate ();
	}

	IEnumerator TransitionToRead ()
	{
		AudioPlaybackController.Instance.Play (Manifest.AUDIO.ScanComplete.ToString ());

		ParticleSystem.MainModule main = pfx_transition.main; 

		Debug.Log ("Scans:" + scans);
		// The first scan waits 2 s and then 0.75 s (2.75 s in all); later scans wait 0.8 s and
		// then 0.5 s (1.3 s).
		if (scans == 0) {
			
			main.duration = pfx_transition_time_long;

		} else {
			main.duration = pfx_transition_time_short;

		}
		pfx_transition.Play ();

		if (scans == 0) {
			yield return new WaitForSeconds (2f);
			StartCoroutine (canvasGroup_img_fill.TransitionCanvasGroupAlpha (1, 0.7f));
			yield return new WaitForSeconds (.75f);
		} else {
			yield return new WaitForSeconds (.8f);
			StartCoroutine (canvasGroup_img_fill.TransitionCanvasGroupAlpha (1, 0.4f));
			yield return new WaitForSeconds (.5f);
		}



		pfx_transition.Stop (true);
		StopState ();
		GameController.Instance.SetState (Manifest.AppState.Read);
	}


	private IEnumerator PreScanDelay ()
	{
		if (isFirstScan) {
			isFirstScan = false;
			// The first scan waits the full prompt time; later scans wait a quarter of it.
			yield return new WaitForSeconds (scanPrompt.ShowPromptTime ());

		} else {
			yield return new WaitForSeconds (scanPrompt.ShowPromptTime () / 4f);
		}

		// Set even when hiding, but in that case Capture is never started.
		scanning = true;

		if (hiding) {
			yield break;
		}

		StartCoroutine ("Capture");
	}

	private void CheckDeviceOrientation ()
	{

		DeviceOrientation deviceOrientation = Input.deviceOrientation;
		switch (deviceOrientation) {

		case DeviceOrientation.LandscapeLeft:
		case DeviceOrientation.FaceUp:

			if (deviceOrientation == DeviceOrientation.LandscapeLeft ||
			    deviceOrientation == DeviceOrientation.FaceUp) {
				if (!orientationCorrect) {
					orientationPromptAnimation.HidePrompt ();
					orientationCorrect = true;
					break;
				}
			}


			orientationCorrect = true;

			break;

		default:

			orientationCorrect = false;

			orientationPromptAnimation.SetCurrentOrientation (deviceOrientation);
			orientationPromptAnimation.ShowPrompt (); 
			break;
		}

		Debug.Log ("Current Orientation : " + deviceOrientation + " " + orientationCorrect);
	}

	void Update ()
	{
		if (scanning) {
			scanTime += (1 * Time.deltaTime);
			totalScanTime += (1 * Time.deltaTime);
			// Example: after 12.x s the timer resets, the prompt shows and reminders goes up by
			// one; totalScanTime keeps counting.
			if (scanTime > showPromptScanTime) {
				scanTime = 0;
				scanPrompt.ShowPrompt ();
				reminders++;
			}
		}
	}
	public IEnumerator Capture ()
	{
		Debug.Log ("StartCapture");
		int detectionCount = 0;
		// The loop ends as soon as scanning turns false; StopCamere and OnPageRecognised both
		// clear it.
		while (scanning) {

			yield return new WaitForSeconds (0.5f);

			System.IntPtr texturePtr = System.IntPtr.Zero;
			if (scanning) {

				// If this is our first detection attempt, there's no point grabbing
				// a native texture pointer, so we just pass it null.
				if (detectionCount.Equals (0)) {
					TextDetector.DetectText (texturePtr);
				} else {

					// Later attempts wait for the end of the frame before reading the camera
					// texture pointer.
					yield return new WaitForEndOfFrame ();

					// Scanning may have stopped during the wait, so it is checked again before the
					// detector is called.
					if (!scanning) {
						yield break;
					}
					texturePtr = StorySignCamera.Instance.ReturnNativeTexturePointer ();
					TextDetector.DetectText (texturePtr);
				}
				detectionCount++;
			} else {
				yield break;
			}
		}
	}
}
