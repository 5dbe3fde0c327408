/*
 * Fills the bound properties and lists of the dashboard window's tabs from velrarenHelper, the
 * Config values and BrowserFingerprinting, and runs the start-up steps around them. Slow reads run
 * on Task.Factory tasks that set bound properties from pool threads, while code that touches
 * controls directly runs through the window's Dispatcher. Each method catches its own exceptions
 * and writes them to the log with Helper.WriteLogEntries. The scheduler options read by
 * LoadCookieRemovalDetails are later turned into timer intervals in hours by
 * ProcessExitForBrowser. MoveAlphaLicenseFromTest works through the alphaFolderShifted and
 * alphaRegistryShifted fields, which decide which paths LicenseLogicAndAccountSettings reports.
 */
using dravoVik.ModelHelper;
using dravoVik.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using velraren.SDK;
using velraren.SDK.Model;
using static dravoVik.ModelHelper.Constants;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml: the loaders of the tabs and the start-up steps
    /// the other pieces call.
    /// </summary>
    public partial class velrarenDashboard : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Rows put into a tracking or fingerprint list when it is (re)loaded; the scroll handlers
        /// add the next rows as the user scrolls down.
        /// </summary>
        private const int firstRowsToLoad = 10;

        /// <summary>
        /// Run key of the current user; StartupSwitch_Check writes the value "CalteNex" here and
        /// StartupSwitch_Change deletes it.
        /// </summary>
        private const string runAtLogonPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Parts of the names of the attended (freemium) trials of lilNET, per language; a trial
        /// whose name holds one of them makes the freemium version available.
        /// </summary>
        private const string FreemiumZenleRen_ProcessName_EN = "Freemium_EN";
        private const string FreemiumZenleRen_ProcessName_DE = "Freemium_DE";
        private const string FreemiumZenleRen_ProcessName_ES = "Freemium_ES";

        /// <summary>
        /// Dashboard tab: counts, top five sites, cookies and privacy score. At launch the window is
        /// not built yet, so the list of tracking attempts is read once it is.
        /// </summary>
        private void LoadDashboardDetails(bool isLaunch)
        {
            try
            {
                // Fills the dashboard counts synchronously; only the tracking list below waits for
                // the window.
                GetDashboardDetails();
                if (isLaunch)
                {
                    // Loaded priority runs the read after layout, on the UI thread, so
                    // lstPotentialTrackingActivityList exists and can be changed directly.
                    Dispatcher.BeginInvoke(new Action(ReadTrackingEntries), DispatcherPriority.Loaded);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadDashboardDetails");
            }
        }

        /// <summary>
        /// Browsers tab: which browsers are installed (their sections are shown) and which have
        /// fingerprint changes on. After launch the extensions are checked again as well.
        /// </summary>
        private void LoadBrowsersTabDetails(bool isLaunch)
        {
            try
            {
                // Both status reads run on a pool thread, so the bound flags are set off the UI
                // thread.
                Task.Factory.StartNew(() =>
                {
                    BrowserStatus installed = velrarenHelper.GetBrowserInstallationStatus();
                    IsIEBrowserSectionEnabled = installed.IE;
                    IsChromeBrowserSectionEnabled = installed.Chrome;
                    IsFireFoxBrowserSectionEnabled = installed.Firefox;
                    IsEdgeBrowserSectionEnabled = installed.Edge;
                    IsOperaBrowserSectionEnabled = installed.Opera;

                    BrowserStatus enabled = velrarenHelper.GetFingerprintStatusforBrowsers();
                    IsIEBrowserEnabled = enabled.IE;
                    IsChromeBrowserEnabled = enabled.Chrome;
                    IsFireFoxBrowserEnabled = enabled.Firefox;
                    IsEdgeBrowserEnabled = enabled.Edge;
                    IsOperaBrowserEnabled = enabled.Opera;
                    // Only a reload after launch passes the installation flags on to
                    // UpdateBrowsersStatus.
                    if (!isLaunch)
                    {
                        UpdateBrowsersStatus(installed);
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadBrowsersTabDetails");
            }
        }

        /// <summary>
        /// Cookie removal tab: cookie counts per browser, the cookies cleared this week and the
        /// scheduler option of each browser as stored in Config (hours, 0 = never).
        /// </summary>
        private void LoadCookieRemovalDetails()
        {
            try
            {
                // Empty defaults go in for every key; GetAppConfingItemValues fills the dictionary
                // by reference, and a key it leaves empty ends up as Never through
                // GetSchedulerOption.
                var schedule = new Dictionary<string, string>
                {
                    { ConfigKey.CookieClearIntervalIE, "" },
                    { ConfigKey.CookieClearIntervalEdge, "" },
                    { ConfigKey.CookieClearIntervalCH, "" },
                    { ConfigKey.CookieClearIntervalFF, "" },
                    { ConfigKey.CookieClearIntervalOpera, "" }
                };
                configKeyHelper.GetAppConfingItemValues(ref schedule);
                IESchedulerOption = GetSchedulerOption(schedule[ConfigKey.CookieClearIntervalIE]);
                EdgeSchedulerOption = GetSchedulerOption(schedule[ConfigKey.CookieClearIntervalEdge]);
                CHSchedulerOption = GetSchedulerOption(schedule[ConfigKey.CookieClearIntervalCH]);
                FFSchedulerOption = GetSchedulerOption(schedule[ConfigKey.CookieClearIntervalFF]);
                OperaSchedulerOption = GetSchedulerOption(schedule[ConfigKey.CookieClearIntervalOpera]);

                // The continuation runs once the count task ends; a null result leaves the
                // previous counts on screen.
                Task.Factory.StartNew(velrarenHelper.GetCookieCount).ContinueWith(prev =>
                {
                    if (prev.Result != null)
                    {
                        ChromeCookieCount = prev.Result.GoogleChrome;
                        IECookieCount = prev.Result.InternetExplorer;
                        OperaCookieCount = prev.Result.Opera;
                        FirefoxCookieCount = prev.Result.MozillaFirefox;
                        EdgeCookieCount = prev.Result.MicrosoftEdge;
                        TotalCookies = Convert.ToString(prev.Result.TotalCookies);
                    }
                });
                Task.Factory.StartNew(velrarenHelper.GetWeeklyCookiesCleared).ContinueWith(prev =>
                {
                    // A null weekly count is shown as 0.
                    CookieClearedByWeek = prev.Result ?? 0;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadCookieRemovalDetails");
            }
        }

        /// <summary>
        /// Turns a stored hour count into a SchedulerOptions value. Text that does not parse gives
        /// 0, and any number that is not a defined member gives Never. For example, "5" becomes
        /// Never unless 5 is a defined member, while a defined member's number maps to that option.
        /// </summary>
        private static SchedulerOptions GetSchedulerOption(string configValue)
        {
            int hours;
            int.TryParse(configValue, out hours);
            return Enum.IsDefined(typeof(SchedulerOptions), hours) ? (SchedulerOptions)hours : SchedulerOptions.Never;
        }

        /// <summary>
        /// Gives the browser's cookie-clearing timer the interval of its scheduler option and
        /// starts it, or stops it when the option is Never.
        /// </summary>
        private void ProcessExitForBrowser(Browsers browser)
        {
            try
            {
                // Internet Explorer, Edge, Chrome and Firefox have their own cases; Opera and any
                // other Browsers value take the default branch.
                DispatcherTimer timer;
                SchedulerOptions option;
                switch (browser)
                {
                    case Browsers.InternetExplorer:
                        timer = dtClearCookieSchedulerIE;
                        option = IESchedulerOption;
                        break;
                    case Browsers.MicrosoftEdge:
                        timer = dtClearCookieSchedulerEdge;
                        option = EdgeSchedulerOption;
                        break;
                    case Browsers.GoogleChrome:
                        timer = dtClearCookieSchedulerCH;
                        option = CHSchedulerOption;
                        break;
                    case Browsers.MozillaFirefox:
                        timer = dtClearCookieSchedulerFF;
                        option = FFSchedulerOption;
                        break;
                    default:
                        timer = dtClearCookieSchedulerOpera;
                        option = OperaSchedulerOption;
                        break;
                }
                // Stopping first means a later Start counts a full new interval from now, and a
                // Never option leaves the timer stopped.
                timer.Stop();
                if (option != SchedulerOptions.Never)
                {
                    // The enum's number is the interval in hours, so an option whose value is 24
                    // fires every 24 hours.
                    timer.Interval = TimeSpan.FromHours((int)option);
                    timer.Start();
                }
                // The registry is updated in every case, including when the option is Never.
                UpdateAutomaticCookieClearingOptionInRegistry();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ProcessExitForBrowser");
            }
        }

        /// <summary>
        /// Resets the week/month/year/day counters when their period is over, then shows the
        /// counts.
        /// </summary>
        private void UpdateAndResetTrackingCount()
        {
            try
            {
                // The reset comes first, so counters of periods that are over show their new
                // values rather than old totals.
                velrarenHelper.ResetTrackingAttempt();
                UpdateBlockedTrackingAttemptDetails(velrarenHelper.GetTrackingAttemptCount());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateAndResetTrackingCount");
            }
        }

        private void UpdateBlockedTrackingAttemptDetails(TrackingAttempt trackingAttempt)
        {
            try
            {
                // A null result leaves the five count properties as they were.
                if (trackingAttempt == null)
                {
                    return;
                }
                TrackingAttemptsBlockedYear = Convert.ToString(trackingAttempt.TrackingAttemptsBlocked_Year);
                TrackingAttemptsBlockedMonth = Convert.ToString(trackingAttempt.TrackingAttemptsBlocked_Month);
                TrackingAttemptsBlockedWeek = Convert.ToString(trackingAttempt.TrackingAttemptsBlocked_Week);
                TrackingAttemptsBlockedToday = Convert.ToString(trackingAttempt.TrackingAttemptsBlocked_Today);
                TotalTrackingAttempt = Convert.ToString(trackingAttempt.TrackingAttemptsBlocked_Total);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateBlockedTrackingAttemptDetails");
            }
        }

        /// <summary>
        /// Shows the top five tracking sites of the month, or the empty panel when there are none.
        /// </summary>
        private void FillTopFiveTrackingSitesDetails(List<TopTrackingWebsites> topFiveTrackingSites)
        {
            // Queued on the UI thread, so the method can be called from a background task; errors
            // inside the action are caught and logged there.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A null or empty list gives false, so the empty panel is shown and the
                    // details panel collapsed.
                    bool hasSites = topFiveTrackingSites?.Count > 0;
                    lstTopFiveTrackingSites.ItemsSource = topFiveTrackingSites;
                    pnlTrackingDetails.Visibility = hasSites ? Visibility.Visible : Visibility.Collapsed;
                    pnlEmptyTrackingDetails.Visibility = hasSites ? Visibility.Collapsed : Visibility.Visible;
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "velrarenDashboard => FillTopFiveTrackingSitesDetails");
                }
            }));
        }

        /// <summary>
        /// Dashboard list of potential tracking attempts: the newest rows, or the default message
        /// when there are none.
        /// </summary>
        private void ReadTrackingEntries()
        {
            try
            {
                // A null result becomes an empty list, so the steps below run in every case.
                var trackingDetails = new BrowserFingerprinting().GetPotentialTrackingAttempts(100000) ?? new List<TrackingDetails>();
                // Clearing first keeps a reload from adding the same rows twice.
                lstPotentialTrackingActivityList.Items.Clear();
                foreach (var item in trackingDetails.Take(firstRowsToLoad))
                {
                    lstPotentialTrackingActivityList.Items.Add(item);
                }
                // The message depends on the whole list, not on the rows shown.
                DefaultPotentialTrackingActivitMessage.Visibility = trackingDetails.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ReadTrackingEntries");
            }
        }

        /// <summary>
        /// Reports, tracking activity: the newest rows.
        /// </summary>
        private void GetReportTrackingActivityDetails()
        {
            try
            {
                var trackingDetails = new BrowserFingerprinting().GetPotentialTrackingAttempts(100000) ?? new List<TrackingDetails>();
                // A new collection replaces the property, so bound views pick up the new rows.
                TrackingActivityReport = new ObservableCollection<TrackingDetails>(trackingDetails.Take(firstRowsToLoad));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetReportTrackingActivityDetails");
            }
        }

        /// <summary>
        /// Reports, fingerprint changes: the newest changes with their avatar, as the scroll handler
        /// shows the next ones.
        /// </summary>
        private void GetFingerprintChanges()
        {
            try
            {
                var fingerprintBrowser = new BrowserFingerprinting();
                List<ObfuscationDetails> list = fingerprintBrowser.GetFingerprintChanges(100000) ?? new List<ObfuscationDetails>();
                // Counts the changes made after midnight today; this count then numbers today's
                // rows downwards.
                int totalDGCountToday = list.Count(c => c.ObfuscatedDateTime > DateTime.Now.Date);
                var report = new ObservableCollection<ObfuscationDetails>();
                // One Random serves the whole loop for the name picks below.
                Random r = new Random();
                foreach (ObfuscationDetails item in list.Take(firstRowsToLoad))
                {
                    // Rows from today read "<FingerprintChange> #n <TodayLower>." with n counting
                    // down. For example, with 3 changes today the first such row gets #3 and the
                    // next #2. Swedish and Norwegian use "nr." in place of "#".
                    item.ObfuscationStatus = item.ObfuscatedDateTime.Date == DateTime.Today
                        ? string.Format("{0} {1}{2} {3}.", Convert.ToString(languageDictionary["FingerprintChange"]), ((AvLanguage == (int)velrarenLanguages.Swedish || AvLanguage == (int)velrarenLanguages.Norwegian) ? "nr." : "#"), totalDGCountToday--, Convert.ToString(languageDictionary["TodayLower"]))
                        : Convert.ToString(languageDictionary["FingerprintChanged"]);
                    // UpdateAvatarId gets the whole list, not only the shown rows; an id of -1
                    // keeps the row out of the report below.
                    item.AvatarId = UpdateAvatarId(item.Id, item.AvatarId, list);
                    // An item whose stored name is "-999" gets a random adjective and noun, which
                    // is written back through UpdateTrackingentryForAvatarName so later loads show
                    // the same name.
                    if (item.AvatarName == "-999")
                    {
                        item.AvatarName = PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective.Length)] + " " + PrivacyCore.Models.Constants.AvatarConst.AvatarNoun[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarNoun.Length)];
                        fingerprintBrowser.UpdateTrackingentryForAvatarName(item.Id, item.AvatarName);
                    }
                    item.Description = Convert.ToString(languageDictionary["YourDeviceFingerprintHasANewDisguise"]);
                    item.Avatar = "Avatar" + item.AvatarId;
                    int trackerCount;
                    // Text that does not parse gives 0.
                    int.TryParse(item.TrackersLost, out trackerCount);
                    // Negative counts stay as bare numbers; 0 or 1 takes the singular
                    // "Trackerblocked" text and more takes the plural, so "5" becomes "5" followed
                    // by the Trackersblocked text.
                    item.TrackersLost = trackerCount < 0 ? trackerCount.ToString() : string.Format("{0} {1}", trackerCount, languageDictionary[trackerCount <= 1 ? "Trackerblocked" : "Trackersblocked"]);
                    if (item.AvatarId != -1)
                    {
                        report.Add(item);
                    }
                }
                // Assigned once after the loop, so the bound view gets the finished collection.
                FingurePrintChangesReport = report;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetFingerprintChanges");
            }
        }

        /// <summary>
        /// Start at logon on (the Run value of the current user starts the app minimized).
        /// </summary>
        private void StartupSwitch_Check()
        {
            try
            {
                using (RegistryKey run = Registry.CurrentUser.CreateSubKey(runAtLogonPath))
                {
                    // CreateSubKey opens the key or creates it. The value is the quoted path of
                    // the executing assembly followed by -minimizedBoot.
                    run?.SetValue("CalteNex", $"\"{Assembly.GetExecutingAssembly().Location}\" -minimizedBoot");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StartupSwitch_Check");
            }
        }

        /// <summary>
        /// Start at logon off.
        /// </summary>
        private void StartupSwitch_Change()
        {
            try
            {
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey(runAtLogonPath, true))
                {
                    // The null check covers a missing Run key, and passing false means a missing
                    // value throws nothing.
                    run?.DeleteValue("CalteNex", false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StartupSwitch_Change");
            }
        }

        /// <summary>
        /// Moves the licence file and the active-products registry key from the test locations to
        /// the product's own (see LicenseLogicAndAccountSettings), so the licence logic created next
        /// reads them there.
        /// </summary>
        private void MoveAlphaLicenseFromTest()
        {
            try
            {
                // With the flag false, GetLicenseFilePath gives the test location; with it true,
                // the product's own. So the order of these four lines matters, and the flag stays
                // true once both lookups succeed.
                alphaFolderShifted = false;
                string testLicenseFile = new LicenseLogicAndAccountSettings().GetLicenseFilePath();
                alphaFolderShifted = true;
                string licenseFile = new LicenseLogicAndAccountSettings().GetLicenseFilePath();
                // A file already at the product location is never overwritten; the move happens
                // only when the test file exists and the target does not.
                if (File.Exists(testLicenseFile) && !File.Exists(licenseFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(licenseFile));
                    File.Move(testLicenseFile, licenseFile);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed lookup or move, leaves the flag false.
                alphaFolderShifted = false;
                Helper.WriteLogEntries(ex, "velrarenDashboard => MoveAlphaLicenseFromTest - folder");
            }
            try
            {
                // Same flag order as the folder step, this time for the active-products key under
                // HKLM.
                alphaRegistryShifted = false;
                string testProductsKey = new LicenseLogicAndAccountSettings().GetActiveProductRegistryKey();
                alphaRegistryShifted = true;
                string productsKey = new LicenseLogicAndAccountSettings().GetActiveProductRegistryKey();
                using (RegistryKey testKey = Registry.LocalMachine.OpenSubKey(testProductsKey))
                {
                    if (testKey != null)
                    {
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(productsKey))
                        {
                            foreach (string name in testKey.GetValueNames())
                            {
                                // Only values missing from the product key are copied, along with
                                // their kind. If the test key holds A and B and the product key
                                // already holds B, only A is copied and the existing B is kept.
                                if (key.GetValue(name) == null)
                                {
                                    key.SetValue(name, testKey.GetValue(name), testKey.GetValueKind(name));
                                }
                            }
                        }
                    }
                }
                if (Registry.LocalMachine.OpenSubKey(testProductsKey) != null)
                {
                    // The test key tree is deleted after the copy; passing false means a key that
                    // is already gone throws nothing.
                    Registry.LocalMachine.DeleteSubKeyTree(testProductsKey, false);
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as lacking write access to HKLM, leaves the registry flag
                // false and is logged.
                alphaRegistryShifted = false;
                Helper.WriteLogEntries(ex, "velrarenDashboard => MoveAlphaLicenseFromTest - registry");
            }
        }
    }
}
