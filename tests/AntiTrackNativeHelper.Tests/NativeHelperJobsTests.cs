using System;
using System.Collections;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Resources;
using AntiTrackNativeHelper.Helper;
using AntiTrackNativeHelper.Model;
using PrivacyCore.Helper;
using Tests.Shared;
using Xunit;

namespace AntiTrackNativeHelper.Tests
{
    /// <summary>
    /// The jobs of the Index window, through the helpers App.Application_Startup builds for the
    /// product the extension id maps to.
    /// </summary>
    public class NativeHelperJobsTests
    {
        private const string VelrarenHKCU = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";
        private const string TrackOFFHKCU = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion";
        private const string TrackOFFHKLM = @"HKLM\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";

        private static void Execute(string db, string sql, params object[] values)
        {
            using (var conn = new SqlCeConnection("Data Source=" + db))
            {
                conn.Open();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        private static long Epoch(DateTime time) => (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        [Fact]
        public void StatusRequestCountsThePageTrackersOfTheLast30DaysAndReportsTheFingerprintChanges()
        {
            using (var env = new TestEnvironment(VelrarenHKCU))
            {
                string db = env.CreateDatabase("VelrarenAntiTrackPremium");
                const string insert = "INSERT INTO EllaLioEntries (EllaLioEntryDate, ParentURL, ChildURL, Category, TrackingScore) VALUES (@p0, @p1, @p2, @p3, '45')";
                Execute(db, insert, Epoch(DateTime.Now.AddDays(-2)), "https://www.example.com/news", "https://ads.tracker.net/a.js", "news");
                Execute(db, insert, Epoch(DateTime.Now.AddDays(-40)), "https://www.example.com/old", "https://ads.tracker.net/b.js", "generic");
                Execute(db, insert, Epoch(DateTime.Now.AddHours(-1)), "https://other.org/", "https://ads.tracker.net/c.js", "finance");
                DateTime changedAt = DateTime.Now.AddDays(-3);
                Execute(db, "INSERT INTO EllaLioEntries (EllaLioEntryDate, ParentURL, ChildURL, AvatarId, AvatarName, TrackersLost) VALUES (@p0, '', '', 93, 'Better Companion', 7)", Epoch(changedAt));

                var generic = new GenericHelper(Product.VelrarenAntiTrack);
                var dbHelper = new DBHelper(generic);
                string domain = GetDomain.GetDomainFromUrl("https://www.example.com/news?id=1");
                var pageTrackers = dbHelper.GetTrackersMinutesBefore(43200).Where(t => t.Source.ToLower().Contains(domain)).ToList();

                Assert.Equal("example.com", domain);
                // A tab without a host (about:blank, about:newtab) has no domain and still gets a reply.
                Assert.Equal("", GetDomain.GetDomainFromUrl("about:blank"));
                Assert.Equal("news", Assert.Single(pageTrackers).Category);
                var change = Assert.Single(dbHelper.GetLastNObfuscationHistory(10));
                Assert.Equal(93, change.AvatarId);
                Assert.Equal(7, change.TrackersLost);
                Assert.InRange(change.DateTime, changedAt.AddSeconds(-1), changedAt.AddSeconds(1));
            }
        }

        [Fact]
        public void ForwardedCommandIsStoredInCommandArgsAndTheTrackOFFAppIsFoundThroughItsInstallKeys()
        {
            using (var env = new TestEnvironment(TrackOFFHKCU, TrackOFFHKLM))
            {
                env.CreateDatabase("EllaLio");
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(TrackOFFHKLM.Substring(5)).SetValue("InstallLocation", "\"C:\\Program Files\\EllaLio\"");

                // The extension ids of EllaLio map to Product.EllaLio, the product the Index
                // window's TrackOFF branches test.
                var generic = new GenericHelper(Product.EllaLio);
                var registry = new RegistryHelper(generic);
                var dbHelper = new DBHelper(generic);

                Assert.Equal(Product.TrackOFF, generic.tProduct);
                Assert.Contains("elite", generic.GetAllowedLicense());
                Assert.Equal("EllaLioApplication.exe", generic.GetMainAppName());
                Assert.False(generic.IsApplicationRunning());
                Assert.Equal("\"C:\\Program Files\\EllaLio\"", registry.GetHKLMKeyValue("InstallLocation"));
                Assert.True(dbHelper.UpdateValueByKey("CommandArgs", "-action=getappinfront"));
                Assert.True(dbHelper.UpdateValueByKey("CommandArgs", "-action=destination -destination=settings"));
                Assert.Equal("-action=destination -destination=settings", dbHelper.GetValue("CommandArgs"));
            }
        }

        [Fact]
        public void VelrarenWhitelistAddsThePageDomainWithATimestampAndRemovesIt()
        {
            using (var env = new TestEnvironment(VelrarenHKCU))
            {
                var generic = new GenericHelper(Product.VelrarenAntiTrack);
                Directory.CreateDirectory(Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "VelrarenAntiTrackPremiumFiles"));
                string file = Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "VelrarenAntiTrackPremiumFiles", "CookieWhitelist.txt");
                var whitelist = new WhitelistHelper(generic);
                string domain = GetDomain.GetDomainFromUrl("https://www.shop.example.co.uk/basket");

                whitelist.AddCookieWhitelistEntryWithoutTimestamp(domain, out bool added);
                whitelist.AddCookieWhitelistEntryWithoutTimestamp(domain, out bool addedTwice);

                Assert.True(added);
                Assert.False(addedTwice);
                string line = Assert.Single(File.ReadAllLines(file));
                Assert.StartsWith("example.co.uk|", line);
                Assert.Contains(whitelist.GetCookieWhitelistFromFile(), a => a.StartsWith(domain));

                whitelist.DeleteCookieWhitelistEntry(domain, out bool removed);

                Assert.True(removed);
                Assert.Empty(File.ReadAllLines(file));
            }
        }

        [Fact]
        public void TheStartWindowIsCompiledWhereAppXamlsStartupUriPoints()
        {
            using (Stream resources = typeof(GenericHelper).Assembly.GetManifestResourceStream("AntiTrackNativeHelper.g.resources"))
            using (var reader = new ResourceReader(resources))
                Assert.Contains("index.baml", reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
        }
    }
}
