/*
 * Counts blocked tracking attempts over five ranges, from today up to the all-time total.
 */
namespace dravoVik.Models
{
    public class TrackingAttempt
    {
        public int TrackingAttemptsBlocked_Total { get; set; }
        public int TrackingAttemptsBlocked_Year { get; set; }
        public int TrackingAttemptsBlocked_Month { get; set; }
        public int TrackingAttemptsBlocked_Week { get; set; }
        public int TrackingAttemptsBlocked_Today { get; set; }
    }
}
