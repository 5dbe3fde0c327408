namespace PrivacyCore.Models
{
    /// <summary>
    /// One monitoring state of an e-mail address and when it was set (epoch seconds).
    /// </summary>
    public class EmailMonitoringReports
    {
        public string EmailId { get; set; }
        public string Status { get; set; }
        public int EpochAtTime { get; set; }
    }
}
