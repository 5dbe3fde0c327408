/*
 * Describes one site with its tracking count and a weight value.
 */
namespace dravoVik.Models
{
    public class TopTrackingWebsites
    {
        public string SiteName { get; set; }

        public int TrackingCount { get; set; }

        public double SiteWeightage { get; set; }
    }
}
