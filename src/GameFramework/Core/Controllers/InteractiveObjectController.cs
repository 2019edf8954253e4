/*
 * Routes Lean Touch finger input to registered InteractiveObject components through a singleton
 * that persists across scenes. Each InteractiveObject registers itself under its GameObject
 * instance ID. On AppController.LoadingComplete the controller drops entries marked for removal,
 * then rebuilds three per-action lists from each object's inputSubscriptions. FingerDown, FingerUp
 * and FingerTap each raycast at the point under the finger, look the hit object up in the matching
 * list, call its handler and then raise the matching static event with the instance ID. An object
 * only receives input after a loading-complete pass has placed it in those lists.
 */
using GameFramework.Core;
using GameFramework.Core.Controllers;
using Lean.Touch;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework.Core.Controllers
{
    /// <summary>
    /// The Interactive object controller manages all input objects, inheriting from interactive object, that are registered to recieve any input. 
    /// Objects are cleaned up on level change
    /// </summary>
    public class InteractiveObjectController : InputController
    {
        /// <summary>
        /// Pairs a component with the instance ID it was registered under; clear marks the entry
        /// for removal on the next loading-complete pass.
        /// </summary>
        [System.Serializable]
        public class RegisteredInteractiveObjects
        {
            public InteractiveObject registeredObject;

            public int instanceID;

            public bool clear;
        }

        [System.Serializable]
        public class Interaction
        {
            public LeanFinger finger;
            public InteractiveObject interactiveObject;
        }

        /// <summary>
        /// Master list of every registration. It survives scene loads along with the controller and
        /// is the source the per-action lists are rebuilt from.
        /// </summary>
        public List<RegisteredInteractiveObjects> registeredObjects = new List<RegisteredInteractiveObjects>();

        /// <summary>
        /// Per-action views of registeredObjects, filled only by FilterRegisteredObjectList. An
        /// entry is added once per matching subscription, so duplicates can occur, but lookup stops
        /// at the first match.
        /// </summary>
        List<RegisteredInteractiveObjects> registeredObjects_up = new List<RegisteredInteractiveObjects>();
        List<RegisteredInteractiveObjects> registeredObjects_down = new List<RegisteredInteractiveObjects>();
        List<RegisteredInteractiveObjects> registeredObjects_tap = new List<RegisteredInteractiveObjects>();

        /// <summary>
        /// These static events carry the GameObject instance ID and fire only after the object's
        /// own handler has run.
        /// </summary>
        public delegate void OnInteractiveObjectSelected(int instanceID);
        public static event OnInteractiveObjectSelected InteractiveObjectSelected;

        public delegate void OnInteractiveObjectReleased(int instanceID);
        public static event OnInteractiveObjectReleased InteractiveObjectReleased;

        public delegate void OnInteractiveObjectTapped(int instanceID);
        public static event OnInteractiveObjectTapped InteractiveObjectTapped;

        static InteractiveObjectController instance;

        public static InteractiveObjectController Instance
        {
            get
            {
                // AddComponent runs Awake immediately on this new, active GameObject, so Awake has
                // already assigned instance by the time it is returned below.
                if (instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.name = "Interactive Object Controller";
                    obj.AddComponent<InteractiveObjectController>();

                    return instance;
                }

                return instance;
            }
        }

        void Awake()
        {
            instance = this;

            // Keeps the controller and its registrations alive across scene loads, which is why
            // stale entries are swept on LoadingComplete instead of disappearing with the scene.
            DontDestroyOnLoad(gameObject);
        }

        public override void Dragging(LeanFinger lf)
        {

        }

        public override void FingerUp(LeanFinger lf)
        {
            Debug.Log("Finger Up");

            GameObject objectTouched = RaycastForInteractiveObject(lf);

            if (objectTouched != null)
            {
                // The lookup key is the instance ID of the GameObject that carries the hit
                // collider, so an InteractiveObject must sit on that same GameObject to be found.
                InteractiveObject obj = ReturnObjectFromList(objectTouched.GetInstanceID(), registeredObjects_up);

                if (obj != null)
                {
                    obj.OnUp(lf);

                    if (InteractiveObjectReleased != null)
                    {
                        InteractiveObjectReleased(objectTouched.GetInstanceID());
                    }
                }
                else
                {
                    // Reached when the object never registered, when it has no OnUp subscription,
                    // or when it registered after the last filter pass.
                    Debug.LogWarning("Found Interactive Object, but it can't be found in the registered object list: " + objectTouched.name + ". Has the object subscribed to any input events?");
                }
            }
        }

        public override void FingerDown(LeanFinger lf)
        {
            GameObject objectTouched = RaycastForInteractiveObject(lf);

            if (objectTouched != null)
            {
                InteractiveObject obj = ReturnObjectFromList(objectTouched.GetInstanceID(), registeredObjects_down);

                if (obj != null)
                {
                    obj.OnDown(lf);

                    if (InteractiveObjectSelected != null)
                    {
                        InteractiveObjectSelected(objectTouched.GetInstanceID());
                    }
                }
                else
                {
                    Debug.LogWarning("Found Interactive Object, but it can't be found in the registered object list: " + objectTouched.name + ". Has the object subscribed to any input events?");
                }
            }
        }

        public override void FingerTap(LeanFinger lf)
        {
            GameObject objectTouched = RaycastForInteractiveObject(lf);

            if (objectTouched != null)
            {
                InteractiveObject obj = ReturnObjectFromList(objectTouched.GetInstanceID(), registeredObjects_tap);

                if (obj != null)
                {
                    obj.OnTapped(lf);

                    if (InteractiveObjectTapped != null)
                    {
                        InteractiveObjectTapped(objectTouched.GetInstanceID());
                    }
                }
                else
                {
                    Debug.LogWarning("Found Interactive Object, but it can't be found in the registered object list: " + objectTouched.name + ". Has the object subscribed to any input events?");
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the component of the first entry whose ID matches, or null when
        /// none does.
        /// </summary>
        InteractiveObject ReturnObjectFromList(int id, List<RegisteredInteractiveObjects> filteredList)
        {
            InteractiveObject obj = null;

            for (int i = 0; i < filteredList.Count; i++)
            {
                if (filteredList[i].instanceID == id)
                {
                    obj = filteredList[i].registeredObject;

                    break;
                }
            }

            Debug.Log("Return object from list:" + obj);

            return obj;
        }

        GameObject RaycastForInteractiveObject(LeanFinger lf)
        {
            GameObject ob = null;

            // raycast first for any interactive objects that this finger has touched on screen
#pragma warning disable CS0618 // Type or member is obsolete
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(lf.ScreenPosition), Vector2.zero);
#pragma warning restore CS0618 // Type or member is obsolete

            if (hit.collider != null && hit.collider.CompareTag("InteractiveObject"))
            {
                ob = hit.collider.gameObject;
            }

            return ob;
        }

        public void FingerDraggedOffObject(InteractiveObject objectReleased)
        {

        }

		/// <summary>
		/// A duplicate ID is ignored with a log message, so registering twice keeps the first
		/// component.
		/// </summary>
		public void RegisterObject(InteractiveObject objectScript, int id)
		{
            if (!DoesObjectExist(id))
            {
                RegisteredInteractiveObjects r = new RegisteredInteractiveObjects();
                r.instanceID = id;
                r.registeredObject = objectScript;

                registeredObjects.Add(r);
			}
			else
			{
				Debug.Log ("Interactive Object : " + objectScript.gameObject.name + " is already registered");
			}
		}

		/// <summary>
		/// Clears and refills the three per-action lists. In LoadingComplete it runs after cleanup,
		/// so flagged entries are already gone from the master list.
		/// </summary>
		public void FilterRegisteredObjectList()
		{
			registeredObjects_down.Clear ();
			registeredObjects_up.Clear ();
			registeredObjects_tap.Clear ();

			for(int i = 0; i < registeredObjects.Count; i++)
			{
				foreach(InteractiveObject.InputSubscriptions sub in registeredObjects[i].registeredObject.inputSubscriptions)
				{
					switch(sub.inputAction)
					{
					case InteractiveObject.InputActions.OnUp:
						registeredObjects_up.Add (registeredObjects [i]);
						break;
					case InteractiveObject.InputActions.OnDown:
						registeredObjects_down.Add (registeredObjects [i]);
						break;
					case InteractiveObject.InputActions.OnTap:
						registeredObjects_tap.Add (registeredObjects [i]);
						break;
					}
				}
			}
		}

		void CleanupRegisteredObjectList()
		{
            Debug.Log("Clean up");

			if(registeredObjects.Count > 0)
			{
                // Walks backwards so that removing an element doesn't shift indices that are still
                // to be visited and skip entries.
                for(int i = registeredObjects.Count-1; i >= 0; i--)
                {
                    if(registeredObjects[i].clear)
                    {
                        registeredObjects.Remove(registeredObjects[i]);
                    }
                }
			}
		}

        /// <summary>
        /// Only flags the entry; the object stays in the master and per-action lists until the next
        /// LoadingComplete sweep.
        /// </summary>
        public void RemoveRegisteredObject(int instanceID)
        {
            for(int i = 0; i < registeredObjects.Count; i++)
            {
                if(registeredObjects[i].instanceID == instanceID)
                {
                    registeredObjects[i].clear = true;

                    break;
                }
            }
        }

        bool DoesObjectExist(int id)
        {
            bool exists = false;

            for(int j = 0; j < registeredObjects.Count; j++)
            {
                if(registeredObjects[j].instanceID == id)
                {
                    exists = true;

                    break;
                }
            }

            return exists;
        }

        void LoadingComplete()
        {
            // Order matters here: flagged entries are swept before the per-action lists are
            // rebuilt from what remains.
            CleanupRegisteredObjectList();

            FilterRegisteredObjectList();
        }

		public override void OnEnable()
		{
            base.OnEnable();

            AppController.LoadingComplete += LoadingComplete;
		}

		public override void OnDisable()
		{
            base.OnDisable();

            AppController.LoadingComplete -= LoadingComplete;
        }
	}
}
