/*
 * Kinds numbered by position; the default value is TrackingID, not None, which is last.
 */
namespace PrivacyCore.Models.Enum
{
    public enum NotificationType
    {
        TrackingID,
        TrackingAttempt,
        TrackingAttemptRisk,
        ScheduleCookieClear,
        FeedbackIPM,
        FreeTrialIPM,
        None
    }
}
