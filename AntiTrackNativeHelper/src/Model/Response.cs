/*
 * Outgoing reply object that gathers license, version, avatar, tracking, fingerprint-change and
 * plugin data. It also carries nullable tab and window ids of the same shape as Request's.
 */
using System.Collections.Generic;
using PrivacyCore.Models.Helpers;

namespace AntiTrackNativeHelper.Model
{
    public class Response
    {
        public string UA { get; set; }

        public string LicenseType { get; set; }

        public string InstalledVersion { get; set; }
        public string Domain { get; set; }

        public string Category { get; set; }

        public int TrackingCount { get; set; }

        public bool Whitelisted { get; set; }

        public int AvatarID { get; set; }

        public string AvatarName { get; set; }

        /// <summary>
        /// DateTime here is a string, not a System.DateTime value.
        /// </summary>
        public string DateTime { get; set; }

        public int MinutesLeftForTrackIDChange { get; set; }

        public bool TrialExpired { get; set; }

        public bool ShowNotification { get; set; }

        public string AppVersion { get; set; }

        public string AppLanguage { get; set; }

        public string GUID { get; set; }
        public string Browser { get; set; }

        public string[] DefaultWhitelisted { get; set; }

        /// <summary>
        /// Trackers and Plugins are public fields that start as empty lists. TopTrackers and
        /// FingerprintChanges are properties that stay null until they are set.
        /// </summary>
        public List<Trackings> Trackers = new List<Trackings>();

        public List<Plugin> Plugins = new List<Plugin>();

        public List<TopTracker> TopTrackers { get; set; }

        public List<Obfuscations> FingerprintChanges { get; set; }

        public int CurrentTrackingID { get; set; }

        public string CookieClearConfig { get; set; }

        public string P_atlst { get; set; }

        public int? tabId { get; set; }

        public int? windowId { get; set; }
    }
}
