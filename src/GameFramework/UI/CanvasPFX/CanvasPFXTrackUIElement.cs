using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework.UI.CanvasPFX
{

    // This Scripts is responsible for the movement of "pfx_objects" which reflects the position of UI elements on the screen
    // It is attached to a pfx group object spawned for an ui canvas by CanvasPFXManager.Instance.AddPFXToCanvasAndTrackUIElement
    // It moves this object to the position of the target Object

    public class CanvasPFXTrackUIElement : MonoBehaviour
    {

        public RectTransform target;
        public RectTransform thisTransform;
        public Camera pfxCamera;
        public RectTransform canvasRect;
        private ParticleSystem pfx;
        private void Awake()
        {
            // Assumes the effect prefab carries a RectTransform and a ParticleSystem on its root.
            thisTransform = this.gameObject.GetComponent<RectTransform>();
            pfx = this.gameObject.GetComponent<ParticleSystem>();
        }
        public void SetTarget(RectTransform t)
        {
            target = t;
        }

        /// <summary>
        /// Sets the layer of this object - either "Default", "pfx_back" or "pfx_front" - these layers are used to show up infront and behind "general" canvasses - for 3d sense
        /// </summary>

        public void SetLayer(LayerMask newLayer)
        {
            this.gameObject.layer = newLayer;

        }
        public void SetPFXCamera(Camera newCam)
        {
            pfxCamera = newCam;
        }
        public void SetCanvasRect(RectTransform newRect)
        {
            canvasRect = newRect;
        }
        private void SetPos()
        {
            thisTransform.position = target.position;
        }
        public IEnumerator Play()
        {
            // Waiting until end of frame lets Update move the effect onto the target before it
            // starts emitting.
            yield return new WaitForEndOfFrame();
            pfx.Play();
        }
        private void Update()
        {
            if (target != null)
            {
                SetPos();
            }
            else
            {
                // Destroying the whole object also removes the particle system, so effects never
                // outlive their target.
                Destroy(this.gameObject);
            }
        }
    }
}
