/*
 * Names the environments a GameModeController can list as required for its scene.
 */
namespace GameFramework.Core.Manifest
{
    public class Environments
    {
        public enum Name
        {
            Test_1,
            Test_2,
            TitleBydCyw
        }
    }
}
