/*
 * Runs the main app's non-UI helpers against a fresh environment. NewAppEnvironment creates the
 * database and repoints the static app data path, and the constructor sets the analytics endpoint.
 * The tests cover config rows, tracking counters, activation key shapes, licence checks, registry
 * defaults, cookie counting and one analytics hit. The endpoint and the data path are static and
 * persist across tests, so every test resets them through these helpers.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using dravoVik.ModelHelper;
using Microsoft.Win32;
using Tests.Shared;
using velraren.ModelHelper;
using Xunit;

namespace dravoVik.Tests
{
    /// <summary>
    /// The main app's helper jobs that touch no WPF type, run through velrarenHelper and
    /// GoogleAnalyticsHelper as the app calls them.
    /// </summary>
    public class HelperJobsTests
    {
        /// <summary>
        /// The per-user uninstall key handed to each environment, so it is deleted before and after
        /// every test.
        /// </summary>
        private const string TimeVersionKey = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";

        /// <summary>Analytics hits go to a closed port on this machine unless a test listens.</summary>
        public HelperJobsTests()
        {
            PointAnalyticsAt("http://127.0.0.1:9");
        }

        private static void PointAnalyticsAt(string uri)
        {
            // EndUri is a public static field; it is set by reflection so that later hits use the
            // given base URI.
            typeof(Constants.GAConfig).GetField("EndUri", BindingFlags.Public | BindingFlags.Static).SetValue(null, uri);
        }

        private static TestEnvironment NewAppEnvironment(params string[] keys)
        {
            var env = new TestEnvironment(keys);
            env.CreateDatabase("VelrarenAntiTrackPremium");
            // The helper reads its data folder from this static path, so each test points it at
            // its own environment.
            Constants.LocalAppDataFolder.LocalAppDataVelrarenPath = Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium");
            return env;
        }

        [Fact]
        public void TheAppIsBuiltUnderTheNameTheNativeHostStarts()
        {
            // The main app's name, as the core library reports it, must equal this assembly's name
            // plus ".exe".
            Assert.Equal(new PrivacyCore.Helper.Generic(PrivacyCore.Models.Enum.Products.VelrarenAntiTrack).GetMainAppName(), typeof(velrarenHelper).Assembly.GetName().Name + ".exe");
        }

        [Fact]
        public void ConfigStore_UpdatesOnlyExistingKeysAndInsertsTheMissingOnes()
        {
            using (NewAppEnvironment(TimeVersionKey))
            {
                // EnsureDBEntries (which reads the WPF dashboard) writes each default this way.
                var config = new ConfigKeyHelper();
                // Update returns false when the key has no row, and GetAppValue then returns "".
                // Insert adds the row, after which Update succeeds and the new value reads back.
                Assert.False(config.Update(Constants.ConfigKey.TrackingAttemptInterval, "1"));
                Assert.Equal("", config.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval));
                Assert.True(config.Insert(Constants.ConfigKey.TrackingAttemptInterval, "1"));
                Assert.True(config.Update(Constants.ConfigKey.TrackingAttemptInterval, "5"));
                Assert.Equal("5", config.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval));
                // The fingerprint timer's range (SetRandomTimer) ships with the database.
                Assert.Equal(30, Convert.ToInt32(config.GetAppValue("TimerStart")));
                Assert.Equal(60, Convert.ToInt32(config.GetAppValue("TimerEnd")));
            }
        }

        [Fact]
        public void TrackingAttempts_AreCountedPerPeriodAndReset()
        {
            using (NewAppEnvironment(TimeVersionKey))
            {
                var helper = new velrarenHelper();
                // The counters start from zero after the reset, so two increments read back as 2
                // both in total and for the week.
                helper.ResetTrackingAttempt();

                Assert.True(helper.IncrementTrackingAttemptCount());
                Assert.True(helper.IncrementTrackingAttemptCount());

                var counts = helper.GetTrackingAttemptCount();
                Assert.Equal(2, counts.TrackingAttemptsBlocked_Total);
                Assert.Equal(2, counts.TrackingAttemptsBlocked_Week);
            }
        }

        [Fact]
        public void ActivationKeys_AcceptOnlyTheElecAndWalletShapes()
        {
            using (NewAppEnvironment(TimeVersionKey))
            {
                var helper = new velrarenHelper();
                // Two shapes pass: five dash-separated groups of four characters, and three
                // dash-separated groups of six. A space in place of a dash, or a missing group,
                // fails, and the three-group form is not an Elec key.
                Assert.True(helper.IsActivationKeyValid("AB12-CD34-EF56-GH78-IJ90"));
                Assert.True(helper.IsActivationKeyValid("ABC123-DEF456-GHI789"));
                Assert.False(helper.IsActivationKeyValid("ABC123 DEF456-GHI789"));
                Assert.False(helper.IsActivationKeyValid("ABC123-DEF456"));
                Assert.False(helper.ElecKeyPatternMatch("ABC123-DEF456-GHI789"));
            }
        }

        [Fact]
        public void ElecLicence_IsRefusedByTheKeyServerAndCountsAsExpired()
        {
            using (NewAppEnvironment(TimeVersionKey))
            {
                var helper = new velrarenHelper();
                // The check returns false for this key; separately, the helper treats Unlicensed
                // as expired and Basic as not.
                Assert.False(helper.CheckElecLicenseForBasic(new Ekc.KeyCheck(), new Ekc.AutoActivation(), "AB12-CD34-EF56-GH78-IJ90"));
                Assert.True(helper.IsLicenseExpired(EnumHelper.velrarenVersion.Unlicensed));
                Assert.False(helper.IsLicenseExpired(EnumHelper.velrarenVersion.Basic));
            }
        }

        [Fact]
        public void EnsureRegEntries_CreatesTheMissingKeyWithItsDefaults()
        {
            using (NewAppEnvironment(TimeVersionKey))
            {
                // Run on an empty registry, the method creates the key with p_atcd set to "0".
                new velrarenHelper().EnsureRegEntries();

                using (var key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath))
                {
                    Assert.NotNull(key);
                    Assert.Equal("0", key.GetValue("p_atcd"));
                }
            }
        }

        [Fact]
        public void FirefoxCookies_AreCountedFromTheProfileDatabase()
        {
            using (var env = NewAppEnvironment(TimeVersionKey))
            {
                // The code names the folder "firefox" for profiles.ini and "Firefox" for the
                // profile, one folder on Windows; here each lives where the code looks.
                string firefox = Path.Combine(env.AppData, "Mozilla", "Firefox");
                Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "test.default"));
                Directory.CreateDirectory(Path.Combine(env.AppData, "Mozilla", "firefox"));
                File.WriteAllText(Path.Combine(env.AppData, "Mozilla", "firefox", "profiles.ini"), "[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/test.default\nDefault=1\n");
                string cookies = Path.Combine(firefox, "Profiles", "test.default", "cookies.sqlite");
                // The cookie database gets a minimal moz_cookies table with three rows, which the
                // helper must count.
                using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + cookies))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "CREATE TABLE moz_cookies (id INTEGER PRIMARY KEY, host TEXT, name TEXT); " +
                                          "INSERT INTO moz_cookies (host, name) VALUES ('a.example', 'x'), ('b.example', 'y'), ('c.example', 'z');";
                    command.ExecuteNonQuery();
                }

                Assert.Equal(3, new velrarenHelper().GetMozillaFirefoxCookieCount());
            }
        }

        [Fact]
        public void ScreenviewCallout_PostsTheHitToTheAnalyticsEndpoint()
        {
            using (NewAppEnvironment(TimeVersionKey))
            using (var listener = new HttpListener())
            {
                // A random port from 20000 to 39999 for the local listener.
                int port = new Random().Next(20000, 40000);
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Analytics hits now go to the listener instead of the closed port.
                PointAnalyticsAt($"http://127.0.0.1:{port}");
                using (var key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath))
                {
                    // The GUID stored in the uninstall key becomes the hit's cid.
                    key.SetValue("GUID", "TEST-GUID");
                }

                // The wait for a request starts before the callout and is then allowed up to 20
                // seconds.
                Task<HttpListenerContext> hit = listener.GetContextAsync();
                new GoogleAnalyticsHelper().ScreenviewCallout("Dashboard", null);
                Assert.True(hit.Wait(TimeSpan.FromSeconds(20)), "no analytics hit arrived");

                // The body is read before the response is closed.
                string body = new StreamReader(hit.Result.Request.InputStream).ReadToEnd();
                hit.Result.Response.Close();
                // The hit must be posted to /collect with a screenview type.
                Assert.Equal("/collect", hit.Result.Request.Url.AbsolutePath);
                Assert.Contains("t=screenview", body);
                Assert.Contains("cid=TEST-GUID", body);
            }
        }
    }
}
