/*
 * Groups the enums for connection and data-update states. FirebaseConnection stores a CONNECTION
 * value and moves it from ReadyToConnect to Connected, or to NotConnected when there is no network
 * or Firebase dependencies are unavailable.
 */
using UnityEngine;
public sealed class DatabaseStates
{
    public enum CONNECTION
    {
        NotConnected,
        ReadyToConnect,
        Connecting,
        Connected,
        Failed,
        Disconnected,
    }

    public enum UpdateState
    {
        None,
        Updating,
        UpdateComplete,
        UpdateFailed,
        WritingToLocalData,
        DownloadingData
    }

    public enum DataUpdateType
    {
        NewAppCopy,
        NewBookData,
    }


    public enum UpdateStatus
    {
        UpdatingLibrary,
        UpdatingBookContent,
    }

    public enum UpdateStage
    {
        UpdatingManifest,
        UpdatingLibrary,
        UpdatingLanguageData,
        UpdatingBookContent,
        UpdatingAssetBundles,
        DownloadingCovers,
        UpdateAppCopy
    }
}
