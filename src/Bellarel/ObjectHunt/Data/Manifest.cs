/*
 * Two enums nested in a runtime-serializable class: one names stages of a game session, from
 * onboarding to results, and the other names link and confirm choices.
 */
using VoxelBusters.RuntimeSerialization;
using VoxelBusters.Utility;

namespace Bellarel.ObjectHunt.Data
{
    [RuntimeSerializable(null, true, false)]
    public class Manifest
    {
        public enum GAMESTATE
        {
            OnBoarding,
            MainMenu,
            Setup,
            InGame,
            Tiebreak,
            Results
        }

        public enum EXTERNAL_LINK
        {
            TermsAndConditions,
            PrivacyPolicy,
            Confirm,
            Decline,
            Back
        }
    }
}
