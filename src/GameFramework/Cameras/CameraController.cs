/*
 * A persistent singleton that holds one registered orthographic game camera and sets its position,
 * size and background colour, either directly or through LeanTween tweens, while tracking touch
 * state from Lean Touch. RegisterCamera supplies the camera and its starting values, which
 * ResetGameCameraToDefaultSettings later restores. Most methods dereference gameCamera, so
 * RegisterGameCamera must run first. AppController's LoadingStarted event switches input to
 * Override, which makes FingerDown and the finger-up reset ignore input until
 * SetOverrideState(false) is called.
 */
using UnityEngine;
using GameFramework.Core.Controllers;
using Lean.Touch;
using System;
using System.Collections;
using System.Collections.Generic;




namespace GameFramework.Cameras
{
    [Serializable]
	public class CameraController : MonoBehaviour
	{
		[Serializable]
		public class CameraRig
		{
			public Camera cam;
			public Transform transform;
			public Vector3 defaultPosition;
			public float defaultSize;
			public Color defaultColour;
		}

		public enum InputState {None, Override, Down, Up, Resetting};
		
		private CameraRig gameCamera = new CameraRig();
		private InputState inputState;

		private static CameraController instance;
		private bool inputStartedOverUIOrInteractiveObject;
		private Camera customCamera;

		/// <summary>
		/// Never creates a controller; returns null until one has woken up in a scene.
		/// </summary>
		public static CameraController Instance 
		{
			get
			{
				if (instance == null)
				{
					return instance;
				}

				return instance;
			}
		}


		private void Awake ()
		{
			// A second copy destroys itself, and the return stops it from overwriting instance or
			// surviving scene loads.
			if (instance != null && instance != this)
			{
				Destroy (this.gameObject);
				return;
			}

			instance = this;
			DontDestroyOnLoad (this.gameObject);
		}


		private void OnDisable ()
		{
			// This mirrors OnEnable so the static events keep no handlers from a disabled or
			// destroyed controller.
			AppController.LoadingStarted -= LoadingStarted;

			DeregisterTouchEvents ();
		}

		private void RegisterTouchEvents ()
		{
			LeanTouch.OnFingerDown += FingerDown;
			LeanTouch.OnFingerSwipe += FingerSwipe;
			LeanTouch.OnFingerUp += FingerUp;
			LeanTouch.OnFingerDrag += FingerDrag;
		}

		private void DeregisterTouchEvents ()
		{
			LeanTouch.OnFingerDown -= FingerDown;
			LeanTouch.OnFingerDrag -= FingerDrag;
			LeanTouch.OnFingerSwipe -= FingerSwipe;
			LeanTouch.OnFingerUp -= FingerUp;
		}

		private void FingerSwipe (Lean.Touch.LeanFinger lf)
		{
		}


		private void FingerDown (Lean.Touch.LeanFinger lf)
		{
			// While input is overridden or resetting, touches are ignored and the UI flag is left
			// unchanged.
			if (inputState == InputState.Override || inputState == InputState.Resetting)
			{
				return;
			}

			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ())
			{
				// This records that the touch began over UI; FingerUp clears it.
				inputStartedOverUIOrInteractiveObject = true;
			}
		}


		public void ClearCameraController ()
		{
			// The camera lives on its own GameObject, so it is destroyed separately from the
			// controller.
			Destroy (gameCamera.cam.gameObject);
			Destroy (this.gameObject);
		}

		public bool InputStartedOverInteractiveObject()
		{
			return inputStartedOverUIOrInteractiveObject;
		}


		// A temporary method until we create an interface
		private void InteractiveObjectSelected ()
		{
			inputStartedOverUIOrInteractiveObject = true;
		}


		// A temporary method until we create an interface
		private void InteractiveObjectReleased ()
		{
			inputStartedOverUIOrInteractiveObject = false;
		}


		// A temporary method until we create an interface
		private void ShowingMiniGameSelection ()
		{
			// Uses the Camera overload, so the tween drives customCamera: it reaches size 3 over
			// 0.7 seconds.
			AdjustCameraSize (gameCamera.cam, 3f, 0.7f);
		}


		private void LoadingStarted ()
		{
			inputState = InputState.Override;
		}


		private void OnEnable ()
		{
			AppController.LoadingStarted += LoadingStarted;

			RegisterTouchEvents ();
		}

		public void SetCameraPosition (Vector3 camPosition)
		{
            if (gameCamera.cam != null)
            {
				gameCamera.transform.position = camPosition;
			} else {
				Debug.Log ("Trying to set camera parameters without game camera being registered");
			}
		}

		public void SetCameraSize (float size)
		{
			if (gameCamera.cam != null)
			{
				gameCamera.cam.orthographicSize = size;
			} else {
				Debug.Log ("Trying to set camera size without game camera being registered");
			}
		}

		public void SetCameraColour (Color colour)
		{
			gameCamera.cam.backgroundColor = colour;
		}

		public void ResetGameCameraToDefaultSettings ()
		{
            SetCameraSize(gameCamera.defaultSize);
            SetCameraPosition(gameCamera.defaultPosition);
            SetCameraColour(gameCamera.defaultColour);
		}


		// Camera move to a position
		public IEnumerator MoveCameraToPosition (Vector3 pos, float time)
		{
			LeanTween.move (gameCamera.transform.gameObject, pos, time).setEase (LeanTweenType.easeInOutSine);

			// The coroutine waits for the tween's duration, so a caller yielding on it resumes
			// once the move is over.
			yield return new WaitForSeconds(time);
		}


		// Camera move to a position
		public IEnumerator MoveCameraToPosition (Camera cam, Vector3 pos, float time)
		{
			// Moves the registered game camera with linear easing.
			LeanTween.move (gameCamera.transform.gameObject, pos, time).setEase (LeanTweenType.linear);

			yield return new WaitForSeconds(time);
		}



		// Camera size
		public float ReturnCameraSize ()
		{
			return gameCamera.cam.orthographicSize;
		}


		public GameObject ReturnGameCameraObject ()
		{
			return gameCamera.transform.gameObject;
		}


		public Camera ReturnGameCamera (){
			return gameCamera.cam;
		}


		public void AdjustCameraSize (float size, float time = 1f)
		{
            float c = ReturnCameraSize();

            // The tween is tied to the camera's GameObject, so StopTweens can cancel it;
            // UpdateCameraSize skips frames once the camera is gone.
            LeanTween.value(gameCamera.transform.gameObject, c, size, time).setOnUpdate(UpdateCameraSize);
        }


		private void UpdateCameraSize (float v)
		{
			if (gameCamera.cam != null)
			{
				gameCamera.cam.orthographicSize = v;
			}
		}



		public void AdjustCameraSize (Camera cam, float size, float time = 1f)
		{
			// Stored for the update callback, so a later call redirects any running custom tween's
			// updates to the new camera.
			customCamera = cam;

			float customSize = cam.orthographicSize;

            
            LeanTween.value(cam.transform.gameObject, customSize, size, time).setOnUpdate(ChangeCustomCameraSize);
        }

		void ChangeCustomCameraSize (float s)
		{
			customCamera.orthographicSize = s;
		}


		void ChangeCameraSize (float s)
		{
            gameCamera.cam.orthographicSize = s;
		}


		/// <summary>
		/// Current colour, position and size are captured here as the defaults used by
		/// ResetGameCameraToDefaultSettings.
		/// </summary>
		public void RegisterGameCamera (Camera c, Transform t)
		{
			gameCamera.cam = c;
			gameCamera.transform = t;
			gameCamera.defaultColour = c.backgroundColor;
			gameCamera.defaultPosition = t.position;
			gameCamera.defaultSize = c.orthographicSize;
		}




		/// <summary>
		/// Cancels every LeanTween tween on the game camera's and the custom camera's GameObjects.
		/// </summary>
		public void StopTweens ()
		{
			if (gameCamera.cam != null)
			{
				LeanTween.cancel (gameCamera.transform.gameObject);
			}

			if (customCamera != null)
			{
				LeanTween.cancel (customCamera.gameObject);
			}
		}


		private void FingerUp (Lean.Touch.LeanFinger lf)
		{
			if (inputState != InputState.Override)
			{
				StartCoroutine (ResetInputBridge ());
			}

			inputStartedOverUIOrInteractiveObject = false;
		}


		IEnumerator ResetInputBridge()
		{
			if (inputState != InputState.Override)
			{
				// This waits until the end of the frame before clearing Lean Touch's finger list,
				// and sets Resetting only if Override was not set during that wait.
				yield return new WaitForEndOfFrame();
				LeanTouch.Fingers.Clear ();

				if (inputState != InputState.Override)
				{
					inputState = InputState.Resetting;
				}
			}
		}

		private void FingerDrag (Lean.Touch.LeanFinger lf)
		{
		}


		private void SetCameraStartPosition (float x)
		{
		}


		/// <summary>
		/// False sets None and true sets Override; this is the only way out of Override or
		/// Resetting.
		/// </summary>
		public void SetOverrideState (bool state)
		{
			if (state == false)
			{
				inputState = InputState.None;
			}

			else if (state == true)
			{
				inputState = InputState.Override;
			}
		}


		void LateUpdate ()
		{
		}

	}
}
