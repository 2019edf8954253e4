/*
 * Keeps at most one book's asset bundle loaded and hands out video clips from it by asset name.
 * LoadBookVideoContent first unloads any held bundle. It then resolves the book's local bundle id
 * to a path through AssetBundleController and stores the loaded bundle with the book id and
 * current language. ReturnBookVideo reads from whatever bundle is held at that moment. When the
 * app state changes to Home, the held bundle is unloaded, so clip requests return null until the
 * next load.
 */
using Bellarel.StorySign.Core.Manifest;
using UnityEngine;

namespace Bellarel.StorySign.Video
{
	public sealed class VideoContentController : MonoBehaviour
	{
		static VideoContentController instance;
		/// <summary>
		/// Returns the existing instance, or else creates a GameObject that survives scene loads
		/// and adds this component to it; Awake also assigns instance, so the component that woke
		/// most recently is the one returned.
		/// </summary>
		public static VideoContentController Instance
		{
			get
			{
				if (instance != null)
				{
					return instance;
				}
				GameObject g = new GameObject();
				g.name = "VideoContentController";
				DontDestroyOnLoad(g);
				instance = g.AddComponent<VideoContentController>();
				return instance;
			}
		}

        bool loadFromStreaming;

        string basePath_books = "Android/";
        
        /// <summary>
        /// A single slot that is created with the controller; later code only replaces its fields,
        /// so callers can rely on it being non-null.
        /// </summary>
        BookAssetBundle bookContent = new BookAssetBundle();
        

        [System.Serializable]
        public class BookAssetBundle 
        {
            public string bookID;
            public string bookLanguage;
            public AssetBundle assetBundle;
        }

		public VideoContentController()
		{
		}

		void Awake()
		{
			instance = this;
		}

 void OnEnable()
        {
			GameController.NewGameState += GameStateUpdate;
		}

		void OnDisable()
		{
			GameController.NewGameState -= GameStateUpdate;
		}

        /// <summary>
        /// Subscribed only while enabled, so a disabled controller keeps its bundle loaded across a
        /// move to Home.
        /// </summary>
        void GameStateUpdate(Manifest.AppState state)
        {
			if(state.Equals(Manifest.AppState.Home)){
                if(bookContent != null && bookContent.assetBundle != null){
                    AssetBundleController.Instance.UnloadBundle(bookContent.assetBundle);
                    bookContent.assetBundle = null;
                }
            }
        }

      

    

        public void LoadBookVideoContent(string bookID)
        {
            string language = GameController.Instance.CurrentLanguage();

            // The old bundle is unloaded before its reference is overwritten, so loading a second
            // book does not leave the first one loaded and unreachable.
            if(bookContent.assetBundle != null){
                AssetBundleController.Instance.UnloadBundle(bookContent.assetBundle);
                bookContent.assetBundle = null;
            }

            string filename = Manifest.BookBundlePrefix() + GameController.Instance.CurrentLanguage().ToString().ToLower();
            string bundleName = AppContent.Instance.ReturnLocalBundleID(bookID);
            string path = AssetBundleController.Instance.ReturnPathToBundle(bundleName);
            AssetBundle ab = AssetBundleController.Instance.ReturnBookBundle(path);

            // When no bundle is returned, the slot keeps the previous book id and language but
            // holds a null bundle, so ReturnBookVideo returns null for every name.
            if(ab!= null){
                bookContent.assetBundle = ab;
                bookContent.bookID = bookID;
                bookContent.bookLanguage = language;
            } else {
				Debug.Log("No Bundle Found");
			}
        }





        public UnityEngine.Video.VideoClip ReturnBookVideo(string v)
        {
            if (bookContent.assetBundle == null)
            {
                return null;
            }
            // The `as` cast gives null when the named asset exists but is not a VideoClip, so
            // callers must handle null in that case as well as when there is no bundle.
            return bookContent.assetBundle.LoadAsset(v) as UnityEngine.Video.VideoClip;
        }



    }
}
