using System;

namespace PrivacyCore.Models.Helpers
{
    /// <summary>
    /// One recorded identity change, with the trackers lost when it happened.
    /// </summary>
    public class Obfuscations
    {
        public int Id { get; set; }
        public DateTime DateTime { get; set; }
        public int TrackersLost { get; set; }
        public int AvatarId { get; set; }
        public string AvatarName { get; set; }
    }
}
