/*
 * Names the colours that a colour profile maps to Color values.
 */
using UnityEngine;

namespace GameFramework.UI.ColourProfiles
{
    public class Colours
    {
        public enum Name 
        {
            White,
            Turquoise,
            DarkGreen,
            DarkRed,
            Black
        }
    }
}
