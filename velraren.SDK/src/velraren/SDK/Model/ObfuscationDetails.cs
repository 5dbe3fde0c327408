using System;

namespace velraren.SDK.Model
{
    public class ObfuscationDetails
    {
        /// <summary>
        /// Get or Set Unique ID For All Obfuscation
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Get or Set Obfuscation Date and Time
        /// </summary>
        public DateTime ObfuscatedDateTime { get; set; }

        /// <summary>
        /// Get Or Set Obfuscation Status (Active, Not Connected, Not Configured)
        /// </summary>
        public string ObfuscationStatus { get; set; }

        /// <summary>
        /// Get or Set Avatar Image Url
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// Get Or Set AvatarID
        /// </summary>
        public int AvatarId { get; set; }

        /// <summary>
        /// Get or Set Avatar Name
        /// </summary>
        public string AvatarName { get; set; }

        /// <summary>
        /// Get or Set Obfuscation Detailss in HTML format
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Get or Set Number of Tracker lost
        /// </summary>
        public string TrackersLost { get; set; }
    }
}
