/*
 * Turns Lean Touch finger events into virtual hooks for subclasses and tells drags apart from taps
 * and releases. OnEnable and OnDisable attach and detach the handlers. Once a finger moves past a
 * distance threshold from where it started, OnDrag calls Dragging on every further move and
 * records that finger. While a drag is recorded, taps from any finger are dropped, and the
 * dragging finger's release clears the record instead of reaching FingerUp.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameFramework.Core.Controllers
{
    public class InputController : MonoBehaviour
    {
        private bool dragging;
        private Lean.Touch.LeanFinger draggingFinger;
        /// <summary>
        /// Percent of screen width that Awake uses to derive dragThreshold.
        /// </summary>
        private float dragScreenPCTThreshold = 25;
        /// <summary>
        /// The inspector value is overwritten in Awake; for example, a 1080-pixel-wide screen gives
        /// 1080 / 100 * 25 = 270 pixels.
        /// </summary>
        public float dragThreshold = 20;
        /// <summary>
        /// A drag that began over GUI needs 2.5 times the distance: 675 pixels on that 1080-pixel
        /// screen.
        /// </summary>
        private float overUIThresholdMultiplier = 2.5f;
        private bool debug = true;

        private void Awake()
        {
            dragThreshold = (Screen.width / 100.0f) * dragScreenPCTThreshold;
        }

        public virtual void OnEnable()
        {
            Lean.Touch.LeanTouch.OnFingerDrag += OnDrag;
            Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;
            Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
            Lean.Touch.LeanTouch.OnFingerTap += OnFingerTap;
        }

        public virtual void OnDisable()
        {
            Lean.Touch.LeanTouch.OnFingerDrag -= OnDrag;
            Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
            Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
            Lean.Touch.LeanTouch.OnFingerTap -= OnFingerTap;
        }

        private void OnDrag(Lean.Touch.LeanFinger lf)
        {
            if (debug == true) DebugTouchInput("OnDrag");
            //Single finger drag

            if (lf.GetDistance(lf.StartScreenPosition) > (lf.StartedOverGui ? dragThreshold * overUIThresholdMultiplier : dragThreshold))
            {
                // Runs on every drag update past the threshold, not only on the first crossing, so
                // Dragging receives the continuing movement.
                Dragging(lf);
                dragging = true;
                draggingFinger = lf;
            }
        }

        private void SoloDrag(Vector2 drag)
        {
        }

        private void OnFingerUp(Lean.Touch.LeanFinger lf)
        {
            // Matching the finger keeps a second finger's release from ending the drag; the drag's
            // own release returns early, so FingerUp never sees it.
            if (dragging == true && lf == draggingFinger)
            {
                dragging = false;
                return;
            }

            if (debug == true) DebugTouchInput("OnFingerUp");
            FingerUp(lf);
        }

        private void OnFingerDown(Lean.Touch.LeanFinger lf)
        {
            if (debug == true) DebugTouchInput("OnFingerDown");
            FingerDown(lf);
        }

        private void OnFingerTap(Lean.Touch.LeanFinger lf)
        {
            // Any tap is ignored while a drag is recorded, whichever finger it came from.
            if (dragging == true) return;
            if (debug == true) DebugTouchInput("OnFingerTap");
            FingerTap(lf);
        }

        private void OnFingerPinch(float p)
        {
            if (debug == true) DebugTouchInput("OnFingerPinch");
            FingerPinch(p);
        }

        private void DebugTouchInput(string s)
        {
        }

        private void OnTwist(float r)
        {
            if (debug == true) DebugTouchInput("OnTwist");
            FingerTwist(r);
        }

        public virtual void Dragging(Lean.Touch.LeanFinger lf)
        {
        }

        public virtual void FingerUp(Lean.Touch.LeanFinger f)
        {
        }

        public virtual void FingerDown(Lean.Touch.LeanFinger lf)
        {
        }

        public virtual void FingerTap(Lean.Touch.LeanFinger lf)
        {
        }

        public virtual void FingerPinch(float p)
        {
        }

        public virtual void FingerTwist(float r)
        {
        }
    }
}
