/*
 * Scales a sprite's object so that it fills the view of an orthographic camera in width, height or
 * both. This happens once in Awake and again each time reset is ticked.
 */
using GameFramework.Core.Controllers;
using UnityEngine;

namespace GameFramework.UI.Utils
{
    public class ResizeToScreenSize : MonoBehaviour
    {
        private Transform thisTransform;
        public bool reset;
        public bool useCustomOrthographicSize;
        public float customOrthographicSize;
        public bool extendWidth;
        public bool scaleWidth = true;
        public bool scaleHeight = true;
        public float extendMultiplier = 1.5f;

        private void Awake()
        {
            thisTransform = transform;
            ResizeSpriteToScreen();
        } 

        public void ResizeSpriteToScreen()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();

            // An object without a SpriteRenderer is left unchanged.
            if (sr == null)
            {
                return;
            }

            Vector3 originalScale = transform.localScale;
            transform.localScale = Vector3.one;

            // The sprite's own size in units, used below as the divisor for the scale.
            float width = sr.sprite.bounds.size.x;
            float height = sr.sprite.bounds.size.y;

            // The height is twice the canvas camera's or the custom orthographic size. For example,
            // orthographic size 5 gives 10 units.
            var worldScreenHeight = !useCustomOrthographicSize ? MenusController.Instance.ReturnCanvasCamera().orthographicSize * 2.0f : customOrthographicSize * 2.0f;
            // The width follows the screen's aspect. With a height of 10 on a 1920×1080 screen it
            // is 10 / 1080 × 1920 ≈ 17.78, or ≈ 26.67 with extendWidth and a multiplier of 1.5.
            var worldScreenWidth = (worldScreenHeight / Screen.height * (!extendWidth ? Screen.width : Screen.width * extendMultiplier));
       
            // An axis that is not scaled keeps its earlier value, and z stays at 1 from the reset
            // above.
            thisTransform.localScale = new Vector3(!scaleWidth ? originalScale.x : worldScreenWidth / width, !scaleHeight ? originalScale.y : worldScreenHeight / height, thisTransform.localScale.z);
        }

        private void Update()
        {
            if (reset)
            {
                // reset works as a one-shot trigger that clears itself before resizing.
                reset = false;
                ResizeSpriteToScreen();
            }
        }
    }
}
