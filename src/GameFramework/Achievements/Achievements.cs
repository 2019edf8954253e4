/*
 * Holds the Name enum that identifies achievements; an unset field of this type defaults to None.
 */
using System;
using GameFramework.Core;
using GameFramework.Core.Controllers;
using VoxelBusters.RuntimeSerialization;


namespace GameFramework.Achievements
{
	[Serializable]
	[RuntimeSerializable(null, true, false)]
	public class Achievements : object
	{
		public enum Name
		{
			None,
			AchievementOne,
			AchievementTwo
		}
	}
}
