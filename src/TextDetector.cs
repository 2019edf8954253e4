/*
 * Bridges to an Android Java text-recognition plugin through JNI. DetectText sends a texture
 * pointer, and the methods in the Java communication region receive the plugin's answers. The
 * blocked flag allows one request at a time: it is set when a request starts and cleared by either
 * answer. Camera rotations from StorySignCamera are forwarded to the plugin while the component is
 * enabled.
 */
using System;
using UnityEngine;

class TextDetector : MonoBehaviour
{

    public delegate void OnTextDetected(string s);
    public static event OnTextDetected TextIsDetected;

    private AndroidJavaObject plugin;
    private double textDetection_startTime;
    private double textDetection_endTime;

    bool blocked = false;

    // Use this for initialization
    void Start()
    {
        // plugin exists only after Start, so DetectText calls and rotation events must not arrive
        // before Start runs.
        plugin = new AndroidJavaObject("com.bellarel.myplugin.TextRecogniser");
    }

    void OnEnable()
    {
        StorySignCamera.CameraIsRotated += CameraRotated;
    }

    void OnDisable()
    {
        StorySignCamera.CameraIsRotated -= CameraRotated;
    }

    void CameraRotated(float rotationAngle)
    {
        jvalue[] args = new jvalue[1];
        args[0].f = rotationAngle;
        IntPtr methodId = AndroidJNIHelper.GetMethodID(plugin.GetRawClass(), "FeedIsRotated");
        AndroidJNI.CallVoidMethod(plugin.GetRawObject(), methodId, args);
    }


    public static TextDetector GetInstance()
    {
        // Creates a new GameObject on each call, so every call yields a separate detector.
        GameObject go = new GameObject("TextDetector");
        return go.AddComponent<TextDetector>();
    }

    public void TestOCR()
    {
        DetectText(IntPtr.Zero);
    }

    public void DetectText(IntPtr texturePtr)
    {
        // A scan requested while another is pending is dropped, not queued.
        if (blocked)
            return;

        textDetection_startTime = Time.realtimeSinceStartup;
        blocked = true;

        jvalue[] args = new jvalue[1];
        args[0].l = texturePtr;
        IntPtr methodId = AndroidJNIHelper.GetMethodID(plugin.GetRawClass(), "DetectText");
        AndroidJNI.CallVoidMethod(plugin.GetRawObject(), methodId, args);

    }

    void OnDestroy()
    {
        plugin.Dispose();
    }

    public bool IsBlocked()
    {
        return blocked;
    }

    #region communication with java code
    void TextDetected(string text)
    {
        textDetection_endTime = Time.realtimeSinceStartup;

        if (text.Length > 0)
        {
            // Line breaks become spaces so subscribers receive single-line text.
            text = text.Replace(Environment.NewLine, " ");
            if (TextIsDetected != null)
            {
                Debug.Log("TEXT: " + text);
                TextIsDetected(text);
            }
        }
        else
        {
            Debug.Log("NO TEXT");
        }

        blocked = false;
    }

    void TextDetectionError(string message)
    {
        Debug.LogError(message);
        blocked = false;
    }
    #endregion
}
