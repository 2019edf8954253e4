/*
 * Enumerates named data items, including launch count, audio states, language, content copy and
 * data opt-in choices.
 */
namespace GameFramework.Core.Manifest
{
    public class DataType
    {
        public enum Name
        {
            AmountOfLaunches,
            MusicState,
            SFXState,
            AppContent,
            CurrentLanguage,
            AssetBundleDownloads,
            AppCopyVersion,
            AppCopy,
            LibrarySize,
            OptInToData,
            ShowOptInPopup
        }
    }
}
