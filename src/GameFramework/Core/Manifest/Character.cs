/*
 * Enumerates character names; Default is the only value defined.
 */
namespace GameFramework.Core.Manifest
{
    public class Character
    {
        public enum Name
        {
            Default,
        }
    }
}
