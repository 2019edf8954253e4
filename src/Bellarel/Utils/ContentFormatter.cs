/*
 * Static helpers that turn text values, possibly wrapped in double quotes, into strings, bools,
 * ints and Vector2s, plus a screen-shape check and a fixed date format string.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Bellarel.Utils
{
    public static class ContentFormatter
    {
        public static string ReturnFormattedString(string s)
        {
            // TrimStart and TrimEnd remove every leading and trailing quote rather than just one,
            // so ""abc" becomes abc; quotes inside the text are kept.
            string formattedString = s.TrimStart('"');  // removes double quotes from the beginning of the string
            formattedString = formattedString.TrimEnd('"'); // removes double quotes from the end of the string

            return formattedString;
        }

        public static bool ReturnBoolFromString(string s)
        {
            bool result = false;
            // Lowercasing lets Yes or TRUE match; any value outside the six cases logs an error
            // and returns false.
            string formattedString = ReturnFormattedString(s).ToLower();

            switch (formattedString)
            {
                case "1":
                    result = true;
                    break;

                case "0":
                    result = false;
                    break;

                case "yes":
                    result = true;
                    break;

                case "no":
                    result = false;
                    break;

                case "true":
                    result = true;
                    break;

                case "false":
                    result = false;
                    break;

                default:
                    Debug.LogError("CONTENT FORMATTER: ReturnBoolFromString : No matching case :" + formattedString);
                    break;
            }

            return result;
        }

        public static Vector2 ReturnVector2FromString(string s)
        {
            // Regex.Split keeps captured groups, so "(1.5, -2)" splits into "(", "1.5", ", ",
            // "-2", ")", which puts x at index 1 and y at index 3; text with fewer than two
            // numbers makes the indexing throw.
            string[] parts = System.Text.RegularExpressions.Regex.Split(s, "([-+]?[0-9]*\\.?[0-9]+)");
            float[] floats = new float[2];

            floats[0] = float.Parse(parts[1], CultureInfo.InvariantCulture); // x
            floats[1] = float.Parse(parts[3], CultureInfo.InvariantCulture); // y

            Vector2 returnedVector = new Vector2();
            returnedVector.x = floats[0];
            returnedVector.y = floats[1];

            return returnedVector;
        }

        public static int ReturnIntFromString (string s)
        {
            s = ReturnFormattedString(s);
            int tempInt = 0;
            // On text that is not an int, TryParse sets tempInt to 0, so 0 comes back without any
            // error.
            Int32.TryParse(s,out tempInt);

            return tempInt;
        }

        public static bool IsTallNarrowScreen()
        {
            bool tallNarrow = false;
            float aspectRatio = Camera.main.aspect;

            // Camera.main.aspect is width over height, so a 1080 by 2400 screen gives 0.45 and
            // counts as tall and narrow.
            if (aspectRatio < 0.5f)
            {
                tallNarrow = true;
            }

            return tallNarrow;
        }

        public static string DateFormatting ()
        {
            return "yyyy##MM##dd HH*mm*ss";
        }
    }
}
