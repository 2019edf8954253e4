/*
 * Lets a UI object accept drag-and-drop from the event system. While a compatible item is dragged
 * over it, the container image can switch to the highlight color. Dropping a compatible item
 * restores the color and runs DroppedInside, which raises a static event shared by every DropArea.
 * It then either deactivates the item or sends it a message by name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropArea : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [System.Serializable]
    public enum EventCall
    {
        Successful,
        UnSuccesful,
        Reset,
        ForceReset
    }
    /// <summary>
    /// When true, containerImage must be set, because enable, enter, exit and drop all read or
    /// write its color.
    /// </summary>
    public bool adjustcolor;
    public Image containerImage;
    private Color normalColor;
    public string compatibleTags = string.Empty;

    public delegate void OnSuccesfulDrop(GameObject droppedItem);


    public static event OnSuccesfulDrop SuccesfulDrop;


    public string methodToInvoke = string.Empty;
    public bool sendMessageOnSuccessfulDrop;
    public bool deactiveGameObjectOnDrop;
    public void OnEnable()
    {
        if (adjustcolor)
        {
            // Read on each enable, so the image's color at that moment becomes the color to
            // restore.
            normalColor = containerImage.color;
        }
    }

    void OnDisable()
    {
    }

    public void OnDrop(PointerEventData data)
    {
        if (adjustcolor)
        {
            containerImage.color = normalColor;
        }
        // This check runs after the color reset, so an incompatible drop still clears the
        // highlight.
        bool ItemIsCompatible = IsItemCompatible(data);
        if (ItemIsCompatible)
        {
            DroppedInside(data.pointerDrag.gameObject);
        }
    }
    public virtual void DroppedInside(GameObject thisItem)
    {
        if (SuccesfulDrop != null)
        {
            SuccesfulDrop(thisItem);
        }

        if (deactiveGameObjectOnDrop)
            thisItem.SetActive(false);
        else
        {
            if (sendMessageOnSuccessfulDrop)
                thisItem.SendMessage(methodToInvoke);
        }
    }
    public virtual void DroppedOutside(GameObject thisItem)
    {
    }

    public Color highlightColor = Color.yellow;
    public virtual void OnEnter()
    {
        if (adjustcolor)
        {
            containerImage.color = highlightColor;
        }
    }
    public virtual void OnExit()
    {
        if (adjustcolor)
        {
            containerImage.color = normalColor;
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (data.dragging)
        {
            bool ItemIsCompatible = IsItemCompatible(data);
            if (ItemIsCompatible)
            {
                OnEnter();
            }
        }
    }
    private bool IsItemCompatible(PointerEventData data)
    {
        GameObject thisItem = data.pointerDrag.gameObject;

        // Only an exact, case-sensitive match of one tag passes; compatibleTags "Card" accepts an
        // item tagged "Card" but not "card".
        if (thisItem.tag == compatibleTags)
            return true;

        return false;
    }
    public void OnPointerExit(PointerEventData data)
    {
        // Runs for any exit, dragging or not, so the normal color is always restored.
        OnExit();
    }
}
