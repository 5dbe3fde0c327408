/*
 * Pairs a site name with its tracking count and holds data only.
 */
namespace PrivacyCore.Models.Helpers
{
    public class TopTracker
    {

        public int TrackingCount { get; set; }
        public string SiteName { get; set; }
    }
}
