/*
 * Runs the data-collection opt-in popup: showing it fades in the backdrop and then scales the
 * panel up before allowing input, and every exit path hides it and records that it was shown.
 * Accepting or declining stores the choice, switches analytics collection to match and moves the
 * menu to the Updating panel, while the privacy link leaves the choice unsaved and opens the
 * privacy panel.
 */
using System.Collections;
using GameFramework.Audio;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class Panel_OptIn : MonoBehaviour
{

    public CanvasGroup cg;
    public CanvasGroupAlpha canvasGroupAlpha;
    public GameObject panel;
    public static Panel_OptIn Instance;
    public GameMenu gameMenu;

	private void Awake()
	{

       // Other code reaches the popup through this static reference; the last instance to run
       // Awake is the one kept.
       Instance = this;

    }
    public void ShowOptIn(){

        // Raycasts are blocked at once so input behind the popup stops, but interaction waits
        // until the fade and scale finish after 1 second.
        cg.blocksRaycasts = true;

        StartCoroutine(AnimateInPanel());

    }

    IEnumerator AnimateInPanel() {

        float transitionTime = 0.5f;
        StartCoroutine(canvasGroupAlpha.TransitionCanvasGroupAlpha(1, transitionTime));

        yield return new WaitForSeconds(transitionTime);

        LeanTween.scale(panel, Vector3.one, transitionTime).setEaseInOutSine();

        yield return new WaitForSeconds(transitionTime);

        cg.interactable = true;

    }

    public void HideOptin(){
        DataController.Instance.SaveData(DataType.Name.ShowOptInPopup, 1);
		float transitionTime = 0.4f;
		StartCoroutine(canvasGroupAlpha.TransitionCanvasGroupAlpha(0, transitionTime));
        LeanTween.scale(panel, Vector3.zero, transitionTime).setEaseInOutSine();
        // Input is cut off immediately even though the fade and shrink take 0.4 seconds.
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

    public void ConfirmOptIn() {

        DataController.Instance.SaveData(DataType.Name.OptInToData, 1);
        AudioPlaybackController.Instance.Play("ButtonClick");

        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        HideOptin();

        gameMenu.GoToPanel(MenuType.Panel.Updating);
    }

    public void CancelOptIn()
    {

        DataController.Instance.SaveData(DataType.Name.OptInToData, 0);
        AudioPlaybackController.Instance.Play("Button_DeleteBook");

        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);

        HideOptin();

        gameMenu.GoToPanel(MenuType.Panel.Updating);


    }

    public void VisitPrivacyPolicy() {

        Debug.Log("VisitPrivacyPolicy");
        AudioPlaybackController.Instance.Play("ButtonClick");

        HideOptin();

        gameMenu.GoToPanel(MenuType.Panel.PrivacyPanelStart);

    }
}
