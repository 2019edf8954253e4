/*
 * Picks the Firebase Realtime Database URL for the running build and tracks the connection state,
 * raising static events as it changes. Awake stores the singleton and keeps it across scenes. When
 * the device has a network, Awake runs Firebase's dependency check, and its result on the main
 * thread moves the state to ReadyToConnect or NotConnected. UpdateConnectionStatus stores each
 * state, calls Connect on ReadyToConnect, and notifies listeners. Connect sets the database URL
 * from the editor, debug-build or production setting, then marks the state Connected only if it
 * was ReadyToConnect.
 */
using System;
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Unity.Editor;

public sealed class FirebaseConnection : MonoBehaviour
{
    private static FirebaseConnection i;

    public static FirebaseConnection Instance
    {
        get
        {
            if (i == null)
                return null;

            return i;
        }
    }


    public delegate void OnFirebaseEvent();
    /// <summary>
    /// These are static, so listeners can subscribe before the instance exists. They are raised
    /// only when the state is set to Connected or Disconnected.
    /// </summary>
    public static event OnFirebaseEvent ConnectedToFirebase;
    public static event OnFirebaseEvent DisconnectedFromFirebase;


    public delegate void OnFirebaseConnectionEvent(DatabaseStates.CONNECTION state);
    /// <summary>
    /// Raised after every state change with the state held at that moment, which can differ from
    /// the one passed in when a nested change ran first.
    /// </summary>
    public static event OnFirebaseConnectionEvent FirebaseConnectionChange;

    [SerializeField] DatabaseReference baseNode;

    private DatabaseStates.CONNECTION connectionState;


    private string firebase_live = "https://live-db.example/";
    private string firebase_dev = "https://dev-db.example/";
    private string firebase_client = "https://client-preview-db.example/";
    private string firebase_staging = "https://staging-db.example/";


    /// <summary>
    /// Copied from Debug.isDebugBuild in Awake; outside the editor, Connect uses it to choose
    /// between the development and production settings.
    /// </summary>
    bool isDebug;

    /// <summary>
    /// Without an inspector value, the editor and development settings fall back to Development,
    /// the enum's first member, while the production one starts as Live.
    /// </summary>
    [Tooltip("The database used in the editor")]
    public StorySignDatabases databaseToUseInEditor;

    [Tooltip("The database used in builds. NOTE: only affects debug builds. ")]
    public StorySignDatabases databaseToUseInDevelopmentBuilds;

    [Tooltip("The database used in the Production builds - MUST BE SET TO LIVE FOR RELEASES")]
    public StorySignDatabases databaseToUseInProductionBuilds = StorySignDatabases.Live;


    void Awake()
    {
        i = this;
        isDebug = Debug.isDebugBuild;
        DontDestroyOnLoad(this.gameObject);

        // With no network, the dependency check and Connect are skipped, and Awake does not try
        // again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UpdateConnectionStatus(DatabaseStates.CONNECTION.NotConnected);
            return;
        }

        // The continuation runs on the main thread, as do the state changes and event handlers
        // raised from it.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            // Reading Result here does not block, since the continuation runs only after the task
            // has finished.
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                UpdateConnectionStatus(DatabaseStates.CONNECTION.ReadyToConnect);
            }
            else
            {
                Debug.LogError(System.String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                UpdateConnectionStatus(DatabaseStates.CONNECTION.NotConnected);
            }
        });



    }



    private void UpdateConnectionStatus(DatabaseStates.CONNECTION state)
    {
        connectionState = state;

        switch (connectionState)
        {
            case DatabaseStates.CONNECTION.NotConnected:
                break;
            case DatabaseStates.CONNECTION.ReadyToConnect:
                // Connect to firebase
                Connect();
                break;
            case DatabaseStates.CONNECTION.Connecting:
                break;
            case DatabaseStates.CONNECTION.Connected:
                if(ConnectedToFirebase != null)
                {
                    ConnectedToFirebase();
                }
                break;
            case DatabaseStates.CONNECTION.Failed:
                break;
            case DatabaseStates.CONNECTION.Disconnected:
                if (DisconnectedFromFirebase != null)
                {
                    DisconnectedFromFirebase();
                }
                break;
        }

        // Nested calls reach this line. ReadyToConnect runs Connect, which sets Connected, raises
        // ConnectedToFirebase and FirebaseConnectionChange(Connected), and returns. This call then
        // raises FirebaseConnectionChange with the current state, Connected, so listeners see
        // Connected twice and never ReadyToConnect.
        if (FirebaseConnectionChange != null)
        {
            FirebaseConnectionChange(connectionState);
        }

    }

    /// <summary>
    /// True only in the Connected state; every other state gives false.
    /// </summary>
    public bool ConnectionStatus()
    {
        if (connectionState == DatabaseStates.CONNECTION.Connected)
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    public enum StorySignDatabases
    {
        Development,
        Staging,
        ClientPreview,
        Live
    }



    /// <summary>
    /// Attempts to connect to the database.
    /// </summary>
    public void Connect()
    {


        // The editor, a debug build and a release build each read their own inspector setting. All
        // three switches map the same four members to the same four URLs, and a value outside them
        // leaves the URL unchanged.
        if (Application.isEditor)
        {
            // Reads the setting through Instance, the object stored by the most recent Awake,
            // rather than through this.
            var instance = FirebaseConnection.Instance;

            switch (instance.databaseToUseInEditor)
            {
                case StorySignDatabases.Live:
                    Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_live);
                    break;
                case StorySignDatabases.Staging:
                    Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_staging);
                    break;

                case StorySignDatabases.Development:
                    Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_dev);
                    break;
                case StorySignDatabases.ClientPreview:
                    Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_client);
                    break;
            }

        }
        else
        {
            if (isDebug)
            {
                var instance = FirebaseConnection.Instance;

                switch (instance.databaseToUseInDevelopmentBuilds)
                {
                    case StorySignDatabases.Live:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_live);
                        break;
                    case StorySignDatabases.Staging:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_staging);
                        break;

                    case StorySignDatabases.Development:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_dev);
                        break;
                    case StorySignDatabases.ClientPreview:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_client);
                        break;
                }

            }
            else
            {
                var instance = FirebaseConnection.Instance;

                switch (instance.databaseToUseInProductionBuilds)
                {
                    case StorySignDatabases.Live:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_live);
                        break;
                    case StorySignDatabases.Staging:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_staging);
                        break;

                    case StorySignDatabases.Development:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_dev);
                        break;
                    case StorySignDatabases.ClientPreview:
                        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, firebase_client);
                        break;
                }
            }
        }
        // Logs the URL now set on the default app, which shows which database was selected.
        Debug.Log("DATABASE " + Firebase.Unity.Editor.FirebaseEditorExtensions.GetEditorDatabaseUrl(FirebaseApp.DefaultInstance));
        // Connected needs no reply from the server here, because only the prior state decides. A
        // call made while ReadyToConnect, as from UpdateConnectionStatus, becomes Connected. A
        // call made in any other state still sets the URL and then sets NotConnected.
        if (connectionState == DatabaseStates.CONNECTION.ReadyToConnect)
        {
            UpdateConnectionStatus(DatabaseStates.CONNECTION.Connected);
        }
        else
        {
            UpdateConnectionStatus(DatabaseStates.CONNECTION.NotConnected);
        }

    }

    /// <summary>
    /// Unlike ConnectionStatus, returns the full state, so callers can tell NotConnected from
    /// ReadyToConnect.
    /// </summary>
    public DatabaseStates.CONNECTION CurrentConnectionState()
    {
        return connectionState;
    }
}
