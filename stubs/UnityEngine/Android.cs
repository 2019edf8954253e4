// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJNI, AndroidJNIHelper, jvalue)
// with the one Java class the app loads: the OCR plug-in com.bellarel.myplugin.TextRecogniser.
// Java objects, classes and method IDs are handles into a small table here. The plug-in's stand-in
// reads what is in front of the camera stand-in (WebCamTexture.InFrontOfCamera) through the texture
// pointer it is given and answers the way the plug-in does: by UnitySendMessage to the object named
// "TextDetector" ("TextDetected" with the text read, "" when none; "TextDetectionError" when the
// texture cannot be read), on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
#pragma warning disable CS8981 // Unity's name
    public struct jvalue
    {
        public float f;
        public IntPtr l;
    }
#pragma warning restore CS8981

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        IntPtr objectHandle, classHandle;

        public AndroidJavaObject(string className, params object[] args)
        {
            JavaClass type = JavaVM.FindClass(className);
            classHandle = type.handle;
            objectHandle = JavaVM.Add(type.create(args));
        }

        public IntPtr GetRawObject() => objectHandle;
        public IntPtr GetRawClass() => classHandle;

        public void Dispose()
        {
            JavaVM.Remove(objectHandle);
            objectHandle = IntPtr.Zero;
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>With no signature, the first method of that name.</summary>
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "", bool isStatic = false)
        {
            if (!(JavaVM.Get(javaClass) is JavaClass type)) throw new AndroidJavaException("java.lang.NullPointerException: not a class reference");
            if (!type.methods.ContainsKey(methodName)) throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + methodName + "' in class " + type.name);
            return JavaVM.MethodId(type, methodName);
        }
    }

    public static class AndroidJNI
    {
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            if (!(JavaVM.Get(obj) is JavaInstance target)) throw new AndroidJavaException("JNI ERROR: invalid object reference " + obj);
            if (!(JavaVM.Get(methodID) is JavaMethod m) || m.owner != target.type) throw new AndroidJavaException("JNI ERROR: invalid method ID " + methodID);
            m.owner.methods[m.name](target, args ?? new jvalue[0]);
        }
    }

    // ---------- the Java side ----------

    internal class JavaClass
    {
        internal string name;
        internal IntPtr handle;
        internal Func<object[], JavaInstance> create;
        internal readonly Dictionary<string, Action<JavaInstance, jvalue[]>> methods = new Dictionary<string, Action<JavaInstance, jvalue[]>>();
    }

    internal class JavaInstance { internal JavaClass type; }

    internal sealed class JavaMethod { internal JavaClass owner; internal string name; }

    /// <summary>The handle table and the classes the app can load.</summary>
    internal static class JavaVM
    {
        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static readonly Dictionary<string, JavaClass> classes = new Dictionary<string, JavaClass>();
        static long next = 0x1000;

        static JavaVM() { Host.ResetActions += () => { handles.Clear(); classes.Clear(); TextRecogniser.Reset(); }; }

        internal static IntPtr Add(object o)
        {
            var h = new IntPtr(next += 8);
            handles[h] = o;
            return h;
        }
        internal static object Get(IntPtr h) => handles.TryGetValue(h, out var o) ? o : null;
        internal static void Remove(IntPtr h) => handles.Remove(h);

        internal static JavaClass FindClass(string name)
        {
            if (classes.TryGetValue(name, out var c)) return c;
            c = name == TextRecogniser.ClassName ? TextRecogniser.Define() : null;
            if (c == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
            c.name = name;
            c.handle = Add(c);
            classes[name] = c;
            return c;
        }

        internal static IntPtr MethodId(JavaClass type, string name)
        {
            foreach (var pair in handles)
                if (pair.Value is JavaMethod m && m.owner == type && m.name == name) return pair.Key;
            return Add(new JavaMethod { owner = type, name = name });
        }
    }

    /// <summary>The OCR plug-in: reads the text on the camera texture it is given.</summary>
    internal sealed class TextRecogniser : JavaInstance
    {
        internal const string ClassName = "com.bellarel.myplugin.TextRecogniser";
        const string Receiver = "TextDetector";
        static readonly List<(int due, string method, string text)> replies = new List<(int, string, string)>();

        /// <summary>Degrees the camera feed is turned by, as the app last told the plug-in.</summary>
        float feedRotation;

        internal static JavaClass Define()
        {
            var c = new JavaClass();
            c.create = args => new TextRecogniser { type = c };
            c.methods["FeedIsRotated"] = (self, args) => ((TextRecogniser)self).feedRotation = args.Length > 0 ? args[0].f : 0f;
            c.methods["DetectText"] = (self, args) => ((TextRecogniser)self).DetectText(args.Length > 0 ? args[0].l : IntPtr.Zero);
            return c;
        }

        internal static void Reset() => replies.Clear();

        /// <summary>The picture is taken now; the answer comes on a later frame.</summary>
        void DetectText(IntPtr texture)
        {
            if (texture == IntPtr.Zero) { Reply("TextDetected", ""); return; }
            WebCamTexture camera = WebCamTexture.FromNativePtr(texture);
            if (camera == null) { Reply("TextDetectionError", "Unable to read texture " + texture); return; }
            if (!camera.isPlaying) { Reply("TextDetectionError", "Camera feed is not running"); return; }
            // Unless the image is turned back by the feed's rotation, its text lies sideways and
            // nothing is recognised.
            bool upright = Mathf.Approximately(Normalise(camera.videoRotationAngle), Normalise(feedRotation));
            Reply("TextDetected", upright ? WebCamTexture.InFrontOfCamera ?? "" : "");
        }

        static float Normalise(float degrees) => ((degrees % 360f) + 360f) % 360f;

        static void Reply(string method, string text)
        {
            replies.Add((Time.frameCount + 1, method, text));
            Engine.OnFrame(Deliver);
        }

        static void Deliver()
        {
            foreach (var r in replies.Where(x => Time.frameCount >= x.due).ToList())
            {
                replies.Remove(r);
                GameObject receiver = GameObject.Find(Receiver);
                if (receiver == null) Debug.LogWarning("UnitySendMessage: object " + Receiver + " not found");
                else receiver.SendMessage(r.method, r.text);
            }
        }
    }
}
