/*
 * Shows or hides a popout through its UIElement animations, toggling the CanvasGroup so the popout
 * takes input only while shown.
 */
using UnityEngine;
using GameFramework.UI.GUIDreams;

namespace Bellarel.StorySign.UI {
    public class MenuPopout : MonoBehaviour {

      UIElement uiElement;
      CanvasGroup cg;

      void Awake () {
          uiElement = GetComponent<UIElement> ();
          cg = GetComponent<CanvasGroup>();
      }

      public void ShowPanel () {
        uiElement.AnimateIn();
        cg.interactable = true;
        cg.blocksRaycasts = true;
      }

      public void HidePanel () {
        // Input is switched off before the exit animation starts.
        cg.interactable = false;
        cg.blocksRaycasts = false;
        uiElement.AnimateOut();
      }
    }
}
