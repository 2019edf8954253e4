/*
 * A UI component whose animations are grouped into five sets: in, out, down, up and highlight.
 * Each set is a list of AnimationData entries. The Animate methods point each entry's
 * rectTransform at this element and then hand the entries one by one to
 * GUIDreamsRuntime.Instance.Animate. Start plays every set flagged animateOnStart and then
 * computes each set's totalPlaybackTime, which GUIFlow reads to know how long to wait. Presets
 * store a position, rotation, scale and active state that UsePreset applies directly, and the
 * State_In and State_Out events run their handlers when the in or out animations begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using GameFramework.Core.Controllers;
using GameFramework.UI.CanvasPFX;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework.UI.GUIDreams
{
	public class UIElement : MonoBehaviour
	{
		public enum Action
		{
			AnimateIn,
			AnimateOut,
			AnimateUp,
			AnimateDown,
			Highlight
		}

		public delegate void OnSettingNewAnimationState();

		[Serializable]
		public enum Axis
		{
			Forward,
			Right,
			Up
		}

		[Serializable]
		public enum FillType
		{
			FromTo,
			To
		}

		[Serializable]
		public enum IsCanvasObject
		{
			No,
			Yes
		}

		[Serializable]
		public enum LoopType
		{
			PingPong,
			Clamp
		}

        [Serializable]
        public enum AnimationEventType
        {
            Position,
            RotateTo,
            RotateBy,
            Scale,
            Alpha_CanvasGroup,
            PlayLocalPFX,
            LocalCanvasPFX,
            CanvasPFX,
            MasterAudio,
            ChangeImage_Resources,
            ChangeImage_Sprite,
            AnimationPrefab_Resources,
            AnimationPrefab_DirectReference,
            Fill,
            TriggerUIElement
        };
        
		private OnSettingNewAnimationState stateIn;

		private OnSettingNewAnimationState stateOut;

		private OnSettingNewAnimationState stateUp;

		private OnSettingNewAnimationState stateDown;

		private OnSettingNewAnimationState stateDrag;
		/// <summary>
		/// Filled in Awake from this GameObject. UsePreset and every Animate call depend on it.
		/// </summary>
		[HideInInspector] public RectTransform rectTransform;
        
		/// <summary>
		/// Read and changed only through ShowPresets and SetPresets.
		/// </summary>
		private bool showPresets;
		public List<Presets> presets = new List<Presets>();

		[HideInInspector] public bool listEdit;
		public GUIElementAnimation animationIn = new GUIElementAnimation();
		public GUIElementAnimation animationOut = new GUIElementAnimation();
		public GUIElementAnimation animateOnDown = new GUIElementAnimation();
		public GUIElementAnimation animateOnUp = new GUIElementAnimation();
		public GUIElementAnimation animatehighlight = new GUIElementAnimation();
		
		[Serializable]
		public class Presets
		{
			public bool showPreset;
			public string presetDescription = "PRESET DESCRIPTION";
			public Quaternion savedRotation;
			public Vector3 savedPosition;
			public Vector3 savedScale;
			public bool usePosition;
			public bool useRotation;
			public bool useScale;
			public bool activeState = true;
		}

		[Serializable]
		public class GUIElementAnimation
		{
			public bool show;
			public bool animateOnStart;
			public bool cancelExisting;
			/// <summary>
			/// Computed by UpdateTotalEventTimes from the entries in the set, and overwritten in
			/// Start.
			/// </summary>
			public float totalPlaybackTime;
			public List<AnimationData> elementAnimation = new List<AnimationData>();
			/// <summary>
			/// Each new entry that an AddNew...Event method inserts into this set takes this as its
			/// time.
			/// </summary>
			public float defaultTime = 1.0f;
		}

		[Serializable]
		public class AnimationData
		{
            public bool foldOut;
            public AnimationEventType eventType;
            public Vector3 rotation;
            public float moveVal;
            public Vector3 scale;
            public Vector3 pos;
            public float time = 1.0f;
            public float delay;
            public float alphaTo;
            public float alphaFrom;
            public LeanTweenType easing;
            public AnimationCurve alphaCurve;
            public string masterAudioGroupName;
            public string pfxlocation;
            public Image imageHolder;
            public string imageLocationAndName;
            public Sprite replacementSprite;
            public string animationPrefabLocationAndName = "animationprefabs/";
            public Action prefabAnimationEventType;
            public string methodToInvoke = string.Empty;
            public CanvasPFXManager.DisplayOrder displayOrder;
            public bool loop;
            public ParticleSystem localPFX;
            public GameObject referenceObject;
            public Axis axis;
            public LoopType looptype;
            public int loopCount;
            public FillType fillType;
            public bool useCurrentFillValue;
            public float fillFrom;
            public float fillto;
            public Image fillImage;
            public RectTransform rectTransform;
            public UIElement prefabAnimation;
            public UIElement uiElementToTrigger;
            public CanvasGroup canvasGroup;
        }

		#region UNITY LIFECYCLE METHODS

		public event OnSettingNewAnimationState State_In
		{
			// Reads the current delegate, builds the combined one, and retries if another thread
			// replaced the field between the read and the CompareExchange, so no handler is lost.
			// The remove accessor and the other four events use the same loop.
			add
			{
				OnSettingNewAnimationState stateInOld;
				OnSettingNewAnimationState stateInChanged;
				do
				{
					stateInOld = stateIn;
					stateInChanged = (OnSettingNewAnimationState) Delegate.Combine(stateInOld, value);
				} while (Interlocked.CompareExchange(ref stateIn, stateInChanged, stateInOld) != stateInOld);
			}
			remove
			{
				OnSettingNewAnimationState stateInOld;
				OnSettingNewAnimationState stateInChanged;
				do
				{
					stateInOld = stateIn;
					stateInChanged = (OnSettingNewAnimationState) Delegate.Remove(stateInOld, value);
				} while (Interlocked.CompareExchange(ref stateIn, stateInChanged, stateInOld) != stateInOld);
			}
		}

		public event OnSettingNewAnimationState State_Out
		{
			add
			{
				OnSettingNewAnimationState stateOutOld;
				OnSettingNewAnimationState stateOutChanged;
				do
				{
					stateOutOld = stateOut;
					stateOutChanged = (OnSettingNewAnimationState) Delegate.Combine(stateOutOld, value);
				} while (Interlocked.CompareExchange(ref stateOut, stateOutChanged, stateOutOld) != stateOutOld);
			}
			remove
			{
				OnSettingNewAnimationState stateOutOld;
				OnSettingNewAnimationState stateOutChanged;
				do
				{
					stateOutOld = stateOut;
					stateOutChanged = (OnSettingNewAnimationState) Delegate.Remove(stateOutOld, value);
				} while (Interlocked.CompareExchange(ref stateOut, stateOutChanged, stateOutOld) != stateOutOld);
			}
		}

		public event OnSettingNewAnimationState State_Up
		{
			add
			{
				OnSettingNewAnimationState stateUpOld;
				OnSettingNewAnimationState stateUpChanged;
				do
				{
					stateUpOld = stateUp;
					stateUpChanged = (OnSettingNewAnimationState) Delegate.Combine(stateUpOld, value);
				} while (Interlocked.CompareExchange(ref stateUp, stateUpChanged, stateUpOld) != stateUpOld);
			}
			remove
			{
				OnSettingNewAnimationState stateUpOld;
				OnSettingNewAnimationState stateUpChanged;
				do
				{
					stateUpOld = stateUp;
					stateUpChanged = (OnSettingNewAnimationState) Delegate.Remove(stateUpOld, value);
				} while (Interlocked.CompareExchange(ref stateUp, stateUpChanged, stateUpOld) != stateUpOld);
			}
		}

		public event OnSettingNewAnimationState State_Down
		{
			add
			{
				OnSettingNewAnimationState stateDownOld;
				OnSettingNewAnimationState stateDownChanged;
				do
				{
					stateDownOld = stateDown;
					stateDownChanged = (OnSettingNewAnimationState) Delegate.Combine(stateDownOld, value);
				} while (Interlocked.CompareExchange(ref stateDown, stateDownChanged, stateDownOld) != stateDownOld);
			}
			remove
			{
				OnSettingNewAnimationState stateDownOld;
				OnSettingNewAnimationState stateDownChanged;
				do
				{
					stateDownOld = stateDown;
					stateDownChanged = (OnSettingNewAnimationState) Delegate.Remove(stateDownOld, value);
				} while (Interlocked.CompareExchange(ref stateDown, stateDownChanged, stateDownOld) != stateDownOld);
			}
		}

		public event OnSettingNewAnimationState State_Drag
		{
			add
			{
				OnSettingNewAnimationState stateDragOld;
				OnSettingNewAnimationState stateDragChanged;
				do
				{
					stateDragOld = stateDrag;
					stateDragChanged = (OnSettingNewAnimationState) Delegate.Combine(stateDragOld, value);
				} while (Interlocked.CompareExchange(ref stateDrag, stateDragChanged, stateDragOld) != stateDragOld);
			}
			remove
			{
				OnSettingNewAnimationState stateDragOld;
				OnSettingNewAnimationState stateDragChanged;
				do
				{
					stateDragOld = stateDrag;
					stateDragChanged = (OnSettingNewAnimationState) Delegate.Remove(stateDragOld, value);
				} while (Interlocked.CompareExchange(ref stateDrag, stateDragChanged, stateDragOld) != stateDragOld);
			}
		}

		private void Awake()
		{
			rectTransform = gameObject.GetComponent<RectTransform>();	
		}

		private void Start()
		{
			// The flagged sets start before the totals are computed. The Animate calls do not read
			// totalPlaybackTime, so this order only affects code that reads the totals.
			CheckAnimateOnStartCalls();
			UpdateAllTotalEventTimes();
		}
		
		private void CheckAnimateOnStartCalls()
		{
			if (animationIn.animateOnStart)
			{
				AnimateIn();
			}
			if (animationOut.animateOnStart)
			{
				AnimateOut();
			}
			if (animateOnDown.animateOnStart)
			{
				AnimateOnDown();
			}
			if (animateOnUp.animateOnStart)
			{
				AnimateOnUp();
			}
			if (animatehighlight.animateOnStart)
			{
				// Highlight is a coroutine, so it has to be started rather than called.
				StartCoroutine(Highlight());
			}	
		}

		#endregion		

		/// <summary>
		/// Inserts at pos, which must lie between 0 and the list's count, a new entry timed by
		/// animationIn.defaultTime. The four methods below do the same for their own sets.
		/// </summary>
		public void AddNewAnimationInEvent(int pos)
		{
			listEdit = true;
			AnimationData animEvent = new AnimationData();
			animEvent.time = animationIn.defaultTime;
			animationIn.elementAnimation.Insert(pos, animEvent);
		}

		public void AddNewAnimationOutEvent(int pos)
		{
			listEdit = true;
			AnimationData animEvent = new AnimationData();
			animEvent.time = animationOut.defaultTime;
			animationOut.elementAnimation.Insert(pos, animEvent);
		}

		public void AddNewAnimationDownEvent(int pos)
		{
			listEdit = true;
			AnimationData animEvent = new AnimationData();
			animEvent.time = animateOnDown.defaultTime;
			animateOnDown.elementAnimation.Insert(pos, animEvent);
		}

		public void AddNewAnimationUpEvent(int pos)
		{
			listEdit = true;
			AnimationData animEvent = new AnimationData();
			animEvent.time = animateOnUp.defaultTime;
			animateOnUp.elementAnimation.Insert(pos, animEvent);
		}
        
        public void AddNewHighlightEvent(int pos)
		{
			listEdit = true;
			AnimationData animEvent = new AnimationData();
			animEvent.time = animatehighlight.defaultTime;
			animatehighlight.elementAnimation.Insert(pos, animEvent);
		}

		public void AddNewPreset(int pos)
		{
			listEdit = true;
			Presets newPreset = new Presets();
			presets.Insert(pos, newPreset);
		}

		/// <summary>
		/// Removes the first matching preset by reference. A preset that is not in the list leaves
		/// the list unchanged.
		/// </summary>
		public void RemovePreset(Presets p)
		{
			listEdit = true;
			presets.Remove(p);
		}

		public void RemoveInEvent(int pos)
		{
			listEdit = true;
			animationIn.elementAnimation.RemoveAt(pos);
		}

		public void RemoveOutEvent(int pos)
		{
			listEdit = true;
			animationOut.elementAnimation.RemoveAt(pos);
		}

		public void RemoveDownEvent(int pos)
		{
			listEdit = true;
			animateOnDown.elementAnimation.RemoveAt(pos);
		}

		public void RemoveUpEvent(int pos)
		{
			listEdit = true;
			animateOnUp.elementAnimation.RemoveAt(pos);
		}
        
        public void RemoveHighlightEvent(int pos)
		{
			listEdit = true;
			animatehighlight.elementAnimation.RemoveAt(pos);
		}

		public void HideAll()
		{
			animationIn.show = false;
			animateOnDown.show = false;
			animateOnUp.show = false;
			animationOut.show = false;
			animatehighlight.show = false;
		}

		void UpdateAllTotalEventTimes()
		{
			UpdateTotalEventTimes(animationIn);
			UpdateTotalEventTimes(animationOut);
			UpdateTotalEventTimes(animateOnDown);
			UpdateTotalEventTimes(animateOnUp);	
            UpdateTotalEventTimes(animatehighlight);
		}

		public bool ShowPresets()
		{
			return showPresets;
		}

		public void SetPresets(bool state)
		{
			showPresets = state;
		}

		/// <summary>
		/// Applies only the parts the preset flags: position goes to anchoredPosition3D, rotation
		/// is set in world space and scale is local. The active state is always applied, so a
		/// preset whose activeState is false hides the object. An index outside presets throws.
		/// </summary>
		public void UsePreset(int preset)
		{
			Presets p = GetPreset(preset);
			if (p.usePosition)
			{
				rectTransform.anchoredPosition3D = p.savedPosition;
			}

			if (p.useRotation)
			{ 
				rectTransform.rotation = p.savedRotation;
			}

			if (p.useScale)
			{
				rectTransform.localScale = p.savedScale;
			}

			gameObject.SetActive(p.activeState);
		}

		Presets GetPreset(int preset)
		{
			return presets[preset];
		}

		/// <summary>
		/// Adds the entries as if they ran back to back, summing them rather than taking the
		/// longest. Each entry adds its delay, then its time, or its time multiplied by loopCount
		/// when loop is set; both loop types count the same. For example, delay 0.2 with time 1
		/// looping 3 times, followed by time 0.5 without a loop, gives 0.2 + 3 + 0.5 = 3.7. A
		/// looping entry with loopCount 0 adds only its delay.
		/// </summary>
		public void UpdateTotalEventTimes(GUIElementAnimation animationEvent)
		{
			float timeElapsed = 0;

			foreach (AnimationData a in animationEvent.elementAnimation)
			{
				timeElapsed += a.delay;

				if (a.loop)
				{
					if (a.looptype == LoopType.PingPong)
					{
						timeElapsed += (a.time * a.loopCount);
					}

					if (a.looptype == LoopType.Clamp)
					{
						timeElapsed += (a.time * a.loopCount);
					}
				}
				else
				{
					timeElapsed += a.time;
				}
			}

			animationEvent.totalPlaybackTime = timeElapsed;
		}
        
		#region ANIMATION METHODS

		/// <summary>
		/// Uses transform.localPosition, not the anchored position that presets use.
		/// MoveToStartPosition moves to the zero vector unless SaveStartPosition has run first.
		/// </summary>
		private Vector3 startPosition;
		public void SaveStartPosition()
		{
			startPosition = transform.localPosition;
		}
		public void MoveToStartPosition()
		{
			transform.localPosition = startPosition;	
		}
		
		public void AnimateOnDown()
		{
			// cancelExisting stops every LeanTween tween on this GameObject, from any set, before
			// the new tweens start.
			if (animateOnDown.cancelExisting)
			{
				LeanTween.cancel(gameObject);
			}

			foreach (AnimationData a in animateOnDown.elementAnimation)
			{
				// Each shared entry is told which RectTransform to animate before the runtime
				// receives it.
				a.rectTransform = rectTransform;

				GUIDreamsRuntime.Instance.Animate(a, gameObject);
			}
		}

		public void AnimateOnUp()
		{
			if (animateOnUp.cancelExisting)
			{
				LeanTween.cancel(gameObject);
			}

			foreach (AnimationData a in animateOnUp.elementAnimation)
			{
				a.rectTransform = rectTransform;

				GUIDreamsRuntime.Instance.Animate(a, gameObject);
			}
		}

		public void AnimateIn()
		{
			if (animationIn.cancelExisting)
			{
				LeanTween.cancel(gameObject);
			}

			// Handlers on State_In run before the in animations are started.
			if(!(stateIn == null))
				stateIn();

			foreach (AnimationData a in animationIn.elementAnimation)
			{
				a.rectTransform = rectTransform;
                
                GUIDreamsRuntime.Instance.Animate(a,gameObject);
			}

		}

		public void AnimateOut()
		{
			if (animationOut.cancelExisting)
			{
				LeanTween.cancel(gameObject);
			}

			// Handlers on State_Out run before the out animations are started.
			if (!(stateOut == null))
				stateOut();

			foreach (AnimationData a in animationOut.elementAnimation)
			{
				a.rectTransform = rectTransform;
				GUIDreamsRuntime.Instance.Animate(a, gameObject);
			}
		}
        
		/// <summary>
		/// Lets callers that cannot start a coroutine themselves trigger the highlight.
		/// </summary>
		public void Highlight_Bridge()
		{
			StartCoroutine(Highlight());
		}

		public IEnumerator Highlight()
		{
			if (animatehighlight.cancelExisting)
			{
				LeanTween.cancel(gameObject);
				// After cancelling, waits until the end of the frame before starting the highlight
				// tweens.
				yield return new WaitForEndOfFrame();
			}

			foreach (AnimationData a in animatehighlight.elementAnimation)
			{
				a.rectTransform = rectTransform;

				GUIDreamsRuntime.Instance.Animate(a, gameObject);
			}
		}
		
		#endregion
	}
}
