/*
 * Maps colour names to Color values set in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameFramework.UI.ColourProfiles
{
    public class ColourProfile : MonoBehaviour
    {
        [System.Serializable]
        public class Profile 
        {
            public Colours.Name colourName;
            public Color c;
        }

        public List<Profile> profiles = new List<Profile>();

        /// <summary>
        /// Returns the first entry whose name matches, so any later duplicates are ignored; with no
        /// match the result is white.
        /// </summary>
        public Color ReturnColor (Colours.Name requestColour)
        {
            Color c = Color.white;
            foreach(Profile p in profiles) 
            {
                if (p.colourName == requestColour) 
                {
                    c = p.c;
                    break;
                }
            }
            return c;
        }
    }
}
