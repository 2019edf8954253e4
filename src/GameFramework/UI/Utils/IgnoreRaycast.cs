/*
 * Returning false for every point lets UI raycasts pass through this object's graphics.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework.UI.Utils
{
    public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter 
    {
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return false;
        }
    }
}
