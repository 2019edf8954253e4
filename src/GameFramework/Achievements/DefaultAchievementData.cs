/*
 * An inspector-editable list of achievement records whose heading, description, icon filename and
 * type AchievementDisplay.SetAchievmentData copies into its labels and fields.
 */
using UnityEngine;
using GameFramework.UI.GUIDreams;
using DG.Tweening;
using System;
using System.Collections.Generic;



namespace GameFramework.Achievements
{
	public class DefaultAchievementData : MonoBehaviour 
	{
		[Serializable]
		public class AchievementData
		{
			public Achievements.Name achievementType;
			public string label_heading = string.Empty;
			public string label_description = string.Empty;
			public string icon_filename = string.Empty;
		}
		public List<AchievementData> achievementsData = new List<AchievementData>();
	}
}
