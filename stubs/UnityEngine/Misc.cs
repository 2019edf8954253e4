// Stand-ins for the smaller parts of UnityEngine that the app uses: WebCamTexture (the device camera:
// what is in front of it is a setting of the host), 2D physics (BoxCollider2D, Physics2D.Raycast),
// UnityEngine.U2D.SpriteAtlas, AnimationCurve and the UnityEngine.Assertions namespace.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The device camera. Its picture is the text of what is in front of it.</summary>
    public class WebCamTexture : Texture
    {
        /// <summary>Stand-in only: the text printed on whatever is in front of the device camera
        /// ("" when nothing legible is there). The host's `camera TEXT` command sets it.</summary>
        public static string InFrontOfCamera = "";

        static readonly Dictionary<IntPtr, WebCamTexture> pointers = new Dictionary<IntPtr, WebCamTexture>();
        static WebCamTexture() { Host.ResetActions += () => { pointers.Clear(); InFrontOfCamera = ""; }; }

        readonly int requestedWidth, requestedHeight;
        bool playing;

        public WebCamTexture(int requestedWidth, int requestedHeight) : this(requestedWidth, requestedHeight, 30) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            width = height = 16;   // the size reported until the camera delivers frames
        }

        public bool isPlaying => playing && !destroyed;

        public void Play()
        {
            if (destroyed) return;
            playing = true;
            width = requestedWidth;
            height = requestedHeight;
        }

        public void Stop() => playing = false;

        /// <summary>Setting UNITY_CAMERA_ROTATION: degrees the camera image is turned by on this device.</summary>
        public int videoRotationAngle =>
            int.TryParse(Environment.GetEnvironmentVariable("UNITY_CAMERA_ROTATION"), out int degrees) ? ((degrees % 360) + 360) % 360 : 0;

        /// <summary>A handle by which native code (the OCR plug-in's stand-in) finds this texture.</summary>
        public override IntPtr GetNativeTexturePtr()
        {
            var p = new IntPtr(GetInstanceID());
            pointers[p] = this;
            return p;
        }

        internal static WebCamTexture FromNativePtr(IntPtr p) => pointers.TryGetValue(p, out var t) && t ? t : null;

        /// <summary>What the preview shows: what is in front of the camera while it runs.</summary>
        public override string name
        {
            get => !isPlaying ? "camera off" : string.IsNullOrEmpty(InFrontOfCamera) ? "camera" : "camera: " + InFrontOfCamera;
            set { }
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>Distance along the ray at which it enters this collider, or -1.</summary>
        internal virtual float Hit(Vector2 origin, Vector2 direction) => -1f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override float Hit(Vector2 origin, Vector2 direction)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 centre = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector2 half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f;
            float enter = 0f, exit = float.PositiveInfinity;
            if (!Slab(origin.x, direction.x, centre.x - half.x, centre.x + half.x, ref enter, ref exit)) return -1f;
            if (!Slab(origin.y, direction.y, centre.y - half.y, centre.y + half.y, ref enter, ref exit)) return -1f;
            return enter;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        const int IgnoreRaycastLayer = 2;

        /// <summary>The nearest enabled collider on the ray from origin (a zero direction tests the point).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Vector2 dir = direction.magnitude > 0 ? direction / direction.magnitude : Vector2.zero;
            var hits = Engine.AllGameObjects().Where(g => g.activeInHierarchy && g.layer != IgnoreRaycastLayer)
                .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled)
                .Select(c => (c, t: c.Hit(origin, dir))).Where(h => h.t >= 0f).OrderBy(h => h.t).ToList();
            return new RaycastHit2D { collider = hits.Count > 0 ? hits[0].c : null };
        }
    }

    /// <summary>Declared by the app's animation settings; nothing evaluates it.</summary>
    [Serializable]
    public class AnimationCurve { }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> sprites = new List<Sprite>();

        /// <summary>Stand-in only: an atlas packing these sprites, as the editor would build it.</summary>
        public SpriteAtlas(params Sprite[] sprites) { this.sprites.AddRange(sprites); }

        /// <summary>A copy of the packed sprite of that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            Sprite s = sprites.FirstOrDefault(x => x && x.name == name);
            return s == null ? null : new Sprite { texture = s.texture, name = s.name + "(Clone)" };
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>The app imports this namespace but calls none of its assertions.</summary>
    public static class Assert { }
}
