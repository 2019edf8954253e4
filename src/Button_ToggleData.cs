/*
 * A sliding on/off switch for analytics data opt-in. SetDataOptInState applies a stored value
 * almost instantly and only updates the visuals and state. A tap, via ToggleData, animates the
 * switch, saves OptInToData and turns analytics collection on or off to match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.UI.Buttons;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using GameFramework.Core.Manifest;
using GameFramework.Audio;
using GameFramework.Core.Controllers;

public sealed class Button_ToggleData : GameButton {

    public enum CurrentState { Off, On }
    /// <summary>
    /// Defaults to Off, the enum's first value, until SetDataOptInState is called.
    /// </summary>
    CurrentState state;
    public Image img_fill;
    public Image img_icn;
    public Sprite sp_icon_off;
    public Sprite sp_icon_on;
    public RectTransform rect_btn;

    float pos_btn_off = -68.2f;
    float pos_btn_on = 68.0f;
    float transitionTime = 0.15f;

    public override void EventOne () {
        ToggleData ();
    }

    /// <summary>
    /// Only 1 and 0 are handled; any other value leaves the switch as it is. The 0.01 s tweens make
    /// the restore look immediate, though the icon swap still takes the full transitionTime.
    /// </summary>
    public void SetDataOptInState (int state) {

    switch (state) {
            case 1:
                SetButtonState (pos_btn_on, 1f, 0.01f);
                StartCoroutine (SwitchIcon (sp_icon_on));
                this.state = CurrentState.On;
                break;

            case 0:
                SetButtonState (pos_btn_off, 0f, 0.01f);
                StartCoroutine (SwitchIcon (sp_icon_off));
                this.state = CurrentState.Off;
                break;

        }
    }

    void ToggleData () {
        switch (state) {
            case CurrentState.Off:
                SetButtonState (pos_btn_on, 1f, transitionTime);
                StartCoroutine (SwitchIcon (sp_icon_on));
                state = CurrentState.On;
                // The saved int is the enum value, On as 1 and Off as 0, which matches the cases
                // SetDataOptInState accepts.
                DataController.Instance.SaveData(DataType.Name.OptInToData, (int)CurrentState.On);
               Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            break;

            case CurrentState.On:
                SetButtonState (pos_btn_off, 0f, transitionTime);
                StartCoroutine (SwitchIcon (sp_icon_off));
                state = CurrentState.Off;
                DataController.Instance.SaveData(DataType.Name.OptInToData, (int)CurrentState.Off);
               Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
            break;
        }
    }

    void SetButtonState (float btnPos, float fill, float t) {
        LeanTween.moveX (rect_btn, btnPos, t).setEase (LeanTweenType.easeInOutSine);
        // The fill tweens from its current amount to the target, so an interrupted toggle
        // continues from where it was.
        LeanTween.value(img_fill.fillAmount, fill, t).setEase (LeanTweenType.easeInOutSine).setOnUpdate(UpdateFill);
    }

    IEnumerator SwitchIcon (Sprite icn) {
        LeanTween.scale (img_icn.gameObject, Vector3.zero, transitionTime / 2f).setEase (LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds (transitionTime / 2f);
        img_icn.sprite = icn;
        LeanTween.scale (img_icn.gameObject, Vector3.one, transitionTime / 2f).setEase (LeanTweenType.easeInOutBounce);
    }

    void UpdateFill (float v) {
        img_fill.fillAmount = v;
    }
}
