namespace PrivacyCore.Models
{
    /// <summary>
    /// One dark-web scan of an e-mail address: breaches found and when (epoch seconds).
    /// </summary>
    public class ScanEmailReports
    {
        public string EmailId { get; set; }
        public int BreachCount { get; set; }
        public int ScannedOn { get; set; }
    }
}
