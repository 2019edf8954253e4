/*
 * Opens a set URL when the user selects, in a TextMeshPro text, a word that appears in a
 * configured list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using TMPro;

public sealed class SelectableText : MonoBehaviour
{
    public enum Action { OpenLink }

    public CanvasGroup parentCanvasGroup;

    public TMP_TextEventHandler tMP_TextEventHandler;
    public Action selectedAction;
    public List<string> textToAction = new List<string>();
    public string linkToOpen = string.Empty;

    void OnEnable()
    {
        // Paired with removal in OnDisable, so re-enabling the object does not register the
        // handler twice.
        tMP_TextEventHandler.onWordSelection.AddListener(WordSelected);
    }

    void OnDisable()
    {
        tMP_TextEventHandler.onWordSelection.RemoveListener(WordSelected);
    }

    void WordSelected(string word, int firstCharacterIndex, int length)
    {
        
        // Selections are ignored while the parent canvas group does not accept input.
        if (!parentCanvasGroup.interactable) { return; }

        Debug.Log("WordSelected:" + word);

		for (int i = 0; i < textToAction.Count; i++)
		{
            
            // Matching is exact and case-sensitive; the first match opens linkToOpen and stops, so
            // duplicate list entries open it only once.
            if (word.Equals(textToAction[i]) && selectedAction == SelectableText.Action.OpenLink)
			{
                Application.OpenURL(linkToOpen);

				break;

			}
		}
    }
}
