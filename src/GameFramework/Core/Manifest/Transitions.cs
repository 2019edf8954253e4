/*
 * Names transitions; LoadingController loads each one as the scene LT_ plus its lower-cased name.
 */
namespace GameFramework.Core.Manifest
{
    public class Transitions
    {
        public enum Name
        {
            Default,
            Fade,
            Wipe,
            Empty
        }
    }
}
