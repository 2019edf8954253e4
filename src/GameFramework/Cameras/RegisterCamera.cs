/*
 * On Awake, hands the inspector-assigned camera and this transform to CameraController, whose
 * Instance must already exist because it is never created here.
 */
using UnityEngine;
using GameFramework.Cameras;

namespace GameFramework.Cameras 
{
	public class RegisterCamera : MonoBehaviour 
	{
		public Camera thisCamera;
		private Transform thisTransform;

		private void Awake ()
		{
			thisTransform = transform;
			Register ();
		}

		private void Register ()
		{
			CameraController.Instance.RegisterGameCamera (thisCamera, thisTransform);
		}

	}
}
