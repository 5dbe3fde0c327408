/*
 * Moves the dashboard window between license states and keeps its browser, scheduler and privacy
 * figures in step with them. A drop to FreeLimited turns all browser protection and cookie
 * schedules off, while the activation and welcome dialogs can raise the version and then switch
 * protection back on. The browser flags, the bfp instance, the configKeyHelper keys and the
 * per-browser scheduler options are shared state. LoadReportDetails replaces bfp and derives the
 * scheduler status, the unprotected-browser count and the privacy score from that state, partly on
 * worker tasks whose results are handed back through the synchronization context. UpdateResultProc
 * reacts to update-service callbacks and checks a downloaded update's checksum before offering to
 * install it. CloseTrackOFF is the exit path that ShowWelcomeScreen and UpdateResultProc call; it
 * records the exit, stops services and ends the process.
 */
using velraren.ModelHelper;
using velraren.SDK;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using dravoVik.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static dravoVik.ModelHelper.EnumHelper;
using static Priroto.TrackOFF.Model.PrivacyGroupBase;
namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        #region Methods 
        /// <summary>
        /// Returns the dashboard to the FreeLimited state: it clears every cookie schedule,
        /// fingerprint setting and browser flag, then recomputes the figures that depend on them.
        /// </summary>
        private void UpdateSettingsForFreeLimited()
        {
            // This catch only covers starting the task. An exception thrown inside the lambda
            // stays on the returned Task and never reaches the handler below.
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // All five browsers get Never, so the overall scheduler status is Off. This
                    // matches the rule LoadReportDetails applies when every option is Never.
                    CHSchedulerOption = FFSchedulerOption = OperaSchedulerOption = IESchedulerOption = EdgeSchedulerOption = SchedulerOptions.Never;
                    CookieSchedulerStatus = SchedulerStatus.Off;
                    dtClearCookieSchedulerCH.Stop();
                    dtClearCookieSchedulerFF.Stop();
                    dtClearCookieSchedulerOpera.Stop();
                    dtClearCookieSchedulerIE.Stop();
                    dtClearCookieSchedulerEdge.Stop();
                    // The two privacy timers and the system-privacy reset only exist on Windows
                    // 10, which GetSystemConfiguration detects. Each timer is stopped only if it
                    // exists and is running.
                    if (IsWindowsTen)
                    {
                        if (dtPrivacyChangeNotification != null && dtPrivacyChangeNotification.IsEnabled)
                        {
                            dtPrivacyChangeNotification.Stop();
                        }
                        if(dtCheckSettingsChanged != null && dtCheckSettingsChanged.IsEnabled)
                        {
                            dtCheckSettingsChanged.Stop();
                        }
                        // While the app is still launching, the system-privacy refresh and the
                        // license-expiry reset are skipped.
                        if (!IsApplicationLaunch)
                        {
                            GetSystemPrivacyStatus();
                            SetSysPrivacyToLicenseExpire();
                        }
                    }

                    dTSettings?.Stop();
                    // Each fingerprint-change key and the fingerprint notification key is stored
                    // as the lowercase string "false".
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "false");
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, "false");
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "false");
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "false");
                    configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, "false");
                    configKeyHelper.Update(Constants.ConfigKey.IsFingerprintNotify, "false");
                    IsIEBrowserEnabled = IsChromeBrowserEnabled = IsOperaBrowserEnabled = IsEdgeBrowserEnabled = IsFireFoxBrowserEnabled = IsBrowserEnabled = false;
                    // All protection was just switched off, so every browser whose section is
                    // enabled counts as unprotected. Example: with the Chrome, Firefox and Edge
                    // sections enabled, the count is 3 and the list shows "3".
                    int unprotectedBrowserCount = 0;
                    if (IsChromeBrowserSectionEnabled)
                    {
                        unprotectedBrowserCount++;
                    }
                    if (IsFireFoxBrowserSectionEnabled)
                    {
                        unprotectedBrowserCount++;
                    }
                    if (IsOperaBrowserSectionEnabled)
                    {
                        unprotectedBrowserCount++;
                    }
                    if (IsIEBrowserSectionEnabled)
                    {
                        unprotectedBrowserCount++;
                    }
                    if (IsEdgeBrowserSectionEnabled)
                    {
                        unprotectedBrowserCount++;
                    }
                    UnProtectedBrowserList = Convert.ToString(unprotectedBrowserCount);
                    // Returns each of the five browsers to its default fingerprint state through
                    // the current bfp instance.
                    bfp.ChromeRestoreToDefault();
                    bfp.IERestoreToDefault();
                    bfp.EdgeRestoreToDefault();
                    bfp.FirefoxRestoreToDefault();
                    bfp.OperaRestoreToDefault();
                    PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                    int count;
                    // If the stored value is missing or not a number, TryParse leaves count at 0,
                    // so 0 is passed on as the last tracker count.
                    int.TryParse(configKeyHelper.GetAppValue(ConfigKey.TrackingAttemptsBlocked_CurrentID), out count);
                    velrarenEntriesHelper.UpdateLastTrackerCount(count);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateSettingsForFreeLimited");
            }
        }

        /// <summary>
        /// Gets the browser obfuscation set on count
        /// </summary>
        /// <returns></returns>
        private int BrowserObfuscationOnCount()
        {
            int obfuscationCount = 0;
            try
            {
                if (IsIEBrowserEnabled)
                {
                    obfuscationCount += 1;
                }
                if (IsEdgeBrowserEnabled)
                {
                    obfuscationCount += 1;
                }
                if (IsChromeBrowserEnabled)
                {
                    obfuscationCount += 1;
                }
                if (IsOperaBrowserEnabled)
                {
                    obfuscationCount += 1;
                }
                if (IsFireFoxBrowserEnabled)
                {
                    obfuscationCount += 1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => BrowserObfuscationOnCount");
            }
            return obfuscationCount;
        }

        /// <summary>
        /// Method to open license activation screen
        /// </summary>
        public void OpenActivationScreen()
        {
            // Opens the welcome dialog straight on its activation tab. If the license moved from
            // FreeLimited to Basic while the dialog was open, protection is turned back on.
            try
            {
                // The version has to be captured before the modal dialog runs, because activating
                // inside the dialog changes VelrarenVersion, and the comparison afterwards needs
                // both values.
                EnumHelper.velrarenVersion previousVersion = VelrarenVersion; // Save old verison information
                velraren_WelcomeScreen welcomeScreen = new velraren_WelcomeScreen(this, languageDictionary);
                welcomeScreen.TabItemScreen5.IsSelected = true;
                welcomeScreen.IsUnLockFullVersion = true;
                welcomeScreen.Owner = this;
                welcomeScreen.Topmost = true;
                welcomeScreen.Topmost = false;
                welcomeScreen.ShowDialog();
                // Only the FreeLimited-to-Basic transition triggers the re-enable; any other
                // before-and-after pair leaves settings as they are.
                if (previousVersion == EnumHelper.velrarenVersion.FreeLimited && VelrarenVersion == EnumHelper.velrarenVersion.Basic)
                {
                    velrarenHelper.UpdateSettingsOnVersionUpgrade();
                    IsIEBrowserEnabled = IsChromeBrowserEnabled = IsFireFoxBrowserEnabled = IsEdgeBrowserEnabled = IsOperaBrowserEnabled = true;
                    // Only the Chrome, Firefox and Opera keys are requested. They are passed by
                    // ref so the helper can fill in their stored values for
                    // BrowserExtensionEnableFunctionality.
                    var configuration = new Dictionary<string, string>
                    {
                        { ConfigKey.GlobalFGChangesCH, "" },
                        { ConfigKey.GlobalFGChangesFF, "" },
                        { ConfigKey.GlobalFGChangesOPERA, "" }
                    };
                    configKeyHelper.GetAppConfingItemValues(ref configuration);
                    // The settings timer gets a new interval, in minutes, taken from
                    // SetRandomTimer.
                    dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());
                    if (dTSettings.IsEnabled)
                    {
                        dTSettings.Start();
                    }
                    BrowserExtensionEnableFunctionality(configuration);
                    // Check for OS version since these features are available in windows 10 only
                    if (IsWindowsTen)
                    {
                        // On Windows 10 the reset-on-expire flag is cleared, the privacy settings'
                        // active state is read again, and the privacy screen is reloaded.
                        configKeyHelper.Update(Constants.ConfigKey.ResetOnLicenseExpire, "false");
                        this.privacyHelper?.GetSettingsActiveState(PrivacyGroups, false, true, null);
                        LoadInitialPrivacyScreen();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenDashboard => OpenActivationScreen");
            }
        }

        /// <summary>
        /// Method to show the welcome screen
        /// </summary>
        private void ShowWelcomeScreen()
        {
            try
            {
                // Shows the welcome dialog. It keeps reopening the dialog while the user closes it
                // without accepting and the version is neither Basic nor FreeUnlimited.
                SetATPFirstTimeStamp();
                velraren_WelcomeScreen welcomeScreen = new velraren_WelcomeScreen(this, languageDictionary);
                welcomeScreen.Topmost = true;
                welcomeScreen.Topmost = false;
                // When HasSeenHowTo is false, no tab is chosen here and the dialog opens on its
                // default tab.
                if (HasSeenHowTo)
                {
                    if (IsFreemiumAvailable)
                    {
                        // If the trial list is null, the null-conditional Count compared with 0 is
                        // false, so tab 5 is chosen. Tab 4 is used only when at least one attended
                        // trial is available and the version is neither Basic nor FreeUnlimited.
                        if (AlphaHelper.GetAttendedTrialAvailable()?.Count > 0 && VelrarenVersion != EnumHelper.velrarenVersion.Basic && VelrarenVersion != EnumHelper.velrarenVersion.FreeUnlimited)
                        {
                            welcomeScreen.TabItemScreen4.IsSelected = true;
                        }
                        else
                        {
                            welcomeScreen.TabItemScreen5.IsSelected = true;
                        }
                    }
                    else
                    {
                        welcomeScreen.TabItemScreen5.IsSelected = true;
                    }
                }
                welcomeScreen.Owner = this;
                this.ShowInTaskbar = true;
                // The loop ends when the result is true or null, or once the version has become
                // Basic or FreeUnlimited.
                bool? result = welcomeScreen.ShowDialog();

                // Display upto unlimited version are we show license activation screen
                while (result == false && (VelrarenVersion != EnumHelper.velrarenVersion.Basic && VelrarenVersion != EnumHelper.velrarenVersion.FreeUnlimited))
                {
                    // A new window instance is built on each pass, because a WPF window cannot be
                    // shown again after it has closed.
                    welcomeScreen = new velraren_WelcomeScreen(this, languageDictionary);
                    if (IsFreemiumAvailable)
                    {
                        if (AlphaHelper.GetAttendedTrialAvailable()?.Count > 0 && VelrarenVersion != EnumHelper.velrarenVersion.Basic && VelrarenVersion != EnumHelper.velrarenVersion.FreeUnlimited)
                        {
                            welcomeScreen.TabItemScreen4.IsSelected = true;
                        }
                        else
                        {
                            welcomeScreen.TabItemScreen5.IsSelected = true;
                        }
                    }
                    else
                    {
                        welcomeScreen.TabItemScreen5.IsSelected = true;
                    }
                    welcomeScreen.Owner = this;
                    result = welcomeScreen.ShowDialog();
                }
                // Accepting records HasSeenHowTo. A dialog that ends without acceptance while no
                // freemium option exists closes the application; with freemium available, the app
                // keeps running.
                if (result == true)
                {
                    configKeyHelper.Update(ConfigKey.HasSeenHowTo, "true");
                }
                else if (!IsFreemiumAvailable)
                {
                    // Exit the app if there is no attended trial
                    CloseTrackOFF();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenDashboard => ShowWelcomeScreen");
            }
        }

        /// <summary>
        /// Update status of browsers in UI
        /// </summary>
        /// <param name="browserInstallationStatus"></param>
        private void UpdateBrowsersStatus(BrowserStatus browserInstallationStatus)
        {
            // Checks the extension state of Chrome, Firefox and Opera, and only for the browsers
            // the installation status reports. IE and Edge are not examined here.
            try
            {
                Dictionary<AllowedBrowsers, string> browsers = new Dictionary<AllowedBrowsers, string>();
                if (browserInstallationStatus.Chrome)
                {
                    browsers.Add(AllowedBrowsers.GoogleChrome, Constants.ConfigKey.ChromeExtensionID);
                }
                if (browserInstallationStatus.Firefox)
                {
                    browsers.Add(AllowedBrowsers.MozillaFirefox, Constants.ConfigKey.FirefoxExtensionID);
                }
                if (browserInstallationStatus.Opera)
                {
                    browsers.Add(AllowedBrowsers.Opera, Constants.ConfigKey.OperaExtensionID);
                }

                foreach (KeyValuePair<AllowedBrowsers, string> b in browsers)
                {
                    // An extension that is not installed is treated the same as a disabled one, so
                    // false is passed on in both cases.
                    bool isInstalled = this.velrarenHelper.IsExtensionInstalledForBrowser(b.Key, b.Value);
                    if (isInstalled)
                    {
                        bool isEnabled = this.velrarenHelper.IsBrowserExtensionEnabled(b.Key, b.Value);
                        ResetBrowserEnableStatus(b, isEnabled);
                    }
                    else
                    {
                        ResetBrowserEnableStatus(b, isInstalled);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateBrowsersStatus");
            }
        }

        /// <summary>
        /// Reset browser enable status in UI
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="isExtensionEnabled"></param>
        private void ResetBrowserEnableStatus(KeyValuePair<AllowedBrowsers, string> browser, bool isExtensionEnabled)
        {
            // Acts only when the extension is off. It then clears the browser's protection flag,
            // stores the result of Convert.ToString(false), which is "False", under that browser's
            // key, and restores the browser's default fingerprint. Enabled extensions and other
            // browser values change nothing.
            try
            {
                switch (browser.Key)
                {
                    case AllowedBrowsers.GoogleChrome:
                        if (!isExtensionEnabled)
                        {
                            this.IsChromeBrowserEnabled = isExtensionEnabled;
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, Convert.ToString(isExtensionEnabled));
                            bfp.ChromeRestoreToDefault();
                        }
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        if (!isExtensionEnabled)
                        {
                            this.IsFireFoxBrowserEnabled = isExtensionEnabled;
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, Convert.ToString(isExtensionEnabled));
                            bfp.FirefoxRestoreToDefault();
                        }
                        break;
                    case AllowedBrowsers.Opera:
                        if (!isExtensionEnabled)
                        {
                            this.IsOperaBrowserEnabled = isExtensionEnabled;
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, Convert.ToString(isExtensionEnabled));
                            bfp.OperaRestoreToDefault();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ResetBrowserEnableStatus");
            }
        }

        /// <summary>
        /// Get the system configurations
        /// </summary>
        private void GetSystemConfiguration()
        {
            try
            {
                // Detection is a case-insensitive substring search for "Windows 10" in the machine
                // description. The flags are only ever set to true here, never back to false.
                machineConfig = bfp.GetMachineConfiguration();
                // If GetMachineConfiguration returns null, IndexOf throws, the catch logs it, and
                // both flags keep their earlier values.
                if (machineConfig.IndexOf("Windows 10", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    IsWindowsTen = true;
                    isWin10 = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetSystmConfiguration");
            }
        }

        /// <summary>
        /// To open clear data pop up
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">parameter event args</param>
        /// <param name="browser">browser to clear data</param>
        private void OpenClearDataPopup(object sender, RoutedEventArgs e, AllowedBrowsers browser, MySettingsStatus m = null)
        {
            try
            {
                // Browsers not listed in the switch keep a cookie count of 0. That value is still
                // sent with the tracking event.
                int cookieCount = 0;
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        cookieCount = ChromeCookieCount;
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        cookieCount = FirefoxCookieCount;
                        break;
                    case AllowedBrowsers.Opera:
                        cookieCount = OperaCookieCount;
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        cookieCount = IECookieCount;
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        cookieCount = EdgeCookieCount;
                        break;
                }
                // The click event is recorded before the popup opens, with the cookie count as a
                // string and the lowercase browser name from GetBrowserStaticForGA.
                gaHelper.EventActionCallout(GAConfig.Screenview.MyTracks, GAConfig.EventCategory.MyTracks, GAConfig.EventAction.MyTracks_ClearData, GAConfig.EventLabel.Click, Convert.ToString(cookieCount), GetGACDParameters(GetBrowserStaticForGA(browser), string.Empty));
                velraren_ClearDataPopup popup = new velraren_ClearDataPopup(this, browser, languageDictionary, m);
                popup.Owner = this;
                // The popup is modal, so this call blocks until the user closes it. The optional
                // settings object m is passed through unchanged.
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenClearDataPopup");
                // After logging, the exception is rethrown, so callers of this method must handle
                // it.
                throw ex;
            }
        }

        /// <summary>
        /// Get browser static for GA
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public string GetBrowserStaticForGA(AllowedBrowsers b)
        {
            try
            {
                // Maps a browser to the lowercase form of its BrowsersStatic name. Any other
                // value, or a failure, yields an empty string.
                switch (b)
                {
                    case AllowedBrowsers.GoogleChrome:
                        return BrowsersStatic.Chrome.ToLower();
                    case AllowedBrowsers.MozillaFirefox:
                        return BrowsersStatic.Firefox.ToLower();
                    case AllowedBrowsers.Opera:
                        return BrowsersStatic.Opera.ToLower();
                    case AllowedBrowsers.InternetExplorer:
                        return BrowsersStatic.IE.ToLower();
                    case AllowedBrowsers.MicrosoftEdge:
                        return BrowsersStatic.Edge.ToLower();
                }//switch
                return string.Empty;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => GetBrowserStaticForGA");
                return string.Empty;
            }
        }

        /// <summary>
        /// Update method to show message if app new version is available
        /// </summary>
        /// <param name="nType"></param>
        /// <param name="nMode"></param>
        /// <param name="strParameter"></param>
        public void UpdateResultProc(int nType, int nMode, string strParameter)
        {
            try
            {
                // The update service's result mode picks the action. Modes 0 and any value not
                // listed do nothing, and nType is not read.
                switch (nMode)
                {
                    case 1: //No new version  
                        IsUptoDate = false;
                        // Shows an up-to-date notice built from the localized strings and the
                        // title and version string of Uc.
                        velraren_Notifications notifications = new velraren_Notifications(this, Convert.ToString(languageDictionary["Information"]), Uc.Title + Convert.ToString(languageDictionary["VersionLowercase"]) + Uc.VersionStr + Convert.ToString(languageDictionary["IsUpToDate"]), NotificationsType.Info, true, null, "here");
                        notifications.Owner = this;
                        notifications.ShowDialog();
                        break;
                    case 2: //New version found
                        IsUptoDate = false;
                        // Stores the newly found version string, records the event, then passes
                        // action 2 back to Uc.
                        nextVersion = Uc.VersionStr;
                        gaHelper.EventActionCallout(GAConfig.Screenview.Settings, GAConfig.EventCategory.System, GAConfig.EventAction.Updates, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                        Uc.SetAction(2);
                        break;
                    case 3: //Complete
                        IsUptoDate = false;
                        // Mode 3 is a finished download. The update is offered only if the
                        // downloaded file's checksum matches a hash found in the download URL.
                        string url = velrarenHelper.GetUpdateIndexUrl();
                        List<string> hashesFromIndexFile = new List<string>();
                        string updateUrl = velrarenHelper.GetUpdateDownloadUrl(url);
                        // The URL is split on '/' and only segments exactly 64 characters long are
                        // kept. Example: a URL with one 64-character path segment followed by a
                        // file name gives a single candidate hash. A null URL leaves the list
                        // null.
                        hashesFromIndexFile = updateUrl?.Split('/')?.Where(h => h.Length == 64)?.ToList();
                        string fileChecksum = velrarenHelper.GetChecksum(this.Uc.UpdateFile);
                        // The check fails when the checksum is empty, the list is null, or no
                        // candidate matches. The comparison ignores case.
                        bool hashUpdate = !string.IsNullOrEmpty(fileChecksum) && (hashesFromIndexFile?.Any(a => a?.Equals(fileChecksum, StringComparison.OrdinalIgnoreCase) ?? false) ?? false);
                        if (hashUpdate)
                        {
                            LoadSettingPopupDetails();
                            velraren_AlertPopup alertPopup = new velraren_AlertPopup(this, Convert.ToString(languageDictionary["Confirmation"]), $"{Convert.ToString(languageDictionary["AntiTrackWillUpdateToVersion"])} {Uc.VersionStr}, {Convert.ToString(languageDictionary["ClickOKToContinue"])}", true, null, true);
                            alertPopup.Owner = this;
                            bool? result = alertPopup.ShowDialog();
                            // Only an explicit OK runs action 3 and closes the app. Cancelling
                            // leaves the app running with the download unused.
                            if (result == true)
                            {
                                gaHelper.EventActionCallout(GAConfig.Screenview.Settings, GAConfig.EventCategory.System, GAConfig.EventAction.Updates, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                                Uc.SetAction(3);
                                CloseTrackOFF();
                            }
                        }
                        else
                        {
                            // A checksum mismatch is written to the log only when debug logging is
                            // on. Otherwise it is silent.
                            if (AppSettingsConfig.debugLogging)
                            {
                                Helper.WriteLogEntries(new Exception("Hash comparision for Update exe has failed"), "velrarenDashboard => UpdateResultProc => Hash comparison");
                            }
                        }
                        break;
                    case 6:
                        CloseTrackOFF();
                        break;
                    case 0:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateResultProc");
            }
        }

        /// <summary>
        /// Close the application
        /// </summary>
        public void CloseTrackOFF(bool languageUpdate = false)
        {
            // Shuts the app down in a fixed order: it records the close and a successful-exit
            // flag, stops the Kc and Uc services, runs Restore, and removes the tray icon. It may
            // then start a new instance, and finally it shuts down CEF, the WPF application and
            // the process.
            try
            {
                this.gaHelper.EventActionCallout(GAConfig.Screenview.Dashboard, GAConfig.EventCategory.System, GAConfig.EventAction.Close, string.Empty,
                    string.Empty, new Dictionary<string, string>());
                // A new ConfigKeyHelper is created here instead of using the configKeyHelper
                // field.
                var helper = new ConfigKeyHelper();
                helper.Update(ConfigKey.HasSuccessfulExit, "true");
                if (this.Kc != null)
                {
                    this.Kc.CloseKeySrv(0);
                }
                if (this.Uc != null)
                {
                    this.Uc.CloseUpdateSrv();
                }
                Restore();
                if (notifyIcon != null)
                {
                    notifyIcon.HideBalloonTip();
                    notifyIcon.Visibility = Visibility.Collapsed;
                    notifyIcon.Dispose();
                }
                // For a language change, the current executable is started again with the restart
                // argument. This blocks the calling thread for about 8.5 seconds in total, before
                // and after the launch.
                if (languageUpdate)
                {
                    Thread.Sleep(8000);
                    Process.Start(new ProcessStartInfo(Application.ResourceAssembly.Location)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = true,
                        Arguments = ApplicationConst.IsToRestart
                    });
                    Thread.Sleep(500);
                }
                // CEF shutdown has its own try, so a failure there is logged and application
                // shutdown still goes ahead.
                try
                {
                    CefSharp.Cef.Shutdown(); //Shutdown CEF
                }
                catch (Exception cf)
                {
                    Helper.WriteLogEntries(cf, "CloseTrackOFF - CefShutDown");
                }
                Application.Current.Shutdown();
                // Environment.Exit ends the process straight away, so no code after this call
                // runs.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => CloseTrackOFF");
            }
        }

        /// <summary>
        /// Stop the eleckey process
        /// </summary>
        public void StopEleckey()
        {
            try
            {
                // Kills every running process with this exact name. Because the try wraps the
                // whole loop, one failed Kill skips any remaining processes.
                Process[] ekpcs = Process.GetProcessesByName("Ekag20nt");
                foreach (Process pc in ekpcs)
                {
                    pc.Kill();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StopEleckey");
            }
        }

        /// <summary>
        /// Stop the Update shield process
        /// </summary>
        public void StopUpdateShield()
        {
            try
            {
                // Same pattern as StopEleckey, with a 50 ms pause after each kill.
                Process[] processes = Process.GetProcessesByName("Updshl10");
                foreach (Process process in processes)
                {
                    process.Kill();
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => StopUpdateShield");
            }
        }

        /// <summary>
        /// Load the Report Page values
        /// </summary>
        private void LoadReportDetails()
        {
            try
            {
                // Replaces the shared bfp instance, so later restore-to-default and installation
                // checks in this class use the new object.
                this.bfp = new BrowserFingerprinting();
                Task.Factory.StartNew(() =>
                {
                    BrowserStatus browserInstallationStatus = velrarenHelper.GetBrowserInstallationStatus();
                    // A browser that is not installed counts as satisfied. Complete therefore
                    // means every installed browser is cleared every hour.
                    bool allSchedulerOnEveryHourIe = !browserInstallationStatus.IE || this.IESchedulerOption == SchedulerOptions.EveryHour;
                    bool allSchedulerOnEveryHourEdge = !browserInstallationStatus.Edge || this.EdgeSchedulerOption == SchedulerOptions.EveryHour;
                    bool allSchedulerOnEveryHourChrome = !browserInstallationStatus.Chrome || this.CHSchedulerOption == SchedulerOptions.EveryHour;
                    bool allSchedulerOnEveryHourFf = !browserInstallationStatus.Firefox || this.FFSchedulerOption == SchedulerOptions.EveryHour;
                    bool allSchedulerOnEveryHourOpera = !browserInstallationStatus.Opera || this.OperaSchedulerOption == SchedulerOptions.EveryHour;
                    bool flag = false;
                    if (allSchedulerOnEveryHourIe && allSchedulerOnEveryHourEdge && allSchedulerOnEveryHourChrome && allSchedulerOnEveryHourFf && allSchedulerOnEveryHourOpera)
                    {
                        CookieSchedulerStatus = SchedulerStatus.Complete;
                        flag = true;
                    }
                    // The Off test looks at all five options whatever is installed. It is checked
                    // after Complete, so it wins when both hold. Example: with no browsers
                    // installed and every option Never, the status ends as Off.
                    if ((CHSchedulerOption == SchedulerOptions.Never && FFSchedulerOption == SchedulerOptions.Never && OperaSchedulerOption == SchedulerOptions.Never && IESchedulerOption == SchedulerOptions.Never && EdgeSchedulerOption == SchedulerOptions.Never))
                    {
                        CookieSchedulerStatus = SchedulerStatus.Off;
                        flag = true;
                    }
                    // Any other mix of options, such as Chrome hourly and Firefox Never, gives
                    // Partial.
                    if (!flag)
                    {
                        CookieSchedulerStatus = SchedulerStatus.Partial;
                    }
                });
                // The score is computed on a worker thread. The continuation runs on the
                // synchronization context current when this method was called, normally the UI
                // thread, where the bound property is set.
                Task.Factory.StartNew(velrarenHelper.GetPrivacyScore).ContinueWith((prev) =>
                {
                    PrivacyScoreValue = Convert.ToString(prev.Result);
                }, TaskScheduler.FromCurrentSynchronizationContext());
                GetReportTrackingActivityDetails();
                GetFingerprintChanges();
                Task.Factory.StartNew(() =>
                {
                    return velrarenHelper.GetFingerprintStatusforBrowsers();
                }).ContinueWith((prev) =>
                {
                    // Only installed browsers whose fingerprint status is off are counted.
                    // Example: with Chrome and Firefox installed and only Chrome's status off, the
                    // count is 1 and the list shows "1".
                    if (prev != null && prev.Result != null)
                    {
                        this.UnProtectedBrowserList = string.Empty;
                        int unprotectedBrowserCount = 0;
                        this.IsBrowserEnabled = prev.Result.IE || prev.Result.Firefox || prev.Result.Chrome || prev.Result.Opera || prev.Result.Edge;
                        if (this.bfp.IsIEBrowserInstalled())
                        {
                            if ((!prev.Result.IE))
                            {
                                unprotectedBrowserCount++;
                            }
                        }
                        if (this.bfp.IsFirefoxBrowserInstalled())
                        {
                            if ((!prev.Result.Firefox))
                            {
                                unprotectedBrowserCount++;
                            }
                        }
                        if (this.bfp.IsChromeBrowserInstalled())
                        {
                            if ((!prev.Result.Chrome))
                            {
                                unprotectedBrowserCount++;
                            }
                        }
                        if (this.bfp.IsMicrosoftEdgeBrowserInstalled())
                        {
                            if ((!prev.Result.Edge))
                            {
                                unprotectedBrowserCount++;
                            }
                        }
                        if (this.bfp.IsOperaBrowserInstalled())
                        {
                            if ((!prev.Result.Opera))
                            {
                                unprotectedBrowserCount++;
                            }
                        }
                        // This first value is true if any of the five statuses is off, even for a
                        // browser that is not installed. A count of 0 then forces it to false and
                        // sets the list to null.
                        this.IsUnProtectedBrowserAvailable = !prev.Result.IE || !prev.Result.Firefox || !prev.Result.Chrome || !prev.Result.Opera || !prev.Result.Edge;
                        if (unprotectedBrowserCount == 0)
                        {
                            this.UnProtectedBrowserList = null;
                            this.IsUnProtectedBrowserAvailable = false;
                        }
                        else
                        {
                            this.UnProtectedBrowserList = Convert.ToString(unprotectedBrowserCount);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                // The whitelist count is the number of non-blank lines in the local cookie
                // whitelist file.
                string[] whiteListUrls = velrarenHelper.ReadFileFromPath($@"{Constants.LocalAppDataFolder.LocalAppDataVelrarenPath}\VelrarenAntiTrackPremiumFiles\CookieWhitelist.txt").ToArray();
                this.CookieWhiteListCount = whiteListUrls.Where(x => !string.IsNullOrWhiteSpace(x)).Count();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadReportDetails");
            }
        }

        /// <summary>
        /// Get the User's system privacy status
        /// </summary>
        public void GetSystemPrivacyStatus()
        {
            // Sets the report's privacy indicator. Outside Windows 10 it returns without changing
            // the indicator, and an expired license always shows Off.
            try
            {
                if (!IsWindowsTen)
                {
                    return;
                }
                if(velrarenHelper.IsLicenseExpired(VelrarenVersion))
                {
                    SystemPrivacyStatusOnReports = RecommendedPrivacyStatus.Off;
                    return;
                }
                if (SystemPrivacyStatus == SystemPrivacyState.Complete)
                {
                    // Collects every setting from every subgroup of the recommendation-settings
                    // group. Subgroups whose Settings is null are skipped.
                    List<Priroto.TrackOFF.Model.PrivacySetting> recommendedSettings =
                        PrivacyGroups.Where(x => x.Id == (int)Priroto.TrackOFF.Model.PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)?.SelectMany(g => g.Subgroups)?.Where(s => s.Settings != null)?.SelectMany(sub => sub.Settings)?.ToList();

                    // The indicator shows On if at least one recommended setting has
                    // IsCheckedOriginal set. An empty or null list gives Off.
                    if (recommendedSettings?.Any(s => s.IsCheckedOriginal) ?? false)
                    {
                        SystemPrivacyStatusOnReports = RecommendedPrivacyStatus.On;
                    }
                    else
                    {
                        SystemPrivacyStatusOnReports = RecommendedPrivacyStatus.Off;
                    }
                }
                else
                {
                    SystemPrivacyStatusOnReports = RecommendedPrivacyStatus.Off;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetSystemPrivacyStatus");
            }
        }
        #endregion
    }
}
