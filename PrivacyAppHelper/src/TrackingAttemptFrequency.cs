namespace PrivacyAppHelper
{
    /// <summary>
    /// The TrackingAttemptInterval value this program seeds: a TrackingAttemptFrequency name, as the
    /// dashboard parses it; EveryOneAttempt is the dashboard's own default.
    /// </summary>
    public static class TrackingAttemptFrequency
    {
        public static readonly PrivacyCore.Helper.TrackingAttemptFrequency Minutes = PrivacyCore.Helper.TrackingAttemptFrequency.EveryOneAttempt;
    }
}
