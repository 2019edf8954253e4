using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;


namespace DG.Tweening
{
	/// <summary>
	/// Tween spiral extensions.
	/// </summary>
	static public class DOTweenProShortcuts 
	{

		/// <summary>
		/// Builds a SpiralPlugin when the class is first used.
		/// </summary>
		static DOTweenProShortcuts () 
		{
			DG.Tweening.Plugins.SpiralPlugin spiralPluginE = new DG.Tweening.Plugins.SpiralPlugin ();
		}
	    

		/// <summary>
		/// Tweens a transform's localPosition in a spiral motion
		/// </summary>
		/// <param name="target">The Transform to animate.</param>
		/// <param name="duration">The duration of the tween.</param>
		/// <param name="axis">Axis of motion (default is <see cref="Vector3.forward"/>). Must be non-zero.</param>
		/// <param name="mode">Whether to insert the depth axis (<see cref="SpiralMode.Expand"/>) or return to the original position (<see cref="SpiralMode.Contract"/>) at the end of the tween. Default is <see cref="SpiralMode.Expand"/></param>
		/// <param name="speed">Rotation speed. Higher values will spin faster. Must be greater than 0. Default is 1.</param>
		/// <param name="frequency">Noisiness of the spiral. Higher values are more frequent and noisier. Must be greater than 0. Default is 10.</param>
		/// <param name="depth">The depth on <paramref name="axis"/> Zero uses the distance between start and end points. Default is 0.</param>
		/// <param name="snapping">If TRUE the tween will smoothly snap all values to integers. Default is FALSE.</param>
		static public Tweener DOSpiral (
			this Transform target, float duration, Vector3? axis = null,
			DG.Tweening.SpiralMode mode = DG.Tweening.SpiralMode.Expand,
			float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
		{
			// A speed of zero would produce no rotation, so it is replaced with 1.
			if (Mathf.Approximately (speed, 0)) 
			{
				speed = 1;
			}
			// Default
			if (axis == null || (axis.HasValue && axis.Value == Vector3.zero)) 
			{
				axis = Vector3.forward;
			}
			// The axis is passed as the end value; the plugin reads the options set below.
			// SetTarget lets DOTween kill it by transform.
			TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.SpiralOptions> t = DOTween.To (DG.Tweening.Plugins.SpiralPlugin.Get (), () => target.localPosition, x => target.localPosition = x, axis.Value, duration).SetTarget (target);
			t.plugOptions.mode = mode;
			t.plugOptions.speed = speed;
			t.plugOptions.frequency = frequency;
			t.plugOptions.depth = depth;
			t.plugOptions.snapping = snapping;


			return t;
		}


		/// <summary>
		/// Tweens a rigidbody's position in a spiral motion
		/// </summary>
		/// <param name="target">The Transform to animate.</param>
		/// <param name="duration">The duration of the tween.</param>
		/// <param name="axis">Axis of motion (default is <see cref="Vector3.forward"/>). Must be non-zero.</param>
		/// <param name="mode">Whether to insert the depth axis (<see cref="SpiralMode.Expand"/>) or return to the original position (<see cref="SpiralMode.Contract"/>) at the end of the tween. Default is <see cref="SpiralMode.Expand"/></param>
		/// <param name="speed">Rotation speed. Higher values will spin faster. Must be greater than 0. Default is 1.</param>
		/// <param name="frequency">Noisiness of the spiral. Higher values are more frequent and noisier. Must be greater than 0. Default is 10.</param>
		/// <param name="depth">The depth on <paramref name="axis"/> Zero uses the distance between start and end points. Default is 0.</param>
		/// <param name="snapping">If TRUE the tween will smoothly snap all values to integers. Default is FALSE.</param>
		static public Tweener DOSpiral (
			this Rigidbody target, float duration, Vector3? axis = null,
			DG.Tweening.SpiralMode mode = DG.Tweening.SpiralMode.Expand,
			float speed = 1, float frequency = 10, float depth = 0, bool snapping = false)
		{
			if (Mathf.Approximately (speed, 0)) 
			{
				speed = 1;
			}
			// Default
			if (axis == null || (axis.HasValue && axis.Value == Vector3.zero)) 
			{
				axis = Vector3.forward;
			}
			// Moves through Rigidbody.MovePosition so physics interpolation and collisions follow
			// the motion; uses world position, not local.
			TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.SpiralOptions> t = DOTween.To (DG.Tweening.Plugins.SpiralPlugin.Get (), () => target.position, target.MovePosition, axis.Value, duration).SetTarget(target);
			t.plugOptions.mode = mode;
			t.plugOptions.speed = speed;
			t.plugOptions.frequency = frequency;
			t.plugOptions.depth = depth;
			t.plugOptions.snapping = snapping;

			return t;
		}

	}
}
