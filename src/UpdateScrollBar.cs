/*
 * Copies the scroll rect's vertical normalized position into the scrollbar value whenever
 * UpdateScrollPos is called.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class UpdateScrollBar : MonoBehaviour
{

    public ScrollRect scrollRect;
    public Scrollbar scrollBar;
   
    public void UpdateScrollPos()
    {
        scrollBar.value = scrollRect.normalizedPosition.y;
    }

}
