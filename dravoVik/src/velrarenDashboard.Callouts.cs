/*
 * Partial class of the dashboard window that keeps install and licence state in a per-user
 * registry key (GUID, install epoch, next-IPM epoch, activation key) and the app config in step.
 * It sends that GUID to remote endpoints, builds the custom-parameter dictionary attached to
 * analytics events, and manages the cookie whitelist text file under local app data. It also
 * brings the window to the front and opens pop-ups, and computes the privacy-settings notification
 * epoch. It sets up the Windows 10 system-privacy screen and its timers. Each method wraps its
 * work in a catch that logs through Helper.WriteLogEntries and otherwise returns its default, so
 * callers never see an exception.
 */
using velraren.ModelHelper;
using velraren.SDK;
using velraren.SDK.Helper;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using dravoVik.Models;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Priroto.TrackOFF.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using velrarenVersion = dravoVik.ModelHelper.EnumHelper.velrarenVersion;
using Helper = dravoVik.ModelHelper.Helper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        #region First Timestamp Detection

        /// <summary>
        /// First-run detection: a missing GUID value in the writable uninstall key means this is
        /// the first launch, so the identity, timing values and an installation analytics event are
        /// written together.
        /// </summary>
        public void SetATPFirstTimeStamp()
        {
            try
            {
                // The key is opened writable (second argument true) because values are set below;
                // CreateSubKey is the fallback when it doesn't exist yet.
                RegistryKey uninstallRegKey = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (uninstallRegKey == null)
                {
                    uninstallRegKey = Registry.CurrentUser.CreateSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                }
                // this if condition is mainly for single GUID only once
                if (uninstallRegKey != null && uninstallRegKey.GetValue("GUID") == null)
                {
                    // The GUID is written first and only here, so later calls skip this block and
                    // the installation event is sent once per key.
                    uninstallRegKey.SetValue("GUID", velrarenHelper.GetRandomString());
                    // Both epochs are whole seconds since 1970 UTC stored as strings; the next-IPM
                    // time is now plus LaunchWait seconds, so with a LaunchWait of W the stored
                    // value is the current epoch plus W.
                    uninstallRegKey?.SetValue(dravoVik.ModelHelper.Constants.IPMConfig.epochAtInstall,
                        $"{velrarenHelper.GetCurrentEpochTime()}");
                    uninstallRegKey?.SetValue(dravoVik.ModelHelper.Constants.IPMConfig.epochForNextIPM,
                        $"{(int)(DateTime.UtcNow.AddSeconds(dravoVik.ModelHelper.Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");

                    // Starts from the shared analytics parameters and adds cm1 = 1 as a counter
                    // for the install; the event's label is the app_version value read from the
                    // same key.
                    var eventCategoryValues = GetGACDParameters();
                    eventCategoryValues.Add("cm1", "1");
                    // here screen should be used as bank for better session tracking in GA
                    gaHelper.EventActionCallout(
                        dravoVik.ModelHelper.Constants.GAConfig.Screenview.WelcomeScreen,
                        dravoVik.ModelHelper.Constants.GAConfig.EventCategory.Installation,
                        Convert.ToString(uninstallRegKey.GetValue("app_version")),
                        string.Empty, string.Empty, eventCategoryValues
                    );
                }

                // Backfills the install epoch when a GUID already existed but the epoch value was
                // never written.
                if (uninstallRegKey.GetValue(dravoVik.ModelHelper.Constants.IPMConfig.epochAtInstall) == null)
                {
                    velrarenHelper.UpdateEpochAtInstallForGuidExists(uninstallRegKey);
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => SetATPFirstTimeStamp");
            }
        }

        #endregion First Timestamp Detection

        #region Initializing Light Ape

        /// <summary>
        /// Posts the registry GUID together with the configured user email as a form-encoded body;
        /// the upload is synchronous and blocks the calling thread until the server answers or the
        /// request fails.
        /// </summary>
        public void GUIDEmailCallout()
        {
            try
            {
                // Opened read-only; if the key or its GUID value is absent, the ToString below
                // throws and the catch only logs, so nothing is sent.
                var key = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                string userInputEmail = configKeyHelper.GetAppValue("UserEmail");
                string generatedClientRegGuid = key.GetValue("GUID").ToString();

                const string uri = "https://203.0.113.10/reportrevwire.php";

                // The email is percent-escaped and a null email becomes an empty field, so the
                // body always has both GUID and Email pairs.
                var postBody = "GUID=" + generatedClientRegGuid + "&Email=" + Uri.EscapeDataString(userInputEmail ?? string.Empty);
                using (var webClient = new WebClient())
                {
                    webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    webClient.UploadString(uri, postBody);
                }
                key.Close();
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "velrarenDashboard => GUIDEmailCallout");
            }
        }

        #endregion Initializing Light Ape

        #region Navigate to main application

        /// <summary>
        /// Undoes the app's changes: fonts and each supported browser are reset to defaults, the
        /// filter and two background components are stopped, then the settings and cookie-scheduler
        /// timers are halted.
        /// </summary>
        public void Restore()
        {
            try
            {
                // A fresh BrowserFingerprinting instance replaces any existing bfp before the
                // restore calls run.
                bfp = new BrowserFingerprinting();
                bfp.FontsRestoreToDefault();
                bfp.ChromeRestoreToDefault();
                bfp.IERestoreToDefault();
                bfp.FirefoxRestoreToDefault();
                bfp.EdgeRestoreToDefault();
                bfp.OperaRestoreToDefault();
                bfp.StopVelrarenFilter();
                StopEleckey();
                StopUpdateShield();

                //Settings tab
                dTSettings?.Stop();
                // Timers use null-conditional calls so ones never created are skipped; but an
                // exception in any earlier step jumps to the catch and leaves every later step
                // undone.
                dTSettingsNF?.Stop();

                //Scheduler
                dtClearCookieSchedulerIE?.Stop();
                dtClearCookieSchedulerEdge?.Stop();
                dtClearCookieSchedulerOpera?.Stop();
                dtClearCookieSchedulerCH?.Stop();
                dtClearCookieSchedulerFF?.Stop();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => Restore");
            }
        }

        #endregion Navigate to main application

        #region Expire popup

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription even when this is
        /// called repeatedly.
        /// </summary>
        public void StartExpiredBalloon()
        {
            try
            {
                dTExpiredBalloonPop.Tick -= dTExpiredBalloon_Pop;
                dTExpiredBalloonPop.Tick += dTExpiredBalloon_Pop;
                dTExpiredBalloonPop.Interval = new TimeSpan(0, 180, 0); //Show on Every 3 hours (Timespan is in format HH = Hour, MM = Minute, SS = Seconds)
                dTExpiredBalloonPop.Start();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => StartExpiredBalloon");
            }
        }

        /// <summary>
        /// Timer tick handler that shows a warning balloon with the localized privacy-at-risk text
        /// every interval.
        /// </summary>
        private void dTExpiredBalloon_Pop(object sender, EventArgs e)
        {
            try
            {
                VelrarenNotifyMe(Convert.ToString(languageDictionary["YOURPRIVACYMAYBEATRISK"]),
                    ApplicationConst.PrivacyAtRisk, BalloonIcon.Warning);
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "velrarenDashboard => dTExpiredBalloon_Pop");
            }
        }

        #endregion Expire popup

        #region MSI Version Callout

        /// <summary>
        /// Reads DisplayVersion and InstallDate from the product's uninstall registry entry to fill
        /// lastUpdated, thisVersion and nextVersion.
        /// </summary>
        public void MSIInfoCheck()
        {
            try
            {
                string version = "";
                RegistryKey key = RegistryHelper.InitializeRegistry();
                DateTime result = DateTime.MinValue;
                if (key != null)
                {
                    var listValues =
                        new Dictionary<string, string>
                        {
                            {"DisplayVersion", ""},
                            {"InstallDate", ""}
                        };
                    // ReadRegistryKey fills the dictionary by reference; the keys set up above
                    // define which values are read.
                    velrarenRegistryHelper.ReadRegistryKey(ref listValues, key);
                    string installedDate = listValues["InstallDate"];

                    version = Convert.ToString(listValues["DisplayVersion"]);
                    if (installedDate != null)
                    {
                        // InstallDate must be exactly eight digits in yyyyMMdd form; anything else
                        // throws here, jumping to the catch and also skipping the version
                        // assignment below.
                        DateTime dateValue = DateTime.ParseExact(installedDate.ToString(), "yyyyMMdd",
                            CultureInfo.InvariantCulture);
                        if (dateValue != DateTime.MinValue)
                        {
                            result = dateValue;
                        }
                    }
                }
                // With no key or no parsable date, result stays MinValue and the displayed date is
                // cleared.
                if (result == DateTime.MinValue)
                {
                    lastUpdated = "";
                }
                else
                {
                    // The "/" in this format is replaced by the current culture's date separator
                    // because no culture is given.
                    lastUpdated = result.ToString("MM/dd/yyyy");
                }
                // An empty DisplayVersion leaves both version fields as they were.
                if (version != "")
                {
                    thisVersion = version;
                    nextVersion = version;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => MSIInfoCheck");
            }
        }

        /// <summary>
        /// Runs a command line through cmd /c with no window and blocks until it exits.
        /// </summary>
        private static void ExecuteCommand(string command)
        {
            try
            {
                var processInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                var process = Process.Start(processInfo);
                // Starting asynchronous reads drains both redirected pipes so the child can't
                // stall on a full output buffer while WaitForExit waits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();
                process.Close();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => ExecuteCommand");
            }
        }

        #endregion MSI Version Callout

        #region Read from Config File

        /// <summary>
        /// Reconciles the activation key held in the registry with the one in the app config,
        /// writing whichever side is missing.
        /// </summary>
        private void CheckActivationKeyInRegistry()
        {
            try
            {
                RegistryKey uninstallRegKey = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (uninstallRegKey == null)
                {
                    uninstallRegKey =
                        Registry.CurrentUser.CreateSubKey(
                            dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                }
                // Convert.ToString of a missing value gives an empty string, so regValue is ""
                // rather than null when the key has no ActivationKey.
                string regValue = Convert.ToString(uninstallRegKey?.GetValue("ActivationKey"))?.Trim();
                string configKeyValue = configKeyHelper.GetAppValue(ConfigKey.ActivationKey)?.Trim();
                // if two values are not same then sync them
                if (regValue != configKeyValue)
                {
                    // if reg value is set and config value is empty - take reg value
                    if (!string.IsNullOrWhiteSpace(regValue) &&
                        (string.IsNullOrWhiteSpace(configKeyValue) || configKeyValue.ToLower() == "null"))
                    {
                        configKeyHelper.Update("ActivationKey", regValue);
                    }
                    // when config key value is set and registry value is not there - just copy the config value to registry
                    else if (!string.IsNullOrWhiteSpace(configKeyValue) && configKeyValue.ToLower() != "null" &&
                             string.IsNullOrWhiteSpace(regValue))
                    {
                        uninstallRegKey?.SetValue("ActivationKey", configKeyValue);
                    }
                    // in all other cases the reg value is taken
                    else
                    {
                        configKeyHelper.Update("ActivationKey", regValue);
                    }
                }

                uninstallRegKey?.Close();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => CheckActivationKeyInRegistry");
            }
        }
        #endregion Read from Config File

        #region Update Callout

        /// <summary>
        /// Looks up the stored per-version success flag and, if it is not true, re-runs the licence
        /// callout on a background task and stores its outcome.
        /// </summary>
        public void CheckCalloutSuccess(velrarenVersion LicenseVersion)
        {
            try
            {
                bool processCompleted = false;
                string appVersionKey = "";
                // Only FreeUnlimited and Basic choose a config key and read a flag; for any other
                // value the flag stays false and the key stays empty, so the callout below still
                // runs.
                switch (LicenseVersion)
                {
                    case velrarenVersion.FreeUnlimited:
                        appVersionKey = ConfigKey.FreeCalloutSuccess;
                        // Convert.ToBoolean returns false for a null setting and throws for text
                        // other than true or false, which ends in the outer catch.
                        processCompleted =
                            Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.FreeCalloutSuccess));
                        break;

                    case velrarenVersion.Basic:
                        appVersionKey = ConfigKey.BasicCalloutSuccess;
                        processCompleted =
                            Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.BasicCalloutSuccess));
                        break;
                }

                if (!processCompleted)
                {
                    // The task runs on the thread pool, so the outer try does not catch its
                    // exceptions and this method returns before the callout finishes.
                    Task.Factory.StartNew(() =>
                    {
                        var uninstallRegKey = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                        if (uninstallRegKey == null)
                        {
                            uninstallRegKey = Registry.CurrentUser.CreateSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                        }
                        if (uninstallRegKey != null && uninstallRegKey.GetValue("GUID") != null)
                        {
                            processCompleted = velrarenHelper.UserCalloutForTheLicense(
                                Convert.ToString(uninstallRegKey.GetValue("GUID")),
                                Convert.ToString(LicenseVersion));
                            // The result is saved as lowercase "true" or "false", which
                            // Convert.ToBoolean reads back on the next call.
                            configKeyHelper.Update(appVersionKey, processCompleted ? "true" : "false");
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => CheckCalloutSuccess");
            }
        }
        #endregion Update Callout

        #region Get Google Analytics Custom Params

        /// <summary>
        /// Builds the custom-dimension map sent with analytics events: cd3 to cd18 and cd20 from
        /// the dashboard's current state and the optional arguments.
        /// </summary>
        public Dictionary<string, string> GetGACDParameters(string browserName = "", string latestVersion = "")
        {
            // Created before the try so callers get whatever was added before a failure instead of
            // null.
            Dictionary<string, string> subData = new Dictionary<string, string>();
            try
            {
                if (!String.IsNullOrWhiteSpace(PrivacyScoreValue))
                {
                    subData.Add("cd3", PrivacyScoreValue); // privacy score
                }

                if (!String.IsNullOrWhiteSpace(TrackingAttemptsBlockedToday))
                {
                    subData.Add("cd4", TrackingAttemptsBlockedToday); // tracking attempts blocked today
                }                

                if (!String.IsNullOrWhiteSpace(TotalTrackingAttempt))
                {
                    subData.Add("cd5", TotalTrackingAttempt); // total tracking attempts
                }                

                if (!String.IsNullOrWhiteSpace(TotalCookies))
                {
                    subData.Add("cd6", TotalCookies); // total Cookies
                }

                // TotalCookieCleared is nullable; only a value that is present is added as cd7.
                if (TotalCookieCleared != null)
                {
                    subData.Add("cd7", Convert.ToString(TotalCookieCleared.Value)); // Cookies Cleared
                }

                // cd8 is added only when the privacy score is present, even though it reports the
                // browser-enabled flag.
                if (!String.IsNullOrWhiteSpace(PrivacyScoreValue))
                {
                    subData.Add("cd8", IsBrowserEnabled ? "True" : "False"); //browser enabled
                }

                if (!String.IsNullOrWhiteSpace(UnProtectedBrowserList))
                {
                    subData.Add("cd9", UnProtectedBrowserList); // unprotected browser list
                }

                if (!String.IsNullOrWhiteSpace(CookiesLastCleared))
                {
                    subData.Add("cd10", CookiesLastCleared); // Cookies last cleared
                }
                // cd11 to cd17 are always added; scheduler options are sent as their numeric enum
                // values, for example an option with value 2 becomes "2".
                subData.Add("cd11", IsTrackingDetectionEnabled ? "True" : "False"); // Tracking detection setting
                subData.Add("cd12", Convert.ToString((int)IESchedulerOption)); // IE scheduler
                subData.Add("cd13", Convert.ToString((int)EdgeSchedulerOption)); // Edge scheduler
                subData.Add("cd14", Convert.ToString((int)CHSchedulerOption)); // Chrome scheduler
                subData.Add("cd15", Convert.ToString((int)FFSchedulerOption)); // Firefox scheduler
                subData.Add("cd16", Convert.ToString((int)OperaSchedulerOption)); // Opera scheduler
                subData.Add("cd17", Convert.ToString(CookieWhiteListCount)); // Cookie white list

                // cd18 and cd20 come from the caller; blank arguments, the default, leave them
                // out.
                if (!String.IsNullOrWhiteSpace(browserName))
                {
                    subData.Add("cd18", browserName);
                }                

                if (!String.IsNullOrWhiteSpace(latestVersion))
                {
                    subData.Add("cd20", latestVersion);
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => GetGACDParameters");
            }

            return subData;
        }

        #endregion Get Google Analytics Custom Params

        #region Cookie Whitelist

        /// <summary>
        /// Returns the value of the first line in the product's config.def that contains key, taken
        /// after the last '='; a line "a=b=c" gives "c".
        /// </summary>
        private string GetValueFromVelrarenSW(string key)
        {
            var val = string.Empty;
            try
            {
                RegistryKey velrarenKey = RegistryHelper.InitializeRegistryForVelraren();
                if (velrarenKey != null)
                {
                    var reglist = new Dictionary<string, string>
                    {
                        {"SetupFolder", ""}
                    };
                    velrarenRegistryHelper.ReadRegistryKey(ref reglist, velrarenKey);
                    var setupFolderPath = reglist["SetupFolder"];
                    // The setup folder path comes from the registry; without it, or without the
                    // file, the method returns an empty string.
                    if (!string.IsNullOrWhiteSpace(setupFolderPath) &&
                        File.Exists($@"{setupFolderPath}\config.def"))
                    {
                        // Matching is a plain substring test, so a key that is part of a longer
                        // name on an earlier line returns that line's value; with no matching line
                        // the result is null.
                        val = velrarenHelper?.ReadFileFromPath($@"{setupFolderPath}\config.def").ToArray().Where(x => x.Contains(key)).FirstOrDefault()?.ToString().Split('=').Last();
                    }
                }
                return val;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => GetValueFromVelrarenSW");
                return val;
            }
        }

        /// <summary>
        /// Gets the cookie whitelist from file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>array of string</returns>
        public string[] GetCookieWhitelistFromFile(string filePath)
        {
            // A missing or unreadable file is logged and yields an empty array, which callers
            // treat as an empty whitelist.
            var cookieWhitelist = new List<string>();
            try
            {
                foreach (var item in File.ReadAllLines(filePath).ToArray())
                {
                    // Only the text before the first '|' is kept, so "site.com|extra" becomes
                    // "site.com".
                    cookieWhitelist.Add(item.Contains('|') ? item.Split('|')[0] : item);
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => GetCookieWhitelistFromFile");
            }
            return cookieWhitelist.ToArray();
        }

        /// <summary>
        /// Adds the cookie whitelist entry.
        /// </summary>
        /// <param name="rawUrl">The raw URL.</param>
        public void AddCookieWhitelistEntry(string rawUrl, out bool isRejected)
        {
            // isRejected is set before the try so it has a value even when an exception occurs; in
            // that case it stays false and no dialog is shown.
            isRejected = false;
            try
            {
                var desc = string.Empty;
                var title = string.Empty;
                var cookieWhitelistPath =
                    $"{LocalAppDataFolder.LocalAppDataVelrarenPath + @"\VelrarenAntiTrackPremiumFiles"}" +
                    $@"\CookieWhitelist.txt";
                rawUrl = string.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                // The > 0 test means a '/' or '?' at position 0 is not cut off; that input then
                // fails the pattern check below.
                rawUrl = rawUrl.IndexOf("/") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                rawUrl = rawUrl.IndexOf("?") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;

                if (string.IsNullOrEmpty(rawUrl))
                {
                    isRejected = true;
                    title = Convert.ToString(languageDictionary["InvalidURL"]);
                    desc = Convert.ToString(languageDictionary["PleaseEnterAValidURL"]);
                }
                else
                {
                    rawUrl = string.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                    rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    rawUrl = rawUrl.IndexOf("/") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                    rawUrl = rawUrl.IndexOf("?") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;

                    // The pattern requires a dot and a label before it, so "localhost" is rejected
                    // with the add-a-domain-suffix message while "example.com" passes.
                    Regex rg = new Regex("^((?!-))(xn--)?[a-z0-9][a-z0-9-_.]{0,256}[a-z0-9]{0,1}\\.(xn--)?([a-z0-9\\-]{1,256}|[a-z0-9-]{1,256}\\.[a-z]{2,})$");

                    // Checks run in this order: duplicate (case-insensitive), longer than 256
                    // characters, pattern or "..", then the 128-entry limit; the first failure
                    // decides the message shown.
                    if (GetCookieWhitelistFromFile(cookieWhitelistPath).Any(x => x.Trim().ToLower() == rawUrl.Trim().ToLower()))
                    {
                        isRejected = true;
                        title = Convert.ToString(languageDictionary["InvalidURL"]);
                        desc = Convert.ToString(languageDictionary["ThisEntryIsAlreadyOnYourWhitelist"]);
                    }
                    else if (rawUrl.Length > 256)
                    {
                        isRejected = true;
                        title = Convert.ToString(languageDictionary["InvalidURL"]);
                        desc = Convert.ToString(languageDictionary["DomainMustNotExceed"]);
                    }
                    else if (!rg.IsMatch(rawUrl) || rawUrl.Contains(".."))
                    {
                        isRejected = true;
                        title = Convert.ToString(languageDictionary["InvalidURL"]);
                        desc = Convert.ToString(languageDictionary["PleaseAddADomainSuffix"]);
                    }
                    else if (GetCookieWhitelistFromFile(cookieWhitelistPath).Count() >= 128)
                    {
                        isRejected = true;
                        title = Convert.ToString(languageDictionary["InvalidURL"]);
                        desc = Convert.ToString(languageDictionary["YouCannotAddMoreCookieWhitelist"]);
                    }
                    else
                    {
                        isRejected = false;
                        // Appends one line; the file is created if absent, but its folder must
                        // already exist.
                        File.AppendAllLines(cookieWhitelistPath, new[] { rawUrl });
                    }
                }
                if (isRejected)
                {
                    // On rejection a modal error notification owned by this window shows the
                    // localized title and description chosen above.
                    var notifications = new velraren_Notifications(this, title, desc,
                        NotificationsType.Error, false, this, "here");
                    notifications.Owner = this;
                    notifications.ShowDialog();
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => AddCookieWhitelistEntry");
            }
        }

        /// <summary>
        /// Removes the entry from cookie whitelist.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveEntryFromCookieWhitelist(string item)
        {
            try
            {
                var cookieWhitelistPath =
                    $"{LocalAppDataFolder.LocalAppDataVelrarenPath + @"\VelrarenAntiTrackPremiumFiles"}" +
                    $@"\CookieWhitelist.txt";
                // Entries pass through GetCookieWhitelistFromFile, so any text after a '|' on a
                // line is dropped when the file is written back.
                var cookieWhiteListItems = GetCookieWhitelistFromFile(cookieWhitelistPath).ToList();
                // A blank item removes nothing, but the file is still rewritten.
                if (!string.IsNullOrWhiteSpace(item))
                {
                    cookieWhiteListItems.Remove(item);
                }
                File.WriteAllLines(cookieWhitelistPath, cookieWhiteListItems);
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => RemoveEntryFromCookieWhitelist");
            }
        }

        #endregion Cookie Whitelist

        #region Helpers

        /// <summary>
        /// Forces this window to the foreground: it is shown, minimized and restored, then made
        /// topmost briefly and activated.
        /// </summary>
        private void ShowApplicationInFront()
        {
            try
            {
                Window wnd = GetWindow(this);

                if (!wnd.IsVisible)
                {
                    wnd.Show();
                }

                if (wnd.WindowState == WindowState.Minimized)
                {
                    wnd.WindowState = WindowState.Normal;
                }

                // Minimizing and then setting Normal makes the window go through a restore, which
                // brings it forward on the taskbar.
                wnd.WindowState = WindowState.Minimized;

                wnd.ShowInTaskbar = true;
                wnd.Show();
                wnd.WindowState = WindowState.Normal;
                // Topmost is switched on and then off around Activate and Focus so the window
                // comes to the front without staying above other windows.
                wnd.Topmost = true;
                wnd.Activate();
                wnd.Focus();
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wnd.Topmost = false;
                wnd.Activate();
                wnd.Focus();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => ShowApplicationInFront");
            }
        }

        /// <summary>
        /// Opens the pop up window.
        /// </summary>
        /// <param name="mainTab">The main tab.</param>
        /// <param name="window">The window.</param>
        /// <param name="subTab">The sub tab.</param>
        public void OpenPopUpWindow(TabItem mainTab = null, PopupWindows? window = null, TabItem subTab = null)
        {
            try
            {
                ShowPrivacySettings = false;

                // The other four flags belong to Windows 10 features, so they are only cleared
                // there; the matching branches below still set them if requested.
                if (IsWindowsTen)
                {
                    ShowAllPreferences = false;
                    IsManageRecScreen = false;
                    IsSysPrivacyFeature = false;
                    SettingChangedPopup = false;
                }

                CloseChildWindows(Application.Current.MainWindow);

                FocusMainApplication();

                // The main tab is selected before the sub tab; either can be null and is then left
                // alone.
                if (mainTab != null)
                {
                    mainTab.IsSelected = true;
                }
                if (subTab != null)
                {
                    subTab.IsSelected = true;
                }

                // A window value not matched here leaves all flags false after the reset above.
                if (window != null)
                {
                    if (window == PopupWindows.PrivacySettings)
                    {
                        ShowPrivacySettings = true;
                    }
                    else if (window == PopupWindows.AllPreferences)
                    {
                        ShowAllPreferences = true;
                    }
                    else if (window == PopupWindows.ManageRecScreen)
                    {
                        IsManageRecScreen = true;
                    }
                    else if (window == PopupWindows.SysPrivacyFeature)
                    {
                        IsSysPrivacyFeature = true;
                    }
                    else if (window == PopupWindows.SettingChangedPopup)
                    {
                        SettingChangedPopup = true;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => OpenPopUpWindow");
            }
        }

        /// <summary>
        /// Focuses the main application.
        /// </summary>
        private void FocusMainApplication()
        {
            try
            {
                if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
                {
                    System.Windows.Application.Current.MainWindow.ShowInTaskbar = true;
                    System.Windows.Application.Current.MainWindow.Show();

                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    System.Windows.Application.Current.MainWindow.WindowStartupLocation =
                        WindowStartupLocation.CenterScreen;

                    // The delay runs on the thread pool and the continuation is scheduled on the
                    // synchronization context captured at call time, so this must be called from
                    // the UI thread for the window calls below to be allowed.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(500);
                    }).ContinueWith(prev =>
                    {
                        System.Windows.Application.Current.MainWindow.Activate();
                        System.Windows.Application.Current.MainWindow.Focus();
                        System.Windows.Application.Current.MainWindow.Topmost = true;
                        System.Windows.Application.Current.MainWindow.Topmost = false;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => FocusMainApplication");
            }
        }

        /// <summary>
        /// Gets the privacy settings timespan.
        /// </summary>
        /// <returns>Timespan</returns>
        private int GetPrivacySettingsTimespan()
        {
            var timespan = 0;
            try
            {
                // A setting that matches no listed case leaves the result at 0.
                switch (
                    Helper.GetEnumValueFromString<PrivacySettingsFrequency>(
                        configKeyHelper.GetAppValue(ConfigKey.PrivacySettingsInterval)))
                {
                    case PrivacySettingsFrequency.Instantly:
                        timespan = (int)PrivacySettingsFrequency.Instantly;
                        break;

                    case PrivacySettingsFrequency.EveryWeek:
                        timespan = (int)PrivacySettingsFrequency.EveryWeek;
                        break;

                    case PrivacySettingsFrequency.EveryDay:
                        timespan = (int)PrivacySettingsFrequency.EveryDay;
                        break;

                    case PrivacySettingsFrequency.EveryTwelveHours:
                        timespan = (int)PrivacySettingsFrequency.EveryTwelveHours;
                        break;

                    case PrivacySettingsFrequency.EverySixHours:
                        timespan = (int)PrivacySettingsFrequency.EverySixHours;
                        break;

                    case PrivacySettingsFrequency.Every3Hours:
                        timespan = (int)PrivacySettingsFrequency.Every3Hours;
                        break;

                    case PrivacySettingsFrequency.EveryHour:
                        timespan = (int)PrivacySettingsFrequency.EveryHour;
                        break;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => GetPrivacySettingsTimespan");
            }
            return timespan;
        }

        /// <summary>
        /// Sets the privacy settings notify epochdate.
        /// </summary>
        private void SetPrivacySettingsNotifyEpochdate()
        {
            try
            {
                // Network time is used instead of the local clock; the seconds are rounded to an
                // int, so with now N and interval T the stored value is N + T.
                int epochNow = Convert.ToInt32((Helper.GetNetworkTime() - new DateTime(1970, 1, 1))
                    .TotalSeconds);
                var timespan = GetPrivacySettingsTimespan();
                if (timespan > 0)
                {
                    epochPrivacySettingsNotifyDt = epochNow + timespan;
                }
                else
                {
                    epochPrivacySettingsNotifyDt = 0;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => SetPrivacySettingsNotifyEpochdate");
            }
        }

        #endregion Helpers

        #region System Privacy

        /// <summary>
        /// Windows 10 only: prepares the system-privacy screen in order (label, table cleanup on
        /// version change, privacy groups, initial screen state), then starts the in-app engagement
        /// timer handling.
        /// </summary>
        private void InitializeSystemPrivacyDetails()
        {
            try
            {
                if (!IsWindowsTen)
                {
                    return;
                }

                SetSysPrivacyLabel();

                // Table cleanup runs before the groups are initialized and the screen is loaded,
                // so both work from the cleaned tables.
                DeleteTablesOnVersionChange();

                InitializePrivacyGroups();

                LoadInitialPrivacyScreen();

                // IPM Timer for Sequence
                dtSpInAppEngagementIpmTimer.Tick += new EventHandler(dtSpInAppEngagementIpmTimer_Tick);                
                // The tick handler is attached with += alone, so each call adds another handler;
                // the method expects to run once.
                SyncSpInAppEngagementIpmTimer();
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => InitializeSystemPrivacyDetails");
            }
        }

        /// <summary>
        /// Starts the 30-second settings-check timer, attaches the privacy-change notification
        /// handler, loads the stored interval and reads the timer groups from the database.
        /// </summary>
        private void InitializeTimerData()
        {
            try
            {
                dtCheckSettingsChanged.Interval = new TimeSpan(0, 0, 30); //Redundant check on every 30 seconds
                dtCheckSettingsChanged.Tick += new EventHandler(dtCheckSettingsChanged_Tick);
                dtCheckSettingsChanged.Start();

                dtPrivacyChangeNotification.Tick += new EventHandler(dtPrivacyChangeNotification_Tick);
                string privacysettingsinterval =
                    configKeyHelper.GetAppValue(ConfigKey.PrivacySettingsInterval);
                // A blank or literal "null" interval setting leaves PrivacySettingsInterval at its
                // current value.
                if (!string.IsNullOrWhiteSpace(privacysettingsinterval) &&
                    !string.Equals(privacysettingsinterval, "null", StringComparison.OrdinalIgnoreCase))
                    PrivacySettingsInterval =
                        Helper.GetEnumValueFromString<PrivacySettingsFrequency>(
                            privacysettingsinterval);

                // If either helper is null the corresponding step is skipped and TimerGroups
                // becomes null.
                TimerGroups = privacyDBHelper?.InitializePrivacyDataFromDb();
                privacyHelper?.GetSettingsActiveState(TimerGroups);                
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => InitializeTimerData");
            }
        }

        /// <summary>
        /// Loads the install privacy screen.
        /// </summary>
        public void LoadInitialPrivacyScreen()
        {
            // Restores the saved system-privacy state, refreshes it, moves to the licence-expired
            // state when needed, and updates the onboarding view.
            try
            {
                if (!string.IsNullOrWhiteSpace(configKeyHelper.GetAppValue(ConfigKey.SystemPrivacyState)))
                {
                    // Enum.Parse throws for a name that isn't a SystemPrivacyState member, which
                    // skips the remaining steps and only logs.
                    SystemPrivacyStatus =
                        (SystemPrivacyState)
                        Enum.Parse(typeof(SystemPrivacyState),
                            configKeyHelper.GetAppValue(ConfigKey.SystemPrivacyState));
                }

                GetSystemPrivacyStatus();

                if (velrarenHelper.IsLicenseExpired(VelrarenVersion))
                {
                    // The expired-licence change runs on a background task, so UpdateOnBoarding
                    // below may run before it finishes.
                    Task.Factory.StartNew(SetSysPrivacyToLicenseExpire);
                }

                UpdateOnBoarding(SystemPrivacyStatus, true);
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => LoadInitialPrivacyScreen");
            }
        }

        #endregion System Privacy
    }
}
