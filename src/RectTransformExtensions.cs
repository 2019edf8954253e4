/*
 * Resizes a RectTransform by moving its offsetMin and offsetMax, splitting each size change
 * between opposite edges by the pivot fraction; SetWidth and SetHeight pass the other axis's
 * current size to SetSize.
 */
using UnityEngine;

/// <summary>
/// Sizing helpers for RectTransform. Sizes change about the pivot, whatever the anchors.
/// </summary>
public static class RectTransformExtensions
{
    public static void SetSize(RectTransform trans, Vector2 newSize)
    {
        Vector2 change = newSize - trans.rect.size;
        Vector2 pivot = trans.pivot;
        // With pivot x 0.25 and a width growing by 40, the left edge moves out 10 and the right
        // edge 30.
        trans.offsetMin = trans.offsetMin - new Vector2(change.x * pivot.x, change.y * pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(change.x * (1f - pivot.x), change.y * (1f - pivot.y));
    }

    public static float GetWidth(RectTransform trans)
    {
        return trans.rect.width;
    }

    public static void SetWidth(this RectTransform trans, float newWidth)
    {
        SetSize(trans, new Vector2(newWidth, trans.rect.size.y));
    }

    public static void SetHeight(this RectTransform trans, float newHeight)
    {
        SetSize(trans, new Vector2(trans.rect.size.x, newHeight));
    }
}
