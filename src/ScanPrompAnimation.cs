/*
 * Plays a phone prompt through GUIFlow flow 0 and schedules HidePrompt to play flow 1 four seconds
 * later. ShowPrompt has no hidden guard, so each call replays the show flow and schedules another
 * hide.
 */
using GameFramework.UI.GUIDreams;
using UnityEngine;

public sealed class ScanPrompAnimation : MonoBehaviour
{

    public CanvasGroup canvasGroup_phone;
	GUIFlow flowController;
	int flowID_show;
	int flowID_hide = 1;
	bool hidden;
    float showPromptTime = 4f;


    void Awake()
    {
        flowController = GetComponent<GUIFlow>();
    }


    public void ShowPrompt()
    {
		hidden = false;
		canvasGroup_phone.alpha = 0f;
		flowController.PlayFlow(flowID_show);
        // Invoke finds the method by its name as a string, so renaming HidePrompt would silently
        // stop the automatic hide.
        Invoke("HidePrompt", showPromptTime);
    }


    public void HidePrompt(){
		// Guards against a manual hide followed by the scheduled one, so that the hide flow plays
		// only once.
		if(hidden){
			return;
		}
		hidden = true;
		flowController.PlayFlow(flowID_hide);
	}

	public float ShowPromptTime(){
		return showPromptTime;
	}

}
