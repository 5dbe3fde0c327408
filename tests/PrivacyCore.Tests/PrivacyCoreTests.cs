/*
 * Unit tests drive the privacy core through a fixture that exposes its helpers, an HKCU reader and
 * direct SQL scalar queries. Each test acts through a helper, then checks the row, config value or
 * registry value it should have changed. Every test builds its own fixture inside a using block,
 * so no state carries between tests. Tracking inserts are checked against table rows, config
 * counters and HKCU together, because one insert updates all of them. The last test needs no
 * fixture and uses only extension methods and static helpers.
 */
using System;
using System.Linq;
using PrivacyCore.Helper;
using PrivacyCore.Models.Enum;
using Xunit;
using static PrivacyCore.Models.Constants;

namespace PrivacyCoreTests
{
    public class PrivacyCoreTests
    {
        /// <summary>
        /// Converts a local time to whole epoch seconds, the unit the tracking and config helpers
        /// compare against.
        /// </summary>
        private static int Epoch(DateTime time) => time.LocalToEpochNoNull().ToInt();

        [Fact]
        public void ConfigStoreUpsertsAndReadsKeys()
        {
            using (var f = new CoreFixture())
            {
                Assert.True(f.Core.ConfigHelper.UpdateValueByKey("NewKey", "a"));
                // The second write to the same key must update in place; the COUNT check below
                // proves only one row exists.
                Assert.True(f.Core.ConfigHelper.UpdateValueByKey("NewKey", "b"));
                Assert.Equal("b", f.Core.ConfigHelper.GetValue("NewKey"));
                Assert.Equal(1, f.Scalar("SELECT COUNT(*) FROM Config WHERE [Key] = 'NewKey'"));
                // A key with no stored value is left out of the result rather than mapped to null,
                // so three keys give two entries.
                var values = f.Core.ConfigHelper.GetValues(new[] { "NewKey", ConfigKey.GlobalFGChangesCH, "Missing" });
                Assert.Equal(2, values.Count);
                Assert.Equal("false", values[ConfigKey.GlobalFGChangesCH]);
            }
        }

        [Fact]
        public void SchemaUpkeepAddsColumnsAndTablesOnce()
        {
            using (var f = new CoreFixture())
            {
                Assert.False(f.Core.ConfigHelper.IsValidField("FoundJS", "Script"));
                // The column is absent at first, and creating it twice must return true both
                // times.
                Assert.True(f.Core.ConfigHelper.CreateFieldIfNotExists("FoundJS", "Script", "NVARCHAR(64)", false, "'none'"));
                Assert.True(f.Core.ConfigHelper.CreateFieldIfNotExists("FoundJS", "Script", "NVARCHAR(64)", false, "'none'"));
                Assert.True(f.Core.ConfigHelper.IsValidField("FoundJS", "Script"));
                f.Core.ConfigHelper.CreateTableIfNotExists("ScanEmailReports");
                // A repeated create is tolerated; the column check shows the table was built with
                // its schema.
                f.Core.ConfigHelper.CreateTableIfNotExists("ScanEmailReports");
                Assert.True(f.Core.ConfigHelper.IsValidField("ScanEmailReports", "EpochAtScan"));
            }
        }

        [Fact]
        public void CountersRollOverToANewDay()
        {
            using (var f = new CoreFixture())
            {
                string yesterday = Epoch(DateTime.Now.AddDays(-1)).ToString();
                // Week, month and year are stamped with now and only the Today stamp is moved a
                // day back, so just the daily counter is due to roll over.
                foreach (var key in new[] { ConfigKey.TrackingAttemptsCleared_Today, ConfigKey.TrackingAttemptsCleared_Week, ConfigKey.TrackingAttemptsCleared_Month, ConfigKey.TrackingAttemptsCleared_Year })
                    f.Core.ConfigHelper.UpdateValueByKey(key, Epoch(DateTime.Now).ToString());
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsCleared_Today, yesterday);
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Today, "5");

                f.Core.ConfigHelper.ResetTrackingAttempt();

                // Rollover moves the day's count of 5 into Yesterday, zeroes Today, restamps
                // Cleared_Today and writes a LastSixDaysData record.
                Assert.Equal("5", f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Yesterday));
                Assert.Equal("0", f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Today));
                Assert.NotEqual(yesterday, f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Today));
                Assert.Contains("ScoreDetails", f.Core.ConfigHelper.GetValue(ConfigKey.LastSixDaysData));
            }
        }

        [Fact]
        public void InstallAndLicenceEpochsAreSyncedWithTheRegistry()
        {
            using (var f = new CoreFixture())
            {
                f.Core.RegistryHelper.SaveHKCUKeyValue("epochAtInstall", "1500000000");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.InstallDate, "1600000000");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.ActivationKey, "KEY-1");
                f.Core.RegistryHelper.SaveHKCUKeyValue("IpmLaunchTimer", "200");

                // Config and registry disagree on the install epoch (1600000000 against
                // 1500000000). The asserts show the registry value wins and is copied into config,
                // while the activation key flows the other way, from config into HKCU.
                f.Core.ConfigHelper.UpdateEpochData();

                Assert.Equal("1500000000", f.HKCUValue("epochAtInstall"));
                Assert.Equal("1500000000", f.Core.ConfigHelper.GetValue(ConfigKey.InstallDate));
                Assert.Equal("KEY-1", f.HKCUValue(ConfigKey.ActivationKey));
                int next = int.Parse((string)f.HKCUValue("epochForNextIPM"));
                // An IpmLaunchTimer of 200 puts the next launch 200 seconds after the sync; the
                // lower bound of 195 allows a few seconds to pass before now is read here.
                Assert.InRange(next - Epoch(DateTime.Now), 195, 200);
            }
        }

        [Fact]
        public void ExpiredLicenceSwitchesProtectionOff()
        {
            using (var f = new CoreFixture())
            {
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.GlobalFGChangesCH, "true");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.VpnNetworkState, "1");
                // The browser flag and VPN state set just before are both forced off, along with
                // the Edge cookie interval.
                f.Core.ConfigHelper.UpdateToExpiredSetting();
                Assert.Equal("false", f.Core.ConfigHelper.GetValue(ConfigKey.GlobalFGChangesCH));
                Assert.Equal("0", f.Core.ConfigHelper.GetValue(ConfigKey.CookieClearIntervalEdge));
                Assert.Equal("0", f.Core.ConfigHelper.GetValue(ConfigKey.VpnNetworkState));
            }
        }

        [Fact]
        public void TrackingAttemptIsRecordedOnceAndCounted()
        {
            using (var f = new CoreFixture())
            {
                int now = Epoch(DateTime.Now);
                // The flag is written as "True " with a capital and a trailing space; the
                // IsBlocked check shows it is still read as on.
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.GlobalFGChangesFF, "True ");
                Assert.True(f.Core.TrackingHelper.InsertTrack(now - 5, "http://www.news.example.com/a", "http://t.example.net/t.js", "news", "MozillaFirefox", 45));
                // The same page and tracker five seconds later keep one row, and every counter,
                // including the HKCU copy, stays at 1.
                Assert.True(f.Core.TrackingHelper.InsertTrack(now, "http://www.news.example.com/a", "http://t.example.net/t.js", "news", "MozillaFirefox", 45));

                Assert.Equal(1, f.Scalar("SELECT COUNT(*) FROM EllaLioEntries"));
                Assert.Equal(true, f.Scalar("SELECT IsBlocked FROM EllaLioEntries"));
                Assert.Equal("1", f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Total));
                Assert.Equal("1", f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Today));
                Assert.Equal("1", f.HKCUValue("TrackingAttemptsBlocked"));
                Assert.Contains("\"Score\":1", f.Core.ConfigHelper.GetValue(ConfigKey.LastSixMonthsData));
            }
        }

        [Fact]
        public void TrackerReportsPageAndRankSites()
        {
            using (var f = new CoreFixture())
            {
                int now = Epoch(DateTime.Now);
                f.Core.TrackingHelper.InsertTrack(now - 30, "http://a.example.com/x", "http://t1.example.net/1.js", "generic", "GoogleChrome", 10);
                f.Core.TrackingHelper.InsertTrack(now - 20, "https://www.b.example.org/y?q=1", "http://t2.example.net/2.js", "generic", "GoogleChrome", 20);
                f.Core.TrackingHelper.InsertTrack(now - 10, "http://c.example.org/z", "http://t3.example.net/3.js", "news", "GoogleChrome", 30);

                // Page 0 of size 2 is newest first: c at now-10, then b at now-20, and a at now-30
                // falls to the next page.
                var page = f.Core.TrackingHelper.GetTrackers(0, 2);
                Assert.Equal(new[] { "http://c.example.org/z", "https://www.b.example.org/y?q=1" }, page.Select(t => t.Source));
                Assert.Equal(30, page[0].Score);

                // b, despite its https, www and query, and c both count toward example.org, giving
                // 2.
                var top = f.Core.TrackingHelper.GetTopTrackers(2, 60);
                Assert.Equal("example.org", top[0].SiteName);
                Assert.Equal(2, top[0].TrackingCount);
                Assert.Equal(3, f.Core.TrackingHelper.GetTrackingFilterData(TrackingRange.Today, TrackingType.All).Count);
            }
        }

        [Fact]
        public void FingerprintChangesKeepAvatarAndTrackersLost()
        {
            using (var f = new CoreFixture())
            {
                // The out values name the avatar chosen for the record; the history entry must
                // repeat them and carry the tracker count of 7 set afterwards.
                Assert.True(f.Core.TrackingHelper.InsertObfuscationRecord(out int avatarId, out string avatarName));
                Assert.True(f.Core.TrackingHelper.UpdateLastTrackerCount(7));

                var last = f.Core.TrackingHelper.GetLastNObfuscationHistory(5).Single();
                Assert.Equal(avatarId, last.AvatarId);
                Assert.Equal(avatarName, last.AvatarName);
                Assert.Equal(7, last.TrackersLost);
                Assert.True(f.Core.TrackingHelper.InsertObfuscationRecord(DateTime.Now, "", ""));
                Assert.Equal("1", f.HKCUValue("p_atfpc"));
            }
        }

        [Fact]
        public void DeleteHistoryRemovesOnlyTheChosenKind()
        {
            using (var f = new CoreFixture())
            {
                f.Core.TrackingHelper.InsertTrack(Epoch(DateTime.Now.AddHours(-2)), "http://a.example.com", "http://t.example.net/t.js", "generic", "GoogleChrome", 10);
                f.Core.TrackingHelper.InsertObfuscationRecord(out int id, out string name);

                Assert.True(f.Core.TrackingHelper.DeleteHistoryRecords(-60, "PotentialTracking", out int deleted));
                Assert.Equal(0, f.Scalar("SELECT COUNT(*) FROM EllaLioEntries WHERE ParentURL <> ''"));
                Assert.Equal(1, f.Scalar("SELECT COUNT(*) FROM EllaLioEntries WHERE ParentURL = ''"));
                // An unrecognised kind returns false.
                Assert.False(f.Core.TrackingHelper.DeleteHistoryRecords(0, "other", out deleted));
            }
        }

        [Fact]
        public void UserAgentSettingsAreSavedPerBrowser()
        {
            using (var f = new CoreFixture())
            {
                Assert.True(f.Core.InterceptHelper.Save("UA-1", "P-1", false, true, true, Browsers.GoogleChrome));
                // A second save for the same browser replaces the first.
                Assert.True(f.Core.InterceptHelper.Save("UA-2", "P-2", false, true, true, Browsers.GoogleChrome));
                Assert.Equal("UA-2", f.Core.InterceptHelper.GetUAIntercept(Browsers.GoogleChrome).UserAgent);
                // A browser that was never saved yields an entry with an empty user agent rather
                // than null.
                Assert.Equal("", f.Core.InterceptHelper.GetUAIntercept(Browsers.Opera).UserAgent);
                Assert.Equal("P-2", f.Core.InterceptHelper.GetUAInterceptMultipleValues(new[] { "GoogleChrome" })["GoogleChrome"].Plugins);

                // The plugins fingerprint obfuscation picks from ship with the database: IDs 1 to 10.
                Assert.Equal(Enumerable.Range(1, 10).Select(id => id.ToString()), f.Core.InterceptHelper.GetPlugins().Select(plugin => plugin.ID));
                Assert.Equal("application/pdf", f.Core.InterceptHelper.GetPluginByID(1).MT);
            }
        }

        [Fact]
        public void DarkWebScansAreStored()
        {
            using (var f = new CoreFixture())
            {
                f.Core.ConfigHelper.CreateTableIfNotExists("ScanEmailReports");
                f.Core.ConfigHelper.CreateTableIfNotExists("EmailMonitoring");
                var dws = new PrivacyCore.DBHelper.DWSEntriesHelper(f.Core.CommonHelper);
                // This pair is stamped with an old epoch so the look-back queries below skip it.
                Assert.True(dws.InsertScannedEmail("me@example.com", 3, 1600000000, ""));
                Assert.True(dws.InsertEmailMonitoring("me@example.com", "Verified", 1600000000));
                Assert.Equal(3, f.Scalar("SELECT BreachCount FROM ScanEmailReports WHERE EmailId = 'me@example.com'"));
                Assert.Equal("Verified", f.Scalar("SELECT Status FROM EmailMonitoring"));

                // A look-back window selects by the stored epoch seconds: the scan of ten minutes ago, not the old one.
                double tenMinutesAgo = DateTimeOffset.Now.AddMinutes(-10).ToUnixTimeSeconds();
                Assert.True(dws.InsertScannedEmail("new@example.com", 1, tenMinutesAgo, ""));
                Assert.True(dws.InsertEmailMonitoring("new@example.com", "Verified", tenMinutesAgo));
                Assert.Equal("new@example.com", Assert.Single(dws.GetScanEmailReports(-60)).EmailId);
                Assert.Equal("new@example.com", Assert.Single(dws.GetEmailMonitoredReports(-60)).EmailId);
            }
        }

        [Fact]
        public void TrackersAreCategorisedAndScored()
        {
            using (var f = new CoreFixture())
            {
                var filter = new FilterHelper();
                // A known news site maps to news, and an unrecognised host falls back to generic.
                Assert.Equal("news", filter.GetCategory("https://www.cnn.com/world"));
                Assert.Equal("generic", filter.GetCategory("unknown.example"));
                Assert.Equal("MozillaFirefox", filter.GetBrowserFromUserAgent("Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0"));
                // This agent also carries Chrome and Safari tokens, yet Edge is reported.
                Assert.Equal("MicrosoftEdge", filter.GetBrowserFromUserAgent("Mozilla/5.0 Chrome/70.0 Safari/537.36 Edge/18.0"));
                // The three navigator reads in the script add up to a score of 45.
                Assert.Equal(45, filter.GetScore("navigator.userAgent; navigator.plugins; navigator.language"));
            }
        }

        [Fact]
        public void ProductFactsFollowTheProduct()
        {
            using (var f = new CoreFixture())
            {
                var privaVik = new Generic(Products.PrivaVik);
                Assert.Equal(f.Env.LocalAppData + "\\PrivaVik\\Data\\PrivaVik.sdf", privaVik.GetDBPath());
                Assert.Equal("QH-GLOBAL_CloseApplication", privaVik.GetEventwaithandleName());
                Assert.True(f.Core.CommonHelper.LocalAppDataValid());
                // The same check is true for the fixture's core but false for this PrivaVik
                // instance.
                Assert.False(privaVik.LocalAppDataValid());
                Assert.Equal(new[] { "elite", "basic", "plus", "freeunlimited" }, f.Core.CommonHelper.GetAllowedLicense());
            }
        }

        [Fact]
        public void DateAndTextHelpers()
        {
            var local = new DateTime(2020, 3, 1, 10, 0, 0, DateTimeKind.Local);
            // A local time survives the round trip through epoch seconds unchanged.
            Assert.Equal(local, local.LocalToEpochNoNull().EpochToLocalNoNull());
            Assert.Null("not a date".LocalToEpoch());
            // The value after "type:" is read up to the comma.
            Assert.Equal("elite", "type:elite, exp:1700000000".GetAlphaKeyDetails("type"));
            // The literal text "NULL" counts as empty.
            Assert.True("NULL".NullOrWhitespace());
            // "3.7" gives 4, so the conversion rounds rather than truncates.
            Assert.Equal(4, "3.7".ToInt());
            // A bare epoch string is not accepted as a date and yields null, while the formatted
            // date below parses to the same local time.
            Assert.Null(Generic.ValidateValueToDateFormat("1583056800"));
            Assert.Equal(local, Generic.ValidateValueToDateFormat("2020-03-01 10:00:00"));
        }
    }
}
