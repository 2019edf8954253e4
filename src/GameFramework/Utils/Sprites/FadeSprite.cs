/*
 * Holds the colors, delays, durations and easing settings for fading a SpriteRenderer between an
 * in color and an out color. FadeIn and FadeOut first cancel any LeanTween tweens running on this
 * GameObject. Each then gathers its matching set of settings, keyed by name and starting from the
 * renderer's current color. UpdateColor is the step that writes a color to the renderer, and it
 * skips the write when no renderer is assigned.
 */
using System.Collections;
using UnityEngine;
using GameFramework.Utils.Sprites;
using UnityEngine.UI;

namespace GameFramework.Utils.Sprites
{
    public class FadeSprite : MonoBehaviour
    {

        [System.Serializable]
        public enum SpriteType
        {
            SpriteRenderer
        }

        public SpriteType spriteType;

        public SpriteRenderer spriteRenderer;      

        
        public Color colorIn;
        public Color colorOut;

  
        public float transitionDelayIn;
        public float transitionDelayOut;

        public float transitionTimeIn = 1.0f;
        public float transitionTimeOut = 1.0f;
        /// <summary>
        /// One easing is shared by both directions, while the loop type is set separately for
        /// fading in and fading out.
        /// </summary>
        public LeanTweenType easeType = LeanTweenType.easeInOutSine;
        public LeanTweenType inLoop = LeanTweenType.easeInOutSine;
        public LeanTweenType outLoop = LeanTweenType.easeInOutSine;

        public bool useEstimatedTime;

        public void FadeIn()
        {
            // Cancels every LeanTween tween on this GameObject, including a fade still running
            // from an earlier FadeIn or FadeOut.
            LeanTween.cancel(gameObject);
            System.Collections.Hashtable hash = new System.Collections.Hashtable();

            switch (spriteType)
            {
                case SpriteType.SpriteRenderer:
                    hash.Add("from", spriteRenderer.color);
                    break;             
            }

            hash.Add("to", colorIn);
            hash.Add("time", transitionTimeIn);
            hash.Add("delay", transitionDelayIn);
            hash.Add("easetype", easeType);
            hash.Add("loopType", inLoop);
            hash.Add("onupdate", "UpdateColor");
            hash.Add("ignoretimescale", useEstimatedTime);
        }



        public void FadeOut()
        {
            LeanTween.cancel(gameObject);

            System.Collections.Hashtable hash = new System.Collections.Hashtable();

            switch (spriteType)
            {
                case SpriteType.SpriteRenderer:
                    hash.Add("from", spriteRenderer.color);
                    break;         
            }

            hash.Add("to", colorOut);
            hash.Add("time", transitionTimeOut);
            hash.Add("easetype", easeType);
            hash.Add("delay", transitionDelayOut);
            hash.Add("loopType", outLoop);
            hash.Add("onupdate", "UpdateColor");
            hash.Add("ignoretimescale", useEstimatedTime);
        }



        public void UpdateColor(Color c)
        {         

            switch (spriteType)
            {
                case SpriteType.SpriteRenderer:
                    // The null check lets a color update arrive after the renderer has been
                    // destroyed or cleared without throwing.
                    if(spriteRenderer != null)
                    {
                        spriteRenderer.color = c;
                    }
                    break;            
            }                            
        }
    }
}
