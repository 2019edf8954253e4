/*
 * Starts and stops the device camera and exposes its preview texture. Because useWebcamTexture is
 * set true, Awake creates a WebCamTexture shown in the preview RawImage and each method takes that
 * branch; the NatCam branch uses the rear camera, and its OnStart callback assigns the preview and
 * raises CameraPreviewStart. StartCameraFeed also reports a nonzero video rotation through
 * CameraIsRotated and rotates the preview to match. The object persists across scene loads and is
 * reachable through Instance once awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

using UnityEngine.UI;
using NatCamU.Core;

public class StorySignCamera : MonoBehaviour
{
    bool useWebcamTexture = true;

    public delegate void OnCameraPreviewStart(Texture preview);
    public static event OnCameraPreviewStart CameraPreviewStart;

    WebCamTexture webcamTexture;
    public RawImage preview;

    RectTransform rect_webcamTexturePreview;
    Quaternion defaultRotation;

    public delegate void OnCameraIsRotated(float rotationDegrees);
    public static event OnCameraIsRotated CameraIsRotated;

    bool running;
    bool isRotated;

    private static StorySignCamera i;

	public static StorySignCamera Instance
	{
		get
		{
			// Never creates an instance; returns null until some StorySignCamera has run Awake.
			if (i != null)
			{
				return i;
			}
			return null;
		}
	}

    void Awake()
    {
        

        i = this;
        DontDestroyOnLoad(this.gameObject);

        if (useWebcamTexture)
        {
            webcamTexture = new WebCamTexture(1280, 720, 30);
            preview.texture = webcamTexture;
            // rotation fixes
            rect_webcamTexturePreview = preview.rectTransform;
            // Kept as the base for later rotations, so each StartCameraFeed call applies the angle
            // to the original orientation instead of stacking.
            defaultRotation = rect_webcamTexturePreview.rotation;
        }
    }

    void OnStart ()
    {
        NatCam.Camera.AutofocusEnabled = true;
        preview.texture = NatCam.Preview;
        if (CameraPreviewStart != null)
        {
            CameraPreviewStart(NatCam.Preview);
        }
        running = true;
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
      
    }

    void ChangeCameraState(bool state)
    {
    }

    public void StartCameraFeed()
    {
        

        if(useWebcamTexture)
        {
            webcamTexture.Play();

            // rotation fixes
                Debug.Log("Camera rotation : " + webcamTexture.videoRotationAngle);
                // For example an angle of 90 sends 90 to listeners and turns the preview rect 90
                // degrees about Z from its original rotation.
                if (webcamTexture.videoRotationAngle != 0)
                {
                    if (CameraIsRotated != null)
                    {
                        CameraIsRotated(webcamTexture.videoRotationAngle);
                    }

                    rect_webcamTexturePreview.rotation = defaultRotation * Quaternion.AngleAxis(webcamTexture.videoRotationAngle, Vector3.forward);
                }
            running = true;
            return;
        }
 
        bool front = false;


        var device = front ? DeviceCamera.FrontCamera : DeviceCamera.RearCamera;
        // Without a rear camera the error is logged and no preview starts, so OnStart never runs.
        if (!device) // Error
        {
            Debug.LogError("Camera is null. Consider using " + (front ? "rear" : "front") + " camera");
            return;
        }

        device.PreviewResolution = new Vector2Int(1280, 720);
        device.PhotoResolution = new Vector2Int(1920, 1080);
        NatCam.StartPreview(device,  OnStart);
        // Start preview, handle start with OnStart delegate
        
    }

    public IntPtr ReturnNativeTexturePointer()
    {
        if(useWebcamTexture)
        {
            // Returned whether or not the texture is currently playing.
            return webcamTexture.GetNativeTexturePtr();
        }
        // Outside the webcam path, IntPtr.Zero is returned when NatCam is stopped or has no
        // preview texture.
        if(NatCam.IsRunning)
        {
            if(NatCam.Preview != null)
            {
                return NatCam.Preview.GetNativeTexturePtr();
            }else
            {
                return IntPtr.Zero;
            }
        }else
        {
            return IntPtr.Zero;
        }
    }


    public void StopCameraFeed()
    {
        running = false;
        if (useWebcamTexture)
        {
            webcamTexture.Stop();
            return;
        }
        Debug.Log("StorySignCamera:StopCameraFeed");
        // Stop the preview
      
        StartCoroutine(DelayStop());

    }

    IEnumerator DelayStop()
    {
        // The NatCam preview is stopped only after the current frame finishes, not within this
        // call.
        yield return new WaitForEndOfFrame();

        NatCam.StopPreview(); 
    }




}
