/*
 * Shows either the connection state from FirebaseConnection or the update state from
 * GetFirebaseData in a required TextMeshProUGUI, chosen by updateType. On enable it writes a
 * starting state and subscribes to the matching static event. On disable it unsubscribes the same
 * handler, so a disabled label stops receiving updates.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))] // auto adds a TMPUI component to the game object it's attached to
public sealed class DisplayConnectionStatus : MonoBehaviour {

    public enum DatabaseUpdateType
    {
        Connection,
        Update
    }
    public DatabaseUpdateType updateType;

    private TextMeshProUGUI label;

    private string prefix_connection = "Connection Status :";
    private string prefix_update = "Update State : ";

    private void Awake()
    {
        label = GetComponent<TextMeshProUGUI>();
    }


    private void OnEnable()
    {
        switch (updateType)
        {
            case DatabaseUpdateType.Connection:
                // Written before subscribing, so the label shows NotConnected until the first
                // event arrives instead of stale text.
                ConnectionState(DatabaseStates.CONNECTION.NotConnected);
                FirebaseConnection.FirebaseConnectionChange += ConnectionState;
                break;

            case DatabaseUpdateType.Update:
                UpdateState(DatabaseStates.UpdateState.None);
                GetFirebaseData.StateChange += UpdateState;
                break;

        }



    }

    private void OnDisable()
    {
        switch (updateType)
        {
            case DatabaseUpdateType.Connection:
                FirebaseConnection.FirebaseConnectionChange -= ConnectionState;
                break;

            case DatabaseUpdateType.Update:
                GetFirebaseData.StateChange -= UpdateState;
                break;

        }
    }

    private void ConnectionState(DatabaseStates.CONNECTION state)
    {
        // The enum name is appended directly, giving "Connection Status :NotConnected" with no
        // space after the colon.
        label.text = prefix_connection + state;
    }

    private void UpdateState(DatabaseStates.UpdateState state)
    {
        label.text = prefix_update + state;
    }



}
