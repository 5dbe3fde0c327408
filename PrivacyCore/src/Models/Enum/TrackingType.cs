/*
 * Tracking filters numbered by position; All is 0 and so the default value.
 */
namespace PrivacyCore.Models.Enum
{
    public enum TrackingType
    {
        All,
        Blocked,
        Detected
    }
}
