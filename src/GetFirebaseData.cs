/*
 * Refreshes the app's content from a Firebase Realtime Database, or loads bundled JSON from
 * Resources, then parses that JSON into library, language, app copy and book entries in AppContent
 * and saves them. When the connection is up, SetNewState(Updating) calls StartUpdate, which clears
 * AppContent and queues five stages. ProcessNextUpdateStage runs the head of that queue, and each
 * stage's fetch callback stores raw JSON in a field and calls UpdateStageCompleted to move on.
 * Once the queue is empty the stored JSON is parsed and saved, and the state becomes
 * UpdateComplete. Update aborts the update and reloads saved content if a single stage runs for
 * more than three seconds. Separate coroutine helpers look up storage URLs for asset bundles, read
 * a bundle's live CRC, and download a bundle to local storage with a frame-based stall check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Bellarel.StorySign;
using Bellarel.StorySign.Core.Manifest;
using Bellarel.Utils;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Storage;
using Manifest = Bellarel.StorySign.Core.Manifest.Manifest;
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

/// <summary>
/// Gets content for the app to use from the firebase database and writes all this content to a local file
/// </summary>
public sealed class GetFirebaseData : MonoBehaviour
{
	/// <summary>
	/// Signatures for the static events below; OnDownloadProgresStopped is shared by
	/// DownloadCompleted and DownloadFail, and each passes the bundle ID.
	/// </summary>
	public delegate void OnDataUpdateStageChange( DatabaseStates.UpdateStage stage );
	public delegate void OnDataUpdateStateChange( DatabaseStates.UpdateState state );
	public delegate void OnDownloadProgresStopped( string bundleID );
	public delegate void OnUpdateDownloadProgress( float pct, string downloadID );

	/// <summary>
	/// Raised once per frame while a bundle download is running, with a value from 0 to 100;
	/// DownloadAndSaveAssetBundle shows how the raw progress is scaled.
	/// </summary>
	public static event OnUpdateDownloadProgress UpdateDownloadProgress;
	public static event OnDownloadProgresStopped DownloadCompleted;
	public static event OnDownloadProgresStopped DownloadFail;

	/// <summary>
	/// Backing field for Instance; Awake overwrites it, so the component that awoke last is the one
	/// Instance returns.
	/// </summary>
	private static GetFirebaseData	i;

	/// <summary>
	/// Creates a GameObject holding this component on first use and keeps it across scene loads.
	/// AddComponent runs Awake straight away, which sets i to the same component that is then
	/// assigned.
	/// </summary>
	public static GetFirebaseData Instance
	{
		get
		{
			if( i == null )
			{
				GameObject go = new GameObject();
				go.name = "GetFirebaseData";
				i = go.AddComponent<GetFirebaseData>();
				DontDestroyOnLoad( go );
			}

			return i;
		}
	}

	private void Awake() 
	{
		i = this;
	}

	/// <summary>
	/// StateChange is raised on every SetNewState call, including Updating, failure and completion.
	/// </summary>
	public static event OnDataUpdateStateChange StateChange;
	public static event OnDataUpdateStageChange UpdateStageChange;

	DatabaseStates.UpdateState						currentState;

	const string						database_name = "StorySign";
	/// <summary>
	/// Top-level database paths passed to GetReference; the Library, Languages and AppCopy names
	/// below are read as children of the Manifest node.
	/// </summary>
	const string						rootNode_BookContent 	= "BookContent";
	const string						rootNode_Manifest 		= "Manifest";

	const string						node_library 			= "Library";
	const string						node_Languages  		= "Languages";
	const string						node_AppCopy			= "AppCopy";						

	DatabaseReference					database_bookContent;
	DatabaseReference					database_manifest;

	DatabaseReference					database_languages;
	
	DatabaseReference					database_appCopy;

	DataSnapshot 						snapshot_library;
	DataSnapshot 						snapshot_languages;
	DataSnapshot						snapshot_appCopy;

	/// <summary>
	/// Queue of stages still to run, with the stage in progress at index 0. While it is non-empty
	/// and aborted is false, Update runs the stall timer.
	/// </summary>
	List<DatabaseStates.UpdateStage>	activeUpdateProcesses = new List<DatabaseStates.UpdateStage>();
	
	/// <summary>
	/// Requests started by DownloadAndSaveAssetBundle that are still tracked;
	/// StopAnyActiveDownloads aborts them on a language change.
	/// </summary>
	List<UnityWebRequest>				activeDownloads = new List<UnityWebRequest>();
	
	List<DataSnapshot>					snapshot_books = new List<DataSnapshot>();

	/// <summary>
	/// Raw JSON text for each content type, filled either from Resources by LoadFromLocalData or by
	/// the fetch callbacks, and parsed by the Build methods. A fetch that fails leaves its string
	/// unchanged, so the final build uses whatever text was there before.
	/// </summary>
	[HideInInspector]
	string								json_library			= string.Empty;
	[HideInInspector]
	string								json_languages 			= string.Empty;
	[HideInInspector]
	string								json_books	 			= string.Empty;
	[HideInInspector]
	string								json_appCopy 			= string.Empty;

	string								storage_path_root		= "AppData/";
	string								storage_path_covers		= "Covers/";

	string								storage_assetbundle_extension = ".assetbundle";

	/// <summary>
	/// timeWithNoUpdateProgress counts seconds since the current stage started, and Update aborts
	/// once it passes timeWithoutUpdateProgressBeforeAbort, which is 3 seconds.
	/// framesWithNoProgressBeforeCancelDownload is a separate limit for each download: it fails
	/// after more than 200 consecutive frames without a change in progress.
	/// </summary>
	float								timeWithNoUpdateProgress;
	int									framesWithNoProgressBeforeCancelDownload = 200;
	float								timeWithoutUpdateProgressBeforeAbort = 3;
	bool								aborted = false;

	private void OnEnable()
	{
		PanelChangeLanguage.LanguageChanging += StopAnyActiveDownloads;
	}

	/// <summary>
	/// Also removes the connection handler, in case the object is disabled while CheckForUpdates is
	/// still waiting for a connection result.
	/// </summary>
	private void OnDisable()
	{
		FirebaseConnection.FirebaseConnectionChange -= WaitForConnectionResultPreUpdate;
		PanelChangeLanguage.LanguageChanging -= StopAnyActiveDownloads;
	}

	/// <summary>
	/// Aborts every tracked request and empties the list. Each coroutine still holds its own
	/// request and later calls Remove on it, which has no effect on an empty list.
	/// </summary>
	void StopAnyActiveDownloads()
	{
		for( int i = 0; i < activeDownloads.Count; i++ )
		{
			activeDownloads[i].Abort();
		}

		activeDownloads.Clear();
	}

	/// <summary>
	/// Checks the firebase server for any changes to the content in the database and if there are any changes, downloads this new data to the local data files/cached data
	/// </summary>
	public void CheckForUpdates()
	{
		// Connected starts the update at once. ReadyToConnect and Disconnected subscribe the
		// handler before calling Connect, so a result raised during Connect is still heard.
		// NotConnected reports failure, and any other state does nothing.
		switch( FirebaseConnection.Instance.CurrentConnectionState() )
		{
			case DatabaseStates.CONNECTION.Connected:
				SetNewState( DatabaseStates.UpdateState.Updating );
				break;
			case DatabaseStates.CONNECTION.ReadyToConnect:
			case DatabaseStates.CONNECTION.Disconnected:
				
				FirebaseConnection.FirebaseConnectionChange += WaitForConnectionResultPreUpdate;
				FirebaseConnection.Instance.Connect();
				break;
			case DatabaseStates.CONNECTION.NotConnected:
				SetNewState( DatabaseStates.UpdateState.UpdateFailed );
				break;
		}
	}

	/// <summary>
	/// Loads the static local data.
	/// </summary>
	public void LoadFromLocalData()
	{
		// Each asset must exist as a TextAsset under Resources/AppContent; if one is absent, the
		// cast yields null and reading .text throws.
		json_books 		= ( Resources.Load( "AppContent/data_books", typeof( TextAsset ) ) as TextAsset ).text;
		json_languages 	= ( Resources.Load( "AppContent/data_languages", typeof( TextAsset ) ) as TextAsset ).text;
		json_library	= ( Resources.Load( "AppContent/data_library", typeof( TextAsset ) ) as TextAsset ).text;
		json_appCopy 	= ( Resources.Load( "AppContent/data_appcopy", typeof( TextAsset ) ) as TextAsset ).text;

		// Languages are added before BuildBookData and BuildAppCopy, both of which iterate
		// AppContent.Instance.AllLanguageIDs().
		BuildLibrary();
		BuildLanguages();
		BuildBookData();
		BuildAppCopy();

		AppContent.Instance.SaveAppContent();
	}

	/// <summary>
	/// Updates the current state of the update process, whether it be updating content or waiting for content to update
	/// </summary>
	/// <param name="newState"></param>
	void SetNewState( DatabaseStates.UpdateState newState )
	{
		// Only Updating takes an action here. StateChange is raised after the switch, so by the
		// time listeners hear Updating, the stages are queued and the first one has started.
		currentState = newState;

		switch( currentState )
		{
			case DatabaseStates.UpdateState.Updating:
				StartUpdate();
				break;
			case DatabaseStates.UpdateState.DownloadingData:
				break;
			case DatabaseStates.UpdateState.UpdateFailed:
				break;
			case DatabaseStates.UpdateState.UpdateComplete:
				break;
			case DatabaseStates.UpdateState.WritingToLocalData:
				break;
			case DatabaseStates.UpdateState.None:
				break;
		}
		
		StateChange?.Invoke( currentState );
	}

	void AddUpdateStage( DatabaseStates.UpdateStage newStage )
	{
		activeUpdateProcesses.Add( newStage );
	}

	/// <summary>
	/// Runs only the head of the queue. Each stage method ends by calling UpdateStageCompleted,
	/// which removes the stage and calls back here, so stages run one after another in the order
	/// StartUpdate queued them. Resetting the timer here makes the 3-second limit apply to each
	/// stage, not to the whole update.
	/// </summary>
	void ProcessNextUpdateStage()
	{
		if( activeUpdateProcesses.Count > 0 )
		{
			timeWithNoUpdateProgress = 0;

			switch( activeUpdateProcesses[0] )
			{
				case DatabaseStates.UpdateStage.UpdateAppCopy:
					UpdateAppCopy();
					break;
				case DatabaseStates.UpdateStage.UpdatingManifest:
					GetManifest();
					break;
				case DatabaseStates.UpdateStage.UpdatingLibrary:
					UpdateLibrary();
					break;
				case DatabaseStates.UpdateStage.UpdatingLanguageData:
					UpdateLanguages();
					break;
				case DatabaseStates.UpdateStage.UpdatingBookContent:
					GetBookContent();
					break;
				// These two stages start nothing here, and StartUpdate does not queue either of
				// them.
				case DatabaseStates.UpdateStage.UpdatingAssetBundles:
					break;
				case DatabaseStates.UpdateStage.DownloadingCovers:
					break;
			}
		}
		else
		{
			// With the queue empty, every JSON string is parsed into AppContent and saved;
			// languages go first because the app copy and book builders read the language list.
			BuildLanguages();
			BuildLibrary();
			BuildBookData();
			BuildAppCopy();
			
			AppContent.Instance.SaveAppContent();

			SetNewState( DatabaseStates.UpdateState.UpdateComplete );
		}
	}

	/// <summary>
	/// Every stage method calls this on success, on failure and when it skips, so one failed stage
	/// does not stop the chain.
	/// </summary>
	void UpdateStageCompleted( DatabaseStates.UpdateStage stage )
	{
		// A fetch that finishes after an abort finds its stage no longer queued and is ignored.
		if( !activeUpdateProcesses.Remove( stage ) )
			return;
		ProcessNextUpdateStage();
	}

	/// <summary>
	/// Setting aborted stops the stall timer until the next update starts. The content saved
	/// earlier is reloaded, and the update is still reported as complete, not as failed.
	/// </summary>
	void AbortUpdate()
	{
		// Clearing the queue stops the timer check in Update, and any fetch callback that arrives
		// later fails the Remove check in UpdateStageCompleted.
		aborted = true;
		activeUpdateProcesses.Clear();

		// StartUpdate cleared AppContent, so the saved copy is loaded back in place of the cleared
		// data.
		AppContent.Instance.LoadAppContent();
		SetNewState( DatabaseStates.UpdateState.UpdateComplete );
	}

	/// <summary>
	/// Acts on the first decisive connection result and unsubscribes itself in both branches, so a
	/// later reconnect does not start a second update. Any other state, such as ReadyToConnect,
	/// leaves it subscribed and waiting.
	/// </summary>
	void WaitForConnectionResultPreUpdate( DatabaseStates.CONNECTION connectionState )
	{
		switch( connectionState )
		{
			case DatabaseStates.CONNECTION.Connected:
				SetNewState( DatabaseStates.UpdateState.Updating );
				FirebaseConnection.FirebaseConnectionChange -= WaitForConnectionResultPreUpdate;
				break;
			case DatabaseStates.CONNECTION.NotConnected:
			case DatabaseStates.CONNECTION.Failed:
			case DatabaseStates.CONNECTION.Disconnected:
				SetNewState( DatabaseStates.UpdateState.UpdateFailed );
				FirebaseConnection.FirebaseConnectionChange -= WaitForConnectionResultPreUpdate;
				break;
		}
	}

	/// <summary>
	/// aborted is reset so the stall timer in Update runs again for this update. The manifest stage
	/// is queued first because the library, language and app copy stages read database_manifest,
	/// which GetManifest sets.
	/// </summary>
	void StartUpdate()
	{
		// AppContent is cleared before any fetch starts; new content is added only when the queue
		// empties, and an abort reloads the saved copy instead.
		AppContent.Instance.ClearCurrentData();
		aborted = false;

		AddUpdateStage( DatabaseStates.UpdateStage.UpdatingManifest );
		AddUpdateStage( DatabaseStates.UpdateStage.UpdatingLibrary );
		AddUpdateStage( DatabaseStates.UpdateStage.UpdatingLanguageData );
		AddUpdateStage( DatabaseStates.UpdateStage.UpdateAppCopy );
		AddUpdateStage( DatabaseStates.UpdateStage.UpdatingBookContent );
		
		ProcessNextUpdateStage();
	}

	//UTILITY//////////////////////////////////////////

	/// <summary>
	/// Gets content about each of the book files
	/// </summary>
	void GetBookContent()
	{
		// Without a default database instance the stage is skipped, and json_books keeps its
		// earlier text.
		if( FirebaseDatabase.DefaultInstance == null )
		{
			UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingBookContent );
			return;
		}

		database_bookContent = FirebaseDatabase.DefaultInstance.GetReference( rootNode_BookContent );
		UpdateBookData();
	}

	private void GetManifest()
	{
		// Only stores the reference and reads no data; the library, language and app copy stages
		// each run their own GetValueAsync on this node.
		database_manifest = FirebaseDatabase.DefaultInstance.GetReference( rootNode_Manifest );
		UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingManifest );
	}

	void BuildLibrary()
	{
		// json_library is an object keyed by language, and a JSONObject's keys and list run in
		// parallel, so keys[n] names the language whose books are in list[n]. Example: {English:
		// [book, book]} adds one BookLibrary with two entries, under the formatted key English.
		JSONObject libraryData = new JSONObject( json_library );

		for( int keyIndex = 0; keyIndex < libraryData.keys.Count; keyIndex++ )
		{
			BookLibrary newLibrary = new BookLibrary()
			{
				language = ContentFormatter.ReturnFormattedString( libraryData.keys[keyIndex] ),
				library = new List<BookLibraryEntry>( ReturnBooksForLibrary( libraryData.list[keyIndex] ) )
			};

			AppContent.Instance.AddToBookLibrary( newLibrary );
		}
	}

	void BuildAppCopy()
	{
		JSONObject json = new JSONObject( json_appCopy );

		// Each entry's formatted Label must equal an APPCOPY name exactly. The inner loop checks
		// this first, so Enum.Parse, which throws on an unknown name, only receives a name that
		// matches. Entries labelled None are skipped as well.
		string[] enumNames 		= Enum.GetNames( typeof( Manifest.APPCOPY ) );
		
		for( int i = 0; i < json.list.Count; i++ )
		{
			JSONObject data = json.list[i];
			Manifest.APPCOPY newCopyType = Manifest.APPCOPY.None;
			bool labelMatchesEnumName = false;

			for( int e = 0; e < enumNames.Length; e++ )
			{
				if( enumNames[e].Equals( ContentFormatter.ReturnFormattedString( json.list[i].GetField( "Label" ).ToString() ) ) )
				{
					labelMatchesEnumName = true;
					break;
				}
			}

			if( labelMatchesEnumName )
			{
				newCopyType = ( Manifest.APPCOPY )Enum.Parse( typeof( Manifest.APPCOPY ), ContentFormatter.ReturnFormattedString( json.list[i].GetField( "Label" ).ToString() ) );

				if( newCopyType != Manifest.APPCOPY.None )
				{
					AppCopyEntry newEntry = new AppCopyEntry()
					{
						copyType = newCopyType,
						copy = new List<LocalisedCopy>( ReturnLocalisedCopy( data ) )
						
					};

					AppContent.Instance.AddToAppCopy( newEntry );
				}
			}
		}		
	}

	private void BuildLanguages()
	{
		JSONObject json = new JSONObject( json_languages );

		for( int i = 0; i < json.list.Count; i++ )
		{
			JSONObject data = json.list[i];

			// The ID field is formatted, and any entry whose formatted ID is empty adds no
			// language.
			string language = ContentFormatter.ReturnFormattedString( json.list[i].GetField( "ID" ).ToString() );

			if( language.Length > 0 )
			{
				Languages languages = new Languages()
				{
					language = language
				};

				AppContent.Instance.AddToLanguages( languages );
			}
		}
	}


	void BuildBookData()
	{
		// json_books is keyed by book ID; every entry is parsed into the list before any of them
		// is passed to UpdateBookContent.
		JSONObject json = new JSONObject( json_books );

		List<LocalisedBookData> data = new List<LocalisedBookData>();

		for( int i = 0; i < json.keys.Count ; i++ )
		{
			data.Add( CreateLocalisedBookData( json.keys[i], json.list[i] ) );
		}

		for( int i = 0; i < data.Count; i++ )
		{
			AppContent.Instance.UpdateBookContent( data[i] );
		}
	}

	#region JSON Parsing ======

	List<LanguageData> ReturnLangaugeData( JSONObject snapshot )
	{
		List<LanguageData> newLanguageData = new List<LanguageData>();
		
		List<string> allLanguageIDs = AppContent.Instance.AllLanguageIDs();

		for( int i = 0; i < allLanguageIDs.Count; i++ )
		{
			LanguageData newData = new LanguageData()
			{
				language = allLanguageIDs[i],
				name = string.Empty
			};

			newLanguageData.Add( newData );
		}

		return newLanguageData;
	}

	/// <summary>
	/// Produces one LocalisedCopy per known language, reading the entry's field named by that
	/// language ID. Example: with IDs English and French, an entry yields two copies, read from its
	/// English and French fields.
	/// </summary>
	List<LocalisedCopy> ReturnLocalisedCopy( JSONObject snapshot )
	{
		List<LocalisedCopy> newLocalisedCopies = new List<LocalisedCopy>();

		List<string> allLanguages = AppContent.Instance.AllLanguageIDs();
		
		for( int i = 0; i < allLanguages.Count; i++ )
		{
			LocalisedCopy newCopy = new LocalisedCopy()
			{
				language = allLanguages[i],
				copy = ContentFormatter.ReturnFormattedString( snapshot.GetField( allLanguages[i] ).ToString() )
			};
			
			newLocalisedCopies.Add( newCopy );
		}

		return newLocalisedCopies;
	}

	List<BookLibraryEntry> ReturnBooksForLibrary( JSONObject json )
	{
		// Each element of a library's list becomes one entry: BundleID and CoverID come from the
		// element, and ReturnBookData reads BookID, Author and Name from that same element.
		List<BookLibraryEntry> booksForLibrary = new List<BookLibraryEntry>();

		for( int i = 0; i < json.list.Count; i++ )
		{
			BookLibraryEntry newBookEntry = new BookLibraryEntry()
			{
				bundleID 	= ContentFormatter.ReturnFormattedString( json.list[i].GetField( "BundleID").ToString() ),
				coverID 	= ContentFormatter.ReturnFormattedString( json.list[i].GetField( "CoverID").ToString() ),
				bookData 	= ReturnBookData( json.list[i] )
			};
			
			booksForLibrary.Add( newBookEntry );
		}

		return booksForLibrary;
	}

	/// <summary>
	/// Used for library entries and also for the Book child of each language in
	/// CreateLocalisedBookData.
	/// </summary>
	BookData ReturnBookData( JSONObject data )
	{
		BookData book = new BookData()
		{
			ID = ContentFormatter.ReturnFormattedString( data.GetField( "BookID").ToString() ),
			author = ContentFormatter.ReturnFormattedString( data.GetField( "Author" ).ToString()  ),
			name = ContentFormatter.ReturnFormattedString( data.GetField( "Name" ).ToString()  )
		};

		return book;
	}

	#endregion
	//UTILITY for DOWNLOADING ==================================

	/// <summary>
	/// Looks up the download URL of a bundle's manifest file in storage
	/// </summary>
	/// <param name="bundleID"></param>
	/// <param name="bundleType"></param>
	public void GetBundleManifestURL( string bundleID, Manifest.BundleType bundleType, Action< string, string, Manifest.BundleType> result )
	{
		// The storage path is the AppData child, then the folder for the bundle type, then the
		// bundle ID with .manifest appended; for any type other than BookData or Covers the folder
		// part is empty. The callback runs on the main thread and receives a null URL when the
		// lookup faulted or was cancelled. bundleID and bundleType are passed back unchanged, so
		// one callback can serve several requests.
		string pathExtension = string.Empty;
		switch ( bundleType )
		{
			case Manifest.BundleType.BookData:
				pathExtension = Bellarel.StorySign.Core.Manifest.Manifest.URL_Bundles_BookData();
				break;
			case Manifest.BundleType.Covers:
				pathExtension = Bellarel.StorySign.Core.Manifest.Manifest.URL_Bundles_Covers();
				break;
		}

		FirebaseStorage storage = FirebaseStorage.DefaultInstance;
		StorageReference reference =
			storage.GetReference( Manifest.URL_Storage_Child_AppData() + pathExtension + bundleID +".manifest" );

		// Fetch the download URL
		reference.GetDownloadUrlAsync().ContinueWithOnMainThread (task => {
			if ( task != null )
			{
				if (!task.IsFaulted && !task.IsCanceled)
				{
					result.Invoke( task.Result.ToString(), bundleID, bundleType );
				}
				else
				{
					result.Invoke( null, bundleID, bundleType );
				}
			}
			else
			{
				result.Invoke( null, bundleID, bundleType );
			}
		} );
	}

	/// <summary>
	/// Same lookup as GetBundleManifestURL but without the .manifest suffix, so the URL points at
	/// the bundle file itself; crc is handed through to the callback untouched.
	/// </summary>
	public void GetBundleURL( string bundleID, string crc, Manifest.BundleType bundleType, Action< string, string, string, Manifest.BundleType> result )
	{
		string language = GameController.Instance.CurrentLanguage();

		string pathExtension = string.Empty;
		switch ( bundleType )
		{
			case Manifest.BundleType.BookData:
				pathExtension = Bellarel.StorySign.Core.Manifest.Manifest.URL_Bundles_BookData();
				break;
			case Manifest.BundleType.Covers:
				pathExtension = Bellarel.StorySign.Core.Manifest.Manifest.URL_Bundles_Covers();
				break;
		}

		FirebaseStorage storage = FirebaseStorage.DefaultInstance;
		StorageReference reference =
			storage.GetReference( Manifest.URL_Storage_Child_AppData() + pathExtension + bundleID );

		// Fetch the download URL
		reference.GetDownloadUrlAsync().ContinueWithOnMainThread (task => {
			if ( task != null )
			{
				if (!task.IsFaulted && !task.IsCanceled)
				{
					result.Invoke( task.Result.ToString(), bundleID, crc, bundleType );
				}
				else
				{
					// On failure only the URL is passed as null, as in GetBundleManifestURL, so
					// the caller can tell which request failed.
					result.Invoke( null, bundleID, crc, bundleType );
				}
			}
			else
			{
				result.Invoke( null, bundleID, crc, bundleType );
			}
		} );
	}

	/// <summary>
	/// Coroutine, to be run with StartCoroutine, that fetches a bundle's manifest JSON and reads
	/// its CRC field. On success the callback receives the CRC in hex, the ID, the url and the
	/// type; on error the CRC and url arguments are null.
	/// </summary>
	public IEnumerator GetLiveBundleCRC( string url, string bundleID, Manifest.BundleType bT, Action< string, string, string, Manifest.BundleType > result )
	{
		
		using ( var www = UnityWebRequest.Get( url ) )
		{
			// The request is polled once per frame until it is done; the using block disposes it
			// after the callback has run.
			www.SendWebRequest();
		        
			while( !www.isDone )
		    {
			    yield return null;         
		    }

		    //DEV CHECK
		    if( www != null )
		    {
			    // Network and HTTP errors are treated as failures here; only a good response is
			    // parsed as JSON.
			    if ( www.isNetworkError || www.isHttpError )
			    {
				    Debug.Log("GetLiveBundleCRC Error: " + www.error);
				    result.Invoke( null, bundleID, null, bT);
			    }
			    else
			    {
				    JSONObject json = new JSONObject( www.downloadHandler.text );
				    // The CRC is read as a decimal number and returned as hex, for example 255
				    // becomes FF.
				    string liveCRC = DecimaltoHex( json["CRC"].ToString() );

				    result.Invoke( liveCRC, bundleID, url, bT );
			    }
		    }
		}
	}

	/// <summary>
	/// Coroutine that waits for the Unity cache, downloads a bundle and writes its bytes to
	/// LocalStoragePath plus the bundle ID. On success the callback receives true, the ID, the CRC
	/// with the bundle type appended and the file path. On failure it receives false, the ID, the
	/// original CRC and a null path. The request stays in activeDownloads while it runs, so a
	/// language change can abort it.
	/// </summary>
	public IEnumerator DownloadAndSaveAssetBundle( string BundleURL, string bundleID, string crc, Manifest.BundleType bT, Action< bool, string, string, string > result )
	{
		while ( !Caching.ready )
		{
			yield return null;
		}

		using ( var www = UnityWebRequest.Get( BundleURL ) )
		{
			activeDownloads.Add( www );

			var asyncOperation = www.SendWebRequest();
		        
			// The stall check counts consecutive frames in which progress stays approximately the
			// same, and any change resets the count. Frames before any data arrives count too,
			// since lastProgress starts at 0. Example: progress held at 0.45 for 201 frames takes
			// the fail path.
			float lastProgress = 0f;
			int framesWithNoProgress = 0;
		        
			while ( !asyncOperation.isDone )
			{
				// We have to test if progress has not been changed at least one time between
				//   each time we check
				if ( Mathf.Approximately( lastProgress, asyncOperation.progress ) )
					framesWithNoProgress++;
				else
				{
					framesWithNoProgress = 0;
					lastProgress = asyncOperation.progress;
				}

				if( framesWithNoProgress > framesWithNoProgressBeforeCancelDownload )
				{
					// After the fail events, yield break leaves the using block, which disposes
					// the request.
					DownloadFail?.Invoke( bundleID );
					activeDownloads.Remove( www );
					result.Invoke( false, bundleID, crc, null);
					yield break;
				}

				lastProgress = asyncOperation.progress;

				if( UpdateDownloadProgress != null )
				{
					// Progress below 0.9 is scaled to a percentage, and anything from 0.9 up
					// reports 100. Example: 0.45 reports 45, while 0.92 reports 100.
					float invokeProgress = 0f;
					if( asyncOperation.progress < .9f )
					{
						invokeProgress = asyncOperation.progress * 100;
					}
					else
					{
						invokeProgress = 100;
					}
					UpdateDownloadProgress.Invoke( invokeProgress, bundleID );
				}

				yield return 0;
			}
		    
			//DEV CHECK
			if( www != null )
			{
				if( www.isNetworkError || www.isHttpError )
				{
					DownloadFail?.Invoke( bundleID );
					activeDownloads.Remove( www );
					result.Invoke( false, bundleID, crc, null );
					yield break;
				}
			}
			//DEV CHECK
			if( www != null )
			{
				// Example: crc FF for a BookData bundle gives FF_BookData, and this combined value
				// is what the success callback receives.
				string newCRC = crc + "_" + bT.ToString();

				byte[] bytes = www.downloadHandler.data;

				string path = Manifest.LocalStoragePath() + bundleID;

				// The request leaves activeDownloads before the file write, so a language change
				// that runs StopAnyActiveDownloads at this point cannot abort a request whose
				// data is still being read.
				activeDownloads.Remove( www );

				// WriteAllBytes replaces any existing file at this path, so downloading a bundle
				// again overwrites the old copy.
				File.WriteAllBytes( path, bytes );
				result.Invoke( true, bundleID, newCRC, path );
			}
		}
	}

	/// <summary>
	/// Int64.Parse throws on text that is not a plain decimal integer. The X format gives
	/// upper-case hex with no leading zeros: 4096 gives 1000.
	/// </summary>
	private string DecimaltoHex( string decimalValue)
	{
		// treat the node value as an Int64.
		long decValue = Int64.Parse( decimalValue );

		return decValue.ToString("X");
	}

	/// <summary>
	/// Reads the whole Manifest node and keeps only its Languages child. A faulted task completes
	/// the stage without touching json_languages.
	/// </summary>
	void UpdateLanguages()
	{
		if( database_manifest != null )
		{
			database_manifest.GetValueAsync().ContinueWithOnMainThread( task =>
			{
				if( task != null )
				{
					if( task.IsFaulted )
					{
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLanguageData );
					}
					else if( task.IsCompleted )
					{
						DataSnapshot returnSnapshot = task.Result;

						snapshot_languages	= returnSnapshot.Child( node_Languages );
						// Regex.Unescape rewrites escape sequences in the raw text before the
						// builders parse it; for example, a backslash followed by a quote becomes
						// a plain quote.
						json_languages  = Regex.Unescape( snapshot_languages.GetRawJsonValue() );
						
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLanguageData );
					}

					return;
				}

				UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLanguageData );
			} );
		}
		else
		{
			UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLanguageData );
		}
	}

	/// <summary>
	/// Same pattern as UpdateLanguages, but keeps the AppCopy child. Each manifest stage sends its
	/// own request for the Manifest node, so each reads the node as it stands when that request
	/// runs.
	/// </summary>
	void UpdateAppCopy()
	{
		if( database_manifest != null )
		{
			database_manifest.GetValueAsync().ContinueWithOnMainThread( task =>
			{
				if( task != null )
				{
					if( task.IsFaulted )
					{
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdateAppCopy );
					}
					else if( task.IsCompleted )
					{
						DataSnapshot returnSnapshot = task.Result;

						json_appCopy = Regex.Unescape( returnSnapshot.Child( node_AppCopy ).GetRawJsonValue() );
						
						snapshot_appCopy	= returnSnapshot.Child( node_AppCopy );
		
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdateAppCopy );
					}

					return;
				}

				UpdateStageCompleted( DatabaseStates.UpdateStage.UpdateAppCopy );
			} );
		}
		else
		{
			UpdateStageCompleted( DatabaseStates.UpdateStage.UpdateAppCopy );
		}
	}

	/// <summary>
	/// Same pattern again, keeping the Library child as json_library.
	/// </summary>
	void UpdateLibrary()
	{
		if( database_manifest != null )
		{
			database_manifest.GetValueAsync().ContinueWithOnMainThread( task =>
			{
				if( task != null )
				{
					if( task.IsFaulted )
					{
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLibrary );
					}
					else if( task.IsCompleted )
					{
						DataSnapshot returnSnapshot = task.Result;

						json_library = Regex.Unescape( returnSnapshot.Child( node_library ).GetRawJsonValue() );

						snapshot_library 	= returnSnapshot.Child( node_library );

						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLibrary );
					}

					return;
				}

				UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLibrary );
			} );
		}
		else
		{
			UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingLibrary );
		}
	}

	/// <summary>
	/// Unlike the manifest stages, this keeps the whole BookContent node as json_books, which
	/// BuildBookData reads as an object keyed by book ID.
	/// </summary>
	void UpdateBookData()
	{
		if( database_bookContent != null )
		{
			database_bookContent.GetValueAsync().ContinueWithOnMainThread( task =>
			{
				if( task != null )
				{
					if( task.IsFaulted )
					{
						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingBookContent );
					}
					else if( task.IsCompleted )
					{
						DataSnapshot returnSnapshot = task.Result;

						json_books = Regex.Unescape( returnSnapshot.GetRawJsonValue() );

						UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingBookContent );
					}

					return;
				}

				UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingBookContent );
			} );
		}
		else
		{
			UpdateStageCompleted( DatabaseStates.UpdateStage.UpdatingBookContent );
		}
	}

	/// <summary>
	/// Each child of the Pages object becomes one PageData, filled by ReadPageData with the book
	/// ID, in the JSON's own child order.
	/// </summary>
	List<PageData> GetPageData( JSONObject data, string bookID )
	{
		List<PageData> newPageData = new List<PageData>();
		List<JSONObject> jsonChildren = new List<JSONObject>( data.list );

		for( int i = 0; i < jsonChildren.Count; i++ )
		{
			PageData newData = new PageData();
			newData.ReadPageData( jsonChildren[i], bookID );
			newPageData.Add( newData );
		}

		return newPageData;
	}


	/// <summary>
	/// Builds the book content for every known language found in the book's data
	/// </summary>
	/// <param name="bookID"></param>
	/// <param name="bookData"></param>
	/// <returns></returns>
	LocalisedBookData CreateLocalisedBookData( string bookID, JSONObject bookData )
	{
		LocalisedBookData newData = new LocalisedBookData();
		newData.bookID = bookID;

		List<string> allLanguageIDs = AppContent.Instance.AllLanguageIDs();

		for( int l = 0; l < allLanguageIDs.Count; l ++ )
		{
			for( int k = 0; k < bookData.keys.Count; k++ )
			{
				// Book data keys must be the lower-case form of a language ID. Example: ID English
				// matches only the key english, whose Book child supplies the title data and whose
				// Pages child supplies the pages, while the stored language keeps the case
				// English. A language with no matching key adds nothing.
				if( bookData.keys[k].Equals( allLanguageIDs[l].ToLower() ) )
				{
					BookContent newBookContent = new BookContent();
					BookData newBook = ReturnBookData( bookData.list[k].GetField( "Book" ) );

					newBookContent.language = allLanguageIDs[l];
					newBookContent.pages 	= GetPageData( bookData.list[k].GetField( "Pages" ), bookID );
					newBookContent.bookData = newBook;

					newData.books.Add( newBookContent );
				}
			}
		}

		return newData;
	}

	/// <summary>
	/// Counts seconds while stages are queued and no abort has happened. Because
	/// ProcessNextUpdateStage resets the count whenever a stage starts, any single stage still
	/// pending after more than 3 seconds aborts the whole update; for example, a library fetch
	/// still waiting at 3.02 seconds calls AbortUpdate.
	/// </summary>
	void Update()
	{
		if( activeUpdateProcesses.Count > 0 && !aborted )
		{
			timeWithNoUpdateProgress += 1 * Time.deltaTime;
			if ( timeWithNoUpdateProgress > timeWithoutUpdateProgressBeforeAbort )
			{
				AbortUpdate();
			}
		}
	}
}
