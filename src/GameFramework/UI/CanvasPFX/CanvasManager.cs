/*
 * Keeps one manager, created on first access if none is stored, that finds the canvas tagged
 * "MainCanvas" and parents UI objects under it. The canvas is looked up on Awake, whenever
 * AppController raises LoadingComplete, and again when a load finds none stored.
 */
using UnityEngine;

namespace GameFramework.UI.CanvasPFX
{
    public class CanvasManager : MonoBehaviour
    {
        private static CanvasManager instance;

        public static CanvasManager Instance
        {
            get
            {
                // AddComponent runs Awake at once, so the canvas lookup and event subscription
                // happen before the instance is returned.
                if (instance == null)
                {
                    GameObject go = new GameObject();
                    instance = go.AddComponent<CanvasManager>();
                    go.name = "Canvas Manager";
                    return instance;
                }
                else
                    return instance;
            }
        }

        // The Canvas containing all UI Elements to be PFX'd
        private Canvas mainCanvas;
        public void Awake()
        {
            Core.Controllers.AppController.LoadingComplete += GetCanvas;
            if (mainCanvas == null)
            {
                GetCanvas();
            }
        }
        private void OnDestroy()
        {
            // Unsubscribing stops the static event from calling GetCanvas on a destroyed manager.
            Core.Controllers.AppController.LoadingComplete -= GetCanvas;
        }
        private void GetCanvas()
        {
            GameObject canvasObject = GameObject.FindWithTag("MainCanvas");
            if (canvasObject != null)
            {
                mainCanvas = canvasObject.GetComponent<Canvas>();
            }

            if (mainCanvas == null)
            {
                Debug.LogError("CanvasManager could not find Canvas with tag 'MainCanvas'");
            }
        }

        /// <summary>
        /// Adds a UI  Element from the Resources Folder and Instantiates it in the Main UI Canvas
        /// </summary>
        public GameObject AddNewUIElementFromResources(string p)
        {
            if (mainCanvas == null)
            {
                GetCanvas();
            }

            // The path p is relative to a Resources folder and has no file extension.
            GameObject go = Instantiate(Resources.Load(p)) as GameObject;

            if (mainCanvas != null)
            {
                // Passing false keeps the prefab's local position, scale and anchors rather than
                // its world placement.
                go.transform.SetParent(mainCanvas.transform, false);
            }
            else
            {
                Debug.Log("Trying to set parent, but still no canvas! ");
            }
            return go;
        }

        public void AddNewUIElement(GameObject g)
        {
        }
        public void ParentNewUIElement(Transform t)
        {
            // If there is no canvas, the transform keeps its parent and nothing is logged.
            if (mainCanvas != null)
            {
                t.SetParent(mainCanvas.transform, false);
            }

        }
    }
}
