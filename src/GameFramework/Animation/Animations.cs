/*
 * Holds serialized per-animation defaults (name, base identifier, loop flag) and flags that choose
 * custom or base identifiers. BaseAnimationID exposes the fixed "anim_" prefix, which has no
 * setter.
 */
using UnityEngine;
using GameFramework.Core.Manifest;
using GameFramework.Core.Controllers;
using System;
using System.Collections.Generic;



namespace GameFramework.Animation
{
    [Serializable]
	public class Animations : MonoBehaviour
	{
		[Serializable]
		public class AnimationDefaults
		{
            public Animations.Name animName;
			public string baseIdentifier;
			public bool loop;
		}

		public List<AnimationDefaults> defaults = new List<AnimationDefaults> ();
        public enum Name {Idle, Walk, Run, Attack};
		public bool useCustomIdentifier = false;
		public bool useBaseAnimationID = true;
		private string baseAnimationID = "anim_";

		public string BaseAnimationID ()
		{
			return baseAnimationID;
		}

	}
}
