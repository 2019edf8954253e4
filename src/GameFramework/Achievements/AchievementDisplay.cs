/*
 * Fills one achievement UI entry from an AchievementData record and places it under a parent
 * RectTransform. Awake caches the RectTransform and UIElement that SetParent, SetPosition,
 * ShowAchievement and HideAchievement use, so those calls need Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.UI.GUIDreams;



namespace GameFramework.Achievements
{
    public class AchievementDisplay : MonoBehaviour 
	{
		public Image 
		img_backplate,
		img_badge;

		public Text 
		label_header,
		label_description;

		private Achievements.Name achievementType;
		private RectTransform thisRectTransform;
		private UIElement uiElement;
		/// <summary>
		/// Set by SetAchievmentData and read by SetAchievementState when it loads the badge sprite.
		/// </summary>
		private string badgeFilename = string.Empty;
		/// <summary>
		/// Joined to the filename with no separator, so "ui/icons/achievements/" plus "badge01"
		/// loads "ui/icons/achievements/badge01" from a Resources folder.
		/// </summary>
		private string badgePath = "ui/icons/achievements/";
		private Vector3 startScale = Vector3.zero;

		private void Awake ()
		{
			thisRectTransform = GetComponent<RectTransform> ();
			uiElement = GetComponent<UIElement> ();
		}


		public void SetAchievmentData (DefaultAchievementData.AchievementData achievement)
		{
			SetHeader (achievement.label_heading);
			SetDescription (achievement.label_description);
			badgeFilename = achievement.icon_filename;
			achievementType = achievement.achievementType;
		}


		private void SetHeader (string header)
		{
			label_header.text = header;
		}


		private void SetDescription (string description)
		{
			label_description.text = description;
		}


		private void SetBadgeGraphic (string filename)
		{
			// When no Sprite exists at that path the result is null, and the badge Image is left
			// with no sprite.
			Sprite sprite = Resources.Load (badgePath + filename, typeof (Sprite)) as Sprite;
			img_badge.sprite = sprite;
		}


		public void SetParent (RectTransform parent)
		{
			thisRectTransform.parent = parent;
			// The scale is reset to zero after re-parenting, so the entry stays collapsed until
			// something scales it up.
			thisRectTransform.localScale = startScale;
		}


		public void SetPosition (Vector2 pos)
		{
			// Z is forced to 0 so the entry sits in its parent's plane.
			thisRectTransform.localPosition = new Vector3 (pos.x, pos.y, 0);
		}


		public void SetAchievementState ()
		{
			bool state = false;

			if (state)
			{
				SetBadgeGraphic (badgeFilename);
			}
		}


		public void ShowAchievement ()
		{
			uiElement.AnimateIn ();
		}


		public void HideAchievement ()
		{
			uiElement.AnimateOut ();
		}

		public void ResetDisplay ()
		{

		}
	}
}
