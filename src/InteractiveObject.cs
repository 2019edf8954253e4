/*
 * Lets a GameObject receive touch input through InteractiveObjectController. In Awake it checks
 * for the InteractiveObject tag, then registers itself under its GameObject instance ID, creating
 * the controller if none exists; OnDestroy flags that registration for removal. The controller
 * calls OnDown, OnUp and OnTapped for the actions listed in inputSubscriptions. Between down and
 * up, the base class remembers one interacting finger.
 */
using Lean.Touch;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A script for allowing an object to be interactive. 
/// Objects that require interactivity need to have a tag of 'InteractiveObject' AND a box collider 2d
/// </summary>

[RequireComponent(typeof(BoxCollider2D))]
public class InteractiveObject : MonoBehaviour
{

    [System.Serializable]
    public enum Interactable
    {
        Yes, No

    }

	[System.Serializable]
	public class InputSubscriptions
	{
		public InputActions inputAction;
	}

	public enum InputActions
	{
		OnUp, OnDown, OnTap
	}

    int instanceID;

    bool automaticallyChangeTag;
			

	/// <summary>
	/// Each entry makes the controller route one action to this object; the controller reads these
	/// when it rebuilds its lists after loading.
	/// </summary>
	public List<InputSubscriptions> inputSubscriptions = new List<InputSubscriptions>();

	List<LeanFinger> interactiveFinger = new List<LeanFinger>();



    public virtual void Awake()
    {
        if (!gameObject.CompareTag("InteractiveObject"))
        {
            Debug.LogError("Interactive Object does not have a tag of 'InteractiveObject':" + (automaticallyChangeTag ? "Setting automatically automatically" : "Tag not being set automatically"));

            if (automaticallyChangeTag)
            {
                gameObject.tag = "InteractiveObject";
            }
        }


        instanceID = gameObject.GetInstanceID();

        GameFramework.Core.Controllers.InteractiveObjectController.Instance.RegisterObject(this, instanceID);
    }

    public virtual void OnTapped(LeanFinger lf)
    {

    }

    /// <summary>
    /// Only the first finger down is kept, so a second finger pressed while one is held doesn't
    /// replace it.
    /// </summary>
    public virtual void OnDown(LeanFinger lf)
	{
        if(interactiveFinger.Count == 0)
        {
            interactiveFinger.Add(lf);
        }
	}

    public virtual void ClearFingerCounts()
    {
        interactiveFinger.Clear();  
    }

	public virtual void OnUp(LeanFinger lf)
	{
        if(interactiveFinger.Count > 0)
        {
            // Drops the stored finger whichever finger was lifted; when none is stored, this only
            // logs.
            interactiveFinger.RemoveAt(0);
        }

        Debug.Log("On Up");
	}

	

	public LeanFinger InteractingFinger()
	{
        if (interactiveFinger.Count > 0)
        {
            return interactiveFinger[0];
        }

        return null;
	}

    public virtual void OnEnable()
    {

    }

    public virtual void OnDisable()
    {


    }

    public void OnDestroy()
    {
        // Removal is deferred: the controller only marks the entry and sweeps it out on its next
        // loading-complete pass.
        GameFramework.Core.Controllers.InteractiveObjectController.Instance.RemoveRegisteredObject(instanceID);
    }

}
