/*
 * Collects shared constants for the app: enums for analytics events, interface copy keys, sounds,
 * animations, app and book states, bundle kinds, screen changes and popups. It also has static
 * methods that return fixed storage folders, asset names and local paths. The folder and path
 * strings end with a slash so that callers can append names directly.
 */
namespace Bellarel.StorySign.Core.Manifest
{
	public sealed class Manifest
	{
		#region CONSTANTS

		/// <summary>
		/// Values are numbered explicitly, so reordering the members keeps each event's number.
		/// </summary>
		public enum ANALYTICS
		{
			PageScan = 0,
			BookComplete = 1,
			BookDownloaded = 2,
			BookOpened = 3,
		};

		/// <summary>
		/// Keys are matched against each AppCopyEntry's copyType by
		/// AppContent.ReturnLocalisedString. None is value 0, so an unset field holds None.
		/// </summary>
		public enum APPCOPY
		{
			None,
			label_splash_subtitle,
			label_book_empty,
			label_downloadbook,
			label_downloading,
			label_downloadingerror,
			label_synopsis,
			label_delete_title,
			label_delete_subtitle,
			label_connection_error,
			label_download_error_title,
			label_download_error_subtitle,
			label_restart,
			label_instruction_1,
			label_instruction_2,
			label_instruction_3,
			label_ok,
			label_cancel,
			label_home,
			label_about,
			label_help,
			lable_language,
			label_sound,
			label_sound_state,
			label_about_copy,
			label_select_language_title,
			label_british,
			label_irish,
			label_dutch_flemish,
			label_belgian_dutch,
			label_italian,
			label_spanish,
			label_french,
			label_portugese,
			label_german_swiss,
			label_german,
			label_language_change_delete,
			label_checking,
			label_downloadingupdate,
			label_of,
			label_try_again,
			label_new_content_available,
			label_launch_popup,
			label_settings_data_collection_privacy_policy,
			label_settings_terms_of_service,
			label_settings_data_optout,
			link_privacy,
			label_agree,
			label_disagree,
			label_continue_accept_privacy,
			label_button_donate,
			url_donate,
			donate_show,
			label_donate_info,
			label_australian,
			label_belgianfrench,
			label_swissfrench,
			label_privacy_policy
		}

		public static string ComingSoonID ()
		{
		    return "ComingSoon";
		}

		public enum AUDIO
		{
			LogoAppear,
			CharacterSkid,
			BookDownloaded,
			BookSelected,
			BookFinished,
			Button_Click,
			Button_DeleteBook,
			Button_Modal,
			Button_Appear,
			HTP_Appear,
			Help_Book,
			Help_PageTurn,
			Help_Phone,
			ScanComplete,
			TextEnter_Start,
			TextEnter_Loop,
			TextEnter_End,
		}

		public enum Animations
		{
			SkidIn,
			Wave,
			Idle_1,
			Idle_2,
			Point,
			JumpOut,
		}

		public enum AppState
		{
			Home,
			Settings,
			About,
			Help,
			Scan,
			Read,
			Finished,
			HowToPlay,
			Intro
		};

		public enum BookState
		{
			ComingSoon,
			NotAvailable,
			Available,
			Downloading,
			DownloadFailed,
			ViewBookInfo
		};

		/// <summary>
		/// Member names are parsed back with Enum.Parse from the text after the underscore in
		/// AppContent.DownloadAndSaveComplete, so renaming a member breaks strings built with the
		/// old name.
		/// </summary>
		public enum BundleType
		{
		    BookData,
            Covers
        };

		public static string URL_Storage_Child_AppData ()
		{
			// Folder names end with a slash so file or bundle names can be appended.
			return "AppData/";
		}

		public static string URL_Bundles_Covers ()
		{
			return "Covers/";
		}

		public static string URL_Bundles_BookData ()
		{
			return "BookData/";
		}

		public static string URL_Firebase_Storage ()
		{
			return "gs://YOUR_FIREBASE_PROJECT_ID.appspot.com";
		}

		/// <summary>
		/// Ends with a separator; callers append the bundle ID directly to this path.
		/// </summary>
		public static string LocalStoragePath ()
		{
			return UnityEngine.Application.persistentDataPath + "/";
		}

		public static string BookBundlePrefix ()
		{
			return "covers_";
		}

		public static string BundleAssetLocation ()
		{
			// A project asset path for the cover textures, used as a folder prefix.
			return "Assets/textures/BookCovers/";
		}

		public static string UIBundleName ()
		{
			return "ui";
        }

		public static string DefaultCoverAssetID()
		{
			return "sp_ui_cover_blank";
		}

		public static string WaveVideoName()
		{
			return "aa_ss_v_star_wave.webm";
		}


		public enum ChangeHomeState
		{
			Home,
			Menu,
			Settings,
			About,
		}

		public enum ChangeReadState
		{
			Restart,
			Next,
			Previous,
			Pause,
			Resume,
			Complete,
			Playing
        }

		public enum Confirmations
		{
			Confirm,
			Cancel,
		}

		public enum PopupDisplayType
		{
			CloseButton,
			ConfirmationButtons,
			TryAgain,
		}

		/// <summary>
		/// DownloadError is the message shown when AppContent gets no manifest URL.
		/// </summary>
		public enum PopupMessage
		{
			NoInternet,
			DownloadError,
			ChangeLanguage,
			DeleteBook,
			Notification,
			NewContentAvailable,
		}
		#endregion
	}
}
