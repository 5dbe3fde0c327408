/*
 * Incoming message holding an action, the active URL, a browser, cookie-clear config text, and
 * optional tab and window ids.
 */
namespace AntiTrackNativeHelper.Model
{
    public class Request
    {
        public string action { get; set; }

        public string activeUrl { get; set; }

        public string browser { get; set; }

        public string cookieclearconfig { get; set; }

        public int? tabId { get; set; }

        public int? windowId { get; set; }
    }
}
