using System;

namespace PrivacyCore.Models
{
    /// <summary>
    /// One slot of a chart: the count and when it was last changed.
    /// </summary>
    public class ScoreData
    {
        public int Score { get; set; }
        public DateTime LastUpdatedOn { get; set; }
    }
}
