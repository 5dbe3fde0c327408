/*
 * Groups dashboard data: top tracking sites, blocked-attempt counts, clearing stats, per-browser
 * cookie counts, a privacy score, and a nullable weekly cleared count that may be absent.
 */
using System.Collections.Generic;

namespace dravoVik.Models
{
    public class velrarenDashboardModel
    {
        public List<TopTrackingWebsites> TopFiveTrackingSites { get; set; }

        public TrackingAttempt TrackingAttemptCount { get; set; }

        public BrowsingDataCleared BrowsingDataCleared { get; set; }

        public int PrivacyScore { get; set; }

        public BrowserCookieCount BrowserCookieCount { get; set; }

        public int? WeeklyCookiesCleared { get; set; }
    }
}
