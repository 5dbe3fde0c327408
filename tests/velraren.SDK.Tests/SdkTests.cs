/*
 * Runs end-to-end xUnit tests of the BrowserFingerprinting SDK, each inside a throwaway
 * TestEnvironment scoped to a using block. NewEnvironment builds that environment over a fixed set
 * of registry keys, creates the product database and the user key, and constructs the core object;
 * every test calls it before building an SDK instance. Each test then drives the SDK and checks
 * its effects in the registry, in files and SQLite stores, in a loopback HTTP request, or in
 * running processes. RegisterBrowser and Scalar are shared helpers for marking a browser as
 * registered and for reading one value back from a SQLite file.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;
using Priroto.TrackOFF.Helper;
using Tests.Shared;
using velraren.SDK.Helper;
using velraren.ModelHelper;
using velraren.SDK;
using velraren.SDK.Model;
using Xunit;

namespace velraren.SDK.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// Registry paths given to TestEnvironment. The tests read counters and dates the SDK
        /// writes from UserKey, set database and filter paths under MachineKey, and add browser
        /// subkeys under BrowsersKey through RegisterBrowser.
        /// </summary>
        private const string UserKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";
        private const string MachineKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalteNex";
        private const string BrowsersKey = @"SOFTWARE\Clients\StartMenuInternet";

        /// <summary>A fresh HOME with the product's database, the user key and the product core built for it.</summary>
        private static TestEnvironment NewEnvironment(params string[] moreKeys)
        {
            // The three fixed keys come first and any extra keys a test names are appended, so a
            // test can reach a registry area outside these three, as the system-privacy test does.
            var env = new TestEnvironment(new[] { @"HKCU\" + UserKey, @"HKCU\" + BrowsersKey, @"HKLM\" + MachineKey }.Concat(moreKeys).ToArray());
            env.CreateDatabase("VelrarenAntiTrackPremium");
            // CreateSubKey opens the key if it already exists and creates it if not, so the user
            // key is present before the core or the SDK touches it; Close releases the handle at
            // once.
            Registry.CurrentUser.CreateSubKey(UserKey).Close();
            // The instance is not kept; it is built only for what its constructor does.
            new PrivacyCore.PrivacyCore(PrivacyCore.Models.Enum.Products.VelrarenAntiTrack);
            return env;
        }

        private static void RegisterBrowser(string key, string name)
        {
            // The subkey's default (unnamed) value holds the display name, and the using block
            // closes the key once the value is written.
            using (RegistryKey browser = Registry.CurrentUser.CreateSubKey(BrowsersKey + @"\" + key))
                browser.SetValue("", name);
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when the query yields
        /// no rows; System.Data.SQLite returns COUNT(*) as a long, which is why callers compare
        /// with 1L and 0L.
        /// </summary>
        private static object Scalar(string database, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Constructor_RecordsTheFirstRunAndPostsTheCalloutOnlyWithAStoredEmail()
        {
            using (NewEnvironment())
            using (var listener = new HttpListener())
            {
                var port = new TcpListener(IPAddress.Loopback, 0);
                port.Start();
                string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
                port.Stop();
                listener.Prefixes.Add(url);
                listener.Start();
                // The listener answers from its own thread, so the callout's upload gets its reply at once.
                Task<string> request = listener.GetContextAsync().ContinueWith(context =>
                {
                    string posted = new StreamReader(context.Result.Request.InputStream).ReadToEnd();
                    context.Result.Response.Close();
                    return posted;
                });
                // The listener's address is stored under ActivateCalloutUrl before the SDK is
                // built, so that any callout the SDK sends reaches this listener.
                new ConfigKeyHelper().Insert("ActivateCalloutUrl", url);

                var sdk = new BrowserFingerprinting();

                // Building the SDK is expected to record an install date and set CalloutCount to
                // 1; Convert.ToString accepts the value whether it was stored as text or as a
                // number.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UserKey))
                {
                    Assert.NotNull(key.GetValue("velrarenInstalledDate"));
                    Assert.Equal("1", Convert.ToString(key.GetValue("CalloutCount")));
                }
                Assert.EndsWith("VelrarenAntiTrackPremium", dravoVik.ModelHelper.Constants.LocalAppDataFolder.LocalAppDataVelrarenPath);
                // With no email stored yet, nothing may arrive, so the request task must still be
                // pending after 500 ms.
                Assert.False(request.Wait(500));

                // After a name and email are stored, ActivateCallout must post a body containing
                // the email within five seconds.
                Assert.True(sdk.UpdateUserDetails("Ann", "ann@example.com"));
                sdk.ActivateCallout();
                Assert.True(request.Wait(5000));
                Assert.Contains("Email=ann@example.com", request.Result);
            }
        }

        [Fact]
        public void Detection_FindsChromeAndItsEnabledExtensionInTheProfile()
        {
            // The SDK looks for Chrome's profiles below the user profile folder, which Mono fixes at start.
            string google = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local", "Google");
            string userData = Path.Combine(google, "Chrome", "User Data");
            // The user-data tree lives in the real user profile, not inside the test environment,
            // so the finally block deletes the whole folder tree created above even when an
            // assertion fails.
            using (NewEnvironment())
            {
                try
                {
                    RegisterBrowser("Google Chrome", "Google Chrome");
                    Directory.CreateDirectory(Path.Combine(userData, "Default", "Extensions", "abcdef", "1.0"));
                    // Local State lists one profile, Default, under profile.info_cache, and
                    // Preferences gives extension abcdef state 1, which the test expects the SDK
                    // to read as enabled.
                    File.WriteAllText(Path.Combine(userData, "Local State"), "{\"profile\":{\"info_cache\":{\"Default\":{}}}}");
                    File.WriteAllText(Path.Combine(userData, "Default", "Preferences"), "{\"extensions\":{\"settings\":{\"abcdef\":{\"state\":1}}}}");
                    var sdk = new BrowserFingerprinting();

                    Assert.True(sdk.IsChromeBrowserInstalled());
                    Assert.True(sdk.IsChromeExtensionEnabled("abcdef"));
                    // ghijkl has no folder under Extensions, so it counts as not installed; the
                    // test expects that lookup to leave ErrorCode 4, and the check for an
                    // unregistered browser to leave ErrorCode 3.
                    Assert.False(sdk.IsChromeExtensionInstalled("ghijkl"));
                    Assert.Equal(4, sdk.ErrorCode);
                    Assert.False(sdk.IsOperaBrowserInstalled());
                    Assert.Equal(3, sdk.ErrorCode);
                }
                finally
                {
                    Directory.Delete(google, true);
                }
            }
        }

        [Fact]
        public void InstallFirefoxExtensionByCopyXPI_CopiesTheXpiIntoEveryProfile()
        {
            using (var env = NewEnvironment())
            {
                string firefox = Path.Combine(env.AppData, "Mozilla", "firefox");
                // Only the first profile is listed in profiles.ini and it has no extensions
                // folder, while the second is unlisted but already has one; the test expects the
                // XPI in both, under its original file name.
                Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "a1.default"));
                Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "b2.work", "extensions"));
                File.WriteAllText(Path.Combine(firefox, "profiles.ini"), "[Profile0]\nName=default\nPath=Profiles/a1.default\nDefault=1\n");
                string xpi = Path.Combine(env.Temp, "antitrack@example.xpi");
                File.WriteAllText(xpi, "xpi");

                Assert.True(new BrowserFingerprinting().InstallFirefoxExtensionByCopyXPI(xpi));
                Assert.True(File.Exists(Path.Combine(firefox, "Profiles", "a1.default", "extensions", "antitrack@example.xpi")));
                Assert.True(File.Exists(Path.Combine(firefox, "Profiles", "b2.work", "extensions", "antitrack@example.xpi")));
            }
        }

        [Fact]
        public void ObfuscateIE_WritesTheUserAgentRowTheChangeRowAndTheCounters()
        {
            using (var env = NewEnvironment())
            {
                RegisterBrowser("IEXPLORE.EXE", "Internet Explorer");
                string database = Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "Data", "MyTestSQLCompactDB.sdf");
                string uaDatabase = Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "Data", "MyTestSQLCompactDB.sdf");
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MachineKey))
                    key.SetValue("DBRelativePath", "\"" + database + "\"");
                var sdk = new BrowserFingerprinting();

                Assert.True(sdk.ObfuscateIEFingerprint());
                Assert.Equal(0, sdk.ErrorCode);
                // A successful change is expected to leave a non-empty user agent in the IE row
                // with IsRestore = 0, a TrackOFFEntries row with empty parent and child URLs, a
                // Config value naming an avatar, and the p_atfpc counter at 1.
                Assert.NotEqual("", Scalar(uaDatabase, "SELECT UserAgent FROM UA_Intercept WHERE BrowserFor = 'InternetExplorer' AND IsRestore = 0"));
                Assert.Equal("InternetExplorer", Scalar(database, "SELECT BrowserFor FROM TrackOFFEntries WHERE ParentURL = '' AND ChildURL = ''"));
                Assert.Contains("AvatarName", Convert.ToString(Scalar(database, "SELECT Value FROM Config WHERE [Key] = 'TrackignDetailsAutomatic'")));
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UserKey))
                    Assert.Equal("1", key.GetValue("p_atfpc"));
            }
        }

        [Fact]
        public void RestoreIE_MarksTheUserAgentRowRestored()
        {
            using (var env = NewEnvironment())
            {
                RegisterBrowser("IEXPLORE.EXE", "Internet Explorer");
                var sdk = new BrowserFingerprinting();

                // Restoring with no earlier change is expected to succeed and leave an empty user
                // agent in the IE row flagged IsRestore = 1.
                Assert.True(sdk.IERestoreToDefault());
                Assert.Equal(0, sdk.ErrorCode);
                Assert.Equal("", Scalar(Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "Data", "MyTestSQLCompactDB.sdf"), "SELECT UserAgent FROM UA_Intercept WHERE BrowserFor = 'InternetExplorer' AND IsRestore = 1"));
            }
        }

        [Fact]
        public void ClearChromeAndOperaCookies_DeleteAllButTheWhitelistedHosts()
        {
            using (var env = NewEnvironment())
            {
                RegisterBrowser("Google Chrome", "Google Chrome");
                RegisterBrowser("OperaStable", "Opera Stable");
                string chrome = Path.Combine(env.LocalAppData, "Google", "Chrome", "User Data", "Default", "Cookies");
                string opera = Path.Combine(env.AppData, "Opera Software", "Opera Stable", "Cookies");
                // Both cookie stores get the same two hosts, so one whitelist is checked against
                // both browsers.
                foreach (string cookies in new[] { chrome, opera })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cookies));
                    using (var connection = new SQLiteConnection("Data Source=" + cookies))
                    {
                        connection.Open();
                        new SQLiteCommand("CREATE TABLE cookies (host_key TEXT); INSERT INTO cookies VALUES ('.keep.example'), ('.tracker.example');", connection).ExecuteNonQuery();
                    }
                }
                string files = Path.Combine(env.LocalAppData, "VelrarenAntiTrackPremium", "VelrarenAntiTrackPremiumFiles");
                Directory.CreateDirectory(files);
                // The blank line must not whitelist every host.
                File.WriteAllText(Path.Combine(files, "CookieWhitelist.txt"), "Keep.example|note\n\n");
                var sdk = new BrowserFingerprinting();

                Assert.True(sdk.ClearChromeHistoryAndStoredData(new List<BrowserAttribute> { BrowserAttribute.HTTPCookies }));
                Assert.True(sdk.ClearOperaHistoryAndStoredData(new List<BrowserAttribute> { BrowserAttribute.HTTPCookies }));
                foreach (string cookies in new[] { chrome, opera })
                {
                    // Exactly one row, the whitelisted one, must remain in each store.
                    Assert.Equal(1L, Scalar(cookies, "SELECT COUNT(*) FROM cookies"));
                    Assert.Equal(".keep.example", Scalar(cookies, "SELECT host_key FROM cookies"));
                }
                // Each of the two clears is expected to add one to TotalCookieClears, giving 2.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UserKey))
                    Assert.Equal("2", key.GetValue("TotalCookieClears"));
            }
        }

        [Fact]
        public void ClearFirefoxHistory_EmptiesThePlacesDatabaseAlsoAfterTheCache()
        {
            using (var env = NewEnvironment())
            {
                RegisterBrowser("FIREFOX.EXE", "Mozilla Firefox");
                string firefox = Path.Combine(env.AppData, "Mozilla", "firefox");
                string places = Path.Combine(firefox, "Profiles", "a1.default", "places.sqlite");
                Directory.CreateDirectory(Path.GetDirectoryName(places));
                File.WriteAllText(Path.Combine(firefox, "profiles.ini"), "[Profile0]\nName=default\nPath=Profiles/a1.default\nDefault=1\n");
                using (var connection = new SQLiteConnection("Data Source=" + places))
                {
                    connection.Open();
                    // Only the tables the clear works on are created, with one visit row and one
                    // place row whose foreign_count is 0.
                    new SQLiteCommand("CREATE TABLE moz_historyvisits (id); CREATE TABLE moz_hosts (id); CREATE TABLE moz_inputhistory (id); CREATE TABLE moz_keywords (id); "
                        + "CREATE TABLE moz_places (id, foreign_count); INSERT INTO moz_historyvisits VALUES (1); INSERT INTO moz_places VALUES (1, 0);", connection).ExecuteNonQuery();
                }

                // Cache comes before history in the list, so the test checks that clearing the
                // cache first does not stop the history tables being emptied.
                Assert.True(new BrowserFingerprinting().ClearFirefoxHistoryAndStoredData(new List<BrowserAttribute> { BrowserAttribute.BrowserCache, BrowserAttribute.WebsiteHistory }));
                Assert.Equal(0L, Scalar(places, "SELECT COUNT(*) FROM moz_historyvisits"));
                Assert.Equal(0L, Scalar(places, "SELECT COUNT(*) FROM moz_places"));
            }
        }

        [Fact]
        public void RunningProcesses_AreListedByPathAndByTheFileNameTheDashboardLooksFor()
        {
            using (var env = NewEnvironment())
            {
                string chrome = Path.Combine(env.Temp, "chrome.exe");
                // Copying /bin/sleep under the name chrome.exe gives a process with that file
                // name, which runs for the 30 seconds passed as its argument.
                File.Copy("/bin/sleep", chrome);
                using (Process browser = Process.Start(chrome, "30"))
                {
                    try
                    {
                        // The set is expected to hold both the full path and the bare file name.
                        HashSet<string> running = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
                        Assert.True(running.Contains(chrome));
                        Assert.True(running.Contains("chrome.exe"));
                    }
                    finally
                    {
                        // Kill runs in finally so the sleeping process does not outlive the test
                        // when an assertion fails.
                        browser.Kill();
                    }
                }
            }
        }

        [Fact]
        public void HistoryQueries_ListAndDeleteTrackingAndFingerprintRecords()
        {
            using (var env = NewEnvironment())
            {
                var entries = new velrarenEntriesHelper();
                // One entry is two hours old and one is new, so a window of 60 is expected to
                // return only the new one.
                entries.Insert(DateTime.Now.AddHours(-2), "http://old.example/", "http://old.example/t.js");
                entries.Insert(DateTime.Now, "http://new.example/", "http://new.example/t.js");
                int avatarId; string avatarName;
                // The change record is inserted with empty URLs, and the id and avatar name it
                // stored come back through the out parameters.
                Assert.True(entries.InsertObfuscationRecord(DateTime.Now, "", "", out avatarId, out avatarName, "Automatic"));
                var sdk = new BrowserFingerprinting();

                Assert.Equal("http://new.example/", sdk.GetPotentialTrackingAttempts(60).Single().TrackingSource);
                ObfuscationDetails change = sdk.GetFingerprintChanges(60).Single();
                Assert.Equal(avatarName, change.AvatarName);
                Assert.True(sdk.UpdateTrackingentryForAvatarName(change.Id, "Calm Moon"));
                Assert.Equal("Calm Moon", sdk.GetFingerprintChanges(60).Single().AvatarName);

                // Deleting tracking records with 60 is expected to report exactly one row, and
                // deleting changes with 60 still leaves the one recent change.
                Assert.True(sdk.DeletePotentialTrackingRecord(60));
                Assert.Equal("1 records deleted.", sdk.ErrorDescription);
                Assert.True(sdk.DeleteFingerprintChangeRecord(60));
                Assert.Single(sdk.GetFingerprintChanges(60));
            }
        }

        [Fact]
        public void Filter_IsReportedMissingThenStartedFromTheRegistryPath()
        {
            using (var env = NewEnvironment())
            {
                var sdk = new BrowserFingerprinting();
                // With no filter path in the registry yet, the check is expected to leave
                // ErrorCode 14.
                sdk.CheckVelrarenFilter();
                Assert.Equal(14, sdk.ErrorCode);

                string filter = Path.Combine(env.Temp, "VelrarenAntiTrackPremiumFilter");
                // A copy of /bin/true exits at once, so after the 300 ms wait the started filter
                // is no longer running, and stopping it is expected to fail with ErrorCode 15.
                File.Copy("/bin/true", filter);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MachineKey))
                    key.SetValue("VelrarenAntiTrackPremiumFilter", "\"" + filter + "\"");

                Assert.True(sdk.RunVelrarenFilter());
                Assert.Equal(0, sdk.ErrorCode);
                System.Threading.Thread.Sleep(300);
                Assert.False(sdk.StopVelrarenFilter());
                Assert.Equal(15, sdk.ErrorCode);
            }
        }

        [Fact]
        public void SystemPrivacy_FillsTheCatalogueAppliesAndRevertsRegistryValuesAndTasks()
        {
            const string explorerKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
            using (var env = NewEnvironment(@"HKCU\" + explorerKey))
            {
                // The task file sits in a Windows tree under the environment root with Enabled
                // true, and SystemRoot points there; finally clears the variable so later tests do
                // not see it.
                string tasks = Path.Combine(env.Root, "Windows", "System32", "Tasks", "Microsoft", "Windows", "Customer Experience Improvement Program");
                Directory.CreateDirectory(tasks);
                File.WriteAllText(Path.Combine(tasks, "Consolidator"), "<Task><Settings><Enabled>true</Enabled></Settings></Task>");
                Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(env.Root, "Windows"));
                try
                {
                    new BrowserFingerprinting();
                    var db = new PrivacyDBHelper();
                    db.CreatePrivacyTables();
                    db.EnsurePrivacyDBEntries();
                    var groups = db.InitializePrivacyDataFromDb();
                    // BeforeAtpUpdated is expected to be false until InsertDefaultParameters has
                    // run on the groups read from the database, and true afterwards.
                    Assert.False(db.BeforeAtpUpdated());
                    db.InsertDefaultParameters(groups);
                    Assert.True(db.BeforeAtpUpdated());

                    // Flattens groups into subgroups and then settings, treating a null collection
                    // as empty, so the setting that writes Start_TrackDocs and the one that
                    // switches the Consolidator task can be found.
                    var settings = db.InitializePrivacyDataFromDb().SelectMany(g => g.Subgroups ?? Enumerable.Empty<Priroto.TrackOFF.Model.PrivacySubgroup>()).SelectMany(s => s.Settings ?? Enumerable.Empty<Priroto.TrackOFF.Model.PrivacySetting>()).ToList();
                    var trackDocs = settings.First(s => s.Registries != null && s.Registries.Any(r => r.Key == "Start_TrackDocs"));
                    var consolidator = settings.First(s => s.Tasks != null && s.Tasks.Any(t => t.Name == "Consolidator"));
                    var registry = new PrivacyRegistryHelper();
                    var scheduler = new TaskSchedulerHelper();

                    // Passing true applies both settings, and the test expects the registry value
                    // to become 0 and the task to be disabled.
                    registry.UpdateRegistries(trackDocs.Registries, true);
                    scheduler.UpdateTaskStatus(consolidator.Tasks, true);
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(explorerKey))
                        Assert.Equal(0, key.GetValue("Start_TrackDocs"));
                    var task = Microsoft.Win32.TaskScheduler.TaskService.Instance.FindTask("Consolidator", true);
                    Assert.Equal(Microsoft.Win32.TaskScheduler.TaskState.Disabled, task.State);

                    // Passing false with the third argument true reverts them: the value, which
                    // did not exist before, is expected to be removed and the task enabled again.
                    registry.UpdateRegistries(trackDocs.Registries, false, true);
                    scheduler.UpdateTaskStatus(consolidator.Tasks, false, true);
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(explorerKey))
                        Assert.Null(key.GetValue("Start_TrackDocs"));
                    Assert.True(task.Enabled);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SystemRoot", null);
                }
            }
        }
    }
}
