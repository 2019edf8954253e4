/*
 * A settings menu panel. Before it shows, it resets its buttons to transparent and half size, and
 * sets the sound and data toggles from the integers stored under SFXState and OptInToData.
 * ShowHelp sends the app to the how-to-play state with Settings as the panel to return to.
 */
using System.Collections;
using System.Collections.Generic;
using Bellarel.StorySign;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Menus;
using UnityEngine;

class SettingsState : MenuPanel
{
	public Button_ToggleSound button_sound;
	public Button_ToggleData buton_data;
	public List<CanvasGroup> canvasGroup_buttons = new List<CanvasGroup>();
	float buttons_size = 0.5f;

	protected override IEnumerator BeforePanelShow()
	{
		PrepareButtons();
		SetupSoundButton();
		SetupDataButton();

		// The panel's own setup runs synchronously first, and the base enumerator is then
		// returned, so the base class's pre-show work still runs afterwards.
		return base.BeforePanelShow();
	}

	void SetupSoundButton()
	{
		int state = DataController.Instance.GetDataInt(DataType.Name.SFXState);
		button_sound.SetSoundState(state);
	}

	void SetupDataButton()
	{
		int state = DataController.Instance.GetDataInt(DataType.Name.OptInToData);
		buton_data.SetDataOptInState(state);
	}


	void PrepareButtons()
	{
		for (int i = 0; i < canvasGroup_buttons.Count; i++)
		{
			canvasGroup_buttons[i].alpha = 0f;
			// Each button starts at alpha 0 and at half of its normal scale every time the panel
			// is about to show.
			canvasGroup_buttons[i].transform.localScale = Vector3.one * buttons_size;
		}
	}


	public void ShowHelp()
	{
		// The return panel is set before the state changes, so that HowToPlay already knows where
		// to go back when it becomes active.
		HowToPlayState.Instance.SetNextPanel(Manifest.AppState.Settings);
		GameController.Instance.SetState(Manifest.AppState.HowToPlay);
	}

	public void OnDoneClick()
	{ 
	}



}
