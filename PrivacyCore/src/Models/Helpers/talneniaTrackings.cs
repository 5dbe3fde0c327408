namespace PrivacyCore.Models.Helpers
{
    /// <summary>
    /// A tracking entry with its date as stored (epoch seconds as text).
    /// </summary>
    public class talneniaTrackings
    {
        public int Id { get; set; }
        public string EpochDateTime { get; set; }
        public string Source { get; set; }
        public string Script { get; set; }
        public bool Blocked { get; set; }
        public int Score { get; set; }
        public string Category { get; set; }
    }
}
