/*
 * Marks the root of an environment scene: on Awake it registers its type, GameObject and itself
 * with AppController, which positions it. It also offers prop lookup by id and tweened movement
 * through LeanTween.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework.Core.Manifest;

namespace GameFramework.Core.Controllers {
    public class EnvironmentController : MonoBehaviour {
        public Environments.Name environmentType;
        public Transform transform_parent;
        public List<EnvironmentProps> propList = new List<EnvironmentProps> ();

        [System.Serializable]
        public class EnvironmentProps {
            public GameObject propGo;
            public Transform propTransform;
            public int propID;
        }


        void Awake () {
            RegisterEnvironmentWithController ();
        }

        void RegisterEnvironmentWithController () {
            AppController.Instance.RegisterEnvironment (environmentType, gameObject, this);
        }

        /// <summary>
        /// Returns the first prop with that id, or null when none matches.
        /// </summary>
        public EnvironmentProps ReturnEnvironmentPropById (int id) {
            foreach (var prop in propList) {
                if (prop.propID == id) {
                    return prop;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the whole environment object to moveTo over time seconds with the given easing.
        /// </summary>
        public void MoveEnvironment (Vector3 moveTo, float time, LeanTweenType easing) {
            LeanTween.move (gameObject, moveTo, time).setEase (easing);
        }


    }
}
