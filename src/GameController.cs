/*
 * Central controller that holds the selected book, its page recogniser, the current language and
 * the app state. When Carousel_Books reports a selection, BookSelected loads that book's content,
 * logs an analytics event, loads its videos and attaches a new PageRecogniser to TextIsDetected. A
 * flag records that subscription so it is removed on the next selection or on disable. Changing
 * the language refreshes the book list, raises SetNewGameLanguage and saves the choice. SetState
 * raises NewGameState only when the state actually changes.
 */
using UnityEngine;
using TMPro;
using Bellarel.StorySign.UI;

public class GameController : MonoBehaviour
{
    private static GameController i;
	public static GameController Instance
	{
		get
		{
			// With no existing controller, a new persistent GameObject is created; its
			// AddComponent runs Awake, which also sets i.
			if (i == null)
			{
				GameObject go = new GameObject();
				go.name = "GameController";
				i = go.AddComponent<GameController>();
				DontDestroyOnLoad(go);
			}
			return i;
		}
	}

    private BookContent activeBook;
    private PageRecogniser pageRecogniser;
    private TextDetector TextDetector;

    public delegate void OnSetNewGameState(Bellarel.StorySign.Core.Manifest.Manifest.AppState state);
    public static event OnSetNewGameState NewGameState;
    private Bellarel.StorySign.Core.Manifest.Manifest.AppState currentappState;

    //game data
    private int lastRecognisedPage;
    private int pageToRecognise;

    public string testString;
    public int testPageNumber;

    void Awake()
    {
        // Sets the field that Instance reads, so a scene-placed controller is the one returned.
        i = this;

        // Runs after field initialisers, so the stored language replaces the "EN" default.
        currentLanguage = GameFramework.Core.Controllers.DataController.Instance.LoadCurrentLanguage();

        

    }

    public BookContent ReturnActiveBook()
    {
        return activeBook;
    }

    public PageRecogniser ReturnPageRecogniser()
    {
        return pageRecogniser;
    }

  

    private static GameController instance;

    public bool settingLanguageOnFirstLaunch;

    private string currentLanguage = "EN";

    

    private void OnEnable()
    {
        Carousel_Books.BookHasBeenSelected += BookSelected;
    }

    private bool subscribedToTextRecognitionEvents = false;

    private void OnDisable()
    {
        if (subscribedToTextRecognitionEvents)
        {
            TextDetector.TextIsDetected -= pageRecogniser.RecognisePage;

        }
        Carousel_Books.BookHasBeenSelected -= BookSelected;
    }

   
    void BookSelected(BookData book)
    {
        activeBook = AppContent.Instance.ReturnContentForBook(book);
        FirebaseAnalytics.Instance.BookOpenedEvent(activeBook.bookData.ID);

        Bellarel.StorySign.Video.VideoContentController.Instance.LoadBookVideoContent(activeBook.bookData.ID);

        // Detaching the previous recogniser first means only the newly selected book's recogniser
        // receives detected text; otherwise every earlier book would keep handling it too.
        if (subscribedToTextRecognitionEvents)
        {
            subscribedToTextRecognitionEvents = false;
            TextDetector.TextIsDetected -= pageRecogniser.RecognisePage;

        }

        pageRecogniser = new PageRecogniser(activeBook);

        TextDetector.TextIsDetected += pageRecogniser.RecognisePage;
        subscribedToTextRecognitionEvents = true;

    }

    public delegate void OnSetNewGameLanguage(string id);
    public static event OnSetNewGameLanguage SetNewGameLanguage;


    public void ChangeLanguage(string newLanguage)
    {
        currentLanguage = newLanguage;
        // The book list is refreshed before listeners are told, so they see the new language's
        // books.
        AppContent.Instance.GetAllBooksForCurrentLanguage();


        if (SetNewGameLanguage != null)
        {
            SetNewGameLanguage(currentLanguage);
        }

        GameFramework.Core.Controllers.DataController.Instance.SaveCurrentLanguage(currentLanguage);
    }

    public string CurrentLanguage() {
        return currentLanguage;
    }

    // STATE RELATED CODE FOLLOWS:

    public void SetState(Bellarel.StorySign.Core.Manifest.Manifest.AppState state)
    {
        // Repeated calls with the same state are ignored; initially the field holds the enum's
        // default value, so setting that value first raises nothing.
        if (state != currentappState)
        {
            currentappState = state;

            if (NewGameState != null)
            {
                NewGameState(currentappState);
            }
        }
    }

    void OnTransitionComplete()
    {
    }
}
