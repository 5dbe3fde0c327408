using System;

namespace dravoVik.Models
{
    /// <summary>
    /// No value is validated. The status and avatar fields are free-form strings.
    /// </summary>
    public class ObfuscationData
    {
        public int Id { get; set; }
        public DateTime ObfuscatedDateTime { get; set; }
        public string ObfuscationStatus { get; set; }
        public string Avatar { get; set; }
        public int AvatarId { get; set; }
        public string AvatarName { get; set; }
        public string Description { get; set; }
        public int TrackersLost { get; set; }
    }
}
