/*
 * Base behaviour for UI buttons. Awake caches the UIElement, RectTransform and Image on the same
 * object, and subclasses override the empty virtual hooks for pointer and custom events. Show and
 * hide are passed to the UIElement.
 */
using GameFramework.UI;
using GameFramework.UI.GUIDreams;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework.UI.Buttons
{
	public class GameButton : MonoBehaviour
	{

		private Image img_selectableObject;
		
		// variables needed
		private UIElement uiElement;
        private RectTransform thisRectTransform;
		
		public UIElement ThisGUIElement()
		{
			return uiElement;
		} 
		public RectTransform ThisRectTransform()
		{
			return thisRectTransform;
		}
		public void SetButtonSelectableState(bool state)
		{
			// With raycastTarget off, UI raycasts ignore the Image, so the button stops getting
			// pointer events.
			img_selectableObject.raycastTarget = state;
		}
		
		public virtual void OnDown()
		{
			
		}

		public virtual void OnUp()
		{
		
		}

		public virtual void OnDrag()
		{
			
		}

		public virtual void OnDrop()
		{
			
		}

		public virtual void EventOne()
		{
			
		}

		public virtual void EventTwo()
		{
			
		}

		public virtual void EventThree()
		{
			
		}

		/// <summary>
		/// Subclasses that override this must call base.Awake, or the cached components stay null.
		/// </summary>
		public virtual void Awake()
		{
			
			uiElement = GetComponent<UIElement>();
			thisRectTransform = GetComponent<RectTransform>();
			img_selectableObject = GetComponent<Image>();
		}

		public virtual void ShowButton()
		{
			uiElement.AnimateIn();
		}

		public virtual void HideButton()
		{
			uiElement.AnimateOut();
		}

		public virtual void OnEnable()
		{
			
		}

		public virtual void OnDisable()
		{
			
		}
	}
}
