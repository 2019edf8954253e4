/*
 * Logs a help view to analytics once the help panel finishes showing, then completes the base
 * show.
 */
using GameFramework.Menus;

namespace Bellarel.StorySign
{

    class HelpState : MenuPanel
    {
        public override void OnShowComplete()
        {
            FirebaseAnalytics.Instance.ShowHelp();
            base.OnShowComplete();
        }

        public void OnDoneClick()
        {
        }
    }
}
