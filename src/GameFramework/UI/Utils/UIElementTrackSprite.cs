/*
 * Keeps a UI element on a SpriteRenderer in the scene, taking the sprite from the inspector, from
 * a tag search in Awake, or from SetRefSprite. Awake caches both transforms before OnEnable first
 * calls SetPos, so the sprite must be known by then or the component removes itself. Each frame,
 * Update copies the sprite's position and, if asked, resizes the element to the sprite's texture
 * rect. The position and size switches work independently of each other.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameFramework.UI.Utils
{
    /// <summary>
    /// Keeps this RectTransform on a scene sprite. It copies the sprite's world position into
    /// its own and, with scale tracking on, sizes the element to the sprite's texture rect.
    /// </summary>
    public class UIElementTrackSprite : MonoBehaviour
    {
        public TrackPosition trackPos;
        public ShouldTrackScale trackScale;
        public Vector2 offsets;
        public SpriteRenderer refSprite;
        /// <summary>
        /// Cached alongside refSprite so SetPos need not look it up each frame; every place that
        /// gives refSprite a non-null value also sets this.
        /// </summary>
        private Transform refSpriteTransform;

        public bool findSpriteOnStart;
        /// <summary>
        /// Only read when refSprite is empty in the inspector and findSpriteOnStart is set.
        /// </summary>
        public string tagOfTrackItem = string.Empty;

        private RectTransform thisTransform;

        public enum TrackPosition { No, Yes }
        public enum ShouldTrackScale { No, Yes }

        public RectTransform canvasRect;
        public Canvas canvas;

        void Awake()
        {
            thisTransform = this.GetComponent<RectTransform>();

            if (refSprite == null)
            {
                if (findSpriteOnStart == true)
                {
                    GameObject obj = GameObject.FindWithTag(tagOfTrackItem);
                    if (obj != null)
                    {
                        refSprite = obj.GetComponent<SpriteRenderer>();
                        refSpriteTransform = refSprite.transform;
                    }
                    else
                    {
                        Debug.LogError("Couldn't find intended sprite to track:" + tagOfTrackItem);
                    }
                }
            }
            else
            {
                refSpriteTransform = refSprite.transform;
            }
        }



        public void SetOffsets(Vector2 newOffsets)
        {
            offsets = newOffsets;
        }



        void OnEnable()
        {
            // Runs after Awake, so the cached transforms are ready; with no sprite, SetPos removes
            // this component.
            SetPos();

        }

        /// <summary>
        /// pos and scale set the switches that Update reads each frame, while setToPosNow and
        /// setToScaleNow apply them once right away.
        /// </summary>
        public void SetRefSprite(SpriteRenderer s, bool pos, bool scale, bool setToPosNow, bool setToScaleNow)
        {
            refSprite = s;
            if (refSprite != null)
            {
                refSpriteTransform = refSprite.transform;
            }
            if (pos == true)
            {
                trackPos = TrackPosition.Yes;
            }
            else
            {
                trackPos = TrackPosition.No;
            }
            if (scale == true)
            {
                trackScale = ShouldTrackScale.Yes;
            }
            else
            {
                trackScale = ShouldTrackScale.No;
            }
            if (setToPosNow == true) SetPos();
            if (setToScaleNow == true) SetScale();
        }

        public void SetPos()
        {

            if (refSprite != null)
            {
                // The sprite's world position is written as this element's world position, so the
                // parent's space does not matter.
                thisTransform.position = refSpriteTransform.position;
            }
            else
            {
                // Removes only this component, not its GameObject, so an element with nothing to
                // follow stops being updated.
                Destroy(this);
            }
        }
        
        private void SetScale()
        {
            Rect rectSize = refSprite.sprite.textureRect;
            // Uses the texture rect in pixels, so a 64 by 32 sprite gives a sizeDelta of (64, 32).
            thisTransform.sizeDelta = new Vector2(rectSize.width, rectSize.height);
        }

        void Update()
        {
            if (refSprite != null)
            {
                if (trackPos == TrackPosition.Yes)
                {
                    SetPos();
                }
                if (trackScale == ShouldTrackScale.Yes)
                {
                    SetScale();
                }
            }
        }
    }
}
