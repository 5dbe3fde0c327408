/*
 * Holds epoch times and counters for in-product messages; the last-shown time is nullable, so it
 * may be absent.
 */
namespace dravoVik.Models
{
    public class SpEngagementIpmConfig
    {
        public double FirstLaunchEpoch { get; set; }
        public double? LastIpmShownEpoch { get; set; }
        public int TotalIpmShown { get; set; }
        public double NextIpmEpoch { get; set; }
        public int MaxIpmAllowed { get; set; }
    }
}
