/*
 * Shows and hides the pause screen by playing GUIFlow flow 0 or 1 and switching the CanvasGroup's
 * input on or off. The showingPause flag makes repeated show or hide calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.UI.Buttons;
using GameFramework.UI.GUIDreams;

namespace Bellarel.StorySign.UI {
    [RequireComponent (typeof (GUIFlow))]
    [RequireComponent (typeof (CanvasGroup))]
    public class PauseScreen : MonoBehaviour {

    CanvasGroup cg;
    GUIFlow guiFlow;
    bool showingPause;

    void Awake () {
      cg = GetComponent<CanvasGroup> ();
      guiFlow = GetComponent<GUIFlow>();
    }

    public void ShowPauseScreen () {
        if (showingPause) { return; }
        showingPause = true;
        guiFlow.PlayFlow(0);
        SetCGState (true);
    }

    public void HidePauseScreen () {
      if (!showingPause) { return; }
      showingPause = false;
      guiFlow.PlayFlow(1);
      SetCGState (false);
    }

    /// <summary>
    /// Bypasses the flows: it hides the screen at once by zeroing alpha and input, and resets the
    /// flag so the next ShowPauseScreen runs.
    /// </summary>
    public void SnapHide () {
      showingPause = false;
      cg.alpha = 0f;
      SetCGState (false);
    }

    void SetCGState (bool state) {
      cg.interactable = state;
      cg.blocksRaycasts = state;
    }

    }
}
