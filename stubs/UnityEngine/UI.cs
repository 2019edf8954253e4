// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and the rendering assets (Sprite, Texture,
// Material, renderers): components hold their state only; nothing is drawn. Describe() gives what
// Host.Screen() prints.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        /// <summary>
        /// The handle returned is the instance ID, not a graphics resource as in Unity.
        /// </summary>
        public virtual IntPtr GetNativeTexturePtr() => new IntPtr(GetInstanceID());
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// Depth is ignored, and Create always reports success in this stub because no GPU texture
        /// is made.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public bool Create() => true;
        public void Release() { }
        public static RenderTexture active;
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect => new Rect(0, 0, texture?.width ?? 0, texture?.height ?? 0);
        public Rect textureRect => rect;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        /// <summary>
        /// Rect and pivot are ignored in this stub, so the sprite always spans the whole texture,
        /// whereas Unity uses the given rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
    }
    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Shader values are discarded in this stub.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public bool SetPass(int pass) => true;
    }
    public class Renderer : Component
    {
        public bool enabled = true;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        protected internal override string Describe() => enabled && sprite != null && color.a > 0 ? "[" + sprite.name + "]" : null;
    }
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        protected internal override string Describe() => string.IsNullOrEmpty(text) ? null : "\"" + text + "\"";
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop is called in this stub, whereas Unity clears it when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Host.Effect("audio " + clip?.name); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) => Host.Effect("audio " + c?.name);
    }
    public class AudioClip : Object { }
    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity;
        /// <summary>
        /// This stub has no physics: velocity and gravity never move the body, and MovePosition
        /// sets the position at once instead of at the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
    }
    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Both Play overloads report success whatever clip is named, and nothing is animated.
        /// </summary>
        public bool Play() => isPlaying = true;
        public bool Play(string name) => isPlaying = true;
        public void Stop() { isPlaying = false; }
    }
    public class ParticleSystem : Component
    {
        MainModule mainModule;
        public bool isPlaying { get; private set; }
        public MainModule main => mainModule ?? (mainModule = new MainModule());
        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
        public class MainModule { public float duration { get; set; } = 1f; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        /// <summary>
        /// This does nothing in this stub because there is no layout pass.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
    /// <summary>Immediate-mode drawing: the stand-in draws nothing.</summary>
    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Vertex3(float x, float y, float z) { }
    }
    public static class RectTransformUtility
    {
        // Cameras here do not project: a screen point is the world point in the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public class UnityEvent<T0, T1, T2>
    {
        readonly System.Collections.Generic.List<UnityAction<T0, T1, T2>> listeners = new System.Collections.Generic.List<UnityAction<T0, T1, T2>>();
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in listeners.ToArray()) l(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { public bool maskable = true; }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;
        /// <summary>
        /// The size set here is the full texture size, since stub sprites always span their whole
        /// texture.
        /// </summary>
        public void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
        protected internal override string Describe() => sprite != null && color.a > 0.01f ? "[" + sprite.name + "]" : null;
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        protected internal override string Describe() => texture != null && !string.IsNullOrEmpty(texture.name) && color.a > 0.01f ? "[" + texture.name + "]" : null;
    }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize = 14;
        public TextAnchor alignment;
        protected internal override string Describe() => string.IsNullOrEmpty(text) || color.a <= 0.01f ? null : "\"" + text + "\"";
    }
    public class Mask : UIBehaviour { }
    public class Slider : UIBehaviour
    {
        public float minValue = 0f, maxValue = 1f;
        float v;
        public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
    }
    public class Scrollbar : UIBehaviour { public float value; }
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public Vector2 normalizedPosition;
        public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
        public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
        public Scrollbar verticalScrollbar, horizontalScrollbar;
        public Vector2 velocity;
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public void Use() { used = true; }
        public bool used { get; private set; }
    }
    public enum InputButton { Left, Right, Middle }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, delta, pressPosition;
        public GameObject pointerPress, pointerEnter, pointerDrag, rawPointerPress;
        public int pointerId, clickCount = 1;
        public float clickTime;
        public InputButton button;
        public bool dragging;
        public RaycastResult pointerCurrentRaycast;
        public Camera enterEventCamera, pressEventCamera;
    }
    public struct RaycastResult { public GameObject gameObject; public Vector3 worldPosition; }
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject;
        public bool sendNavigationEvents = true;
        protected void OnEnable() { current = this; }
        public void SetSelectedGameObject(GameObject go) { currentSelectedGameObject = go; }
        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the pointer is over a UI
        /// element.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
