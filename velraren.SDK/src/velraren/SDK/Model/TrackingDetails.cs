using System;

namespace velraren.SDK.Model
{
    /// <summary>
    /// One tracking event, where IsBlocked records whether it was blocked. TrackingDateTime is
    /// DateTime.MinValue until it is set.
    /// </summary>
    public class TrackingDetails
    {
        /// <summary>
        /// Get or Set Tracking Date and time
        /// </summary>
        public DateTime TrackingDateTime { get; set; }

        /// <summary>
        /// Get or Set Tracking URL source
        /// </summary>
        public string TrackingSource { get; set; }

        /// <summary>
        /// Get or Set Tracker Child Source
        /// </summary>
        public string TrackingChildSource { get; set; }

        /// <summary>
        /// Get or Set Tracking information
        /// </summary>
        public bool IsBlocked { get; set; }
    }
}
