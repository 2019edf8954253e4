/*
 * Declares an EnvironmentController subclass that adds nothing beyond an empty constructor.
 */
using UnityEngine;
using GameFramework.Core;
using GameFramework.Core.Controllers;


namespace GameFramework.Evironment
{
	public class RegisterEnvironment : EnvironmentController
	{
        // Use this for initialization
        public RegisterEnvironment()
        {
        }
    }
}
