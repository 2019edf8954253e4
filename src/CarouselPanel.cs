/*
 * Places and sizes a carousel panel through its cached RectTransform, and tweens it between an
 * active and an inactive scale. It raises PanelStateChange with the new state so that listeners
 * such as its button can follow it.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellarel.StorySign.Core;
using GameFramework.PlayerInput;
using GameFramework.UI;
using GameFramework.Core;
using static GameFramework.Core.Manifest.UI.CarouselManifest;



public class CarouselPanel : MonoBehaviour
{
    public delegate void OnPanelStateChange(bool state);
    public event OnPanelStateChange PanelStateChange;

    [HideInInspector]
    public RectTransform thisRectTransform;

    private float activeScale = 0.9f;
    private float notActiveScale = 0.7f;
    private float scaletime = 0.3f;
    private LeanTweenType easing = LeanTweenType.easeOutBack;

    public virtual void Awake()
    {
        // Cached once here; every positioning and sizing method uses it, so none of them works
        // before Awake has run.
        thisRectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void SetPosition(Vector2 pos)
    {
        thisRectTransform.anchoredPosition = pos;
    }

    
    public void SetNewParent(RectTransform newParent)
    {
        thisRectTransform.SetParent(newParent);
        thisRectTransform.anchoredPosition3D = Vector3.zero;
    }

    public void SetPanelSize(Vector2 size)
    {
        thisRectTransform.sizeDelta = size;
    }



    public virtual void PanelActive()
    {
        // After notifying listeners, the panel is made the last sibling so it draws above its
        // overlapping neighbours, then tweens to 0.9 scale with an overshooting ease.
        PanelStateChange?.Invoke(true);

        //scale up
        thisRectTransform.SetAsLastSibling();
        ScaleTo(activeScale);
    }

    public virtual void PanelNotActive()
    {

        PanelStateChange?.Invoke(false);
        ScaleTo(notActiveScale);
        //scale down
    }

    void ScaleTo(float scaleMultiplier)
    {
        LeanTween.scale(gameObject, Vector3.one * scaleMultiplier, scaletime).setEase(easing);
    }
}
