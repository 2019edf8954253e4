/*
 * Moves this RectTransform to another one's world position plus fixed offsets each time SetPos is
 * called. The setters let other code choose the target, offsets, layer, camera and canvas before
 * that.
 */
using UnityEngine;

namespace GameFramework.UI.Utils
{
    public class UIElementTrackImage : MonoBehaviour
    {
        public RectTransform target;
        public RectTransform thisTransform;
        public Camera pfxCamera;
        public RectTransform canvasRect;
        public Vector2 offsets;

        private void Awake()
        {
            // Replaces any thisTransform set in the inspector with this object's own
            // RectTransform.
            thisTransform = gameObject.GetComponent<RectTransform>();
        }

        public void SetTarget(RectTransform t)
        {
            target = t;
        }

        public void SetLayer(LayerMask newLayer)
        {
            gameObject.layer = newLayer.value;
        }

        public void SetOffsets(Vector2 newOffsets)
        {
            offsets = newOffsets;
        }

        public void SetPFXCamera(Camera newCam)
        {
            pfxCamera = newCam;
        }

        public void SetCanvasRect(RectTransform newRect)
        {
            canvasRect = newRect;
        }

        /// <summary>
        /// Places the object at the target plus the offsets, keeping its own z. pfxCamera and
        /// canvasRect are not used here.
        /// </summary>
        public void SetPos()
        {
            // target must be set before SetPos is called, since it is read without a check. The
            // offsets are in world units.
            float newYPosition = target.position.y + offsets.y;
            thisTransform.position = new Vector3(target.position.x + offsets.x, newYPosition, thisTransform.position.z);
        }
    }
}
