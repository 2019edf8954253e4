/*
 * Enumerates carousel types; Books is the only one defined.
 */
namespace GameFramework.Core.Manifest.UI
{
    public class CarouselManifest
    {
        public enum CAROUSELTYPE
        {
            Books
        }
    }
}
