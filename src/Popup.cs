/*
 * Drives a single shared modal popup. A message kind picks a button layout, the layout shows the
 * matching buttons and text alignment, the text is filled from localised content or from a stored
 * notification string, and the panel animates in; these calls run in that fixed order and share
 * the messageType and displayType fields. Confirm and cancel buttons play a sound, raise static
 * events for whoever subscribed and close the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Bellarel.StorySign.Core.Manifest;
using TMPro;
using UnityEngine;
using static Bellarel.StorySign.Core.Manifest.Manifest;
using GameFramework.Audio;
using GameFramework.Core;

public sealed class Popup : MonoBehaviour
{
    public static Popup Instance { get; private set; }

    public delegate void OnPopupActionEvent();

    public static event OnPopupActionEvent OnCofirmAction;
    public static event OnPopupActionEvent OnCancelAction;

	public GameObject buttons_confirmation;
	public GameObject button_close;
	public GameObject button_tryAgain;
	public GameObject panel;
	public TextMeshProUGUI label_text_main;
    public TextMeshProUGUI label_text_small;

    CanvasGroup cg;

    PopupDisplayType displayType;

	/// <summary>
	/// Default kind used until ShowPopup or ShowPushNotification sets one.
	/// </summary>
	PopupMessage messageType = PopupMessage.ChangeLanguage;

    /// <summary>
    /// Read only when the kind is Notification; it keeps its last value between calls.
    /// </summary>
    private string notificationMessage = string.Empty;


	private void Awake()
	{

		Instance = this;
        cg = GetComponent<CanvasGroup>();

	}

	/// <summary>
	/// Shows the popup.
	/// </summary>
	/// <param name="message">Message.</param>														
	public void ShowPopup(PopupMessage message)
	{
		cg.blocksRaycasts = true;

		messageType = message;
        
		SetupPopupDisplay();
	}
    
    public void ShowPushNotification(PopupMessage message, string text)
    {
        // Stored before display so SetPopupMessage can copy it into the main label.
        notificationMessage = text;
        cg.blocksRaycasts = true;

        messageType = message;
        
        SetupPopupDisplay();
    }

	private void SetupPopupDisplay()
	{
		// A kind with no case here leaves displayType at whatever the previous popup used.
		switch (messageType)
		{
			
			case PopupMessage.ChangeLanguage:
				displayType = PopupDisplayType.ConfirmationButtons;
				break;
			case PopupMessage.DeleteBook:
				displayType = PopupDisplayType.ConfirmationButtons;
				break;

			case PopupMessage.DownloadError:
				displayType = PopupDisplayType.TryAgain;
				break;

			case PopupMessage.NoInternet:
				displayType = PopupDisplayType.CloseButton;
				break;

			case PopupMessage.Notification:
				displayType = PopupDisplayType.CloseButton;
				break;
            case PopupMessage.NewContentAvailable:
                displayType = PopupDisplayType.CloseButton;
                break;
			
		}

		SetupButtons();
	}

	private void SetupButtons()
	{
		switch (displayType)
		{
			case PopupDisplayType.ConfirmationButtons:
			buttons_confirmation.SetActive(true);
			button_tryAgain.SetActive(false);
			button_close.SetActive(false);
			label_text_main.alignment = TextAlignmentOptions.Top;
			break;

			case PopupDisplayType.CloseButton:
			buttons_confirmation.SetActive(false);
			button_tryAgain.SetActive(false);
			button_close.SetActive(true);
			label_text_main.alignment = TextAlignmentOptions.Midline;
			break;
			
			// Alignment is not set in this layout; DownloadError sets it to Top in
			// SetPopupMessage, which runs next.
			case PopupDisplayType.TryAgain:
			buttons_confirmation.SetActive(false);
			button_tryAgain.SetActive(true);
			button_close.SetActive(true);
			break;
			
		}

		SetPopupMessage();
	}

	private void SetPopupMessage()
	{
        switch (messageType)
		{
            
			case PopupMessage.ChangeLanguage:
                label_text_main.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_language_change_delete);

                label_text_small.text = string.Empty;
				break;
			
			case PopupMessage.DeleteBook:
                label_text_main.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_delete_title);
				
                label_text_small.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_delete_subtitle);
				break;

			case PopupMessage.DownloadError:
                label_text_main.alignment = TextAlignmentOptions.Top;
                label_text_main.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_download_error_title);

                label_text_small.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_download_error_subtitle);
				break;

			case PopupMessage.NoInternet:
				label_text_main.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_connection_error);

                label_text_small.text = string.Empty;
				break;

			case PopupMessage.Notification:
                label_text_main.text = notificationMessage;

                label_text_small.text = string.Empty;
				break;

            case PopupMessage.NewContentAvailable:
                label_text_main.alignment = TextAlignmentOptions.Midline;
                label_text_main.text = AppContent.Instance.ReturnLocalisedString(APPCOPY.label_new_content_available);

                label_text_small.text = string.Empty;
                break;
			
		}
		
		StartCoroutine(AnimateIn());
	}

	private IEnumerator AnimateIn()
	{
		// A close still running would unblock and fade out the popup shown again.
		StopCoroutine("AnimateOut");
		// Cancels tweens tied to the popup object, which includes the fade-out value tween started
		// by AnimateOut.
		LeanTween.cancel(gameObject);

		//Animate the background canvasGroup
		LeanTween.value(0, 1, 0.3f).setOnUpdate(UpdateCanvasGroupAlpha);

		// The panel scale-up starts only after the 0.3 second backdrop fade, and input is enabled
		// after a further 0.5 seconds, 0.8 seconds in total.
		yield return new WaitForSeconds(0.3f);

        LeanTween.scale(panel, Vector3.one, 0.5f).setEaseOutBack();

		yield return new WaitForSeconds(0.5f);

		//Enable the canvas
        cg.interactable = true;
	}

	private IEnumerator AnimateOut()
	{
		LeanTween.scale(panel, Vector3.zero, 0.3f).setEaseInBack();

		//Animate the background canvasGroup
        LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate(UpdateCanvasGroupAlpha);

		// Raycast blocking ends after 0.2 seconds while the backdrop keeps fading for 0.5, so
		// clicks pass through during the tail of the fade.
		yield return new WaitForSeconds(0.2f);

        cg.blocksRaycasts = false;
	}

	public void ConfirmAction()
	{
        AudioPlaybackController.Instance.Play(AUDIO.Button_Click.ToString());
		// The event is raised before closing begins, so subscribers act while the popup is still
		// showing; with no subscribers only the sound and close happen.
		OnCofirmAction?.Invoke();

		ClosePopup();
	}

	public void CanceAction()
	{
        AudioPlaybackController.Instance.Play(AUDIO.Button_DeleteBook.ToString());
		OnCancelAction?.Invoke();

		ClosePopup();
	}

	public void ClosePopup()
	{
        cg.interactable = false;
		// Started by name so that AnimateIn can stop it by name with StopCoroutine.
		StartCoroutine("AnimateOut");
	}

	private void UpdateCanvasGroupAlpha(float v)
	{
        cg.alpha = v;

	}
}
