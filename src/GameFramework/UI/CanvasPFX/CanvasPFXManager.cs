using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework.UI.CanvasPFX
{
    // This Singleton is used as a manger for UI Canvas based PFX
    //
    // IMPORTANT NOTES FOR WORKFLOW
    // 
    // 1. In your "main" canvas, create an empty for "pfx_canvas"  ---------- You can see an example for it in the home scene
    //
    // 2. In a canvas containing ui you would like to interact with pfx, add an object for "pfx_" - which is at the same level as your UI you want to interact with - "pfx_" can be named whatever you like so long as it is prefixed with "pfx_" - and add a graphic raycast - Please see example in home scene
    // 
    // Please use the "pfx_canvas" prefab 


    public class CanvasPFXManager : MonoBehaviour
    {

        [System.Serializable]
        public enum DisplayOrder
        {
            Front,
            Back
        }

        // Singleton
        private static CanvasPFXManager instance;

        public static CanvasPFXManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject();
                    instance = go.AddComponent<CanvasPFXManager>();
                    // Survives scene loads, so registrations from an earlier scene stay until new
                    // ones replace them.
                    DontDestroyOnLoad(go);
                    go.name = "PFXCanvasManager";
                    return instance;
                }
                else
                    return instance;
            }
        }
        // The Main Canvasses, which contain all UI Elements to be PFX'd - these are set through registration
        private Canvas frontCanvas;
        private Canvas backCanvas;
        // the camera associated with the respective canvas, in order to work properly - these are set through registration
        private Camera frontCamera;
        private Camera backCamera;

        void Start()
        {
        }
        public void AddPFXToCanvasAndTrackUIElement(RectTransform target, string pfxName, DisplayOrder order, float delay)
        {
            // Loads from Resources/pfx/canvas/<pfxName>; an empty name gives null and the next
            // line then throws.
            GameObject pfxObject = CreatePFXObject(pfxName);
            ParentToCanvas(order, pfxObject.transform);
            // Tracking starts now, but the effect only plays after delay seconds.
            StartCoroutine(SetTarget(pfxObject, target, order, delay));
        }
        /// <summary>
        /// Places the effect once at the target's position without following it; delay is ignored
        /// and nothing here starts playback.
        /// </summary>
        public void AddPFXToCanvasAtUIElementPosition(RectTransform target, string pfxName, DisplayOrder order, float delay)
        {
            GameObject pfxObject = CreatePFXObject(pfxName);
            ParentToCanvas(order, pfxObject.transform);
            pfxObject.transform.position = target.transform.position;
        }
        public ParticleSystem AddPFXToCanvasAtUIElementPositionReturnPFX(RectTransform target, string pfxName, DisplayOrder order, float delay)
        {
            GameObject pfxObject = CreatePFXObject(pfxName);
            ParentToCanvas(order, pfxObject.transform);
            pfxObject.transform.position = target.transform.position;
            return pfxObject.GetComponent<ParticleSystem>();

        }
        public void PlayLocalPFX(ParticleSystem pfx)
        {
            pfx.Play();
        }
        public IEnumerator SetTarget(GameObject pfxObject, RectTransform target, DisplayOrder order, float delay)
        {
            // Set the target for the pfx object, and tell PFX object if not front (default) to display on back
            CanvasPFXTrackUIElement trackScript = pfxObject.AddComponent<CanvasPFXTrackUIElement>();
            trackScript.SetPFXCamera(ReturnCamera(order));
            // Layer, camera and canvas rect all come from the same order, so front and back
            // effects render on separate layers and cameras.
            trackScript.SetLayer(ReturnLayer(order));
            trackScript.SetCanvasRect(GetRequiredCanvasRect(order));
            trackScript.SetTarget(target);
            yield return new WaitForSeconds(delay);
            // A nested coroutine, so the play waits for end of frame on top of the delay.
            StartCoroutine(trackScript.Play());
        }
        private LayerMask ReturnLayer(DisplayOrder o)
        {
            // NameToLayer returns a layer index rather than a mask; the result is assigned
            // directly to GameObject.layer. It gives -1 when a layer name is missing from the
            // project settings.
            LayerMask l = LayerMask.NameToLayer("Default");

            switch (o)
            {
                case DisplayOrder.Back:
                    l = LayerMask.NameToLayer("pfx_back");

                    break;
                case DisplayOrder.Front:
                    l = LayerMask.NameToLayer("pfx_front");
                    break;
            }

            return l;
        }
        private RectTransform GetRequiredCanvasRect(DisplayOrder order)
        {
            RectTransform r = null;
            switch (order)
            {
                case DisplayOrder.Back:
                    // Throws if no canvas has been registered for this order.
                    r = backCanvas.GetComponent<RectTransform>();
                    break;
                case DisplayOrder.Front:
                    r = frontCanvas.GetComponent<RectTransform>();
                    break;
            }

            return r;
        }
        private Camera ReturnCamera(DisplayOrder order)
        {
            Camera cam = null;
            switch (order)
            {
                case DisplayOrder.Back:
                    cam = backCamera;
                    break;
                case DisplayOrder.Front:
                    cam = frontCamera;
                    break;
            }

            return cam;
        }
        public ParticleSystem AddPFXToCanvasAndTrackUIElementAndReturnPFX(RectTransform target, string pfxName, DisplayOrder order, float delay)
        {
            GameObject pfxObject = CreatePFXObject(pfxName);
            ParentToCanvas(order, pfxObject.transform);
            StartCoroutine(SetTarget(pfxObject, target, order, delay));
            return pfxObject.GetComponent<ParticleSystem>();
        }
        public void AddPFXToCanvasAndTrackUIElement(RectTransform target, ParticleSystem pfx, DisplayOrder order, float delay)
        {
            // Overload for an existing particle system: it is re-parented to the canvas rather
            // than loaded from Resources.
            ParentToCanvas(order, pfx.transform);
            StartCoroutine(SetTarget(pfx.gameObject, target, order, delay));
        }

        /// <summary>
        /// !!!!!!!!!!!!!!!!!!
        /// !!!!!!!!!!!!!!!!!!
        /// Service Functions - You don't need to run these
        /// !!!!!!!!!!!!!!!!!!
        /// !!!!!!!!!!!!!!!!!!
        /// </summary>

        private GameObject CreatePFXObject(string name)
        {
            if (name.Length > 0)
            {
                return Instantiate(Resources.Load("pfx/canvas/" + name)) as GameObject;
            }

            return null;
        }
        /// <summary>
        /// Parents the new PFX object to the respective canvas
        /// </summary>

        private void ParentToCanvas(DisplayOrder o, Transform newPFX)
        {

            switch (o)
            {
                case DisplayOrder.Back:
                    newPFX.SetParent(backCanvas.transform);
                    break;
                case DisplayOrder.Front:
                    newPFX.SetParent(frontCanvas.transform);
                    break;
            }
            // Reset after parenting, since SetParent keeps the world scale, which would otherwise
            // shrink or grow the effect under a scaled canvas.
            newPFX.localScale = Vector3.one;

        }
        /// <summary>
        /// The Canvas front the be used as "Main Canvas" to place PFX's on
        /// </summary>
        public void RegisterNewCanvas(Canvas newCanvas, DisplayOrder order)
        {
            switch (order)
            {
                case DisplayOrder.Back:
                    backCanvas = newCanvas;
                    break;
                case DisplayOrder.Front:
                    frontCanvas = newCanvas;
                    break;
            }
            // Cameras and canvases may register in either order; each registration re-applies the
            // pairing once both halves are present.
            UpdateCameraAndCanvasSettings();
        }

        private void UpdateCameraAndCanvasSettings()
        {
            if (backCamera != null && backCanvas != null)
            {
                // Setting worldCamera ties a camera-space canvas to the camera that renders it.
                backCanvas.worldCamera = backCamera;
            }
            if (frontCamera != null && frontCanvas != null)
            {
                frontCanvas.worldCamera = frontCamera;
            }
        }
        /// <summary>
        /// The Camera Should be the Camera containing the Canvas-
        /// and be the "main camera" of the scene
        /// </summary>
        public void RegisterNewPFXCamera(Camera cam, DisplayOrder order)
        {
            switch (order)
            {
                case DisplayOrder.Back:
                    backCamera = cam;
                    break;
                case DisplayOrder.Front:
                    frontCamera = cam;
                    break;
            }
            UpdateCameraAndCanvasSettings();
        }
    }
}
