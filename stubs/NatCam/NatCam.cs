// Stand-in for the NatCam camera plug-in (namespace NatCamU.Core): NatCam's preview control and
// DeviceCamera. A device stand-in: the preview is the device camera stand-in (a WebCamTexture, whose
// picture is what the host put in front of the camera), started for the chosen camera at its
// preview resolution; the start callback runs on a later frame, as the native camera answers.
using System;
using UnityEngine;

namespace NatCamU.Core
{
    public static class NatCam
    {
        static Action pendingStart;
        static bool hooked;

        static NatCam()
        {
            Host.ResetActions += () =>
            {
                if (Preview) Preview.Stop();
                Preview = null; Camera = null; pendingStart = null; hooked = false;
                DeviceCamera.Reset();
            };
        }

        /// <summary>The camera feed; null until a preview has been started.</summary>
        public static WebCamTexture Preview { get; private set; }
        /// <summary>The camera the preview was started with.</summary>
        public static DeviceCamera Camera { get; private set; }
        public static bool IsRunning => Preview && Preview.isPlaying;

        /// <summary>Opens the camera; `startCallback` runs on a later frame once the preview has begun.</summary>
        public static void StartPreview(DeviceCamera camera, Action startCallback)
        {
            if (camera == null) { Debug.LogError("NatCam: cannot start the preview without a camera"); return; }
            if (Preview) Preview.Stop();
            Camera = camera;
            Vector2Int size = camera.PreviewResolution;
            Preview = new WebCamTexture(size.x > 0 ? size.x : 1280, size.y > 0 ? size.y : 720, 30);
            Action start = null;
            start = () =>
            {
                if (pendingStart != start) return;   // stopped or restarted meanwhile
                pendingStart = null;
                Preview.Play();
                startCallback?.Invoke();
            };
            pendingStart = start;
            if (!hooked) { hooked = true; Engine.OnFrame(Tick); }
        }

        public static void StopPreview()
        {
            pendingStart = null;
            if (Preview) Preview.Stop();
        }

        static void Tick() => pendingStart?.Invoke();
    }

    /// <summary>A camera of the device. FrontCamera / RearCamera are null when the device has none.</summary>
    public sealed class DeviceCamera
    {
        static DeviceCamera front, rear;

        public readonly bool IsFrontFacing;
        public Vector2Int PreviewResolution;
        public Vector2Int PhotoResolution;
        public bool AutofocusEnabled;

        DeviceCamera(bool frontFacing) { IsFrontFacing = frontFacing; }

        public static DeviceCamera FrontCamera => front ?? (front = new DeviceCamera(true));
        public static DeviceCamera RearCamera => rear ?? (rear = new DeviceCamera(false));

        public static implicit operator bool(DeviceCamera camera) => camera != null;

        internal static void Reset() { front = rear = null; }
        public override string ToString() => IsFrontFacing ? "front camera" : "rear camera";
    }
}
