/*
 * A menu panel that drives the content update check while it is on screen. ShowRequested starts a
 * spinning icon, clears the labels and sets CheckingConnection. OnShowComplete unloads the current
 * book and cover bundles, then moves to CheckingForContentUpdates if the Firebase connection
 * reports connected, and to NotConnected otherwise. While the panel is enabled, progress events
 * from AssetBundleController and GetFirebaseData rewrite the labels. UpdateCheckCompleted moves
 * the panel to Complete, which sets the app state to Home and navigates to the Home panel.
 */
using System.Collections;
using System.Collections.Generic;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Core.Controllers;
using GameFramework.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

class UpdateState : MenuPanel
{
	public TextMeshProUGUI label_updateState;
	public TextMeshProUGUI label_progress;
	public TextMeshProUGUI label_download;
	public GameObject icon_update;

	public enum State
	{
		CheckingConnection,
		CheckingForContentUpdates,
		DownloadingContent,
        NotConnected,
		Complete
	}

	State currentState;



	public override void ShowRequested()
	{
		// setLoopClamp repeats the full turn indefinitely; the tween is cancelled only in
		// OnHideComplete.
		LeanTween.rotateAround(icon_update, Vector3.forward, -360f, 2f).setLoopClamp();
		CheckingForUpdatesProgress(0, 0);
		SetNextState(State.CheckingConnection);
		UpdateDownloadProgress(0f, string.Empty);
		base.ShowRequested();

	}

	public override void OnEnable()
	{
		AssetBundleController.CheckingForContentUpdate += CheckingForUpdatesProgress;
		AssetBundleController.DownloadingContentUpdate += DownloadingContentProgress;
		AssetBundleController.UpdateCheckCompleted += UpdateCheckCompleted;
        GetFirebaseData.UpdateDownloadProgress += UpdateDownloadProgress;
		base.OnEnable();
	}

	public override void OnDisable()
	{
		AssetBundleController.CheckingForContentUpdate -= CheckingForUpdatesProgress;
		AssetBundleController.DownloadingContentUpdate -= DownloadingContentProgress;
		AssetBundleController.UpdateCheckCompleted -= UpdateCheckCompleted;
        GetFirebaseData.UpdateDownloadProgress -= UpdateDownloadProgress;
		base.OnDisable();
	}


	/// <summary>
	/// A pair of (0, 0) clears the label. Otherwise the download percentage is also cleared, and
	/// the label reads, for example, i=3 and of=10 as the localized "checking" text, then 3, the
	/// localized "of" text, then 10.
	/// </summary>
	void CheckingForUpdatesProgress(int i, int of)
	{
		if (i.Equals(0) && of.Equals(0)) {
			label_progress.text = string.Empty;
		} else {
			UpdateDownloadProgress(0f, string.Empty);
			label_progress.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_checking) + " " + i + " " + AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_of) + " " + of;
		}
	}

	void DownloadingContentProgress(int i, int of)
	{
		if (i.Equals(0) && of.Equals(0)) {
			label_progress.text = string.Empty;
		} else {
			label_progress.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloading) + " " + i + " " + AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_of) + " " + of;
		}
	}

    /// <summary>
    /// An empty downloadID clears the label. Otherwise v is shown with no decimals, so 42.6 becomes
    /// "43%".
    /// </summary>
    void UpdateDownloadProgress(float v, string downloadID)
    {
        if (downloadID.Length.Equals(0))
        {
            label_download.text = string.Empty;
        } else {
            label_download.text = v.ToString("f0") + "%";
        }
    }


	void UpdateCheckCompleted()
	{
		SetNextState(State.Complete);
	}




	public override void OnShowComplete()
	{
		StartUpdate();
		base.OnShowComplete();
	}

	public override void OnHideComplete()
	{
		LeanTween.cancel(icon_update);
		base.OnHideComplete();
	}

	public void OnDoneClick()
	{
	}



	void StartUpdate()
	{
		AssetBundleController.Instance.UnloadCurrentBookAndCoverBundles();
		// Both a missing connection instance and a reported lack of connection lead to
		// NotConnected.
		if (FirebaseConnection.Instance != null && FirebaseConnection.Instance.ConnectionStatus())
		{
			SetNextState(State.CheckingForContentUpdates);
		} else {
			SetNextState(State.NotConnected);
		}
	}

	/// <summary>
	/// Only the checking and downloading states write text, so the other states leave whatever text
	/// was shown before.
	/// </summary>
	void SetUpdateLabel()
	{
		switch (currentState)
		{
			case State.CheckingConnection:
				break;
			case State.CheckingForContentUpdates:
				label_updateState.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_checking);
				break;
			case State.DownloadingContent:
				label_updateState.text = AppContent.Instance.ReturnLocalisedString(Manifest.APPCOPY.label_downloadingupdate);
				break;
			case State.Complete:
				break;
		}
	}

	IEnumerator ConnectionError(string error)
	{
		yield return new WaitForSeconds(2f);
		SetNextState(State.Complete);
	}


	/// <summary>
	/// The state and label are updated before the state's action runs, so the label already
	/// reflects the new state. Entering Complete both changes the app state and navigates away from
	/// this panel.
	/// </summary>
	public void SetNextState(State nextState)
	{
		
        currentState = nextState;
        SetUpdateLabel();
		switch (currentState)
		{
			case State.CheckingConnection:
				break;
			case State.CheckingForContentUpdates:
				// The check runs as a coroutine owned by this panel, so it stops if the panel's
				// GameObject is deactivated.
				StartCoroutine(AssetBundleController.Instance.CheckForRequiredAssetBundleUpdates());
				break;
			case State.DownloadingContent:
				
				break;
			case State.Complete:
                GameController.Instance.SetState(Manifest.AppState.Home);
                ReturnGameMenu().GoToPanel(MenuType.Panel.Home);
				break;
            case State.NotConnected:
                AssetBundleController.Instance.UpdatesCompleted();
                break;
		}

	}

}
