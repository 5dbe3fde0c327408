using System;

namespace PFNetFilterCS.Helper
{
    /// <summary>
    /// The latest Referer and User-Agent seen on one connection, kept for its responses.
    /// </summary>
    public class RequestTrack
    {
        public ulong id { get; set; }
        public string referer { get; set; }
        public string userAgent { get; set; }
        public DateTime recentTrackAt { get; set; }
    }
}
