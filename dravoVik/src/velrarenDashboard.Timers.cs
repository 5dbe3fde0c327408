/*
 * These are the dashboard's timer callbacks. Four cookie handlers each count one browser's
 * cookies, clear them when that browser's schedule allows and its process isn't running, and add
 * the number removed to totals kept in app config, in memory and in a per-user registry key. The
 * other timers re-run the fingerprint routine after a random number of minutes (Basic and
 * FreeUnlimited only), refresh dashboard details every minute, show notifications for new tracking
 * attempts, and recheck the license. Several methods replace the shared bfp and configKeyHelper
 * fields, so later callers use whichever instance was assigned last. Slow work runs on
 * Task.Factory tasks, and some continuations are marshalled back to the UI synchronization
 * context.
 */
namespace dravoVik
{
    using velraren.ModelHelper;

    using dravoVik.ModelHelper;
    using static dravoVik.ModelHelper.Constants;

    using velraren.SDK;
    using velraren.SDK.Model;

    using Hardcodet.Wpf.TaskbarNotification;

    using Microsoft.Win32;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Clears the cookies edge.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ClearCookiesEdge(object sender, EventArgs e)
        {
            // The process list is read once, before any clearing. The running-browser check below
            // tests this snapshot, so a browser launched after this line is not detected.
            HashSet<string> allRunningProcessFilePaths = velraren.SDK.Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            // Replaces the shared bfp field. dtNFCheckTimer_Tick and the catch in UpdateAvatarId
            // use that same field, so they see this new instance from now on.
            bfp = new BrowserFingerprinting();

            // cookieCleared counts only what this run removes. It stays 0 whenever clearing is
            // skipped, and a 0 makes the whole second block write nothing.
            int cookieCleared = 0;
            int currentCookiesCount = 0;

            EdgeCookieCount = this.velrarenHelper.GetEdgeCookieCount();

            this.gaHelper.EventActionCallout(
                            GAConfig.Screenview.MyTracks,
                            GAConfig.EventCategory.MyTracks,
                            GAConfig.EventAction.MyTracks_ClearData,
                            GAConfig.EventLabel.Timer,
                            Convert.ToString(this.EdgeCookieCount),
                            this.GetGACDParameters(BrowsersStatic.Edge.ToLower(), string.Empty));

            // Only HTTPCookies is listed, so the clear call is asked to remove cookies and no
            // other BrowserAttribute kind.
            List<BrowserAttribute>
                activeCookieList = new List<BrowserAttribute>
                    {
                        BrowserAttribute.HTTPCookies
                    };

            try
            {
                // Never blocks the clear, but the count and callout above have already run.
                if (this.EdgeSchedulerOption != SchedulerOptions.Never)
                {
                    // While the browser is running, the user only gets a balloon notice. Nothing
                    // is cleared, and cookieCleared stays 0.
                    if (allRunningProcessFilePaths.Contains("MicrosoftEdge.exe"))
                    {
                        this.VelrarenNotifyMe(Convert.ToString(this.languageDictionary["TrackOFFCannotClearCookiesWhileEdge"]), ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    }
                    else
                    {
                        bfp.ClearEdgeHistoryAndStoredData(activeCookieList);
                        currentCookiesCount = this.velrarenHelper.GetEdgeCookieCount();
                        // Removed = before − after, clamped at zero. Example: 120 before and 15
                        // after gives 105. If 130 are found after, because cookies appeared
                        // between the two reads, it gives 0 instead of −10.
                        cookieCleared += (this.EdgeCookieCount - currentCookiesCount) < 0 ? 0 : (this.EdgeCookieCount - currentCookiesCount);
                        // The post-clear count becomes the new EdgeCookieCount, so the next run's
                        // baseline starts from what remained.
                        EdgeCookieCount = currentCookiesCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ScheduleClearCookiesEdge");
            }

            try
            {
                // Assigns a fresh helper to the shared field. SetRandomTimer,
                // dTTrackingAttempt_Tick and CheckForLicenseUpdates read this.configKeyHelper, so
                // they use this instance afterwards.
                this.configKeyHelper = new ConfigKeyHelper();

                int cookieCount = 0;

                // A missing or unparsable total leaves cookieCount at 0. Example: a stored "abc"
                // plus 105 cleared is written back as 105.
                int.TryParse(this.configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared), out cookieCount);

                // Config, memory and registry change only when at least one cookie was removed.
                if (cookieCleared > 0)
                {
                    // Example: a stored 400 plus 105 cleared gives "505". The same sum is copied
                    // to TotalCookieCleared on the next line.
                    this.configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(cookieCount + cookieCleared));

                    this.TotalCookieCleared = cookieCount + cookieCleared;

                    // The weekly figure is only added to in memory here. This method doesn't write
                    // it to config.
                    this.CookieClearedByWeek += cookieCleared;

                    // Opened writable under HKCU. If the key doesn't exist the result is null, and
                    // the registry tally is skipped without an exception.
                    var subKey2 =
                        Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);

                    if (subKey2 != null)
                    {
                        int rCount;

                        // A missing p_atcd becomes an empty string, TryParse fails and rCount is
                        // 0, so the first write equals this run's count.
                        int.TryParse(Convert.ToString(subKey2.GetValue("p_atcd")), out rCount);

                        // p_atcd grows by this run's count. Example: 40 stored plus 105 gives
                        // "145".
                        subKey2.SetValue("p_atcd", string.Format("{0}", cookieCleared + rCount));

                        subKey2.Close();                        
                    }

                    // Only this Edge handler has this branch. The other three browsers never write
                    // FCCC.
                    if (this.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited)
                    {
                        // The same registry path is opened again as a separate handle.
                        var subKey3 =
                            Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);

                        if (subKey3 != null)
                        {
                            // FCCC is overwritten with this run's count only, not added to any
                            // earlier value.
                            subKey3.SetValue("FCCC", Convert.ToString(cookieCleared));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The two catch tags differ, so a log entry shows whether the clear step or the
                // bookkeeping step failed.
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClearCookiesEdge");
            }
        }

        /// <summary>
        /// Clears the cookies chrome.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ClearCookiesCH(object sender, EventArgs e)
        {
            // The same flow as ClearCookiesEdge, using the Chrome count, the CHSchedulerOption and
            // the "chrome.exe" process name.
            HashSet<string> allRunningProcessFilePaths = velraren.SDK.Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            bfp = new BrowserFingerprinting();

            int cookieCleared = 0;
            int currentCookiesCount = 0;

            // The baseline goes into ChromeCookieCount and is reported by the callout whether or
            // not clearing happens.
            this.ChromeCookieCount = this.velrarenHelper.GetGoogleChromeCookieCount();

            this.gaHelper.EventActionCallout(
                            GAConfig.Screenview.MyTracks,
                            GAConfig.EventCategory.MyTracks,
                            GAConfig.EventAction.MyTracks_ClearData,
                            GAConfig.EventLabel.Timer,
                            Convert.ToString(this.ChromeCookieCount),
                            this.GetGACDParameters(BrowsersStatic.Chrome.ToLower(), string.Empty));

            List<BrowserAttribute>
                activeCookieList = new List<BrowserAttribute>
                    {
                        BrowserAttribute.HTTPCookies
                    };

            try
            {
                // CHSchedulerOption controls only this handler. The other browsers' options don't
                // affect it.
                if (this.CHSchedulerOption != SchedulerOptions.Never)
                {
                    // The executable name is matched exactly against the snapshot entries.
                    if (allRunningProcessFilePaths.Contains("chrome.exe"))
                    {
                        this.VelrarenNotifyMe(Convert.ToString(this.languageDictionary["TrackOFFCannotClearCookiesWhileChrome"]), ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    }
                    else
                    {
                        bfp.ClearChromeHistoryAndStoredData(activeCookieList);
                        currentCookiesCount = this.velrarenHelper.GetGoogleChromeCookieCount();
                        // Example: 60 before and 60 after, with nothing removed, adds 0, so the
                        // block at 193 is skipped.
                        cookieCleared += (ChromeCookieCount - currentCookiesCount) < 0 ? 0 : (ChromeCookieCount - currentCookiesCount);
                        ChromeCookieCount = currentCookiesCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ScheduleClearCookiesICH");
            }

            try
            {
                this.configKeyHelper = new ConfigKeyHelper();

                int cookieCount = 0;

                // The running total is shared by all four handlers, so cookies cleared from every
                // browser add to the same config value.
                int.TryParse(this.configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared), out cookieCount);

                // Unlike the Edge handler, this path never touches FCCC.
                if (cookieCleared > 0)
                {
                    this.configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(cookieCount + cookieCleared));

                    this.TotalCookieCleared = cookieCount + cookieCleared;

                    this.CookieClearedByWeek += cookieCleared;

                    var subKey2 =
                        Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);

                    if (subKey2 != null)
                    {
                        int rCount;

                        int.TryParse(Convert.ToString(subKey2.GetValue("p_atcd")), out rCount);

                        subKey2.SetValue("p_atcd", string.Format("{0}", cookieCleared + rCount));

                        subKey2.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClearCookiesCH");
            }
        }

        /// <summary>
        /// Clears the cookies firefox.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ClearCookiesFF(object sender, EventArgs e)
        {
            // The same flow for Firefox, driven by FFSchedulerOption and the "firefox.exe" process
            // check.
            HashSet<string> allRunningProcessFilePaths = velraren.SDK.Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            bfp = new BrowserFingerprinting();

            int cookieCleared = 0;
            int currentCookiesCount = 0;

            // FirefoxCookieCount is both the baseline here and the value that is later updated to
            // the post-clear count.
            this.FirefoxCookieCount = this.velrarenHelper.GetMozillaFirefoxCookieCount();

            this.gaHelper.EventActionCallout(
                            GAConfig.Screenview.MyTracks,
                            GAConfig.EventCategory.MyTracks,
                            GAConfig.EventAction.MyTracks_ClearData,
                            GAConfig.EventLabel.Timer,
                            Convert.ToString(this.FirefoxCookieCount),
                            this.GetGACDParameters(BrowsersStatic.Firefox.ToLower(), string.Empty));

            List<BrowserAttribute>
                activeCookieList = new List<BrowserAttribute>
                    {
                        BrowserAttribute.HTTPCookies
                    };

            try
            {
                if (this.FFSchedulerOption != SchedulerOptions.Never)
                {
                    // An open browser gives the Firefox-specific balloon text from
                    // languageDictionary, and no clear.
                    if (allRunningProcessFilePaths.Contains("firefox.exe"))
                    {
                        this.VelrarenNotifyMe(Convert.ToString(this.languageDictionary["TrackOFFCannotClearCookiesWhileFirefox"]), ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    }
                    else
                    {
                        bfp.ClearFirefoxHistoryAndStoredData(activeCookieList);
                        currentCookiesCount = this.velrarenHelper.GetMozillaFirefoxCookieCount();
                        // Example: 300 before and 290 after adds 10.
                        cookieCleared += (FirefoxCookieCount - currentCookiesCount) < 0 ? 0 : (FirefoxCookieCount - currentCookiesCount);
                        FirefoxCookieCount = currentCookiesCount;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ScheduleClearCookiesIFF");
            }

            try
            {
                this.configKeyHelper = new ConfigKeyHelper();

                int cookieCount = 0;

                // An unreadable total counts as 0, as in the other handlers.
                int.TryParse(this.configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared), out cookieCount);

                if (cookieCleared > 0)
                {
                    this.configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(cookieCount + cookieCleared));

                    this.TotalCookieCleared = cookieCount + cookieCleared;

                    this.CookieClearedByWeek += cookieCleared;

                    var subKey2 =
                        Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);

                    if (subKey2 != null)
                    {
                        int rCount;

                        int.TryParse(Convert.ToString(subKey2.GetValue("p_atcd")), out rCount);

                        subKey2.SetValue("p_atcd", string.Format("{0}", cookieCleared + rCount));

                        subKey2.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClearCookiesFF");
            }
        }

        /// <summary>
        /// Clears the cookies opera.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ClearCookiesOpera(object sender, EventArgs e)
        {
            // The same flow for Opera, driven by OperaSchedulerOption and the "opera.exe" process
            // check.
            HashSet<string> allRunningProcessFilePaths = velraren.SDK.Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            bfp = new BrowserFingerprinting();

            int cookieCleared = 0;
            int currentCookiesCount = 0;

            // The count is read and reported before the schedule and process checks.
            this.OperaCookieCount = this.velrarenHelper.GetOperaCookieCount();

            this.gaHelper.EventActionCallout(
                                GAConfig.Screenview.MyTracks,
                                GAConfig.EventCategory.MyTracks,
                                GAConfig.EventAction.MyTracks_ClearData,
                                GAConfig.EventLabel.Timer,
                                Convert.ToString(this.OperaCookieCount),
                                this.GetGACDParameters(BrowsersStatic.Opera.ToLower(), string.Empty));

            List<BrowserAttribute>
                activeCookieList = new List<BrowserAttribute>
                    {
                        BrowserAttribute.HTTPCookies
                    };

            try
            {
                if (this.OperaSchedulerOption != SchedulerOptions.Never)
                {
                    if (allRunningProcessFilePaths.Contains("opera.exe"))
                    {
                        this.VelrarenNotifyMe(Convert.ToString(this.languageDictionary["TrackOFFCannotClearCookiesWhileOpera"]), ApplicationConst.BrowserAlreadyOpen, BalloonIcon.Info);
                    }
                    else
                    {
                        // Only HTTPCookies is passed, as in the other three handlers.
                        bfp.ClearOperaHistoryAndStoredData(activeCookieList);
                        currentCookiesCount = this.velrarenHelper.GetOperaCookieCount();
                        // A negative difference is clamped to 0, so the stored totals never
                        // decrease.
                        cookieCleared += (this.OperaCookieCount - currentCookiesCount) < 0 ? 0 : (this.OperaCookieCount - currentCookiesCount);
                        OperaCookieCount = currentCookiesCount;
                    }    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ScheduleClearCookiesOpera");
            }

            try
            {
                this.configKeyHelper = new ConfigKeyHelper();

                int cookieCount = 0;

                // The helper was just recreated, so this reads the current stored total.
                int.TryParse(this.configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared), out cookieCount);

                if (cookieCleared > 0)
                {
                    this.configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(cookieCount + cookieCleared));

                    this.TotalCookieCleared = cookieCount + cookieCleared;

                    this.CookieClearedByWeek += cookieCleared;

                    var subKey2 =
                        Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);

                    if (subKey2 != null)
                    {
                        int rCount;

                        // A non-numeric p_atcd value also parses to 0, which restarts the tally
                        // from this run's count.
                        int.TryParse(Convert.ToString(subKey2.GetValue("p_atcd")), out rCount);

                        subKey2.SetValue("p_atcd", string.Format("{0}", cookieCleared + rCount));

                        subKey2.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClearCookiesOpera");
            }
        }

        /// <summary>
        /// Strats the tracking timer.
        /// </summary>
        public void StratTrackingTimer()
        {
            // Only Basic and FreeUnlimited start this timer. Other versions leave it stopped.
            try
            {
                if (this.VelrarenVersion == EnumHelper.velrarenVersion.Basic || this.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited)
                {
                    // Runs the fingerprint routine once right away. The timer then repeats it
                    // after each random delay.
                    this.StartObfuscation();

                    // Adds a Tick subscription each time this method is called.
                    this.dTSettings.Tick += this.dTSettings_Tick;

                    // The first interval is a random number of minutes from SetRandomTimer, 30 to
                    // 59 with the default bounds.
                    this.dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());

                    this.dTSettings.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StratTrackingTimer");
            }
        }

        /// <summary>
        /// Handles the Tick event of the dTSettings control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void dTSettings_Tick(object sender, EventArgs e)
        {
            try
            {
                // Each tick draws a new random interval, so the gap between runs changes every
                // time.
                if (this.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited || this.VelrarenVersion == EnumHelper.velrarenVersion.Basic)
                {
                    this.dTSettings.Interval = TimeSpan.FromMinutes(this.SetRandomTimer());
                }
                else if (this.dTSettings.IsEnabled)
                {
                    this.dTSettings.Stop();
                    return;
                }

                this.StartObfuscation();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dTSettings_Tick");
            }
        }

        private void dtNFCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Uses the shared bfp field, so it calls whichever instance the cookie handlers or
                // StratNetFilterTimer assigned last. A null field is caught and logged.
                this.bfp.CheckVelrarenFilter();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dtNFCheckTimer_Tick");
            }
        }

        private void dTTrackingAttempt_Tick(object sender, EventArgs e)
        {
            try
            {
                // GetAppConfingItemValues fills the values of the keys listed here through the ref
                // dictionary.
                Dictionary<string, string> configItemValuePair = new Dictionary<string, string>();

                configItemValuePair.Add(ConfigKey.LastShownTrackingActivityID, string.Empty);
                configItemValuePair.Add(ConfigKey.TrackingAttemptInterval, string.Empty);

                configKeyHelper.GetAppConfingItemValues(ref configItemValuePair);

                // An empty stored ID makes Convert.ToInt32 throw FormatException, which the catch
                // logs, and no notification is shown.
                int trackingTimerNewAttemptsCount = this.velrarenEntriesHelper.GetLatestTrackingActivityCount(Convert.ToInt32(configItemValuePair[ConfigKey.LastShownTrackingActivityID]));
                // Only a positive number of activities newer than the last shown ID produces a
                // notification.
                if (trackingTimerNewAttemptsCount > 0)
                {
                    ShowCustomTrackingAttemptNotification(trackingTimerNewAttemptsCount);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dTTrackingAttempt_Tick");
            }
        }

        /// <summary>
        /// Sets the random timer.
        /// </summary>
        public int SetRandomTimer()
        {
            int tTime = 0;

            try
            {
                // Reads both bounds from app config. A non-numeric value throws, the catch logs it
                // and the method returns 0.
                int min = Convert.ToInt32(this.configKeyHelper.GetAppValue("TimerStart"));
                int max = Convert.ToInt32(this.configKeyHelper.GetAppValue("TimerEnd"));

                // If either bound is 0, both fall back to 30 and 60.
                if (min == 0 || max == 0)
                {
                    min = 30;
                    max = 60;
                }

                // Random.Next's upper bound is exclusive, so 30 and 60 give a value from 30 to 59.
                // If min is greater than max, GenearateRandomNbr catches the exception and returns
                // 1.
                tTime = GenearateRandomNbr(min, max);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SetRandomTimer");
            }

            // 0 is returned only after a failure above, so the caller sets a zero-minute interval.
            return tTime;
        }

        /// <summary>
        /// Starts the obfuscation.
        /// </summary>
        public void StartObfuscation()
        {
            try
            {
                // Basic and FreeUnlimited are the only versions that run either task below.
                if (this.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited ||
                    this.VelrarenVersion == EnumHelper.velrarenVersion.Basic)
                {
                    // Fingerprint status is read on a worker thread. The continuation has no
                    // scheduler argument, so the callouts run off the UI thread.
                    Task.Factory.StartNew(velrarenHelper.GetFingerprintStatusforBrowsers)
                        .ContinueWith(prev =>
                        {
                            // One Browsers_Enable callout is sent for each browser flag set in the
                            // result, so from 0 to 5 events per run.
                            if (prev.Result.IE)
                            {
                                this.gaHelper.EventActionCallout(
                                    GAConfig.Screenview.Browsers,
                                    GAConfig.EventCategory.Browsers,
                                    GAConfig.EventAction.Browsers_Enable,
                                    GAConfig.EventLabel.Timer,
                                    string.Empty,
                                    this.GetGACDParameters(BrowsersStatic.IE, string.Empty));
                            }

                            if (prev.Result.Edge)
                            {
                                this.gaHelper.EventActionCallout(
                                    GAConfig.Screenview.Browsers,
                                    GAConfig.EventCategory.Browsers,
                                    GAConfig.EventAction.Browsers_Enable,
                                    GAConfig.EventLabel.Timer,
                                    string.Empty,
                                    this.GetGACDParameters(BrowsersStatic.Edge, string.Empty));
                            }

                            if (prev.Result.Chrome)
                            {
                                this.gaHelper.EventActionCallout(
                                    GAConfig.Screenview.Browsers,
                                    GAConfig.EventCategory.Browsers,
                                    GAConfig.EventAction.Browsers_Enable,
                                    GAConfig.EventLabel.Timer,
                                    string.Empty,
                                    this.GetGACDParameters(BrowsersStatic.Chrome, string.Empty));
                            }

                            if (prev.Result.Firefox)
                            {
                                this.gaHelper.EventActionCallout(
                                    GAConfig.Screenview.Browsers,
                                    GAConfig.EventCategory.Browsers,
                                    GAConfig.EventAction.Browsers_Enable,
                                    GAConfig.EventLabel.Timer,
                                    string.Empty,
                                    this.GetGACDParameters(BrowsersStatic.Firefox, string.Empty));
                            }

                            if (prev.Result.Opera)
                            {
                                this.gaHelper.EventActionCallout(
                                    GAConfig.Screenview.Browsers,
                                    GAConfig.EventCategory.Browsers,
                                    GAConfig.EventAction.Browsers_Enable,
                                    GAConfig.EventLabel.Timer,
                                    string.Empty,
                                    this.GetGACDParameters(BrowsersStatic.Opera, string.Empty));
                            }
                        });

                    // The routine's bool result is handed to the continuation as prev.Result.
                    // TaskScheduler.FromCurrentSynchronizationContext needs the calling thread to
                    // have a context, such as the WPF UI thread; otherwise it throws and the catch
                    // logs it.
                    Task.Factory.StartNew(velrarenHelper.ObfuscationForRequestedBrowser).ContinueWith(
                            prev =>
                                {
                                    var chkFngrPntNtfy = string.Empty;

                                    // Creates its own ConfigKeyHelper instead of using the shared
                                    // field.
                                    var configKeyHelperFrObfuscation = new ConfigKeyHelper();

                                    chkFngrPntNtfy = configKeyHelperFrObfuscation.GetAppValue(ConfigKey.IsFingerprintNotify);

                                    // A null or empty value becomes an empty string, and the
                                    // comparison below is case-insensitive because the value is
                                    // lowered.
                                    chkFngrPntNtfy = string.IsNullOrEmpty(chkFngrPntNtfy) ? string.Empty : chkFngrPntNtfy.ToLower();

                                    // Refreshes the per-browser enabled flags that are read on the
                                    // next lines.
                                    this.GetFingerprintChanges();

                                    bool requestFrBrowser = this.IsChromeBrowserEnabled ||
                                        this.IsOperaBrowserEnabled ||
                                        this.IsFireFoxBrowserEnabled ||
                                        this.IsIEBrowserEnabled ||
                                        this.IsEdgeBrowserEnabled;

                                    // The notice needs three things: the setting equal to "true",
                                    // at least one browser enabled, and a true result from the
                                    // routine.
                                    if (chkFngrPntNtfy == "true" & requestFrBrowser)
                                    {
                                        if (prev.Result)
                                        {
                                            this.VelrarenNotifyMe(
                                                Convert.ToString(this.languageDictionary["FingerprintChanged"]),
                                                ApplicationConst.FingerprintChanged,
                                                BalloonIcon.Info);
                                        }
                                    }
                                }, TaskScheduler
                                       .FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StartObfuscation");
            }
        }

        /// <summary>
        /// Genearates the random NBR.
        /// </summary>
        /// <param name="Min">The minimum.</param>
        /// <param name="Max">The maximum.</param>
        public int GenearateRandomNbr(int Min, int Max)
        {
            // 1 is returned if Random.Next throws, for example when Min is greater than Max.
            int CurrentRandomNumber = 1;
            try
            {
                Random rndNbr = new Random();
                // A new Random is created on each call. Max is exclusive, and equal bounds return
                // Min.
                CurrentRandomNumber = rndNbr.Next(Min, Max);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GenearateRandomNbr");
            }

            return CurrentRandomNumber;
        }

        /// <summary>
        /// Updates the avatar identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="avatarId">The avatar identifier.</param>
        /// <param name="trackingIdList">The tracking identifier list.</param>
        /// <returns>The AvatarID.</returns>
        private int UpdateAvatarId(int id, int avatarId, List<ObfuscationDetails> trackingIdList)
        {
            try
            {
                BrowserFingerprinting bfp = new BrowserFingerprinting();
                // -1 marks an entry with no avatar. Any other value is returned unchanged and is
                // not checked against trackingIdList.
                if (avatarId == -1)
                {
                    // Picks a random avatar from the list and stores it on the tracking entry with
                    // the given id, so later calls get the stored value back.
                    avatarId = bfp.GetRandomAvatarId(trackingIdList);
                    bfp.UpdateTrackingentryForAvatarID(id, avatarId);

                    return avatarId;

                }
                return avatarId;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateAvatarId");
                // The fallback uses the shared bfp field, because the local one is out of scope
                // here. The random id is returned without being stored, so the next call may get a
                // different one.
                return bfp.GetRandomAvatarId(trackingIdList);
            }
        }

        /// <summary>
        /// Strats the network filter timer.
        /// </summary>
        public void StratNetFilterTimer()
        {
            try
            {
                // Replaces the shared bfp field before the timer starts.
                this.bfp = new BrowserFingerprinting();

                this.dTSettingsNF.Tick += this.DTSettingsNFWriteNotify;

                // Ticks every minute and calls DTSettingsNFWriteNotify.
                this.dTSettingsNF.Interval = new TimeSpan(0, 1, 0);

                this.dTSettingsNF.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StratNetFilterTimer");
            }
        }

        /// <summary>
        /// Updates the license check timer.
        /// </summary>
        public void UpdateLicenseCheckTimer()
        {
            try
            {
                // Nothing happens if the timer field hasn't been created.
                if (this.dtLicenseTimer != null)
                {
                    // The timer is stopped before its interval changes, so the new interval starts
                    // counting at the Start call below.
                    if (this.dtLicenseTimer.IsEnabled)
                    {
                        this.dtLicenseTimer.Stop();
                    }

                    int timerInterval;

                    // A missing or non-numeric LicCheckTimer value leaves timerInterval at 0,
                    // which falls outside the accepted range.
                    int.TryParse(hklmConfig?.GetValue("LicCheckTimer").ToLTString(), out timerInterval);

                    // Accepts 300 to 3660 seconds, that is 5 to 61 minutes. Example: 600 gives a
                    // 10-minute check, while 120 or 7200 fall back to 12 hours.
                    if (timerInterval >= 300 && timerInterval <= 3660)
                    {
                        this.dtLicenseTimer.Interval = TimeSpan.FromSeconds(timerInterval);
                    }
                    else
                    {
                        this.dtLicenseTimer.Interval = TimeSpan.FromHours(12);
                    }

                    // unsubscibe existing subcription, if any
                    this.dtLicenseTimer.Tick -= DtLicenseTimer_Tick;
                    this.dtLicenseTimer.Tick += DtLicenseTimer_Tick;

                    // Restarts with the interval just chosen.
                    this.dtLicenseTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StartLicenseCheckTimer");
            }
        }

        /// <summary>
        /// Handles the Tick event of the dtLicenseTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DtLicenseTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Timer ticks always use the default fromAlpha = false, so the privacy reset
                // branch in CheckForLicenseUpdates can't run from here.
                this.CheckForLicenseUpdates();                
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DtLicenseTimer_Tick");
            }
        }

        /// <summary>
        /// Checks for license updates.
        /// </summary>
        public void CheckForLicenseUpdates(bool fromAlpha = false)
        {
            try
            {
                // All license work runs on a worker task. This method returns before the check
                // finishes, and task errors go to the inner catch.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Both license setup steps are retried on each check until they succeed. A
                        // null Kc counts as failure.
                        if (!this.IsOpenKeySrvSuccess)
                        {
                            this.IsOpenKeySrvSuccess = Kc?.OpenKeySrv(0) ?? false;
                        }

                        if (!this.IsLicInitSuccess)
                        {
                            this.IsLicInitSuccess = Kc?.InitLicKey() ?? false;
                        }

                        // Opened writable. It may be null, so reads below use ?. and fall back to
                        // empty values.
                        var subKey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        
                        Dictionary<string, string> configItemValuePair = new Dictionary<string, string>();

                        configItemValuePair.Add(ConfigKey.ActivationKey, string.Empty);
                        configItemValuePair.Add(ConfigKey.HasSeenHowTo, string.Empty);
                        configItemValuePair.Add(ConfigKey.LastShownTrackingActivityID, string.Empty);
                        configItemValuePair.Add(ConfigKey.TrackingAttemptInterval, string.Empty);

                        configKeyHelper.GetAppConfingItemValues(ref configItemValuePair);

                        // The activation key comes from the registry, not from the ActivationKey
                        // config entry requested above.
                        string activationKey = Convert.ToString(subKey?.GetValue("ActivationKey"));

                        // The result of the basic license check is passed to
                        // AlphaHelper.RefreshIfActivatedBefore, and the AlphaMigrated test below
                        // decides which branch runs.
                        AlphaHelper.RefreshIfActivatedBefore(this.velrarenHelper.CheckElecLicenseForBasic(Kc, this.Aa, activationKey));

                        if (AlphaHelper.AlphaMigrated)
                        {
                            // The earlier version is kept so that the content reload at 808
                            // happens only when the license type actually changed.
                            var licenseTypePreviousCheck = this.VelrarenVersion;

                            this.VelrarenVersion = AlphaHelper.GetCurrentLicense();

                            this.UpdateDaysLeftFromAlpha();

                            this.ActivationCode = AlphaHelper.GetActivationCode();

                            // This step runs only on a fromAlpha call, with a license that hasn't
                            // expired, on a machine where IsWindowsTen is true. It clears
                            // ResetOnLicenseExpire and reloads the privacy screen.
                            if (fromAlpha && !velrarenHelper.IsLicenseExpired(this.VelrarenVersion) && this.IsWindowsTen)
                            {
                                configKeyHelper.Update(ConfigKey.ResetOnLicenseExpire, "false");
                                
                                privacyHelper?.GetSettingsActiveState(this.PrivacyGroups, false, true, null);

                                LoadInitialPrivacyScreen();
                            }

                            if (licenseTypePreviousCheck != this.VelrarenVersion)
                            {
                                this.LoadElem234Content();
                            }
                        }
                        else
                        {
                            // On the legacy path, a failed initialization is logged, retried once
                            // after a 2-second wait, and without the null checks used above.
                            if (!this.IsLicInitSuccess)
                            {
                                Helper.WriteLogEntries(new Exception("License not initialized"), "IsLicInitSuccess");
                                Thread.Sleep(2000);

                                this.IsOpenKeySrvSuccess = Kc.OpenKeySrv(0);
                                this.IsLicInitSuccess = Kc.InitLicKey();
                            }

                            // GetLicenseVersion receives this dashboard, Kc, Aa, the registry
                            // activation key and HasSeenHowTo.
                            this.VelrarenVersion = velrarenHelper.GetLicenseVersion(this, Kc, this.Aa, activationKey, this.HasSeenHowTo);

                            if (this.VelrarenVersion == EnumHelper.velrarenVersion.Basic ||
                                this.VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                            {
                                // Migration is tried only for Basic or FreeLimited licenses whose
                                // registry key matches the pattern checked by ElecKeyPatternMatch.
                                if (velrarenHelper.ElecKeyPatternMatch(activationKey))
                                {
                                    string corrID = Convert.ToString(subKey?.GetValue(ConfigKey.At_CorrelationID));
                                    // A null or blank correlation ID is sent as an empty string.
                                    corrID = string.IsNullOrWhiteSpace(corrID) ? string.Empty : corrID;

                                    uint errorCode;

                                    // Only a successful ActivateWalletKey call changes anything.
                                    // errorCode isn't used afterwards.
                                    if (AlphaHelper.ActivateWalletKey(activationKey, string.Empty, corrID, out errorCode))
                                    {
                                        // The key is copied to LegacyActivationKey in both the
                                        // registry and app config.
                                        subKey?.SetValue("LegacyActivationKey", activationKey);

                                        // An entry that is missing, blank or holding the literal
                                        // text "null" is inserted; any other value is updated.
                                        if (string.IsNullOrWhiteSpace(configKeyHelper.GetAppValue("LegacyActivationKey")) || configKeyHelper.GetAppValue("LegacyActivationKey") == "null")
                                        {
                                            configKeyHelper.Insert("LegacyActivationKey", activationKey);
                                        }
                                        else
                                        {
                                            configKeyHelper.Update("LegacyActivationKey", activationKey);
                                        }

                                        // Sets the migrated flag, then reloads the version, the
                                        // code and the days left from AlphaHelper.
                                        AlphaHelper.UpdateAlphaMigratedFlag();

                                        this.VelrarenVersion = AlphaHelper.GetCurrentLicense();

                                        this.ActivationCode = AlphaHelper.GetActivationCode();

                                        this.UpdateDaysLeftFromAlpha();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "CheckForLicenseUpdates - Task");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CheckForLicenseUpdates");
            }
        }

        /// <summary>
        /// Handles the Tick event of the network filter timer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DTSettingsNFWriteNotify(object sender, EventArgs e)
        {
            try
            {
                // Skipped while IsApplicationLaunch is true, and then the tick counter doesn't
                // advance either.
                if (!this.IsApplicationLaunch)
                {
                    // Counts the ticks that actually ran the refresh.
                    dTSettingsNFTick++;

                    // Dashboard details load on a worker thread. UpdateAndResetTrackingCount then
                    // runs on the UI context, and it runs even if GetDashboardDetails threw,
                    // because ContinueWith has no condition.
                    Task.Factory.StartNew(this.GetDashboardDetails).ContinueWith(prev =>
                        {
                            this.UpdateAndResetTrackingCount();
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => DTSettingsNFWriteNotify");
            }
        }
    }
}
