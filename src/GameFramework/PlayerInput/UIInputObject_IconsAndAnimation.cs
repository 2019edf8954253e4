/*
 * Animates the parts of a button in step with the input phases its UIInputObject reports. In Awake
 * it registers with that UIInputObject, which then calls NewInputPhase on each phase change. Down
 * and Up phases call AnimateOnDown or AnimateOnUp on the back plate, icon and overlay UIElements
 * whose flags allow it. The back plate is always this object's own UIElement, added if missing.
 * Icon, overlay and label are optional children built from a prefab loaded from Resources and
 * removed with DestroyImmediate.
 */
using GameFramework.UI.GUIDreams;
using UnityEngine;
using UnityEngine.UI;
using System;


namespace GameFramework.PlayerInput
{
    [Serializable]
    [RequireComponent(typeof(UIInputObject))]
    [RequireComponent(typeof(UIElement))]
    public class UIInputObject_IconsAndAnimation : MonoBehaviour
    {
        [Serializable]
        public class ButtonElementEvents
        {
            public enum PerformAction
            {
                No,
                Yes
            }

            public PerformAction animateOnDown;
            public PerformAction animateOnUp;
        }

        [Serializable]
        public class ButtonElements
        {
            public ButtonElementEvents events;

            public GameObject container;

            public UIElement guianimator;
        }

        /// <summary>
        /// Filled by the Create methods rather than the Inspector. Awake overwrites backPlate's
        /// container and animator.
        /// </summary>
        [HideInInspector] public ButtonElements backPlate;

        [HideInInspector] public ButtonElements icon;

        [HideInInspector] public ButtonElements overlay;

        [HideInInspector] public Text label;
        private UIInputObject inputObject;

        public enum AnimState
        {
            Inactive,
            Active
        }

        [HideInInspector]
        public AnimState animState;
        private UIInputObject.InputPhase phase;

        private Transform thisTransform;
        /// <summary>
        /// Scale captured in Awake, which SetToOriginalScale puts back.
        /// </summary>
        private Vector3 originalScale;

        private ParticleSystem hitPFX;

        /// <summary>
        /// Registration must happen before the first input phase. Until then UIInputObject has no
        /// component to forward phases to.
        /// </summary>
        private void Awake()
        {
            inputObject = gameObject.GetComponent<UIInputObject>();

            backPlate.guianimator = GetComponent<UIElement>();

            if (backPlate.guianimator == null)
            {
                backPlate.guianimator = gameObject.AddComponent<UIElement>();
            }

            backPlate.container = gameObject;
            inputObject.RegisterSelectionComponent(this);


            thisTransform = transform;
            originalScale = thisTransform.localScale;

        }

        private void SetNewAnimState(AnimState newState)
        {
            animState = newState;
        }

        public void SetToOriginalScale()
        {
            thisTransform.localScale = originalScale;
        }

        public void NewInputPhase(UIInputObject.InputPhase newPhase)
        {
            phase = newPhase;
            DetermineBehaviour();
        }

        private void OnDown()
        {

            // The back plate's animator is not null-checked because Awake always assigns it. The
            // icon and overlay are optional and are checked.
            if (backPlate.events.animateOnDown == ButtonElementEvents.PerformAction.Yes)
            {
                backPlate.guianimator.AnimateOnDown();
            }


            if (icon.guianimator != null)
            {
                if (icon.events.animateOnDown == ButtonElementEvents.PerformAction.Yes)
                {
                    icon.guianimator.AnimateOnDown();
                }
            }

            if (overlay.guianimator != null)
            {
                if (overlay.events.animateOnDown == ButtonElementEvents.PerformAction.Yes)
                {
                    overlay.guianimator.AnimateOnDown();
                }
            }

            CheckEventState(UIInputObject.InputPhase.Down);
        }


        private void CreateDownPFX()
        {
            backPlate.guianimator.AnimateOnDown();
        }

        private void AnimationComplete()
        {
            SetNewAnimState(AnimState.Inactive);
        }

        private void OnUp()
        {
            if (backPlate.events.animateOnUp == ButtonElementEvents.PerformAction.Yes)
            {
                backPlate.guianimator.AnimateOnUp();
            }

            if (icon.guianimator != null)
            {
                if (icon.events.animateOnUp == ButtonElementEvents.PerformAction.Yes)
                {
                    icon.guianimator.AnimateOnUp();
                }
            }

            if (overlay.guianimator != null)
            {
                if (overlay.events.animateOnUp == ButtonElementEvents.PerformAction.Yes)
                {
                    overlay.guianimator.AnimateOnUp();
                }
            }

            CheckEventState(UIInputObject.InputPhase.Up);
        }

        private void OnDrag()
        {

            CheckEventState(UIInputObject.InputPhase.Drag);
        }

        private void CheckEventState(UIInputObject.InputPhase p)
        {
            switch (p)
            {
                case UIInputObject.InputPhase.Down:

                    break;

                case UIInputObject.InputPhase.Up:

                    break;

                case UIInputObject.InputPhase.Drag:

                    break;
            }
        }

        /// <summary>
        /// Only Down, Up and Drag lead anywhere. Drop and None produce no animation.
        /// </summary>
        private void DetermineBehaviour()
        {
            switch (phase)
            {
                case UIInputObject.InputPhase.Down:
                    OnDown();
                    break;
                case UIInputObject.InputPhase.Up:
                    OnUp();
                    break;
                case UIInputObject.InputPhase.Drag:
                    OnDrag();
                    break;
            }
        }

        /// <summary>
        /// DestroyImmediate also works in edit mode. The icon fields keep pointing at the destroyed
        /// objects, and Unity's null check treats those as null, so OnDown and OnUp skip them.
        /// </summary>
        public void RemoveIcon()
        {
            DestroyImmediate(icon.container);
        }

        public void RemoveOverlay()
        {
            DestroyImmediate(overlay.container);
        }

        public void CreateOverlay()
        {
            GameObject go = NewEmptyElement();

            go.name = "Overlay";

            var t = go.GetComponent<RectTransform>();
            t.sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
            overlay.container = go;
            overlay.guianimator = go.AddComponent<UIElement>();
            // Unity UI draws later siblings on top, so the overlay is drawn above the other parts,
            // while CreateIcon's first-sibling icon is drawn beneath them.
            t.SetAsLastSibling();
            t.localPosition = Vector2.zero;
        }

        /// <summary>
        /// Setting transform.parent keeps the world position, so the anchored position and scale
        /// are reset afterwards to centre the element at unit scale.
        /// </summary>
        private GameObject NewEmptyElement()
        {
            GameObject go = (GameObject) Instantiate(Resources.Load("buttonelements/p_ui_emptyelement"));
            go.transform.parent = gameObject.transform;
            var t = go.GetComponent<RectTransform>();
            t.anchoredPosition = Vector2.zero;
            go.transform.localScale = Vector3.one;
            return go;
        }

        public void CreateIcon()
        {
            GameObject go = NewEmptyElement();
            go.name = "Icon";
            icon.container = go;
            icon.guianimator = go.AddComponent<UIElement>();
            var t = go.GetComponent<RectTransform>();
            t.SetAsFirstSibling(); // put the icon first!
            t.localPosition = Vector2.zero;
        }

        public void CreateLabel()
        {
            GameObject go = NewEmptyElement();
            go.name = "Label";
            // A GameObject can hold only one Graphic, so the prefab's Image must be gone before
            // Text is added. DestroyImmediate, unlike Destroy, removes it at once.
            DestroyImmediate(go.GetComponent<Image>());
            label = go.AddComponent<Text>();
            label.text = "Button Label";
            label.alignment = TextAnchor.MiddleCenter;
            var t = go.GetComponent<RectTransform>();
            t.localPosition = Vector2.zero;
        }

        /// <summary>
        /// The label field is not cleared, so calling this twice passes a destroyed object.
        /// </summary>
        public void RemoveLabel()
        {
            DestroyImmediate(label.gameObject);
        }
    }
}
