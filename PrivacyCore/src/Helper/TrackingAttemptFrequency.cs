/*
 * Mixes two kinds of choice: hour intervals valued 0 to 6, and attempt counts scaled by 1000.
 */
namespace PrivacyCore.Helper
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum TrackingAttemptFrequency
    {
        Never = 0,
        EveryHour = 1,
        EveryFourHours = 4,
        EverySixHours = 6,

        /// <summary>
        /// Each attempt member equals its count times 1000, so dividing by 1000 gives 1, 10, 20,
        /// 30, 50 or 100, and every value under 1000 is an hour count instead.
        /// </summary>
        EveryOneAttempt = 1000,
        EveryTenAttempts = 10000,
        EveryTwentyAttempts = 20000,
        EveryThirtyAttempts = 30000,
        EveryFiftyAttempts = 50000,
        EveryHundredAttempts = 100000
    }
}
