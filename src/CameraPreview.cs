/*
 * Shows the camera feed in the RawImage on this object: while enabled it listens for
 * StorySignCamera.CameraPreviewStart, then assigns the received texture and matches the
 * AspectRatioFitter to it.
 */
using UnityEngine;
using UnityEngine.Video;

using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
[RequireComponent(typeof(AspectRatioFitter))] 
public sealed class CameraPreview : MonoBehaviour
    {
        private RawImage cameraPreview;
        private AspectRatioFitter aspectRatio; 
        
        void Awake()
        {
            cameraPreview = GetComponent<RawImage>();
            aspectRatio = GetComponent<AspectRatioFitter>(); 
        }

        private void OnEnable()
        {
            StorySignCamera.CameraPreviewStart += SetPreview;

        }



        private void OnDisable()
        {
            StorySignCamera.CameraPreviewStart -= SetPreview;
        }

        private void SetPreview(Texture t)
        {
            Debug.Log("CameraPreview:SetPreview" + t);
            cameraPreview.texture = t; 
            // Width over height, cast to float so a 1280x720 texture gives about 1.78 rather than
            // the integer result 1.
            aspectRatio.aspectRatio = (float)t.width / (float)t.height;
        }
    }
