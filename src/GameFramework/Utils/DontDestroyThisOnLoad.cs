/*
 * Keeps this GameObject alive when a new scene is loaded.
 */
using UnityEngine;

namespace GameFramework.Utils
{
    public class DontDestroyThisOnLoad : MonoBehaviour
    {

        // Use this for initialization
        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
