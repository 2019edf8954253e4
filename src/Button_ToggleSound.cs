/*
 * A sliding on/off switch for sound. SetSoundState applies a stored value almost instantly and
 * only updates the visuals and state. A tap, via ToggleAudio, animates the switch, sets
 * MasterAudio's master volume to 1 or 0, saves SFXState and reports the change through
 * FirebaseAnalytics.Instance.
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

public sealed class Button_ToggleSound : GameButton {

    public enum CurrentState { Off, On }
    CurrentState state;
    public Image img_fill;
    public Image img_icn;
    public Sprite sp_icon_off;
    public Sprite sp_icon_on;
    public RectTransform rect_btn;

    /// <summary>
    /// These are the knob's x positions and the 0.15 s toggle time; SwitchIcon spends half of that
    /// time shrinking the icon and half growing it back.
    /// </summary>
    float pos_btn_off = -68.2f;
    float pos_btn_on = 68.0f;
    float transitionTime = 0.15f;

    public override void EventOne () {
        ToggleAudio ();
    }

    public void SetSoundState (int volume) {

    // Only 1 and 0 are handled; other values change nothing. The master volume itself is not
    // touched here.
    switch (volume) {
            case 1:
                SetButtonState (pos_btn_on, 1f, 0.01f);
                StartCoroutine (SwitchIcon (sp_icon_on));
                state = CurrentState.On;
                break;

            case 0:
                SetButtonState (pos_btn_off, 0f, 0.01f);
                StartCoroutine (SwitchIcon (sp_icon_off));
                state = CurrentState.Off;
                break;

        }
    }

    void ToggleAudio () {
        switch (state) {
            case CurrentState.Off:
                SetButtonState (pos_btn_on, 1f, transitionTime);
                StartCoroutine (SwitchIcon (sp_icon_on));
                state = CurrentState.On;
                MasterAudio.MasterVolumeLevel = 1f;
                // Saving (int)CurrentState.On stores 1, the value SetSoundState later treats as
                // on.
                DataController.Instance.SaveData(DataType.Name.SFXState, (int)CurrentState.On);
                FirebaseAnalytics.Instance.SoundOn();
            break;

            case CurrentState.On:
                SetButtonState (pos_btn_off, 0f, transitionTime);
                StartCoroutine (SwitchIcon (sp_icon_off));
                state = CurrentState.Off;
                MasterAudio.MasterVolumeLevel = 0f;
                DataController.Instance.SaveData(DataType.Name.SFXState, (int)CurrentState.Off);
                FirebaseAnalytics.Instance.SoundOff();
            break;
        }
    }

    void SetButtonState (float btnPos, float fill, float t) {
        LeanTween.moveX (rect_btn, btnPos, t).setEase (LeanTweenType.easeInOutSine);
        LeanTween.value(img_fill.fillAmount, fill, t).setEase (LeanTweenType.easeInOutSine).setOnUpdate(UpdateFill);
    }

    IEnumerator SwitchIcon (Sprite icn) {
        LeanTween.scale (img_icn.gameObject, Vector3.zero, transitionTime / 2f).setEase (LeanTweenType.easeInOutSine);
        // The sprite is swapped only after the shrink finishes, while the icon is at zero scale.
        yield return new WaitForSeconds (transitionTime / 2f);
        img_icn.sprite = icn;
        LeanTween.scale (img_icn.gameObject, Vector3.one, transitionTime / 2f).setEase (LeanTweenType.easeInOutBounce);
    }

    void UpdateFill (float v) {
        img_fill.fillAmount = v;
    }
}
