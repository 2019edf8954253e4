using UnityEngine;

namespace Bellarel.Localisation
{
    public sealed class AppLanguage
    {
        //             THIS ACTIVE LANGUAGE CAN BE ACCESSED BY
        //       Bellarel.Localisation.AppLanguage.activeLanguage
        //           LanguageIDString() returns just the language ID as a string

        public static string activeLanguage = "EN"; // IN CASE WE CANT READ FROM FIREBASE - LANGUAGE SHOULD DEFAULT TO ENGLISH
        public delegate void OnAppLanguageUpdated(string iD);
        public static event OnAppLanguageUpdated AppLanguageUpdated;

        /// <summary>
        /// Nothing is validated, and subscribers are told even when the language is unchanged.
        /// </summary>
        public static void SetActiveLanguage(string newLanguage)
        {
            activeLanguage = newLanguage;

            // The null check stops a NullReferenceException when nothing has subscribed.
            if (AppLanguageUpdated != null)
            {
                AppLanguageUpdated(activeLanguage);
            }
        }

        public static string LanguageIDString()
        {
            return activeLanguage.ToString();
        }



    }
}
