/*
 * Shows the application version followed by a short code for the database that FirebaseConnection
 * is set to use. Start chooses one of three settings by build kind: the editor setting, the
 * development-build setting when Debug.isDebugBuild is true, or the production setting otherwise.
 * Each of the four known databases maps to L, S, D or CP, and the result is written once to the
 * required TextMeshProUGUI.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))] // auto adds a TMPUI component to the game object it's attached to
public sealed class ApplicationVersionNumber : MonoBehaviour {

    private TextMeshProUGUI label;

    // Use this for initialization
    void Start()
    {
        label = GetComponent<TextMeshProUGUI>();
        // Stays empty if the chosen setting matches none of the cases below, which leaves only a
        // trailing space after the version.
        string version = string.Empty;

        if (Application.isEditor)
        {
            // FirebaseConnection.Instance must already exist when Start runs.
            switch (FirebaseConnection.Instance.databaseToUseInEditor)
            {
                case FirebaseConnection.StorySignDatabases.Live:
                    version = "L";
                    break;
                case FirebaseConnection.StorySignDatabases.Staging:
                    version = "S";
                    break;
                case FirebaseConnection.StorySignDatabases.Development:
                    version = "D";
                    break;
                case FirebaseConnection.StorySignDatabases.ClientPreview:
                    version = "CP";
                    break;

            }
        }

        else
        {
            // Outside the editor a development build reads its own setting, so development and
            // release builds of the same code can point at different databases.
            if (Debug.isDebugBuild)
            {
                switch (FirebaseConnection.Instance.databaseToUseInDevelopmentBuilds)
                {
                    case FirebaseConnection.StorySignDatabases.Live:
                        version = "L";
                        break;
                    case FirebaseConnection.StorySignDatabases.Staging:
                        version = "S";
                        break;
                    case FirebaseConnection.StorySignDatabases.Development:
                        version = "D";
                        break;
                    case FirebaseConnection.StorySignDatabases.ClientPreview:
                        version = "CP";
                        break;

                }
            }

            else
            {
                switch (FirebaseConnection.Instance.databaseToUseInProductionBuilds)
                {
                    case FirebaseConnection.StorySignDatabases.Live:
                        version = "L";
                        break;
                    case FirebaseConnection.StorySignDatabases.Staging:
                        version = "S";
                        break;
                    case FirebaseConnection.StorySignDatabases.Development:
                        version = "D";
                        break;
                    case FirebaseConnection.StorySignDatabases.ClientPreview:
                        version = "CP";
                        break;

                }
            }
        }
        
        // The label reads Application.version, a space, then the code, such as S for staging; it
        // is set only in Start, so a later change to the setting is not shown.
        label.text = Application.version + " " + version;
    }



}
