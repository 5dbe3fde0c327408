/*
 * Schedule choices valued in hours, so EveryWeek is 7 × 24 = 168 and Never is 0.
 */
namespace PrivacyCore.Helper
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum SchedulerOptions
    {
        EveryWeek = 168,
        EveryDay = 24,
        EveryTwelveHours = 12,
        EverySixHours = 6,
        Every3Hours = 3,
        EveryHour = 1,
        Never = 0
    }
}
