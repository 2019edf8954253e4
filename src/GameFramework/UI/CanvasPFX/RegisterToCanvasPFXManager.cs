using UnityEngine;


namespace GameFramework.UI.CanvasPFX
{
    // This Object is used to set up canvases for 3d sense and dramatic effect - CREATE FROM PREFAB 
    // USE CAMERA COMPONENT for front canvasses (main canvasses that sit IN FRONT of BACK)
    // USE CANVAS COMPONENT for back canvasses (background canvasses that sit BEHIND FRONT) 
    public class RegisterToCanvasPFXManager : MonoBehaviour
    {
        public enum RegisterType
        {
            NewCanvas,
            NewCamera
        }
        public RegisterType registerType = RegisterType.NewCamera;
        public CanvasPFXManager.DisplayOrder registerAs;
        private Camera thisCamera;
        private Canvas thisCanvas;

        private void Awake()
        {
            switch (registerType)
            {
                case RegisterType.NewCamera:
                    thisCamera = this.gameObject.GetComponent<Camera>();
                    break;
                case RegisterType.NewCanvas:
                    thisCanvas = this.gameObject.GetComponent<Canvas>();
                    break;
            }
        }
        /// <summary>
        /// Registration waits until Start so the component looked up in Awake exists, and so the
        /// manager singleton is created outside Awake ordering.
        /// </summary>
        void Start()
        {
            switch (registerType)
            {
                case RegisterType.NewCamera:
                    CanvasPFXManager.Instance.RegisterNewPFXCamera(thisCamera, registerAs);
                    break;
                case RegisterType.NewCanvas:
                    CanvasPFXManager.Instance.RegisterNewCanvas(thisCanvas, registerAs);
                    break;
            }
        }
    }
}
