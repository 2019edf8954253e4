namespace GameFramework.Core.Manifest
{
    /// <summary>
    /// Carousel kinds used by the UI.
    /// </summary>
    public class UI
    {
        public enum CAROUSELTYPE
        {
            Books
        }
    }
}
