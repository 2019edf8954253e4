/*
 * Names game scenes; a controller set to SplashScreen skips the setup in GameModeController's
 * Awake and Start.
 */
namespace GameFramework.Core.Manifest
{
    public class GameScene
    {
        public enum Name
        {
            None,
            MainMenu,
            SplashScreen,
            MainGame,
            UI,
            
        }
    }
}
