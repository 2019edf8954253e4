/*
 * Plays UIElement animation steps. Each AnimationData is dispatched on its eventType to a
 * LeanTween tween, a delayed coroutine, a canvas particle effect, a MasterAudio sound, or an
 * animation call on another UIElement. One runtime object, created the first time Instance is
 * read, hosts every coroutine started here, so those delayed steps stop if that object is
 * destroyed. Prefab steps take another UIElement and replay every step from one of its animation
 * lists against the same target, going back through Animate. The tween helpers share one loop
 * scheme: no loop, or clamp or ping-pong looping with a count applied only when it is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameFramework.UI.CanvasPFX;
using DarkTonic.MasterAudio;

namespace GameFramework.UI.GUIDreams
{
    public class GUIDreamsRuntime : MonoBehaviour
    {
        /// <summary>
        /// Creates a new GameObject holding the runtime the first time it is read. Unity's null
        /// check also treats a destroyed instance as null, so a replacement is built once the old
        /// object has been destroyed.
        /// </summary>
        public static GUIDreamsRuntime Instance
        {
            get
            {
                if(instance == null)
                {
                    GameObject go = new GameObject();
                    instance = go.AddComponent<GUIDreamsRuntime>();
                    go.name = "GUIDreamsRuntime";
                    return instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Backing field for Instance; being static, one runtime serves every caller.
        /// </summary>
        private static GUIDreamsRuntime instance;

        #region Animations / Tweens
        /// <summary>
        /// Public entry point for one animation step. Prefab steps call back into it for each step
        /// they replay, so nested prefabs are handled by recursion.
        /// </summary>
        public void Animate(UIElement.AnimationData d, GameObject gameObjectReference)
        {
            DetermineAnimation(d, gameObjectReference);
        }
        
        private void DetermineAnimation(UIElement.AnimationData animData, GameObject gameObjectReference)
        {
            // A step whose type matches no case does nothing.
            switch (animData.eventType)
            {
                case UIElement.AnimationEventType.Position:
                    // Position moves the RectTransform stored in the step, not
                    // gameObjectReference, so that field must be set for this type.
                    AnimateRectPosition(animData.pos, animData.time, animData.delay, animData.easing, animData.rectTransform,
                        animData.loop,animData.looptype,animData.loopCount);
                    break;
                case UIElement.AnimationEventType.RotateBy:
                    AnimateRotationBy(animData.moveVal, animData.axis, animData.time, animData.delay, animData.easing, gameObjectReference,
                        animData.loop,animData.looptype,animData.loopCount);
                    break;
                case UIElement.AnimationEventType.RotateTo:
                    AnimateRotationTo(animData.rotation, animData.time, animData.delay, animData.easing, gameObjectReference,
                        animData.loop,animData.looptype,animData.loopCount);
                    break;
                case UIElement.AnimationEventType.Scale:
                    AnimateScale(animData.scale, animData.time, animData.delay, animData.easing, gameObjectReference,
                        animData.loop,animData.looptype,animData.loopCount);
                    break;
                case UIElement.AnimationEventType.Alpha_CanvasGroup:
                    // Alpha likewise targets the step's own CanvasGroup rather than
                    // gameObjectReference.
                    AnimateCanvasAlpha(animData.alphaTo, animData.time, animData.delay, animData.easing, animData.canvasGroup,animData.loop,animData.looptype,animData.loopCount);
                    break;
                case UIElement.AnimationEventType.PlayLocalPFX:
                    // Local particle systems wait out the delay in a coroutine on this runtime
                    // object before playing.
                    StartCoroutine(PlayLocalPFX(animData.localPFX,animData.delay));
                    break;
                case UIElement.AnimationEventType.LocalCanvasPFX:
                    // LocalCanvasPFX hands the target's RectTransform to CanvasPFXManager together
                    // with the step's localPFX, display order and delay. CanvasPFX passes
                    // pfxlocation instead.
                    CanvasPFXManager.Instance.AddPFXToCanvasAndTrackUIElement(gameObjectReference.GetComponent<RectTransform>(),animData.localPFX, animData.displayOrder, animData.delay);
                    break;
                case UIElement.AnimationEventType.CanvasPFX:
                    CanvasPFXManager.Instance.AddPFXToCanvasAndTrackUIElementAndReturnPFX(gameObjectReference.GetComponent<RectTransform>(),animData.pfxlocation, animData.displayOrder, animData.delay);
                    break;
                case UIElement.AnimationEventType.MasterAudio:
                    // The sound plays at once; neither the step's delay nor its time is applied.
                    MasterAudio.PlaySound(animData.masterAudioGroupName);
                    break;
                case UIElement.AnimationEventType.Fill:
                    // With useCurrentFillValue the start value is the image's fill at dispatch
                    // time, otherwise fillFrom. FromTo uses this value, while To rereads the
                    // current fill itself.
                    AnimateFill(animData.fillType,animData.fillImage,animData.fillto,!animData.useCurrentFillValue ? animData.fillFrom : animData.fillImage.fillAmount,animData.time,animData.delay,animData.easing,gameObjectReference);
                    break;
                case UIElement.AnimationEventType.ChangeImage_Resources:
                    StartCoroutine(SwitchImage(animData.imageHolder, animData.imageLocationAndName, animData.delay));
                    break;
                case UIElement.AnimationEventType.ChangeImage_Sprite:
                    StartCoroutine(SwitchImage(animData.imageHolder, animData.replacementSprite, animData.delay));
                    break;
                case UIElement.AnimationEventType.AnimationPrefab_Resources:
                    // Loads a UIElement by Resources path, given without extension, and replays
                    // one of its animation lists on this step's target object.
                    Object t = Resources.Load(animData.animationPrefabLocationAndName, typeof(UIElement));
                    UIElement uie = (UIElement)t;
                    LoadAnimationDataFromPrefab(uie,animData.prefabAnimationEventType,gameObjectReference);
                    break;
                case UIElement.AnimationEventType.AnimationPrefab_DirectReference:
                    // Same replay as the Resources case, with the UIElement referenced directly on
                    // the step.
                    UIElement uiel = animData.prefabAnimation;
                    LoadAnimationDataFromPrefab(uiel,animData.prefabAnimationEventType,gameObjectReference);
                    break;
                case UIElement.AnimationEventType.TriggerUIElement:
                    // Drives another UIElement directly. Highlight is a coroutine, so it runs on
                    // this runtime object rather than on the triggered element.
                    switch (animData.prefabAnimationEventType)
                    {
                        case UIElement.Action.AnimateDown:
                            animData.uiElementToTrigger.AnimateOnDown();
                            break;
                        case UIElement.Action.AnimateIn:
                            animData.uiElementToTrigger.AnimateIn();
                            break;
                        case UIElement.Action.AnimateOut:
                            animData.uiElementToTrigger.AnimateOut();
                            break;
                        case UIElement.Action.AnimateUp:
                            animData.uiElementToTrigger.AnimateOnUp();
                            break;
                        case UIElement.Action.Highlight:
                            StartCoroutine(animData.uiElementToTrigger.Highlight());
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the list matching the action and feeds every step in it to Animate with the
        /// caller's gameObjectReference. The prefab therefore supplies only animation data and the
        /// current object is what moves. The exception is steps that carry their own target, such
        /// as a Position step's RectTransform or an Alpha step's CanvasGroup.
        /// </summary>
        private void LoadAnimationDataFromPrefab(UIElement newGUIElementData, UIElement.Action action, GameObject gameObjectReference)
        {
            switch (action)
            {
                case UIElement.Action.AnimateDown:
                    foreach (var data in newGUIElementData.animateOnDown.elementAnimation)
                    {
                        Animate(data, gameObjectReference);
                    }
                    break;
                case UIElement.Action.AnimateIn:
                    foreach (var data in newGUIElementData.animationIn.elementAnimation)
                    {
                        Animate(data, gameObjectReference);
                    }
                    break;
                case UIElement.Action.AnimateOut:
                    foreach (var data in newGUIElementData.animationOut.elementAnimation)
                    {
                        Animate(data, gameObjectReference);
                    }
                    break;
                case UIElement.Action.AnimateUp:
                    foreach (var data in newGUIElementData.animateOnUp.elementAnimation)
                    {
                        Animate(data, gameObjectReference);
                    }
                    break;
                case UIElement.Action.Highlight:
                    foreach (var data in newGUIElementData.animatehighlight.elementAnimation)
                    {
                        Animate(data, gameObjectReference);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Loads the sprite after the delay. Resources.Load returns null for a missing path, and
        /// the cast then leaves the image with no sprite.
        /// </summary>
        IEnumerator SwitchImage(Image holder,string location,float d)
        {
            yield return new WaitForSeconds(d);
            Object t = Resources.Load(location, typeof(Sprite));
            holder.sprite = (Sprite)t;
        }
        
        /// <summary>
        /// Same as the Resources version, but the sprite is already referenced, so nothing is
        /// loaded.
        /// </summary>
        IEnumerator SwitchImage(Image holder,Sprite sp,float d)
        {
            yield return new WaitForSeconds(d);
            holder.sprite = sp;
        }
        
        IEnumerator PlayLocalPFX(ParticleSystem pfx,float delay)
        {
            yield return new WaitForSeconds(delay);
            pfx.Play();
        }
        
        /// <summary>
        /// Looping uses LeanTween clamp or ping-pong. A positive loopCount is passed on, so 3 with
        /// PingPong calls setLoopCount(3), while zero or less leaves the count unset and the tween
        /// loops without end. A loop type that neither case handles starts no tween at all.
        /// </summary>
        void AnimateRectPosition (Vector3 pos, float time, float delay, LeanTweenType easing, RectTransform rectTransform, bool loop,UIElement.LoopType loopType,int loopCount) 
        {
            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.move (rectTransform, pos, time).setDelay (delay).setEase (easing).setLoopClamp();
                        else
                            LeanTween.move (rectTransform, pos, time).setDelay (delay).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.move (rectTransform, pos, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.move (rectTransform, pos, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.move (rectTransform, pos, time).setDelay (delay).setEase (easing);
            }
        }

        /// <summary>
        /// Uses the same loop handling as AnimateRectPosition, but moves the object's Transform in
        /// local space.
        /// </summary>
        void AnimatePosition (Vector3 pos, float time, float delay, LeanTweenType easing, GameObject gameObjectReference,bool loop,UIElement.LoopType loopType,int loopCount) 
        {
            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.moveLocal (gameObjectReference, pos, time).setDelay (delay).setEase (easing).setEase (easing).setLoopClamp();
                        else
                            LeanTween.moveLocal (gameObjectReference, pos, time).setDelay (delay).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.moveLocal (gameObjectReference, pos, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.moveLocal (gameObjectReference, pos, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.moveLocal (gameObjectReference, pos, time).setDelay (delay).setEase (easing);
            }
        }

        /// <summary>
        /// Only the z component of rot is used: the tween turns the object to that angle around z,
        /// and x and y are ignored.
        /// </summary>
        void AnimateRotationTo (Vector3 rot, float time, float delay, LeanTweenType easing, GameObject gameObjectReference,bool loop,UIElement.LoopType loopType,int loopCount) 
        {


            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.rotateZ (gameObjectReference, rot.z, time).setDelay (delay).setEase (easing).setEase (easing).setLoopClamp();
                        else
                            LeanTween.rotateZ (gameObjectReference, rot.z, time).setDelay (delay).setEase (easing).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.rotateZ (gameObjectReference, rot.z, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.rotateZ (gameObjectReference, rot.z, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.rotateZ (gameObjectReference, rot.z, time).setDelay (delay).setEase (easing);
            }
        }

        void AnimateRotationBy (float rot, UIElement.Axis axis, float time, float delay, LeanTweenType easing, GameObject gameObjectReference,bool loop,UIElement.LoopType loopType,int loopCount) 
        {
            // Forward is the default when axis matches none of the three cases.
            Vector3 ax = Vector3.forward;
            switch (axis) 
            {
                case UIElement.Axis.Forward:
                    ax = Vector3.forward;
                    break;
                case UIElement.Axis.Up:
                    ax = Vector3.up;
                    break;
                case UIElement.Axis.Right:
                    ax = Vector3.right;
                    break;
            }

            // rot is an amount to turn by around ax, not a target angle. For example, 90 with Up
            // turns the object a quarter turn about the up axis over time seconds.
            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.rotateAround(gameObjectReference, ax, rot, time).setDelay (delay).setEase (easing).setLoopClamp();
                        else
                            LeanTween.rotateAround(gameObjectReference, ax, rot, time).setDelay (delay).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.rotateAround(gameObjectReference, ax, rot, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.rotateAround(gameObjectReference, ax, rot, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.rotateAround(gameObjectReference, ax, rot, time).setDelay (delay).setEase (easing);
            }
        }

        /// <summary>
        /// Scales to the given absolute scale with the shared loop handling.
        /// </summary>
        void AnimateScale (Vector3 scale, float time, float delay, LeanTweenType easing, GameObject gameObjectReference,bool loop,UIElement.LoopType loopType,int loopCount) 
        {
            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.scale (gameObjectReference, scale, time).setDelay (delay).setEase (easing).setLoopClamp();
                        else
                            LeanTween.scale (gameObjectReference, scale, time).setDelay (delay).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.scale (gameObjectReference, scale, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.scale (gameObjectReference, scale, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.scale (gameObjectReference, scale, time).setDelay (delay).setEase (easing);
            }
        }
        
        /// <summary>
        /// Fades the CanvasGroup's alpha to the target value with the shared loop handling.
        /// </summary>
        void AnimateCanvasAlpha (float to, float time, float delay, LeanTweenType easing, CanvasGroup canvasGroup,bool loop,UIElement.LoopType loopType,int loopCount)
        {
            if(loop)
            {
                switch (loopType)
                {
                    case UIElement.LoopType.Clamp:
                        if(loopCount <= 0)
                            LeanTween.alphaCanvas (canvasGroup, to, time).setDelay (delay).setEase (easing).setLoopClamp();
                        else
                            LeanTween.alphaCanvas (canvasGroup, to, time).setDelay (delay).setEase (easing).setLoopClamp().setLoopCount(loopCount);
                        break;
                    case UIElement.LoopType.PingPong:
                        if(loopCount > 0)
                            LeanTween.alphaCanvas (canvasGroup, to, time).setDelay (delay).setEase (easing).setLoopPingPong().setLoopCount(loopCount);
                        else
                            LeanTween.alphaCanvas (canvasGroup, to, time).setDelay (delay).setEase (easing).setLoopPingPong();
                        break;
                }
            }
            else
            {
                LeanTween.alphaCanvas (canvasGroup, to, time).setDelay (delay).setEase (easing);
            }
        }
        
        /// <summary>
        /// Update callback for fill tweens. LeanTween passes the Image given to setOnUpdateParam in
        /// as o, so each tween writes to its own image.
        /// </summary>
        void UpdateFillValue (float v, object o)
        {
            Image r = o as Image;
            r.fillAmount = v;
        }
        
        /// <summary>
        /// Fill tweens are value tweens owned by gameObjectReference, so cancelling the tweens on
        /// that object also stops them.
        /// </summary>
        void AnimateFill (UIElement.FillType fillType, Image fillImage, float to, float from, float time, float delay, LeanTweenType easing,GameObject gameObjectReference)
        {
            switch (fillType) 
            {
                case UIElement.FillType.FromTo:
                    LeanTween.value (gameObjectReference, from, to, time).setEase (easing).setDelay (delay).setOnUpdate (UpdateFillValue).setOnUpdateParam (fillImage);
                    break;
                case UIElement.FillType.To:
                    // To reads the fill when the tween is created, before the delay. Any change to
                    // the fill during the delay is overwritten once the tween starts from that
                    // older value.
                    float f = fillImage.fillAmount;
                    LeanTween.value (gameObjectReference, f, to, time).setEase (easing).setDelay (delay).setOnUpdate (UpdateFillValue).setOnUpdateParam (fillImage);
                    break;
            }
        }
        #endregion
    }
}
