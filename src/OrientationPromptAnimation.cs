/*
 * Shows and hides a phone graphic by playing GUIFlow flows 0 and 1, and turns the graphic to match
 * a device orientation. hidden starts as false, so ShowPrompt does nothing until HidePrompt has
 * run at least once. The two show and hide methods guard each other, so repeated calls of either
 * one play its flow only once.
 */
using GameFramework.UI.GUIDreams;
using UnityEngine;

public sealed class OrientationPromptAnimation : MonoBehaviour
{
    public CanvasGroup canvasGroup_phone;
    GUIFlow flowController;
    int flowID_show;
    int flowID_hide = 1;
    Transform rect_phone;
    bool hidden;
    float showPromptTime = 5f;


    void Awake()
    {
        flowController = GetComponent<GUIFlow>();
        rect_phone = canvasGroup_phone.transform;
    }

    /// <summary>
    /// Transform.Rotate adds to the current rotation, so calling this twice stacks the turns: for
    /// example, Portrait twice gives -180 degrees. Orientations without a case, such as
    /// LandscapeLeft, leave the graphic as it is.
    /// </summary>
    public void SetCurrentOrientation(DeviceOrientation orientation)
    {
        switch (orientation)
            {
                case DeviceOrientation.FaceDown:
                    rect_phone.Rotate(Vector3.forward, -90f);
                    break;
                case DeviceOrientation.LandscapeRight:
                    rect_phone.Rotate(Vector3.forward, 180f);
                    break;
                case DeviceOrientation.Portrait:
                    rect_phone.Rotate(Vector3.forward, -90f);
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    rect_phone.Rotate(Vector3.forward, 90f);
                    break;
            }
    }

    public void ShowPrompt()
    {
        if(!hidden){
            return;
        }
        hidden = false;
        // Alpha is reset to 0 before the show flow plays, so the flow always starts from an
        // invisible phone.
        canvasGroup_phone.alpha = 0f;
        flowController.PlayFlow(flowID_show);
    }

    public void HidePrompt()
    {
        if(hidden){
            return;
        }
        hidden = true;
        flowController.PlayFlow(flowID_hide);
    }

    public float ShowPromptTime()
    {
        return showPromptTime;
    }

 
}
