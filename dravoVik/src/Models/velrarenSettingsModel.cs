/*
 * Holds user-facing app settings as flags for tracking, notifications and startup, plus version
 * and last-update strings.
 */
namespace dravoVik.Models
{
    public class velrarenSettingsModel
    {
        public bool IsTrackingEnabled { get; set; }

        public bool IsFingerprintNotificationEnabled { get; set; }

        public bool IsTrackingNotificationEnabled { get; set; }

        public bool IsAppToBootup { get; set; }

        public string CurrentVersion { get; set; }

        public string AppLastUpdate { get; set; }
    }
}
