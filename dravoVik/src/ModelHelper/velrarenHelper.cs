/*
 * Gathers the dashboard-side logic that keeps settings, licensing and browser state in step: it
 * seeds default values in the ConfigKeyHelper store and in the current-user uninstall-time
 * registry key, validates activation keys and activates them through the wallet path (AlphaHelper)
 * or the Elec path (Ekc.AutoActivation), and turns the result into a license tier, trial text and
 * the p_atlex, p_tos and p_atlst registry values. Both ProcessActivationKey methods feed into
 * GetLicenseVersion after an Elec success, and GetLicenseVersion reloads dashboard content
 * whenever the stored status code changes. The rest counts cookies by querying copies of browser
 * databases with SQLite, scores privacy from per-browser settings, rolls tracking counters over by
 * week, month, year and day, reads update and Firefox profile files, and starts or kills browser
 * processes. Methods generally catch exceptions, log them through Helper.WriteLogEntries and
 * return a neutral value instead of throwing.
 */
using velraren.ModelHelper;
using PrivacyCore;
using dravoVik.Models;
using Ekasrv.Server;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using velraren.SDK;
using velraren.SDK.Helper;
using velraren.SDK.Model;
using DateTime = System.DateTime;
using System.Diagnostics;
using SHDocVw;

namespace dravoVik.ModelHelper
{
    public partial class velrarenHelper
    {
        /// <summary>
        /// Win32 SendMessage, used only by TriggerIPM to deliver a message to another process's
        /// window; the call is synchronous and waits until that window's procedure has handled the
        /// message.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Win32 FindWindow; TriggerIPM passes only a window class name and a null title, and a
        /// window that cannot be found yields IntPtr.Zero.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Shared settings-store accessor. Many methods below replace it with a new ConfigKeyHelper
        /// before use, so they do not depend on an earlier instance; the activation methods,
        /// GetVerifiedInstallDate and GetFingerprintStatusforBrowsers read and write through
        /// whatever instance is current.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        private BrowserFingerprinting bfp = new BrowserFingerprinting();
        /// <summary>
        /// Activity-list store that ClearOldTrackOFFEntires reads in full and trims by passing a
        /// chosen entry Id to its delete methods.
        /// </summary>
        private velrarenEntriesHelper entriesHelper = new velrarenEntriesHelper();
        private System.Windows.Threading.DispatcherTimer dTSettings = new System.Windows.Threading.DispatcherTimer();
        private velrarenEntriesHelper trackOFFEntriesHelper;

        /// <summary>
        /// To ensure All the Database Entries present, if not create Entry's with Default Values
        /// if Value Present but it is incorrect and perform needful Operation.
        /// </summary>
        public void EnsureDBEntries()
        {
            // Each key after the two path updates is seeded with the same two-step pattern: only
            // when the stored value reads back as an empty string is Update tried, and when the
            // value still reads back empty, taken as a sign that the row does not exist yet,
            // Insert adds it. A key that already holds any non-empty text is left untouched, so
            // calling this method again keeps user choices and only fills gaps.
            try
            {
                //Resetting it explicitly to be sure that it clears the previous any values stored under this variable
                configKeyHelper = new ConfigKeyHelper();
                //This is to clean up the bad interception entries for Korea locale users.
                configKeyHelper.ResetUAInterceptForBrowsers();
                // FontPath and FFPluginPath are rewritten on every call with these relative paths,
                // overwriting whatever was stored, and they get no Insert fallback.
                configKeyHelper.Update(Constants.ConfigKey.FontPath, @"\Resources\Fonts");

                configKeyHelper.Update(Constants.ConfigKey.FFPluginPath, @"\Resources\Plugins");

                //FreeCalloutSuccess
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.FreeCalloutSuccess) == "")
                {
                    // Update first: for an existing row that holds an empty value this sets the
                    // default, and the re-read below then sees "false" and skips the Insert.
                    configKeyHelper.Update(Constants.ConfigKey.FreeCalloutSuccess, "false");

                    // Still empty after Update means the key had no row, so it is inserted with
                    // the same default.
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.FreeCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.FreeCalloutSuccess, "false");
                    }
                }

                //BasicCalloutSuccess
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.BasicCalloutSuccess) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.BasicCalloutSuccess, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.BasicCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.BasicCalloutSuccess, "false");
                    }
                }

                //EliteCalloutSuccess
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.EliteCalloutSuccess) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.EliteCalloutSuccess, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.EliteCalloutSuccess) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.EliteCalloutSuccess, "false");
                    }
                }

                //SeeTrackingAttempts
                if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
                {
                    // Several keys in this method, starting here, are addressed by string literals
                    // rather than Constants.ConfigKey members; other code must use exactly the
                    // same spelling to reach the same rows.
                    configKeyHelper.Update("SeeTrackingAttempts", "false");

                    if (configKeyHelper.GetAppValue("SeeTrackingAttempts") == "")
                    {
                        configKeyHelper.Insert("SeeTrackingAttempts", "false");
                    }
                }

                //GlobalFGChangesOPERA
                if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
                {
                    configKeyHelper.Update("GlobalFGChangesOPERA", "false");

                    if (configKeyHelper.GetAppValue("GlobalFGChangesOPERA") == "")
                    {
                        configKeyHelper.Insert("GlobalFGChangesOPERA", "false");
                    }
                }

                //GlobalFGChangesEDGE
                if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
                {
                    configKeyHelper.Update("GlobalFGChangesEDGE", "false");

                    if (configKeyHelper.GetAppValue("GlobalFGChangesEDGE") == "")
                    {
                        configKeyHelper.Insert("GlobalFGChangesEDGE", "false");
                    }
                }

                //CookiesLastCleared
                if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
                {
                    configKeyHelper.Update("CookiesLastCleared", "false");

                    if (configKeyHelper.GetAppValue("CookiesLastCleared") == "")
                    {
                        configKeyHelper.Insert("CookiesLastCleared", "Never");
                    }
                }

                //MinimizedAtStart
                if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
                {
                    // MinimizedAtStart, HasSeenHowTo, StartVelrarenAtBoot and sent30DayEmail
                    // default to the text "True" with a capital T; Convert.ToBoolean accepts
                    // either letter case, but plain string comparisons against these values have
                    // to ignore case.
                    configKeyHelper.Update("MinimizedAtStart", "True");

                    if (configKeyHelper.GetAppValue("MinimizedAtStart") == "")
                    {
                        configKeyHelper.Insert("MinimizedAtStart", "True");
                    }
                }

                //HasSeenHowTo
                if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
                {
                    configKeyHelper.Update("HasSeenHowTo", "True");

                    if (configKeyHelper.GetAppValue("HasSeenHowTo") == "")
                    {
                        configKeyHelper.Insert("HasSeenHowTo", "True");
                    }
                }

                //StartVelrarenAtBoot
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.StartVelrarenAtBoot) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.StartVelrarenAtBoot, "True");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.StartVelrarenAtBoot) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.StartVelrarenAtBoot, "True");
                    }
                }

                if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
                {
                    configKeyHelper.Update("sent30DayEmail", "True");

                    if (configKeyHelper.GetAppValue("sent30DayEmail") == "")
                    {
                        configKeyHelper.Insert("sent30DayEmail", "True");
                    }
                }

                //isTrackOFFElite
                if (configKeyHelper.GetAppValue("isTrackOFFElite") == "")
                {
                    configKeyHelper.Update("isTrackOFFElite", "false");

                    if (configKeyHelper.GetAppValue("isTrackOFFElite") == "")
                    {
                        configKeyHelper.Insert("isTrackOFFElite", "false");
                    }
                }

                //EnabledSchedCookieClearing
                if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
                {
                    configKeyHelper.Update("EnabledSchedCookieClearing", "false");

                    if (configKeyHelper.GetAppValue("EnabledSchedCookieClearing") == "")
                    {
                        configKeyHelper.Insert("EnabledSchedCookieClearing", "false");
                    }
                }

                //TrackingsBlocked_Year
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year) == "")
                {
                    // The blocked-attempt counters start at "0". IncrementTrackingAttemptCount
                    // adds to Year, Month and Week, and ResetTrackingAttempt zeroes each when its
                    // period rolls over; Today is seeded here and reset there but is not
                    // incremented by IncrementTrackingAttemptCount.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");
                    }
                }

                //TrackingsBlocked_Month
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");
                    }
                }

                //TrackingsBlocked_Week
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");
                    }
                }

                //TrackingsBlocked_Today
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Today) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");
                    }
                }

                //TrackingsBlocked_CurrentID
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
                    }
                }

                //TrackingAttemptsCleared_Year
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year) == "")
                {
                    // Each Cleared_ timestamp is seeded with DateTime.Now in the current culture's
                    // default string form. ResetTrackingAttempt reads these back with
                    // Extensions.ToLocalDateTime and compares them with now, so seeding with the
                    // present moment means the first reset happens at the next week, month, year
                    // or 24-hour boundary rather than immediately.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Year,
                        (DateTime.Now).ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Year,
                            (DateTime.Now).ToString());
                    }
                }

                //TrackingAttemptsCleared_Month
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Month,
                        (DateTime.Now).ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Month,
                            (DateTime.Now).ToString());
                    }
                }

                //TrackingAttemptsCleared_Week
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Week,
                        (DateTime.Now).ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Week,
                            (DateTime.Now).ToString());
                    }
                }

                //TrackingAttemptsCleared_Today
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Today,
                        (DateTime.Now).ToString());

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptsCleared_Today,
                            (DateTime.Now).ToString());
                    }
                }

                //TotalCookiesCleared
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared) == "")
                {
                    // GetBrowsingDataCleared parses this with int.TryParse, so the seed "0" and an
                    // unparsable value both show as zero cleared cookies.
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared,
                        "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TotalCookiesCleared,
                            "0");
                    }
                }

                //ActivationKey
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey) == "")
                {
                    // The activation key default is the four-letter text "null", not an empty
                    // value, so the pattern above stops re-seeding it; CheckElecLicenseForBasic
                    // and GetLicenseVersion both treat "null" as no key.
                    configKeyHelper.Update(Constants.ConfigKey.ActivationKey, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.ActivationKey, "null");
                    }
                }

                //CookieClearIntervalIE
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalIE) == "")
                {
                    // Cookie-clear intervals default to "0". GetCookieSchedulerScore has no case
                    // for "0" and scores it 6, the largest deduction, and GetPrivacyScore deducts
                    // 6 more per absent browser when all five intervals are 0.
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalIE, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalIE) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalIE, "0");
                    }
                }

                //CookieClearIntervalEdge
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalEdge) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalEdge, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalEdge) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalEdge, "0");
                    }
                }

                //CookieClearIntervalCH
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalCH, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalCH, "0");
                    }
                }

                //CookieClearIntervalFF
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalFF, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalFF, "0");
                    }
                }

                //CookieClearIntervalOpera
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalOpera) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalOpera, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalOpera) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearIntervalOpera, "0");
                    }
                }

                // CookieClearedByWeek feeds GetWeeklyCookiesCleared, which reports 0 as null;
                // ResetTrackingAttempt sets it back to "0" at the start of each new week.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedByWeek, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CookieClearedByWeek, "0");
                    }
                }

                //IsSaveMySetting
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.IsSaveMySetting) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.IsSaveMySetting, "false");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.IsSaveMySetting) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.IsSaveMySetting, "false");
                    }
                }

                //ClearDataSelectionSetting
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ClearDataSelectionSetting) == "")
                {
                    // ClearDataSelectionSetting, like ActivationKey and AllowHttpsTracking,
                    // defaults to the text "null" rather than an empty value, which keeps the
                    // seeding pattern from retrying it on later calls.
                    configKeyHelper.Update(Constants.ConfigKey.ClearDataSelectionSetting, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ClearDataSelectionSetting) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.ClearDataSelectionSetting, "null");
                    }
                }

                //LastShownTrackingActivityID
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastShownTrackingActivityID) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.LastShownTrackingActivityID, "0");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.LastShownTrackingActivityID) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.LastShownTrackingActivityID, "0");
                    }
                }

                //TrackingAttemptInterval
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval) == "")
                {
                    // The interval is stored as the enum member name produced by Convert.ToString,
                    // so readers have to parse it back by name rather than by number.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(TrackingAttemptFrequency.EveryOneAttempt));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptInterval) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(TrackingAttemptFrequency.EveryOneAttempt));
                    }
                }

                //InstallDate
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.InstallDate) == "")
                {
                    // InstallDate uses the yyyyMMdd pattern, which GetVerifiedInstallDate parses
                    // with ParseExact and the invariant culture; a value in any other shape makes
                    // that parse throw and the trial calculation fall back to a date 31 days in
                    // the past.
                    configKeyHelper.Update(Constants.ConfigKey.InstallDate,
                        (DateTime.Now).ToString("yyyyMMdd"));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.InstallDate) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.InstallDate,
                            (DateTime.Now).ToString("yyyyMMdd"));
                    }
                }

                //AllowHttpsTracking
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.AllowHttpsTracking) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.AllowHttpsTracking, "null");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.AllowHttpsTracking) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.AllowHttpsTracking, "null");
                    }
                }

                ObfuscationAvatarDetails ODetails = new ObfuscationAvatarDetails();

                //TrackignDetailsChrome
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsChrome) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(ODetails));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsChrome) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(ODetails));
                    }
                }

                //TrackignDetailsFF
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsFirefox) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(ODetails));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsFirefox) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(ODetails));
                    }
                }

                //TrackignDetailsOpera
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsOpera) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(ODetails));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsOpera) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(ODetails));
                    }
                }

                //TrackignDetailsAutomatic
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsAutomatic) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(ODetails));

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.TrackignDetailsAutomatic) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(ODetails));
                    }
                }

                //CommandArgs
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.CommandArgs) == "")
                {
                    configKeyHelper.Update(Constants.ConfigKey.CommandArgs, "-action=getappinfront");

                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.CommandArgs) == "")
                    {
                        configKeyHelper.Insert(Constants.ConfigKey.CommandArgs, "-action=getappinfront");
                    }
                }

                //SystemPrivacyState
                if (velrarenDashboard.isWin10)
                {
                    // The keys from here to the end of the method are seeded only when
                    // velrarenDashboard.isWin10 is true; on other systems they stay absent and
                    // readers get empty strings.
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.SystemPrivacyState) == "")
                    {
                        // SystemPrivacyState and PrivacySettingsInterval store enum names
                        // (Welcome, Instantly) through Convert.ToString, in the same way as
                        // TrackingAttemptInterval.
                        configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyState, Convert.ToString(SystemPrivacyState.Welcome));

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.SystemPrivacyState) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.SystemPrivacyState, Convert.ToString(SystemPrivacyState.Welcome));
                        }
                    }

                    //PrivacySettingsInterval
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.PrivacySettingsInterval) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.PrivacySettingsInterval, Convert.ToString(PrivacySettingsFrequency.Instantly));

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.PrivacySettingsInterval) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.PrivacySettingsInterval, Convert.ToString(PrivacySettingsFrequency.Instantly));
                        }
                    }


                    //NotifySystemPrivacySettingsOn
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.NotifySystemPrivacySettingsOn) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.NotifySystemPrivacySettingsOn, "0");

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.NotifySystemPrivacySettingsOn) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.NotifySystemPrivacySettingsOn, "0");
                        }
                    }

                    //SystemPrivacyDataVersion
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.SystemPrivacyDataVersion) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyDataVersion, "0");

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.SystemPrivacyDataVersion) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.SystemPrivacyDataVersion, "0");
                        }
                    }

                    //SysPrivacyLabelEpoch
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.SysPrivacyLabelEpoch) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.SysPrivacyLabelEpoch, "0");

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.SysPrivacyLabelEpoch) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.SysPrivacyLabelEpoch, "0");
                        }
                    }

                    //ResetOnLicenseExpire
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.ResetOnLicenseExpire) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.ResetOnLicenseExpire, "false");

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.ResetOnLicenseExpire) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.ResetOnLicenseExpire, "false");
                        }
                    }
                    // Config is built in its own try so that a failure only leaves it null;
                    // Json.NET serializes a null object as the text "null", which is non-empty, so
                    // the seeding below still stores a value and does not retry on the next call.
                    SpEngagementIpmConfig Config = null;
                    try
                    {
                        // The epoch is in whole seconds. NextIpmEpoch lies 1209600 seconds, that
                        // is 14 days, after the first launch: for an epoch of 1700000000 it is
                        // 1701209600. No IPM has been shown yet and at most 4 are allowed.
                        double epoch = GetCurrentEpochTime();
                        Config = new SpEngagementIpmConfig
                        {
                            FirstLaunchEpoch = epoch,
                            LastIpmShownEpoch = null,
                            TotalIpmShown = 0,
                            NextIpmEpoch = epoch + 1209600,
                            MaxIpmAllowed = 4
                        };
                    }
                    catch (Exception ex)
                    {
                        // Only this step's failure is logged under its own tag; seeding then
                        // continues and stores whatever Config holds.
                        Helper.WriteLogEntries(ex, "velrarenHelper => EnsureDBEntries - Engagement Ipm Config");
                    }

                    //SpEngagementIpmConfig
                    if (configKeyHelper.GetAppValue(Constants.ConfigKey.SpEngagementIpmConfig) == "")
                    {
                        configKeyHelper.Update(Constants.ConfigKey.SpEngagementIpmConfig, JsonConvert.SerializeObject(Config));

                        if (configKeyHelper.GetAppValue(Constants.ConfigKey.SpEngagementIpmConfig) == "")
                        {
                            configKeyHelper.Insert(Constants.ConfigKey.SpEngagementIpmConfig, JsonConvert.SerializeObject(Config));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception abandons the remaining keys; they stay unseeded until a later call
                // fills them through the same empty-value check.
                Helper.WriteLogEntries(ex, "velrarenHelper => EnsureDBEntries");
            }
        }

        /// <summary>
        /// To check if Internet Connection present or not
        /// </summary>
        /// <returns></returns>
        public bool CheckForInternetConnection()
        {
            // Succeeds as soon as the response stream of a hard-coded HTTP endpoint opens; the
            // body is never read. WebClient throws on DNS failure, timeouts and error status
            // codes, and any such exception returns false, so an intermediate page that answers
            // with a success status also counts as connected.
            try
            {
                using (WebClient client = new WebClient())
                using (client.OpenRead("http://google.com/generate_204"))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To Ensure the Test Extension if any is Uninstalled in the case of Auto Installation
        /// </summary>
        internal void UninstallTestExtensionIfAny()
        {
            // Acts only when the uninstall registry key carries CheckTestExtension set to true.
            // The flag is cleared after a completed uninstaller run or when the extension is
            // already absent; while Chrome runs, or when the uninstaller executable cannot be
            // found, the flag stays set so a later call tries again.
            try
            {
                // Constant Chrome extension ID handed both to the installed-extension check and to
                // the uninstaller's --chrome argument.
                string testExtensionID = "aobilcjebeekolghdlabdbonmogmdnem";

                // The Wow64 uninstall path is tried first, then the native one; with neither
                // present nothing happens.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPathWow64);
                if (key == null)
                    key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPath);

                //To check in the custom registry value added in the Uninstall key to decide if we need to uninstall the test extension
                if (key != null)
                {
                    // Convert.ToBoolean on the value text accepts only true or false in any letter
                    // case; other text throws and ends in the catch, leaving the flag as it was.
                    object val = key.GetValue("CheckTestExtension");

                    if ((val != null) && Convert.ToBoolean(val.ToString()))
                    {
                        if (bfp?.IsChromeExtensionInstalled(testExtensionID) == true)
                        {
                            //To check if google chrome is running
                            if ((Process.GetProcessesByName("chrome")?.Any() == true) || (Process.GetProcessesByName("chrome.exe")?.Any() == true))
                            {
                                //No need to uninstall the test extension as long as chrome is running, will wait for the chrome to close
                                return;
                            }

                            // InstallLocation may be stored with surrounding double quotes, which
                            // are trimmed before the uninstaller path is built; a blank value is
                            // kept as it is and fails the Directory.Exists test.
                            string installLocation = Convert.ToString(key.GetValue("InstallLocation"));
                            installLocation = string.IsNullOrWhiteSpace(installLocation)
                                ? installLocation
                                : installLocation.Trim('\"');
                            if (Directory.Exists(installLocation) &&
                                File.Exists($@"{installLocation}\UninstallExtension.UI.exe"))
                            {
                                //To trigger the Uninstall
                                Process proc = Process.Start($@"{installLocation}\UninstallExtension.UI.exe",
                                    $"--ui=false --chrome={testExtensionID}");
                                // Blocks this thread until the uninstaller exits, so the flag
                                // below is cleared only after it has finished.
                                proc.WaitForExit();

                                //Once done update the registry key to avoid this check
                                key.SetValue("CheckTestExtension", "false");
                            }
                        }
                        else
                        {
                            // Extension already absent: the flag is cleared so later calls skip
                            // the whole check.
                            key.SetValue("CheckTestExtension", "false");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UninstallTestExtensionIfAny");
            }
        }

        /// <summary>
        /// To ensure Registry entries and default Values
        /// </summary>
        internal void EnsureRegEntries()
        {
            // Opens the current-user key writable and creates it when absent, then writes each
            // default only where GetValue returns null, so existing values, including empty
            // strings, are preserved.
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                if (key == null)
                    key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);

                if (key != null)
                {
                    if (key.GetValue("p_atcd") == null) key.SetValue("p_atcd", "0");
                    if (key.GetValue("p_atfpc") == null) key.SetValue("p_atfpc", "0");
                    if (key.GetValue("p_atlex") == null) key.SetValue("p_atlex", "0");
                    // GetLicenseVersion rewrites p_atlst and p_tos whenever it can open this key,
                    // and compares the previous p_atlst with the new one to decide whether to
                    // reload dashboard content.
                    if (key.GetValue("p_atlst") == null) key.SetValue("p_atlst", "0");
                    // p_atlic alone starts as an empty string; GetLicenseVersion later stores the
                    // activation key there for Basic, and the activation paths store either the
                    // key or AlphaHelper's container ID.
                    if (key.GetValue("p_atlic") == null) key.SetValue("p_atlic", "");
                    if (key.GetValue("p_atlt") == null) key.SetValue("p_atlt", "0");
                    if (key.GetValue("p_atps") == null) key.SetValue("p_atps", "0");
                    if (key.GetValue("p_atta") == null) key.SetValue("p_atta", "0");
                    if (key.GetValue("p_attd") == null) key.SetValue("p_attd", "0");
                    if (key.GetValue("p_attcd") == null) key.SetValue("p_attcd", "0");
                    if (key.GetValue("p_tos") == null) key.SetValue("p_tos", "0");
                    if (key.GetValue("p_atacc") == null) key.SetValue("p_atacc", "0");
                    if (key.GetValue("p_alp") == null) key.SetValue("p_alp", "0");
                    
                    // epochAtLicenseDisabled starts at "0", which GetLicenseVersion reads as not
                    // disabled: it records a disable time only while the value is exactly "0", and
                    // it reports zero license days for as long as it stays "0".
                    if (key.GetValue(Constants.IPMConfig.epochAtLicenseDisabled) == null) key.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                    // Seeded with the current epoch truncated to an int and written as text.
                    if (key.GetValue("epochSinceUILastUsed") == null) key.SetValue("epochSinceUILastUsed", $"{Convert.ToInt32(GetCurrentEpochTime())}");
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenHelper => EnsureRegEntries");
            }
        }

        /// <summary>
        /// to get current time in epoch 
        /// </summary>
        /// <returns></returns>
        public double GetCurrentEpochTime()
        {
            // Seconds since the Unix epoch, computed from UtcNow so the local time zone does not
            // shift the result.
            TimeSpan epochTimeSpan;
            try
            {
                epochTimeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
                // The int cast drops the fractional part, so 1700000000.75 seconds is returned as
                // 1700000000.0; callers that format the result with string interpolation therefore
                // get no decimals.
                return (int)epochTimeSpan.TotalSeconds;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetCurrentEpochTime");
                epochTimeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
                return epochTimeSpan.TotalSeconds;
            }
        }

        /// <summary>
        /// To get language code as per science standard
        /// </summary>
        /// <returns>Language code</returns>
        public string GetLanguageCodeBaseOnScienceStandard()
        {
            // Maps the numeric InstallerLanguage registry value, cast to velrarenLanguages, to a
            // two-letter code; a null registry handle gives "en".
            try
            {
                var registry = RegistryHelper.InitializeRegistry();
                if (registry != null)
                {
                    int language = 1033;
                    // int.TryParse overwrites language with 0 when the value is absent or not
                    // numeric, so the 1033 initial value does not survive a failed parse; 0 then
                    // goes through the switch like any other value and, unless an enum member
                    // equals 0, yields the default "en".
                    int.TryParse(Convert.ToString(registry.GetValue("InstallerLanguage")), out language);
                    switch ((velrarenLanguages)language)
                    {
                        case velrarenLanguages.German:
                            return "de";
                        case velrarenLanguages.English:
                            return "en";
                        case velrarenLanguages.Spanish:
                            return "es";
                        case velrarenLanguages.French:
                            return "fr";
                        case velrarenLanguages.Italian:
                            return "it";
                        case velrarenLanguages.Japanese:
                            return "ja";
                        case velrarenLanguages.Dutch:
                            return "nl";
                        case velrarenLanguages.Russian:
                            return "ru";
                        case velrarenLanguages.Chinese:
                            return "zh";
                        // Traditional Chinese maps to the same code as Chinese here.
                        case velrarenLanguages.ChineseTraditional:
                            return "zh";
                        case velrarenLanguages.Czech:
                            return "cs";
                        case velrarenLanguages.Danish:
                            return "da";
                        case velrarenLanguages.Finnish:
                            return "fi";
                        case velrarenLanguages.Hungarian:
                            return "hu";
                        case velrarenLanguages.Korean:
                            return "ko";
                        // Norwegian returns nb here, while GetLanguageCodeForRegional returns
                        // no-no for it.
                        case velrarenLanguages.Norwegian:
                            return "nb";
                        case velrarenLanguages.Polish:
                            return "pl";
                        case velrarenLanguages.Portuguese:
                            return "pt";
                        case velrarenLanguages.Slovak:
                            return "sk";
                        case velrarenLanguages.Swedish:
                            return "sv";
                        case velrarenLanguages.Turkish:
                            return "tr";
                        default:
                            return "en";
                    }
                }
                return "en";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetLanguageCodeBaseOnScienceStandard");
                return "en";
            }
        }

        /// <summary>
        /// To Get Language Code for Expiry Callout.
        /// </summary>
        /// <returns>Language code</returns>
        public string GetLanguageCodeForRegional()
        {
            // Same lookup as GetLanguageCodeBaseOnScienceStandard, but returns lowercase
            // language-region tags for some languages (de-de, en-us, zh-cn) and bare codes for
            // others (ja, ru, cs); the default, a null handle and any exception all give en-us.
            try
            {
                var registry = RegistryHelper.InitializeRegistry();
                if (registry != null)
                {
                    int language = 1033;
                    // As above, a failed parse leaves 0 in language, not 1033.
                    int.TryParse(Convert.ToString(registry.GetValue("InstallerLanguage")), out language);
                    switch ((velrarenLanguages)language)
                    {
                        case velrarenLanguages.German:
                            return "de-de";
                        case velrarenLanguages.English:
                            return "en-us";
                        case velrarenLanguages.Spanish:
                            return "es-es";
                        case velrarenLanguages.French:
                            return "fr-fr";
                        case velrarenLanguages.Italian:
                            return "it-it";
                        case velrarenLanguages.Japanese:
                            return "ja";
                        case velrarenLanguages.Dutch:
                            return "nl-nl";
                        case velrarenLanguages.Russian:
                            return "ru";
                        case velrarenLanguages.Chinese:
                            return "zh-cn";
                        // Traditional Chinese shares zh-cn with Chinese.
                        case velrarenLanguages.ChineseTraditional:
                            return "zh-cn";
                        case velrarenLanguages.Czech:
                            return "cs";
                        case velrarenLanguages.Danish:
                            return "da";
                        case velrarenLanguages.Finnish:
                            return "fi";
                        case velrarenLanguages.Hungarian:
                            return "hu";
                        case velrarenLanguages.Korean:
                            return "ko";
                        case velrarenLanguages.Norwegian:
                            return "no-no";
                        case velrarenLanguages.Polish:
                            return "pl";
                        case velrarenLanguages.Portuguese:
                            return "pt-pt";
                        case velrarenLanguages.Slovak:
                            return "sk";
                        case velrarenLanguages.Swedish:
                            return "sv-se";
                        case velrarenLanguages.Turkish:
                            return "tr";
                        default:
                            return "en-us";
                    }
                }
                return "en-us";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetLanguageCodeForRegional");
                return "en-us";
            }
        }

        /// <summary>
        /// To check velraren version
        /// </summary>
        /// <returns></returns>
        private bool IsSupportedVelrarenVersion()
        {
            // Reads the Version value from the Wow64 product key, falling back to the native key,
            // and returns true only for a number strictly greater than 17.5. The keys are opened
            // with write access although only reads follow; any exception here gives false.
            try
            {
                bool result = false;

                RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPathWow64, true);
                if (key == null)
                    key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPath, true);

                if (key != null)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(key?.GetValue("Version"))))
                    {
                        if (Convert.ToDouble(Convert.ToString(key?.GetValue("Version"))) > 17.5)
                        {
                            result = true;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsSupportedVelrarenVersion");
                return false;
            }
        }

        /// <summary>
        /// To send IPM trigger to Velraren 
        /// </summary>
        public void TriggerIPM()
        {
            try
            {
                // The window is looked up by class name alone; the message 33807 with wParam 1 and
                // a zero lParam goes out only when IsSupportedVelrarenVersion returns true.
                var windowHandle = FindWindow("asw_av_tray_icon_wndclass", null);

                if (IsSupportedVelrarenVersion())
                {
                    SendMessage(windowHandle, 33807, 1, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => TriggerIPM");
            }
        }

        /// <summary>
        /// This method performs Elec Key 25-character key pattern Match.
        /// if any space character present, returns false
        /// Else will perform Regular Exception matching.
        /// </summary>
        /// <param name="ActivationKey"></param>
        /// <returns></returns>
        public bool ElecKeyPatternMatch(string ActivationKey)
        {
            try
            {
                // Rejects null, blank and any key containing a space before the regex runs.
                if (String.IsNullOrWhiteSpace(ActivationKey) || ActivationKey.Contains(" "))
                {
                    return false;
                }


                // Five groups of four ASCII letters or digits joined by hyphens and anchored at
                // both ends, 24 characters in all: AB12-cd34-EF56-gh78-IJ90 matches, while
                // AB12CD34EF56GH78IJ90 and AB12-CD34-EF56-GH78 do not.
                string elecLicPattern = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                return Regex.IsMatch(ActivationKey, elecLicPattern);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ElecKeyPatternMatch");
                return false;
            }
        }

        /// <summary>
        /// To Check if the activation key is valid or not
        /// This function is used both in the case of license expire as well as in case of basic upgrade
        /// </summary>
        /// <param name="ActivationKey"></param>
        /// <returns></returns>
        public bool IsActivationKeyValid(string ActivationKey)
        {
            try
            {
                // A null key throws here and the catch returns false, so callers test for blank
                // input first. Only the space character is tested, and a rejection also sends a GA
                // activation-failure event.
                if (ActivationKey.Contains(" "))
                {
                    GAEventForActivation(
                        Constants.GAConfig.EventAction.ActivationFailure,
                        Constants.GAConfig.EventValue.ActivationKeySpace,
                        Constants.GAConfig.EventValue.ActivationKeySpaceInt);
                    return false;
                }

                // Two accepted shapes: the Elec form of five 4-character groups and the wallet
                // form of three 6-character groups, for example ABC123-DEF456-GHI789.
                string elecLicPattern = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                string walletLicPattern = @"^[A-Za-z0-9]{6}-[A-Za-z0-9]{6}-[A-Za-z0-9]{6}$";

                bool isElecLic = Regex.IsMatch(ActivationKey, elecLicPattern);
                bool isWalletLic = Regex.IsMatch(ActivationKey, walletLicPattern);

                // A key matching neither shape is reported to GA once as bad formatting; the
                // return value is still computed from the two flags below.
                if (!(isElecLic || isWalletLic))
                {
                    GAEventForActivation(
                        Constants.GAConfig.EventAction.ActivationFailure,
                        Constants.GAConfig.EventValue.BadFormatting,
                        Constants.GAConfig.EventValue.BadFormattingInt);
                }

                return (isElecLic || isWalletLic);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsActivationKeyValid");
                return false;
            }
        }

        /// <summary>
        /// Upper case guid
        /// </summary>
        /// <returns>guid</returns>
        public static string GetRandomString()
        {
            string uniqueId = string.Empty;
            try
            {
                // A new GUID in its default 36-character hyphenated form, upper-cased; an empty
                // string is returned only if this throws.
                uniqueId = Guid.NewGuid().ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenHelper => GetRandomString");
            }
            return uniqueId;
        }

        /// <summary>
        /// This method is used to Trigger GA events for Activation
        /// </summary>
        /// <param name="eventAction">Wallet Key\ELEC Key</param>
        /// <param name="eventValue">Unlicensed - Limited\Unlicensed - Unlimited</param>
        /// <param name="eventValueInt">0\1</param>
        public bool GAEventForActivation(string eventAction, string eventValue = "", string eventValueInt = "")
        {
            try
            {
                // eventValue travels as custom dimension cd19 and is left out when blank;
                // eventValueInt is passed as the event value. Screen and category are always the
                // welcome screen and Licensing.
                var googleAnalyticsHelper = new GoogleAnalyticsHelper();
                Dictionary<string, string> cdInfo = new Dictionary<string, string>();
                if (!string.IsNullOrWhiteSpace(eventValue))
                {
                    cdInfo.Add("cd19", eventValue);
                }
                googleAnalyticsHelper.EventActionCallout(Constants.GAConfig.Screenview.WelcomeScreen,
                    Constants.GAConfig.EventCategory.Licensing,
                    eventAction,
                    eventValueInt, string.Empty, cdInfo);

                // True only means EventActionCallout returned without throwing; delivery is not
                // confirmed here.
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GAEventForActivation");
                return false;
            }
        }

        /// <summary>
        /// To Process the Activation Key and Store the flag in Admin Registry
        /// This is Used in the case of velrarenAntiTrackOFF is closed. after activation it will be loaded again to check the status of license.
        /// </summary>
        /// <param name="activationKey"></param>
        /// <param name="currentVelrarenVersion"></param>
        /// <returns></returns>
        public EnumHelper.velrarenVersion ProcessActivationKeyFromRegistry(velrarenDashboard dashboard, Ekc.KeyCheck Kc, Ekc.AutoActivation Aa, EnumHelper.velrarenVersion currentVelrarenVersion, Dictionary<string, string> cd)
        {
            // Retries an activation key left in the current-user registry, for instance by
            // ProcessActivationKeyFromIPM after a failed attempt there. The wallet activation is
            // tried first and an Elec-shaped key falls through to Aa.AutoActivate. On success the
            // registry, config store, GA and dashboard are updated and the new tier is returned;
            // otherwise a GA failure event names the Elec error and the caller's
            // currentVelrarenVersion comes back unchanged.
            try
            {
                // If the key does not exist tempkey is null and the GetValue below throws, which
                // sends control to the catch and its license fallback.
                RegistryKey tempkey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                string activationKey = Convert.ToString(tempkey.GetValue(Constants.ConfigKey.ActivationKey));
                string correlationID = Convert.ToString(tempkey.GetValue(Constants.ConfigKey.At_CorrelationID));
                // A blank correlation ID is passed on as an empty string.
                correlationID = string.IsNullOrWhiteSpace(correlationID) ? string.Empty : correlationID;

                // Processing needs a non-blank, well-formed key (IsActivationKeyValid also sends
                // GA failure events for bad input), a tier other than Basic, and a key different
                // from AlphaHelper's current activation code, so a key that is already applied is
                // not activated again.
                if (string.IsNullOrWhiteSpace(activationKey) == false
                    && IsActivationKeyValid(activationKey)
                    && dashboard.VelrarenVersion != EnumHelper.velrarenVersion.Basic
                    && (AlphaHelper.GetActivationCode() != activationKey))
                {
                    uint hr = 0;

                    // The wallet path is tried for every key that passed the checks, including
                    // Elec-shaped ones; the hr result code is not inspected.
                    bool isValidWalletKey = AlphaHelper.ActivateWalletKey(activationKey, string.Empty, correlationID, out hr);

                    bool isValidElecKey = false;
                    // no free resources, we are in Elec path
                    bool isLicVerified = false;

                    // The Elec path runs only after a wallet failure and only for the 4x5 shape.
                    // isLicVerified records that Aa.AutoActivate was called, which is what makes
                    // Aa.ErrCode meaningful in the failure branch.
                    if (!isValidWalletKey && ElecKeyPatternMatch(activationKey))
                    {
                        isLicVerified = true;
                        isValidElecKey = Aa.AutoActivate(Kc, activationKey);

                        if (isValidElecKey)
                        {
                            // After an Elec success AlphaHelper's migrated flag is reset before
                            // any registry values are written.
                            AlphaHelper.ResetAlphaMigratedFlag();
                        }
                    }

                    // Success branch. The three registry values record which path succeeded: the
                    // Elec path stores atalphmgr "false", p_alp "0" and the key itself in p_atlic,
                    // while the wallet path stores "true", "1" and AlphaHelper's container ID
                    // instead of the key.
                    if (isValidWalletKey || isValidElecKey)
                    {
                        //Update in the Registry and update the status for Basic
                        if (isValidElecKey)
                        {
                            tempkey?.SetValue(AlphaConstants.atalphmgr, "false", RegistryValueKind.String);
                            tempkey?.SetValue(AlphaConstants.p_alp, "0");
                            tempkey?.SetValue(AlphaConstants.p_atlic, activationKey, RegistryValueKind.String);
                        }
                        else
                        {
                            tempkey?.SetValue(AlphaConstants.atalphmgr, "true", RegistryValueKind.String);
                            tempkey?.SetValue(AlphaConstants.p_alp, "1");
                            tempkey?.SetValue(AlphaConstants.p_atlic, AlphaHelper.GetContainerID(), RegistryValueKind.String);
                        }
                        dashboard.ActivationCode = activationKey;

                        // The activation time is stored as whole epoch seconds and the disable
                        // time is reset to "0", which GetLicenseVersion reads as not disabled.
                        tempkey.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{Convert.ToInt32(GetCurrentEpochTime())}");
                        tempkey.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");

                        GAEventForActivation(
                            Constants.GAConfig.EventAction.ActivationSuccess,
                            string.Empty,
                            string.Empty);

                        // The key is mirrored into the config store's ActivationKey row, replacing
                        // the "null" default seeded by EnsureDBEntries.
                        configKeyHelper.Update(Constants.ConfigKey.ActivationKey, activationKey);

                        // First activation on a machine without a GUID value: a new GUID, install
                        // epoch and next-IPM epoch are written, and a fresh-install GA event goes
                        // out with metric cm1 set to 1 and the app_version value as action.
                        if (string.IsNullOrWhiteSpace(Convert.ToString(tempkey?.GetValue("GUID"))))
                        {
                            string uniqueId = GetRandomString();

                            GoogleAnalyticsHelper googleAnalyticsHelper = new GoogleAnalyticsHelper();

                            tempkey?.SetValue("GUID", uniqueId);
                            tempkey?.SetValue(Constants.IPMConfig.epochAtInstall, $"{GetCurrentEpochTime()}");
                            // Next IPM time is now plus Constants.IPMConfig.LaunchWait seconds,
                            // cast to int.
                            tempkey?.SetValue(Constants.IPMConfig.epochForNextIPM, $"{(int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");
                            // cd belongs to the caller and is changed in place; if it already
                            // holds cm1, Add throws ArgumentException and the catch takes over
                            // after the registry writes above have already happened.
                            cd.Add("cm1", "1");
                            //To trigger the fresh install event to GA
                            googleAnalyticsHelper.EventActionCallout(
                                Constants.GAConfig.Screenview.WelcomeScreen,
                                Constants.GAConfig.EventCategory.Installation,
                                Convert.ToString(tempkey.GetValue("app_version")),
                                string.Empty,
                                string.Empty,
                                cd);
                        }

                        // An existing GUID without an install epoch means the install time has to
                        // come from the stored install date; UpdateEpochAtInstallForGuidExists
                        // derives it.
                        if (tempkey?.GetValue(Constants.IPMConfig.epochAtInstall) == null)
                        {
                            UpdateEpochAtInstallForGuidExists(tempkey);
                        }
                        // The handle is closed before GetLicenseVersion, which opens its own
                        // handle to the same key.
                        tempkey?.Close();

                        // A wallet success takes its tier from AlphaHelper; an Elec success
                        // re-derives it through GetLicenseVersion with hasSeenHowTo true, which
                        // also rewrites the p_ status values.
                        EnumHelper.velrarenVersion currentLic = isValidWalletKey ? AlphaHelper.GetCurrentLicense() : GetLicenseVersion(dashboard, Kc, Aa, activationKey, hasSeenHowTo: true);

                        dashboard.VelrarenVersion = currentLic;

                        if (currentLic == EnumHelper.velrarenVersion.FreeUnlimited ||
                        currentLic == EnumHelper.velrarenVersion.FreeLimited)
                        {
                            // Both free tiers refresh the days-left display from AlphaHelper.
                            dashboard.UpdateDaysLeftFromAlpha();
                        }
                        // Previously UI used to refresh
                        if (isValidWalletKey || isValidElecKey)
                        {
                            // Reloads the dashboard content so it reflects the new tier before
                            // returning.
                            dashboard.LoadElem234Content();
                        }

                        return currentLic;
                    }
                    else //Failure
                    {
                        // Failure branch: when the Elec path ran, its ErrCode selects the GA event
                        // (124 max activations, 121 account disabled, 101 key not found, anything
                        // else unknown); when only the wallet path ran, the unknown-failure event
                        // is sent. The registry ActivationKey value is not cleared, so a later
                        // call retries the same key.
                        if (isLicVerified)
                        {
                            if (Aa.ErrCode == 124)
                            {
                                //Failure Event
                                GAEventForActivation(
                                Constants.GAConfig.EventAction.ActivationFailure,
                                Constants.GAConfig.EventValue.ActivationKeyMaxActivation,
                                Constants.GAConfig.EventValue.ActivationKeyMaxActivationInt);
                            }
                            else if (Aa.ErrCode == 121)
                            {
                                //Failure Event
                                GAEventForActivation(
                                Constants.GAConfig.EventAction.ActivationFailure,
                                Constants.GAConfig.EventValue.AccountDisabled,
                                Constants.GAConfig.EventValue.AccountDisabledInt);
                            }
                            else if (Aa.ErrCode == 101)
                            {
                                //Failure Event
                                GAEventForActivation(
                                Constants.GAConfig.EventAction.ActivationFailure,
                                Constants.GAConfig.EventValue.ActivationKeyNotFound,
                                Constants.GAConfig.EventValue.ActivationKeyNotFoundInt);
                            }
                            else
                            {
                                //Failure Event
                                GAEventForActivation(
                                Constants.GAConfig.EventAction.ActivationFailure,
                                Constants.GAConfig.EventValue.ActivationFailureUnknown,
                                Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                            }
                        }
                        else
                        {
                            //Failure Event
                            GAEventForActivation(
                            Constants.GAConfig.EventAction.ActivationFailure,
                            Constants.GAConfig.EventValue.ActivationFailureUnknown,
                            Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                        }
                    }
                }

                // Reached when no key is stored, the checks at the top fail, or activation failed:
                // the caller's version is returned as it was.
                return currentVelrarenVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ProcessActivationKeyFromRegistry");
                // Fallback after an exception: AlphaHelper's tier when migrated, otherwise
                // GetLicenseVersion with an empty key, which cannot yield Basic and rewrites the
                // registry status values.
                if (AlphaHelper.AlphaMigrated)
                {
                    return AlphaHelper.GetCurrentLicense();
                }
                return GetLicenseVersion(dashboard, Kc, Aa, "", true);
            }
        }

        /// <summary>
        /// To Process the Activation Key and Store the flag in User's Registry
        /// This is Used in the case of velrarenAntiTrackOFF is Opened. On click of the activate in the WebExtension, the activationKey will be received and processed.
        /// </summary>
        /// <param name="activationKey">string</param>
        /// <param name="currentVelrarenVersion">EnumHelper.velrarenVersion</param>
        /// <returns></returns>
        public bool ProcessActivationKeyFromIPM(string ipmMethodCall, velrarenDashboard dashboard, string activationKey, string correlationID, EnumHelper.velrarenVersion currentVelrarenVersion, Dictionary<string, string> cd)
        {
            // isSaveSuccess is set only by an Elec success and walletRetStatus by either wallet
            // call; either one makes the method return true.
            bool isSaveSuccess = false;
            bool walletRetStatus = false;
            try
            {
                // The key is created when absent and then reopened writable, because the handle
                // returned by CreateSubKey is discarded.
                RegistryKey tempkey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (tempkey == null)
                {
                    Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                    tempkey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                }

                // Same gates as the registry path apart from the comparison with AlphaHelper's
                // current code, plus a non-null key.
                if (string.IsNullOrWhiteSpace(activationKey) == false &&
                tempkey != null &&
                IsActivationKeyValid(activationKey)
                && dashboard.VelrarenVersion != EnumHelper.velrarenVersion.Basic)
                {
                    uint hr = 0;

                    // insertwalletkey calls InstallAndActivate and needs a correlation ID; without
                    // one the method returns false before touching the registry. A failure on this
                    // path does not store the key for a retry.
                    if (ipmMethodCall == "insertwalletkey")
                    {
                        // overriding any existing activation if any or "Activate With Key Version Upgrade Call"
                        if (String.IsNullOrWhiteSpace(correlationID))
                        {
                            return false;
                        }
                        walletRetStatus = AlphaHelper.InstallAndActivate(activationKey, String.Empty, correlationID, string.Empty);
                    }
                    else
                    {
                        // Any other call tries ActivateWalletKey; on failure the key and
                        // correlation ID are parked in the registry, where
                        // ProcessActivationKeyFromRegistry picks them up on a later run.
                        walletRetStatus = AlphaHelper.ActivateWalletKey(activationKey, string.Empty, correlationID, out hr);
                        if (!walletRetStatus)
                        {
                            tempkey?.SetValue(Constants.ConfigKey.ActivationKey, activationKey, RegistryValueKind.String);
                            tempkey?.SetValue(Constants.ConfigKey.At_CorrelationID, correlationID, RegistryValueKind.String);
                        }
                    }

                    bool elecRetStatus = false;
                    // no free resources, we are in Elec path
                    bool isLicVerified = false;

                    // As in the registry path, the Elec path runs only after a wallet failure and
                    // only for the 4x5 shape, here using the dashboard's own KeyCheck and
                    // AutoActivation objects.
                    if (!walletRetStatus && ElecKeyPatternMatch(activationKey))
                    {
                        isLicVerified = true;
                        elecRetStatus = dashboard.Aa.AutoActivate(dashboard.Kc, activationKey);

                        if (elecRetStatus)
                        {
                            AlphaHelper.ResetAlphaMigratedFlag();
                        }
                        else
                        {
                            // An Elec failure parks the key and correlation ID for a retry as
                            // well.
                            tempkey?.SetValue(Constants.ConfigKey.ActivationKey, activationKey, RegistryValueKind.String);
                            tempkey?.SetValue(Constants.ConfigKey.At_CorrelationID, correlationID, RegistryValueKind.String);
                        }
                    }

                    // Only an Elec success performs the bookkeeping below. A wallet success skips
                    // it entirely and reaches the caller only through the return value.
                    if (elecRetStatus)
                    {
                        isSaveSuccess = true;

                        tempkey?.SetValue(AlphaConstants.atalphmgr, "false", RegistryValueKind.String);
                        tempkey?.SetValue(AlphaConstants.p_alp, "0");
                        tempkey?.SetValue(AlphaConstants.p_atlic, activationKey, RegistryValueKind.String);

                        dashboard.ActivationCode = activationKey;

                        configKeyHelper.Update(Constants.ConfigKey.ActivationKey, activationKey);

                        // Unlike the registry path, the key itself is also written to the registry
                        // ActivationKey value here.
                        tempkey.SetValue(Constants.ConfigKey.ActivationKey, activationKey, RegistryValueKind.String);
                        // Activation time in whole epoch seconds; the disable time is reset to "0"
                        // as in the registry path.
                        tempkey.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{(int)GetCurrentEpochTime()}");
                        tempkey.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");

                        GAEventForActivation(
                            Constants.GAConfig.EventAction.ActivationSuccess,
                            string.Empty,
                            string.Empty);

                        if (string.IsNullOrWhiteSpace(Convert.ToString(tempkey?.GetValue("GUID"))))
                        {
                            string uniqueId = GetRandomString();

                            GoogleAnalyticsHelper googleAnalyticsHelper = new GoogleAnalyticsHelper();

                            tempkey?.SetValue("GUID", uniqueId);
                            tempkey?.SetValue(Constants.IPMConfig.epochAtInstall, $"{GetCurrentEpochTime()}");
                            tempkey?.SetValue(Constants.IPMConfig.epochForNextIPM, $"{(int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");
                            // As in the registry path, cd is the caller's dictionary and a cm1
                            // already present makes Add throw into the catch.
                            cd.Add("cm1", "1");
                            //To Fire up the Install event for the first time
                            googleAnalyticsHelper.EventActionCallout(
                                Constants.GAConfig.Screenview.WelcomeScreen,
                                Constants.GAConfig.EventCategory.Installation,
                                Convert.ToString(tempkey.GetValue("app_version")),
                                string.Empty,
                                string.Empty,
                                cd);
                        }

                        if (tempkey?.GetValue(Constants.IPMConfig.epochAtInstall) == null)
                        {
                            UpdateEpochAtInstallForGuidExists(tempkey);
                        }
                        tempkey?.Close();

                        // GetLicenseVersion re-derives the tier with hasSeenHowTo true and
                        // rewrites the p_ status values; free tiers then refresh their days left
                        // from AlphaHelper.
                        dashboard.VelrarenVersion = GetLicenseVersion(dashboard, dashboard.Kc, dashboard.Aa, activationKey, hasSeenHowTo: true);

                        if (dashboard.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited ||
                            dashboard.VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                        {
                            dashboard.UpdateDaysLeftFromAlpha();
                        }

                        //To refresh the UI contents outside...
                        dashboard.LoadElem234Content();
                    }
                    else
                    {
                        // Failure events are sent only when the wallet attempt also failed; the
                        // ErrCode mapping matches ProcessActivationKeyFromRegistry.
                        if (!walletRetStatus)
                        {
                            if (isLicVerified)
                            {
                                if (dashboard.Aa.ErrCode == 124)
                                {
                                    //Failure Event
                                    GAEventForActivation(
                                    Constants.GAConfig.EventAction.ActivationFailure,
                                    Constants.GAConfig.EventValue.ActivationKeyMaxActivation,
                                    Constants.GAConfig.EventValue.ActivationKeyMaxActivationInt);
                                }
                                else if (dashboard.Aa.ErrCode == 121)
                                {
                                    //Failure Event
                                    GAEventForActivation(
                                    Constants.GAConfig.EventAction.ActivationFailure,
                                    Constants.GAConfig.EventValue.AccountDisabled,
                                    Constants.GAConfig.EventValue.AccountDisabledInt);
                                }
                                else if (dashboard.Aa.ErrCode == 101)
                                {
                                    //Failure Event
                                    GAEventForActivation(
                                    Constants.GAConfig.EventAction.ActivationFailure,
                                    Constants.GAConfig.EventValue.ActivationKeyNotFound,
                                    Constants.GAConfig.EventValue.ActivationKeyNotFoundInt);
                                }
                                else
                                {
                                    //Failure Event
                                    GAEventForActivation(
                                    Constants.GAConfig.EventAction.ActivationFailure,
                                    Constants.GAConfig.EventValue.ActivationFailureUnknown,
                                    Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                                }
                            }
                            else
                            {
                                //Failure Event
                                GAEventForActivation(
                                Constants.GAConfig.EventAction.ActivationFailure,
                                Constants.GAConfig.EventValue.ActivationFailureUnknown,
                                Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ProcessActivationKeyFromIPM");
            }
            // Evaluated after the catch as well, so an exception raised after a successful
            // activation still reports true.
            return isSaveSuccess || walletRetStatus;
        }

        /// <summary>
        /// To Update the Valid Product Title Status for the Activation Key Entered.
        /// As Part of the Activation Callout, This is used to show the success\failure message.
        /// </summary>
        /// <param name="Kc"></param>
        /// <param name="Aa"></param>
        /// <param name="activationKey"></param>
        /// <param name="license"></param>
        /// <returns></returns>
        public string UpdateValidProductTitleStatus(Ekc.KeyCheck Kc, Ekc.AutoActivation Aa, string activationKey, EnumHelper.velrarenVersion license)
        {
            try
            {
                // Writes the days left on the license to p_atlex and returns the product title.
                // With a migrated AlphaHelper license the title and expiry come from AlphaHelper;
                // otherwise the title comes from an Elec product-status query and days are
                // computed only for a Basic license.
                RegistryKey tempkey = RegistryHelper.InitializeUserRegistry();
                string productTitle = string.Empty;

                if (AlphaHelper.AlphaMigrated)
                {
                    productTitle = AlphaHelper.GetProductTitle();

                    // TimeSpan.Days truncates toward zero: 10 days 23 hours gives 10, and 5 hours
                    // past expiry gives 0, not -1. Here p_atlex goes negative once expiry has
                    // passed by a full day.
                    int days = Convert.ToInt32((AlphaHelper.GetLicenseExpiryDate() - DateTime.Now).Days);
                    tempkey?.SetValue("p_atlex", $"{days}");
                }
                else
                {
                    GetProductStatusRes productStatus = new GetProductStatusRes();
                    try
                    {
                        // Any exception from the status query is dropped without logging, leaving
                        // the empty response whose ProductTitle is null; the title check below
                        // then skips the days computation.
                        productStatus = Aa.GetProductStatus(activationKey);

                    }
                    catch (Exception)
                    {
                    }

                    productTitle = productStatus.ProductTitle;

                    //If valid product status found, process it...
                    if (!string.IsNullOrWhiteSpace(productTitle) &&
                        license == EnumHelper.velrarenVersion.Basic)
                    {
                        // The licensed years are the leading digits of the last
                        // underscore-separated part of the title: basic_2yr gives 2, basic_10yr_
                        // ends in an empty part and gives 1, and a last part with no leading
                        // digits, such as in basic_yr, gives 0 because int.TryParse writes 0 when
                        // it fails.
                        int years = 1;
                        string[] strArray = productTitle.Split('_');
                        string licensedYears = string.Empty;
                        if (strArray != null && strArray.Length > 0)
                        {
                            licensedYears = strArray[strArray.Length - 1];
                            licensedYears = string.IsNullOrWhiteSpace(licensedYears) ? "1" : new string(licensedYears.TakeWhile(char.IsDigit).ToArray());
                        }
                        int.TryParse(licensedYears, out years);
                        if (tempkey != null)
                        {
                            // Activation time comes from epochAtLicenseActivate seconds; an absent
                            // value converts to 0 through Convert.ToInt32(null), which places
                            // activation at the Unix epoch itself.
                            DateTime activatedDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt32(tempkey.GetValue(Constants.IPMConfig.epochAtLicenseActivate)));
                            // Days left are rounded with decimal Math.Round, which rounds halves
                            // to even: 64.5 gives 64 and 65.5 gives 66. Activation 300 days ago on
                            // a one-year title gives about 65.
                            int remainingDays = (int)Math.Round((decimal)(activatedDate.AddYears(years) - DateTime.UtcNow).TotalDays);
                            tempkey.SetValue("p_atlex", $"{remainingDays}");
                            tempkey.Close();
                        }
                    }
                }

                return productTitle;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => UpdateValidProductTitleStatus");
                return string.Empty;
            }
        }

        /// <summary>
        /// To Update the Valid Product Title Status from an already fetched product status.
        /// </summary>
        /// <param name="productStatus"></param>
        /// <param name="license"></param>
        /// <returns></returns>
        public string UpdateValidProductTitleStatusSync(GetProductStatusRes productStatus, EnumHelper.velrarenVersion license)
        {
            try
            {
                // Same computation as UpdateValidProductTitleStatus, but from a status object the
                // caller already fetched, so GetLicenseVersion does not query Aa a second time. A
                // null status yields a null title and no registry write on the non-Alpha path.
                RegistryKey tempkey = RegistryHelper.InitializeUserRegistry();
                string productTitle = string.Empty;

                if (AlphaHelper.AlphaMigrated)
                {
                    productTitle = AlphaHelper.GetProductTitle();
                    int days = Convert.ToInt32((AlphaHelper.GetLicenseExpiryDate() - DateTime.Now).Days);
                    tempkey?.SetValue("p_atlex", $"{days}");
                }
                else
                {
                    productTitle = productStatus?.ProductTitle;

                    //If valid product status found, process it...
                    if (!string.IsNullOrWhiteSpace(productTitle) &&
                        license == EnumHelper.velrarenVersion.Basic)
                    {
                        int years = 1;
                        string[] strArray = productTitle.Split('_');
                        string licensedYears = string.Empty;
                        if (strArray != null && strArray.Length > 0)
                        {
                            licensedYears = strArray[strArray.Length - 1];
                            licensedYears = string.IsNullOrWhiteSpace(licensedYears) ? "1" : new string(licensedYears.TakeWhile(char.IsDigit).ToArray());
                        }
                        int.TryParse(licensedYears, out years);
                        if (tempkey != null)
                        {
                            DateTime activatedDate = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt32(tempkey.GetValue(Constants.IPMConfig.epochAtLicenseActivate)));
                            int remainingDays = (int)Math.Round((decimal)(activatedDate.AddYears(years) - DateTime.UtcNow).TotalDays);
                            tempkey.SetValue("p_atlex", $"{remainingDays}");
                            tempkey.Close();
                        }
                    }
                }
                return productTitle;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => UpdateValidProductTitleStatusSync");
                return string.Empty;
            }
        }


        /// <summary>
        /// To update the Epoch time at install if the GUID exists.
        /// The install date is parsed in the "yyyyMMdd" format first, then with the locale dependent parsing.
        /// If both fail, the current Epoch time is written.
        /// </summary>
        /// <param name="key"></param>
        public void UpdateEpochAtInstallForGuidExists(RegistryKey key)
        {
            try
            {
                // The install date is taken from velrarenInstalledDate in the given key or, when
                // blank, from InstallDate in RegistryHelper's product key; with both blank nothing
                // is written.
                string date = Convert.ToString(key.GetValue("velrarenInstalledDate"));

                if (string.IsNullOrWhiteSpace(date))
                {
                    var regHelper = RegistryHelper.InitializeRegistry();
                    date = Convert.ToString(regHelper?.GetValue("InstallDate"));
                    regHelper?.Close();
                }
                if (!string.IsNullOrWhiteSpace(date))
                {
                    try
                    {
                        // First attempt: exact yyyyMMdd with the invariant culture, read as local
                        // midnight and converted to UTC before the epoch subtraction.
                        var installedDate = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        DateTime utcDate = TimeZoneInfo.ConvertTimeToUtc(installedDate, TimeZoneInfo.Local);

                        key.SetValue(Constants.IPMConfig.epochAtInstall, $"{(utcDate - new DateTime(1970, 1, 1)).TotalSeconds}");
                        // Each branch that writes the install epoch also schedules the next IPM at
                        // now plus LaunchWait seconds, independent of the install date.
                        key.SetValue(Constants.IPMConfig.epochForNextIPM, $"{(int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // Second attempt: Extensions.ToLocalDateTime on the same text,
                            // followed by the same UTC conversion.
                            var installedDate = Extensions.ToLocalDateTime(date);
                            DateTime utcDate = TimeZoneInfo.ConvertTimeToUtc(installedDate, TimeZoneInfo.Local);

                            key.SetValue(Constants.IPMConfig.epochAtInstall, $"{(utcDate - new DateTime(1970, 1, 1)).TotalSeconds}");
                            key.SetValue(Constants.IPMConfig.epochForNextIPM, $"{(int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");
                        }
                        catch (Exception)
                        {
                            //Recovery handling, write the current Epoch time to that Registry Entry
                            key.SetValue(Constants.IPMConfig.epochAtInstall, $"{(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds}");
                            key.SetValue(Constants.IPMConfig.epochForNextIPM, $"{(int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => UpdateEpochAtInstallForGuidExists");
            }
        }

        /// <summary>
        /// has seen how to false
        /// take velraren version and if active then check the electic key for basic
        /// </summary>
        /// <param name="Kc"></param>
        /// <param name="Aa"></param>
        /// <param name="ActivationKey"></param>
        /// <returns></returns>
        public bool CheckElecLicenseForBasic(Ekc.KeyCheck Kc, Ekc.AutoActivation Aa, string ActivationKey)
        {
            try
            {
                try
                {
                    // The product status is queried even for a blank key, and the literal "null"
                    // check here is case-sensitive, unlike GetLicenseVersion's. Any exception in
                    // the query is dropped without logging and the method returns false.
                    GetProductStatusRes productStatus = Aa.GetProductStatus(ActivationKey);

                    bool isRegistered = (Kc.IsRegistered() && productStatus != null && productStatus.ErrorCode == 0 &&
                                         !string.IsNullOrWhiteSpace(ActivationKey) &&
                                         ActivationKey != "null");

                    return isRegistered;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => CheckElecLicenseForBasic");
                return false;
            }
            return false;
        }

        /// <summary>
        /// To check the license to identify the version of Velraren
        /// </summary>
        /// <param name="dashboard"></param>
        /// <param name="Kc"></param>
        /// <param name="Aa"></param>
        /// <param name="ActivationKey"></param>
        /// <param name="hasSeenHowTo"></param>
        /// <returns>velrarenVersion</returns>
        public EnumHelper.velrarenVersion GetLicenseVersion(velrarenDashboard dashboard, Ekc.KeyCheck Kc, Ekc.AutoActivation Aa, string ActivationKey, bool hasSeenHowTo)
        {
            // Unlicensed is the result whenever the outer try fails before a tier is chosen.
            var velrarenVersion = EnumHelper.velrarenVersion.Unlicensed;
            GetProductStatusRes productStatus = new GetProductStatusRes();
            try
            {

                // LicenseDays ends up in p_atlex for non-Basic tiers; it stays 0 unless the
                // free-trial or license-disabled branches set it.
                int remainingDays = 0;
                int LicenseDays = 0;
                // Opened writable without creating it; each use below tolerates a null key, and
                // the status bookkeeping at the end is skipped entirely when it is null.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                // registry is used only as a null test: with no product registry key, activation
                // times fall back to the current epoch and p_tos is forced to 0.
                var registry = RegistryHelper.InitializeRegistry();
                try
                {
                    bool statusValid = true;
                    try
                    {
                        // Elec status query; its title is saved as p_acp and on the dashboard, and
                        // the status counts as valid only for ErrorCode 0.
                        productStatus = Aa.GetProductStatus(ActivationKey);
                        key?.SetValue("p_acp", productStatus?.ProductTitle ?? "");
                        statusValid = (productStatus?.ErrorCode == 0);
                        dashboard.ProductTitle = productStatus?.ProductTitle;
                    }
                    catch (Exception)
                    {
                        // Offline fallback: when the query throws, validity is inferred from the
                        // values this method stored last time. A p_atlst of 2, 4 or 6 or a p_tos
                        // of 3, all written by the FreeLimited case below, mark the license as not
                        // valid.
                        string licstate = Convert.ToString(key?.GetValue("p_atlst"));
                        string tos = Convert.ToString(key?.GetValue("p_tos"));
                        statusValid = !(licstate == "2" ||
                                        licstate == "4" ||
                                        licstate == "6" ||
                                        tos == "3");
                    }
                    //basic_1yr
                    //if the codde reaches here then either there is a valid status and valid status title

                    if (Kc.IsRegistered() && statusValid && !string.IsNullOrWhiteSpace(ActivationKey) && ActivationKey.ToLower() != "null")
                    {
                        velrarenVersion = EnumHelper.velrarenVersion.Basic;

                        // First Basic run: the activation time is seeded from epochAtInstall, or
                        // from the current epoch when there is no product registry key. If
                        // epochAtInstall is itself absent the interpolation writes an empty
                        // string, because a null interpolates as nothing.
                        if (key?.GetValue(Constants.IPMConfig.epochAtLicenseActivate) == null)
                        {
                            if (registry == null) //means Registry is null (not available)
                            {
                                key?.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{GetCurrentEpochTime()}");
                            }
                            else
                            {
                                try
                                {
                                    key?.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{key?.GetValue(Constants.IPMConfig.epochAtInstall)}");
                                }
                                catch (Exception)
                                {
                                    key?.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{GetCurrentEpochTime()}");
                                }
                            }
                        }
                        // p_atlex for Basic is set here from the product title's year count; the
                        // bookkeeping below does not overwrite it for Basic.
                        UpdateValidProductTitleStatusSync(productStatus, EnumHelper.velrarenVersion.Basic);
                    }
                    else
                    {
                        // Free tiers are entered when the user has seen the how-to or the key is
                        // disabled (ErrorCode 121), and freemium is available or the key is
                        // disabled. ErrorCode 121 alone is therefore enough; without it both
                        // hasSeenHowTo and an isFreemiumAvailable of "true" are needed. Anything
                        // else is Unlicensed.
                        if ((hasSeenHowTo || productStatus?.ErrorCode == 121) &&
                            (key?.GetValue("isFreemiumAvailable")?.ToString()?.ToLower()?.Trim() == "true" ||
                            productStatus?.ErrorCode == 121))
                        {
                            //here it can never be AlphaMigrated = true, as hasSeenHowTo will be false always
                            if (key != null)
                            {
                                // A stored key without an activation time gets one, by the same
                                // rule as in the Basic branch.
                                if (key.GetValue(Constants.ConfigKey.ActivationKey) != null &&
                                    key.GetValue(Constants.IPMConfig.epochAtLicenseActivate) == null)
                                {
                                    if (registry == null)
                                    {
                                        key.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{GetCurrentEpochTime()}");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            key.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{key.GetValue(Constants.IPMConfig.epochAtInstall)}");
                                        }
                                        catch (Exception)
                                        {
                                            key.SetValue(Constants.IPMConfig.epochAtLicenseActivate, $"{GetCurrentEpochTime()}");
                                        }
                                    }
                                }
                                // A disabled key records the current epoch as its disable time
                                // once, only while the stored value is exactly "0"; an absent
                                // value is not filled here.
                                if (productStatus?.ErrorCode == 121)
                                {
                                    if (key?.GetValue(Constants.IPMConfig.epochAtLicenseDisabled)?.ToString() ==
                                        "0")
                                    {
                                        key?.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, $"{GetCurrentEpochTime()}");
                                    }
                                }
                            }

                            // The trial lasts 30 days from the verified install date, measured
                            // against network time and rounded up: installed 28.2 days ago leaves
                            // 1.8, which becomes 2; installed 29.5 days ago leaves 1.
                            var installDate = GetVerifiedInstallDate();
                            remainingDays = (int)Math.Ceiling((installDate.AddDays(30) - Helper.GetNetworkTime()).TotalDays);
                            // An explicit isFreemiumAvailable of false forces the count to 0; this
                            // only matters when ErrorCode 121 let the branch run.
                            if (key?.GetValue("isFreemiumAvailable")?.ToString()?.ToLower()?.Trim() == "false" &&
                                remainingDays > 0)
                            {
                                remainingDays = 0;
                            }

                            // FreeLimited when no trial days remain or the key is disabled,
                            // otherwise FreeUnlimited.
                            velrarenVersion = (remainingDays <= 0 || productStatus?.ErrorCode == 121)
                                ? EnumHelper.velrarenVersion.FreeLimited
                                : EnumHelper.velrarenVersion.FreeUnlimited;
                            // LicenseDays carries the trial count into p_atlex below, unless the
                            // FreeLimited bookkeeping replaces it.
                            LicenseDays = remainingDays; //To be used to set p_atlex

                            // The trial text replaces #original_value in the XTrialDaysLeft
                            // template: ExpiredLower for no days or a disabled key,
                            // ExpiresTodayLower for exactly one day, otherwise the number itself.
                            // A blank template yields an empty string.
                            var txt =
                                Convert.ToString(Constants.Dictionary.LanguageDictionary[
                                    "XTrialDaysLeft"]);

                            if (LicenseDays <= 0 || productStatus?.ErrorCode == 121)
                                dashboard.TrialDaysLeft = String.IsNullOrWhiteSpace(txt) ? "" :
                                    txt.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary[
                                    "ExpiredLower"]));
                            else if (LicenseDays <= 1 && LicenseDays > 0)
                                dashboard.TrialDaysLeft = String.IsNullOrWhiteSpace(txt) ? "" :
                                    txt.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary[
                                    "ExpiresTodayLower"]));
                            else
                                dashboard.TrialDaysLeft = String.IsNullOrWhiteSpace(txt) ? "" :
                                    txt.Replace("#original_value", remainingDays.ToString());
                        }
                        else
                        {
                            // Unlicensed shows the same template filled with ExpiredLower; a blank
                            // template is left blank.
                            dashboard.TrialDaysLeft =
                                Convert.ToString(Constants.Dictionary.LanguageDictionary[
                                "XTrialDaysLeft"]);
                            dashboard.TrialDaysLeft = string.IsNullOrWhiteSpace(dashboard.TrialDaysLeft) ? dashboard.TrialDaysLeft : dashboard.TrialDaysLeft.Replace("#original_value",
                                Convert.ToString(Constants.Dictionary.LanguageDictionary[
                                "ExpiredLower"]));
                            velrarenVersion = EnumHelper.velrarenVersion.Unlicensed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An inner failure still falls through to the registry bookkeeping below, now
                    // with the Unlicensed tier.
                    Helper.WriteLogEntries(ex, "VelrarenHelper -> GetLicenseVersion-Inner");
                    velrarenVersion = EnumHelper.velrarenVersion.Unlicensed;
                }

                if (key != null)
                {
                    // tos and status become p_tos and p_atlst. Pairs written: Unlicensed 1 and 0,
                    // FreeUnlimited 1 and 1, Basic 2 and 3, and FreeLimited one of 3 and 2, 1 and
                    // 6, 3 and 4, or 1 and 2.
                    int tos = 0;
                    int status = 1;
                    if (velrarenVersion != EnumHelper.velrarenVersion.Basic)
                    {
                        key.SetValue("p_atlex", $"{LicenseDays}");
                    }
                    switch (velrarenVersion)
                    {
                        case EnumHelper.velrarenVersion.Unlicensed:
                            tos = 1;
                            status = 0;
                            break;
                        case EnumHelper.velrarenVersion.FreeLimited:
                            // FreeLimited with an activation record, meaning a non-empty
                            // activation time other than "0" or a stored ActivationKey, is split
                            // by the age of the activation.
                            string XFreeLicAct =
                                Convert.ToString(key.GetValue(Constants.IPMConfig.epochAtLicenseActivate));
                            string activationKeyLocal = Convert.ToString(key.GetValue("ActivationKey"));
                            if (string.IsNullOrWhiteSpace(XFreeLicAct) == false && XFreeLicAct != "0" || !string.IsNullOrWhiteSpace(activationKeyLocal))
                            {
                                // A stored key but no activation time goes straight to status 4,
                                // tos 3.
                                if (key.GetValue(Constants.IPMConfig.epochAtLicenseActivate) == null)
                                {
                                    status = 4;
                                    tos = 3;
                                    break;
                                }
                                else
                                {
                                    // The activation epoch is converted to local time before the
                                    // age comparisons.
                                    int tempTime = Convert.ToInt32(key.GetValue(Constants.IPMConfig.epochAtLicenseActivate));

                                    DateTime updateDateTimeUTC = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                    DateTime updateDateTimeUTCConverted = updateDateTimeUTC.AddSeconds(tempTime);
                                    DateTime updateDateTime = updateDateTimeUTCConverted.ToLocalTime();

                                    // Under 90 days old: status 2, tos 3. From 90 to under 120
                                    // days: status 6, tos 1. Older: status 4, tos 3. An activation
                                    // 100 days ago gives status 6.
                                    if (updateDateTime.AddDays(90) > DateTime.Now)
                                    {
                                        //17 - ELEC.free i.e.90days

                                        tos = 3;
                                        status = 2;
                                        break;
                                    }
                                    else if (updateDateTime.AddDays(120) > DateTime.Now && updateDateTime.AddDays(90) <= DateTime.Now)
                                    {
                                        //13 - unlimited - ELEC - eg.120 days
                                        tos = 1;
                                        status = 6;
                                        break;
                                    }
                                    else
                                    {
                                        status = 4;
                                        tos = 3;
                                        // The year count here is read from the activation epoch
                                        // text; a plain number has no part ending in yr, so
                                        // GetYearCountFromProduct returns 1 and LicenseDays
                                        // becomes the truncated time from now to the first
                                        // anniversary of activation.
                                        int yearCountLocal = GetYearCountFromProduct(key?.GetValue(Constants.IPMConfig.epochAtLicenseActivate)?.ToString());
                                        LicenseDays = (int)(updateDateTime.AddYears(yearCountLocal) - DateTime.Now).TotalDays;
                                        key?.SetValue("p_atlex", $"{LicenseDays}");
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // No activation record at all: status 2, tos 1.
                                tos = 1;
                                status = 2;
                                //Limited - 16 - Remaining State will be same as Unlimited 
                                break;
                            }
                        case EnumHelper.velrarenVersion.FreeUnlimited:
                            tos = 1;
                            status = 1;
                            //Unlimited - 14 
                            break;
                        case EnumHelper.velrarenVersion.Basic:
                            tos = 2;
                            status = 3;
                            // Basic stores the activation key, or an empty string for a null key,
                            // in p_atlic.
                            key.SetValue("p_atlic", ActivationKey ?? "");
                            break;
                    }

                    // For the FreeLimited statuses the license-disabled time decides the day
                    // count. A stored "0" sets LicenseDays to 0; otherwise LicenseDays is minus
                    // the whole days since the disable time, so disabled 12.7 days ago gives -12,
                    // and that is written to p_atlex.
                    if (status == 2 || status == 4 || status == 6)
                    {
                        double epochLicDisable;
                        // A disable time that does not parse leaves epochLicDisable at 0, which is
                        // read as the Unix epoch.
                        double.TryParse(Convert.ToString(key?.GetValue(Constants.IPMConfig.epochAtLicenseDisabled)), out epochLicDisable);
                        if (key?.GetValue(Constants.IPMConfig.epochAtLicenseDisabled)?.ToString() == "0")
                        {
                            LicenseDays = 0;
                        }
                        else
                        {
                            DateTime updateDateTimeUTC = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            DateTime epochOfDisableEvent = updateDateTimeUTC.AddSeconds(epochLicDisable);

                            LicenseDays = -(int)(DateTime.Now - epochOfDisableEvent).TotalDays;
                            key?.SetValue("p_atlex", $"{LicenseDays}");
                        }
                    }

                    // With no product registry key p_tos is always written as 0, whatever the
                    // tier.
                    if (registry == null)
                    {
                        tos = 0;
                    }
                    key.SetValue("p_tos", $"{tos}");
                    
                    // The previous p_atlst is read before being overwritten, so dashboard content
                    // is reloaded only when the status code actually changes.
                    var licstate = Convert.ToString(key.GetValue("p_atlst"));

                    key.SetValue("p_atlst", $"{status}");
                    if (licstate != status.ToString())
                    {
                        dashboard.LoadElem234Content();
                    }
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetLicenseVersion");
            }

            return velrarenVersion;
        }
        /// <summary>
        /// Get's the Year Count From Product.
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public int GetYearCountFromProduct(string title)
        {
            try
            {
                // Years come from the first underscore-separated part ending in yr, in any letter
                // case, by reading its leading digits: pro_2yr gives 2, pro_1yr_promo gives 1, and
                // pro_yr or a title with no such part gives 1. Digits too large for an int make
                // Convert.ToInt32 throw, and the catch returns 1.
                int years = 1;
                if (!string.IsNullOrWhiteSpace(title))
                {
                    string[] arrayProName = title.Split('_');
                    if (arrayProName != null && arrayProName.Length > 0)
                    {
                        string licensedYearStr = arrayProName.FirstOrDefault(a => a?.ToLower().EndsWith("yr") ?? false);
                        if (!string.IsNullOrWhiteSpace(licensedYearStr))
                        {
                            licensedYearStr = new string(licensedYearStr.TakeWhile(char.IsDigit).ToArray());
                            if (!string.IsNullOrWhiteSpace(licensedYearStr))
                            {
                                return Convert.ToInt32(licensedYearStr);
                            }
                        }
                    }
                }
                return years;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "MIDALINHelper => GetYearCountFromProduct");
                return 1;
            }
        }

        /// <summary>
        /// To get the installed Date of the Velraren
        /// </summary>
        /// <returns></returns>
        private DateTime GetVerifiedInstallDate()
        {
            // The default is 31 days in the past, one more than the 30-day trial used by
            // GetLicenseVersion, so a failure here leaves that trial with no days left.
            DateTime installedDate = DateTime.Now.AddDays(-31);
            try
            {
                var registry = new RegistryHelper();
                var key = RegistryHelper.InitializeUserRegistry();
                // A null user key makes this line throw and the default is returned.
                var epochAtInstall = Convert.ToString(key.GetValue(Constants.IPMConfig.epochAtInstall));

                // The config store's InstallDate has to be yyyyMMdd text; anything else throws and
                // the default is returned.
                var systemDate = DateTime.ParseExact(configKeyHelper.GetAppValue("InstallDate"), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);

                var networkDate = Helper.GetNetworkTime();

                Dictionary<string, string> cdInfo = new Dictionary<string, string>();
                cdInfo.Add("InstallDate", systemDate.ToString("yyyyMMdd"));
                // to handle earlier test users

                if (!string.IsNullOrEmpty(epochAtInstall))
                {
                    DateTime epochDate = new DateTime(1970, 1, 1);
                    epochDate = DateTime.SpecifyKind(epochDate.AddSeconds(Convert.ToInt64(epochAtInstall)), DateTimeKind.Utc);
                    networkDate = epochDate.ToLocalTime();
                    var nettimeNow = Helper.GetNetworkTime();
                    if ((nettimeNow - networkDate.Date) < (nettimeNow - systemDate))
                    {
                        // Written as an int, which the registry stores as a DWORD, while other
                        // writers in this class store epoch text; Convert.ToString and
                        // Convert.ToInt64 read either kind.
                        key.SetValue(Constants.IPMConfig.epochAtInstall, (int)(systemDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                    }
                }
                else
                {
                    // No stored epoch: InstallDate's epoch is recorded, and network time stays the
                    // comparison date.
                    key.SetValue(Constants.IPMConfig.epochAtInstall, (int)(systemDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                }
                key.Close();

                // Returns whichever is earlier, InstallDate or the comparison date; the test uses
                // the comparison date's date part, but the full value is returned when it wins.
                if (systemDate.Ticks < networkDate.Date.Ticks)
                {
                    installedDate = new DateTime(systemDate.Ticks);
                }
                else
                {
                    installedDate = new DateTime(networkDate.Ticks);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenHelper -> GetVerifiedInstallDate");
            }
            return installedDate;
        }

        /// <summary>
        /// To update keys if any in the case of patching
        /// </summary>
        public void UpdateSettingsOnVersionUpgrade()
        {
            try
            {
                // Forces all five per-browser fingerprint flags and IsTrackingNotify to "true"
                // without checking their current values, replacing user choices; GetPrivacyScore
                // later writes the flags of browsers that are not installed back to "false".
                configKeyHelper = new ConfigKeyHelper();

                //For V2.1.0.0 it is forced to clear the user Overridden changes from the configuration page after deploying V2.1.0.0
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, "true");
                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, "true");
                configKeyHelper.Update(Constants.ConfigKey.IsTrackingNotify, "true");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenHelper => UpdateSettingsOnVersionUpgrade");
            }
        }

        /// <summary>
        /// To Get Application height and width with respect to the language it is displayed
        /// </summary>
        /// <param name="language">velrarenLanguages Object</param>
        /// <returns></returns>
        public AppDimension GetApplicationDimensionByLanguage(velrarenLanguages language)
        {
            try
            {
                // Each case returns a constant pair for AppDimension; languages sharing a pair are
                // grouped, and English, both Chinese variants and any unknown value fall to the
                // default.
                switch (language)
                {
                    case velrarenLanguages.German:
                        return new AppDimension(1088, 660);
                    case velrarenLanguages.Spanish:
                        return new AppDimension(1099, 665);
                    case velrarenLanguages.French:
                        return new AppDimension(1098, 660);
                    case velrarenLanguages.Dutch:
                        return new AppDimension(1072, 673);
                    case velrarenLanguages.Russian:
                        return new AppDimension(1382, 675);
                    case velrarenLanguages.Czech:
                        return new AppDimension(1070, 660);
                    case velrarenLanguages.Danish:
                    case velrarenLanguages.Japanese:
                    case velrarenLanguages.Korean:
                    case velrarenLanguages.Norwegian:
                    case velrarenLanguages.Swedish:
                        return new AppDimension(1054, 660);
                    case velrarenLanguages.Finnish:
                    case velrarenLanguages.Hungarian:
                    case velrarenLanguages.Italian:
                    case velrarenLanguages.Polish:
                    case velrarenLanguages.Portuguese:
                    case velrarenLanguages.Slovak:
                    case velrarenLanguages.Turkish:
                        return new AppDimension(1085, 660);
                    case velrarenLanguages.ChineseTraditional:
                    case velrarenLanguages.Chinese:
                    default:
                        return new AppDimension(1054, 650);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetApplicationDimensionByLanguage");
                // The smaller pair is used only if the switch throws.
                return new AppDimension(1024, 640); ;
            }
        }

        /// <summary>
        /// To check if the callout has happened before for given LicensetType
        /// </summary>
        /// <param name="UserGUID"></param>
        /// <param name="LicenseType"></param>
        /// <returns></returns>
        public bool UserCalloutForTheLicense(string UserGUID, string LicenseType)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => UserCalloutForTheLicense");
                return false;
            }
        }

        /// <summary>
        /// To Get user displayable Browser name
        /// </summary>
        /// <param name="_browser"></param>
        /// <returns></returns>
        public string GetBrowserDisplayName(AllowedBrowsers _browser)
        {
            try
            {
                // Display names come from the loaded language dictionary; a browser value without
                // a case returns its enum name.
                switch (_browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "GoogleChrome"]);
                    case AllowedBrowsers.MozillaFirefox:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "MozillaFirefox"]);
                    case AllowedBrowsers.Opera:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "Opera"]);
                    case AllowedBrowsers.InternetExplorer:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "InternetExplorer"]);
                    case AllowedBrowsers.MicrosoftEdge:
                        return Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "MicrosoftEdge"]);
                    default:
                        return Convert.ToString(_browser);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetBrowserDisplayName");
                return Convert.ToString(_browser);
            }
        }

        /// <summary>
        /// To Get the local App data Velraren path
        /// </summary>
        /// <returns></returns>
        public string GetLocalAppDataTrackOFFPath(out bool isSucced)
        {
            // isSucced is true for both the LOCALAPPDATA path and the TEMP-parent fallback, and
            // false only when an exception occurs, for instance when TEMP is also unset and
            // GetParent receives null.
            isSucced = false;
            string localAppDataTrackOffPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    isSucced = true;
                    localAppDataTrackOffPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"),
                        "VelrarenAntiTrackPremium");
                    return localAppDataTrackOffPath;
                }
                isSucced = true;
                // Fallback: the parent of TEMP; with TEMP at ...\Local\Temp this resolves to
                // ...\Local, the usual local app-data folder.
                localAppDataTrackOffPath = System.IO.Path.Combine(System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName,
                    "VelrarenAntiTrackPremium");
                return localAppDataTrackOffPath;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetLocalAppDataTrackOFFPath");
                isSucced = false;
                return localAppDataTrackOffPath;
            }
        }

        /// <summary>
        /// To Get the local App data path
        /// </summary>
        /// <returns></returns>
        public string GetLocalAppDataPath()
        {
            // Same rule as GetLocalAppDataTrackOFFPath without the product folder; an empty string
            // on failure.
            string localAppDataPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    localAppDataPath = System.Environment.GetEnvironmentVariable("LOCALAPPDATA");
                    return localAppDataPath;
                }
                localAppDataPath = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName;
                return localAppDataPath;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetLocalAppDataPath");
                return localAppDataPath;
            }
        }

        /// <summary>
        /// To Get Velraren current Version
        /// </summary>
        /// <param name="ProductCode"></param>
        /// <returns></returns>
        public string GetCurrentVersion(string ProductCode)
        {
            // "..." is returned when the registry handle or value cannot be read; an absent
            // DisplayVersion value gives an empty string instead.
            string currentVersion = "...";
            try
            {
                currentVersion = Convert.ToString(RegistryHelper.InitializeRegistry().GetValue("DisplayVersion"));
                return currentVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetCurrentVersion");
                return currentVersion;
            }
        }

        /// <summary>
        /// To Launch Browser to a given URI
        /// </summary>
        /// <param name="launchURL"></param>
        public void LaunchBrowserToURL(string launchURL)
        {
            try
            {
                bool isLaunched = false;
                // The default value of this command key usually holds a quoted executable followed
                // by arguments; splitting on double quotes puts the executable at index 1. For
                // "app.exe" "%1" the parts are empty, app.exe, a space, %1 and empty.
                RegistryKey myKeyHKCRKML = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                string _defbrowser = null;
                if (myKeyHKCRKML != null)
                {
                    _defbrowser = (string)myKeyHKCRKML.GetValue(null);
                    // Close the Key.
                    myKeyHKCRKML.Close();
                }
                string[] defbrowser = _defbrowser?.Split('\"');
                // An unquoted command splits into a single part and is skipped, leaving the
                // fallbacks below.
                if (_defbrowser != null && defbrowser.Length > 1)
                {
                    Process.Start(defbrowser[1], launchURL);
                    isLaunched = true;
                }
                // Fallbacks in order: a running Internet Explorer, Firefox or Chrome started
                // through the browser list, then the App Paths registrations.
                if (Process.GetProcessesByName("iexplore").Length > 0 && !isLaunched)
                {
                    isLaunched = LaunchBrowserWithRegistryExePath(Browsers.InternetExplorer, launchURL);
                }
                if (Process.GetProcessesByName("firefox").Length > 0 && !isLaunched)
                {
                    isLaunched = LaunchBrowserWithRegistryExePath(Browsers.MozillaFirefox, launchURL);
                }
                if (Process.GetProcessesByName("chrome").Length > 0 && !isLaunched)
                {
                    isLaunched = LaunchBrowserWithRegistryExePath(Browsers.GoogleChrome, launchURL);
                }
                if (!isLaunched)

                {
                    RegistryKey myKeyAPPCHROME = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    RegistryKey myKeyAPPFIREFOX = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                    RegistryKey myKeyAPPIE = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");
                    string _appchrome = null;
                    string _appfirefox = null;
                    string _appie = null;
                    if (myKeyAPPCHROME != null)
                    {
                        _appchrome = (string)myKeyAPPCHROME.GetValue(null);
                        myKeyAPPCHROME.Close();
                    }
                    if (myKeyAPPFIREFOX != null)
                    {
                        _appfirefox = (string)myKeyAPPFIREFOX.GetValue(null);
                        myKeyAPPFIREFOX.Close();
                    }
                    if (myKeyAPPIE != null)
                    {
                        _appie = (string)myKeyAPPIE.GetValue(null);
                        myKeyAPPIE.Close();
                    }

                    // App Paths entries are tried as Internet Explorer, Chrome, Firefox, each only
                    // if no earlier launch succeeded.
                    if (_appie != null && !isLaunched)
                    {
                        Process.Start(_appie, launchURL);
                        isLaunched = true;
                    }
                    if (_appchrome != null && !isLaunched)
                    {
                        Process.Start(_appchrome, launchURL);
                        isLaunched = true;
                    }

                    if (_appfirefox != null && !isLaunched)
                    {
                        Process.Start(_appfirefox, launchURL);
                        isLaunched = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => LaunchBrowserToURL");
            }
        }

        /// <summary>
        /// To Set App resource file in respect with changing Language at execution time.
        /// </summary>
        /// <returns></returns>
        public ResXResourceSet SetResxFile()
        {
            try
            {
                // InstallerLanguage is required: a null value makes ToString throw, and the catch
                // loads the neutral file with the English culture.
                var velrarenLangCode = Convert.ToInt32(RegistryHelper.InitializeRegistry().GetValue("InstallerLanguage").ToString());
                string resourcepath;
                // Seven languages have their own resx file and culture; every other language uses
                // the neutral Resources.resx with the English culture. The culture change applies
                // to the calling thread only.
                if (velrarenLangCode == (int)velrarenLanguages.English)
                {
                    resourcepath = @"\Resources.en.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.French)
                {
                    resourcepath = @"\Resources.fr.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.German)
                {
                    resourcepath = @"\Resources.de.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.Chinese)
                {
                    resourcepath = @"\Resources.zh.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.Russian)
                {
                    resourcepath = @"\Resources.ru.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.Japanese)
                {
                    resourcepath = @"\Resources.ja.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ja");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
                }
                else if (velrarenLangCode == (int)velrarenLanguages.Dutch)
                {
                    resourcepath = @"\Resources.nl.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("nl");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl");
                }
                else //Default English
                {
                    resourcepath = @"\Resources.resx";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                // The resx path is relative to the current working directory, not to the
                // executable's folder.
                return new ResXResourceSet(Directory.GetCurrentDirectory() + resourcepath);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => SetResxFile");
                var resourcepath = @"\Resources.resx";
                var rs = new ResXResourceSet(Directory.GetCurrentDirectory() + resourcepath);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                return rs;
            }
        }

        /// <summary>
        /// Read's from the file path and return's array of List 
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string[] ReadFileFromPath(string filePath)
        {
            string[] companynameArray = new string[] { };
            try
            {
                // Each line is lower-cased and trimmed, then cut at the first |; the trim happens
                // before the cut, so "Example.com | note" gives "example.com " with the space
                // kept. A read failure returns an empty array.
                companynameArray = File.ReadAllLines(filePath)?.Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToArray();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ReadFileFromPath");
            }
            return companynameArray;
        }

        /// <summary>
        /// Updates the Shield Check Url to HTTPS path.
        /// </summary>
        public void UpdateShieldUrlCheck()
        {
            try
            {
                var registry = RegistryHelper.InitializeRegistry();
                if (registry != null)
                {
                    string appFolderPath = Convert.ToString(registry.GetValue("InstallLocation"));
                    appFolderPath = string.IsNullOrWhiteSpace(appFolderPath) ? string.Empty : appFolderPath.Trim('\"');
                    if (Directory.Exists(appFolderPath) && File.Exists($@"{appFolderPath}\Updshlc.xml"))
                    {
                        XDocument xmldoc = XDocument.Load($@"{appFolderPath}\Updshlc.xml");
                        var node = xmldoc.Descendants("IndexURL").FirstOrDefault();
                        string url = node?.Value;
                        url = string.IsNullOrWhiteSpace(url) ? string.Empty : url;
                        if (url.IndexOf("http://") != -1)
                        {
                            url = url.Replace("http://", "https://");
                            node.Value = url;
                            xmldoc.Save($@"{appFolderPath}\Updshlc.xml");
                        }
                    }

                    // for latest velraren version the Velraren Core Installation is moved to \x86 folder and the Updshlc.xml is no more in InstallLocation
                    string currentProcessDir = AppDomain.CurrentDomain.BaseDirectory;
                    // The base directory is compared as a raw string with the trimmed install
                    // path.
                    if (currentProcessDir != appFolderPath && Directory.Exists(currentProcessDir) && File.Exists($@"{currentProcessDir}\Updshlc.xml"))
                    {
                        XDocument xmldoc = XDocument.Load($@"{currentProcessDir}\Updshlc.xml");
                        var node = xmldoc.Descendants("IndexURL").FirstOrDefault();
                        string url = node?.Value;
                        url = string.IsNullOrWhiteSpace(url) ? string.Empty : url;
                        if (url.IndexOf("http://") != -1)
                        {
                            url = url.Replace("http://", "https://");
                            node.Value = url;
                            xmldoc.Save($@"{currentProcessDir}\Updshlc.xml");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateShieldUrlCheck");
            }
        }

        /// <summary>
        /// To get update index url from the latest GA datas.
        /// </summary>
        /// <returns></returns>
        public string GetUpdateIndexUrl()
        {
            try
            {
                var registry = RegistryHelper.InitializeRegistry();
                string appFolderPath = Convert.ToString(registry?.GetValue("InstallLocation"));
                appFolderPath = string.IsNullOrWhiteSpace(appFolderPath) ? string.Empty : appFolderPath.Trim('\"');
                if (Directory.Exists(appFolderPath) && File.Exists($@"{appFolderPath}\Updshlc.xml"))
                {
                    // Unlike UpdateShieldUrlCheck, which searches all descendants, this reads only
                    // a direct child of the root named IndexURL; a nested element yields null.
                    XElement indexUrl = XElement.Load($@"{appFolderPath}\Updshlc.xml").Element("IndexURL");
                    return indexUrl?.Value;
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetUpdateIndexUrl");
                return null;
            }
        }

        /// <summary>
        /// To Get the update download URL from the given url
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string GetUpdateDownloadUrl(string uri)
        {
            // Fetches the index document and returns the text of the root's direct DownloadURL
            // child. A non-success status throws WebException, and that or any parse error returns
            // null.
            try
            {
                //To get the index download url
                var httpResponse = (HttpWebResponse)WebRequest.Create(uri).GetResponse();

                string downloadUrl = string.Empty;
                // The response is decoded as ASCII, so any non-ASCII bytes become question marks.
                using (StreamReader stream = new StreamReader(httpResponse.GetResponseStream(), Encoding.ASCII))
                {
                    XElement updateResponse = System.Xml.Linq.XElement.Load(stream);
                    downloadUrl = updateResponse.Element("DownloadURL")?.Value;
                }
                httpResponse.Close();
                return downloadUrl;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetUpdateDownloadUrl");
                return null;
            }
        }

        /// <summary>
        /// To verify if the shield check url has the entries to verified via certificate and also validate the current certificate status.
        /// </summary>
        /// <returns></returns>
        public bool IsUpdatesUrlHasCertificateValid()
        {
            // True when either the index response's DownloadURL contains
            // Constants.AppSettingsConfig.MagicWord and the final response address is HTTPS, or
            // the server certificate seen on the connection passes X509Certificate2.Verify. No
            // index URL gives false.
            try
            {
                bool isValid = false;
                bool isShieldCheckWordFound = false;
                bool isSecureResponse = false;
                string indexUrl = GetUpdateIndexUrl();

                if (!string.IsNullOrWhiteSpace(indexUrl))
                {
                    // To check the response got from the Downloaded IndexUrl
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(indexUrl);
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    try
                    {
                        string responseText = string.Empty;
                        using (StreamReader stream = new StreamReader(httpWebResponse.GetResponseStream(),
                            Encoding.ASCII))
                        {
                            responseText = stream.ReadToEnd();

                            try
                            {
                                string downloadUrl = XDocument.Parse(responseText).Descendants("DownloadURL")?.FirstOrDefault()?.Value;
                                // An absent DownloadURL leaves downloadUrl null, and the lifted
                                // comparison null > -1 is false.
                                isShieldCheckWordFound = downloadUrl?.IndexOf(Constants.AppSettingsConfig.MagicWord) > -1;
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "IsUpdatesUrlHasCertificateValid - ResponseText Check");
                                isShieldCheckWordFound = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "IsUpdatesUrlHasCertificateValid - ResponseText Read");
                    }
                    // ResponseUri reflects any redirects, so the scheme tested is that of the
                    // final address.
                    isSecureResponse = string.Equals(httpWebResponse.ResponseUri?.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
                    httpWebResponse.Close();

                    // ServicePoint.Certificate holds the certificate received for this service
                    // point; for a plain HTTP URL it is null and isValid stays false.
                    var cert = httpWebRequest?.ServicePoint?.Certificate;
                    if (cert != null)
                    {
                        var certificate = new X509Certificate2(cert);
                        if (certificate != null)
                        {
                            // Verify builds a chain with the default policy, including revocation
                            // checks, so a revocation check that cannot complete can also make it
                            // false.
                            isValid = certificate.Verify();
                        }
                    }
                }
                return ((isShieldCheckWordFound && isSecureResponse) || isValid);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsUpdatesUrlCertificateValid");
                return false;
            }
        }


        /// <summary>
        /// To get the calculated hash value of the given file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string GetChecksum(string file)
        {
            try
            {
                // The SHA-256 digest is returned as 64 uppercase hex characters with
                // BitConverter's hyphens removed; an absent or locked file returns an empty
                // string.
                using (FileStream stream = File.OpenRead(file))
                {
                    SHA256Managed sha256 = new SHA256Managed();
                    return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetChecksum");
                return string.Empty;
            }
        }
        /// <summary>
        /// To get the calculated hash value of the given stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public string GetChecksumBuffered(Stream stream)
        {
            try
            {
                // Reads through a 32 KB buffer; disposing the BufferedStream also closes the
                // caller's stream.
                using (BufferedStream bs = new BufferedStream(stream, 1024 * 32))
                {
                    SHA256Managed sha256 = new SHA256Managed();

                    return BitConverter.ToString(sha256.ComputeHash(bs)).Replace("-", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetChecksumBuffered");
                return string.Empty;
            }
        }

        /// <summary>
        /// To Check if License expired
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public bool IsLicenseExpired(EnumHelper.velrarenVersion license)
        {
            try
            {
                // Only FreeLimited and Unlicensed count as expired; Basic and FreeUnlimited do
                // not.
                if (license == EnumHelper.velrarenVersion.FreeLimited || license == EnumHelper.velrarenVersion.Unlicensed)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsLicenseExpired");
                return true;
            }
        }

        /// <summary>
        /// To Get Top Five Tracking Websites
        /// </summary>
        /// <returns></returns>
        public List<TopTrackingWebsites> GetTopFiveTrackingWebsites()
        {
            try
            {
                // The lookup window is the number of minutes since local midnight on the first of
                // the current month, passed to GetPotentialTrackingAttempts.
                DateTime today = DateTime.Now;
                DateTime firstDayMonth = new DateTime(today.Year, today.Month, 1);
                var totalMinutes = (int)(today - firstDayMonth).TotalMinutes;

                bfp = new BrowserFingerprinting();
                List<TrackingDetails> _trackingDetails = bfp.GetPotentialTrackingAttempts(totalMinutes);
                int topCount;

                List<String> siteList = new List<string>();
                foreach (TrackingDetails _details in _trackingDetails)
                {
                    _details.TrackingSource = string.IsNullOrEmpty(_details.TrackingSource) ? string.Empty : _details.TrackingSource.ToLower();
                    _details.TrackingSource = _details.TrackingSource.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    _details.TrackingSource = _details.TrackingSource.IndexOf("/") > 0 ? _details.TrackingSource.Substring(0, _details.TrackingSource.IndexOf("/")) : _details.TrackingSource;
                    _details.TrackingSource = _details.TrackingSource.IndexOf("?") > 0 ? _details.TrackingSource.Substring(0, _details.TrackingSource.IndexOf("?")) : _details.TrackingSource;
                    topCount = 0;
                    // Only the last two dot-separated labels are kept, so ads.tracker.example.com
                    // becomes example.com; a source without a dot stays as it is.
                    if (_details.TrackingSource.Split('.')?.Length > 1)
                    {
                        topCount = Convert.ToInt32(_details.TrackingSource.Split('.')?.Length);
                        string[] tempArray = _details.TrackingSource.Split('.');
                        _details.TrackingSource = tempArray[topCount - 2] + "." + tempArray[topCount - 1];
                    }
                    siteList.Add(_details.TrackingSource);
                }
                // Sources are grouped by normalised name, counted, sorted by count descending and
                // then by name, and the top five are returned.
                var topSites = (from site in siteList
                         group site by site into siteGroup
                         select new TopTrackingWebsites()
                         {
                             TrackingCount = siteGroup.Count(),
                             SiteName = siteGroup.Key
                         })
                         .OrderByDescending(o => o.TrackingCount)
                         .ThenBy(o => o.SiteName)
                         .Take(5)
                         .ToList();

                return topSites;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetTopFiveTrackingWebsites");
                return new List<TopTrackingWebsites>();
            }
        }

        /// <summary>
        /// To Increment tracking attemps count which is used in Infographics screen
        /// </summary>
        public bool IncrementTrackingAttemptCount()
        {
            try
            {
                // Adds one to the Total, Year, Month and Week counters; Today is not touched. A
                // missing or non-numeric value is written as "1", and "41" becomes "42".
                configKeyHelper = new ConfigKeyHelper();

                int count = 0;

                //Total
                if (int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Total), out count))
                {
                    // (count += 1) both increments and yields the new value that is turned into
                    // the stored string.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Total, (count += 1).ToString());
                }
                else
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "1");
                }

                count = 0;

                //Year
                if (int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Year), out count))
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, (count += 1).ToString());
                }
                else
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "1");
                }

                count = 0;

                //Month
                if (int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Month), out count))
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, (count += 1).ToString());
                }
                else
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "1");
                }

                count = 0;

                //Week
                if (int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TrackingAttemptsBlocked_Week), out count))
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, (count += 1).ToString());
                }
                else
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "1");
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IncrementTrackingAttemptCount");
                return false;
            }
        }

        /// <summary>
        /// To Get Tracking attempts details which is used in the Infographics screen
        /// </summary>
        /// <returns>TrackingAttempt</returns>
        public TrackingAttempt GetTrackingAttemptCount()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> AttemptsDir = new Dictionary<string, string>();

                AttemptsDir.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Total, "");
                AttemptsDir.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "");
                AttemptsDir.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "");
                AttemptsDir.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "");
                AttemptsDir.Add(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "");

                // The dictionary is filled in place with the stored values. An empty or
                // non-numeric value for any counter makes Convert.ToInt32 throw, and the whole
                // result falls back to a default TrackingAttempt.
                configKeyHelper.GetAppConfingItemValues(ref AttemptsDir);

                return new TrackingAttempt
                {
                    TrackingAttemptsBlocked_Total =
                        Convert.ToInt32(AttemptsDir[Constants.ConfigKey.TrackingAttemptsBlocked_Total]),
                    TrackingAttemptsBlocked_Year =
                        Convert.ToInt32(AttemptsDir[Constants.ConfigKey.TrackingAttemptsBlocked_Year]),
                    TrackingAttemptsBlocked_Month =
                        Convert.ToInt32(AttemptsDir[Constants.ConfigKey.TrackingAttemptsBlocked_Month]),
                    TrackingAttemptsBlocked_Week =
                        Convert.ToInt32(AttemptsDir[Constants.ConfigKey.TrackingAttemptsBlocked_Week]),
                    TrackingAttemptsBlocked_Today =
                        Convert.ToInt32(AttemptsDir[Constants.ConfigKey.TrackingAttemptsBlocked_Today])
                };
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetTrackingAttemptCount");
                return new TrackingAttempt(); ;
            }
        }

        /// <summary>
        /// To Get Browser Data Cleared Details which is used in the Infographics screen
        /// </summary>
        /// <returns></returns>
        public BrowsingDataCleared GetBrowsingDataCleared()
        {
            try
            {
                //TotalCookieCleared
                int cookieCleared = 0;

                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> CookieClearance = new Dictionary<string, string>();
                CookieClearance.Add(Constants.ConfigKey.TotalCookiesCleared, "");
                CookieClearance.Add(Constants.ConfigKey.CookiesLastCleared, "");

                configKeyHelper.GetAppConfingItemValues(ref CookieClearance);

                // An unparsable total becomes 0 through int.TryParse.
                int.TryParse(CookieClearance[Constants.ConfigKey.TotalCookiesCleared], out cookieCleared);

                // When the last-cleared value is "never" in any letter case, the total is reported
                // as 0 whatever was stored.
                if (!string.IsNullOrEmpty(CookieClearance[Constants.ConfigKey.CookiesLastCleared]) &&
                    CookieClearance[Constants.ConfigKey.CookiesLastCleared].ToLower() == "never")
                {
                    return new BrowsingDataCleared
                    {
                        CookiesLastCleared = CookieClearance[Constants.ConfigKey.CookiesLastCleared],
                        TotalCookieCleared = 0
                    };
                }
                else
                {
                    // Otherwise the last-cleared value is read a second time from the store
                    // instead of being taken from the dictionary.
                    return new BrowsingDataCleared
                    {
                        CookiesLastCleared = configKeyHelper.GetAppValue(Constants.ConfigKey.CookiesLastCleared),
                        TotalCookieCleared = cookieCleared
                    };
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetBrowsingDataCleared");
                return new BrowsingDataCleared();
            }
        }

        /// <summary>
        /// To Get Privacy Score which is used in the Infographics screen
        /// </summary>
        /// <returns></returns>
        public int GetPrivacyScore()
        {
            // Builds a score out of 100: the network-filter setting adds 20, or 10 on Windows 10
            // where system privacy adds another 10; having any browser adds 80; penalties for
            // unset fingerprint flags, cookie intervals, absent browsers and the cookie whitelist
            // are subtracted; the result is floored at 0. Example, not Windows 10, filter on, only
            // Chrome installed with its flag on, a 24-hour interval and three whitelist entries:
            // 20 + 80 - 4 - 6 = 90.
            try
            {
                int finalScore = 0;

                configKeyHelper = new ConfigKeyHelper();

                // Convert.ToBoolean throws on an empty or non-boolean value, and the catch turns
                // that into a score of 0.
                if (Convert.ToBoolean(configKeyHelper
                    .GetAppValue(Constants.ConfigKey.GlobalFGChangesNetFilter)))
                {
                    // For windows 10 score will be 10 points, for other 20 points
                    finalScore = velrarenDashboard.isWin10 ? 10 : 20;
                }

                if (velrarenDashboard.isWin10 && velrarenDashboard.systemPrivacyOn)
                {
                    finalScore += 10;
                }

                var browser = GetBrowserInstallationStatus();

                // Side effect: the fingerprint flag of each browser that is not installed is
                // written as "false" before the flags are read back.
                if (!browser.Chrome)
                {
                    configKeyHelper.Update("GlobalFGChangesCH", "false");
                }
                if (!browser.Firefox)
                {
                    configKeyHelper.Update("GlobalFGChangesFF", "false");
                }
                if (!browser.Opera)
                {
                    configKeyHelper.Update("GlobalFGChangesOPERA", "false");
                }
                if (!browser.IE)
                {
                    configKeyHelper.Update("GlobalFGChangesIE", "false");
                }
                if (!browser.Edge)
                {
                    configKeyHelper.Update("GlobalFGChangesEDGE", "false");
                }

                Dictionary<string, string> globalOverride = new Dictionary<string, string>();

                globalOverride.Add(Constants.ConfigKey.GlobalFGChangesIE, "");
                globalOverride.Add(Constants.ConfigKey.GlobalFGChangesFF, "");
                globalOverride.Add(Constants.ConfigKey.GlobalFGChangesCH, "");
                globalOverride.Add(Constants.ConfigKey.GlobalFGChangesOPERA, "");
                globalOverride.Add(Constants.ConfigKey.GlobalFGChangesEDGE, "");
                globalOverride.Add(Constants.ConfigKey.CookieClearIntervalCH, "");
                globalOverride.Add(Constants.ConfigKey.CookieClearIntervalOpera, "");
                globalOverride.Add(Constants.ConfigKey.CookieClearIntervalFF, "");
                globalOverride.Add(Constants.ConfigKey.CookieClearIntervalIE, "");
                globalOverride.Add(Constants.ConfigKey.CookieClearIntervalEdge, "");

                configKeyHelper.GetAppConfingItemValues(ref globalOverride);               

                // The 80 points are granted once if at least one browser is installed.
                if (browser.Chrome || browser.Firefox || browser.Opera || browser.IE || browser.Edge)
                {
                    finalScore += 80;
                }

                // Each installed browser whose fingerprint flag is off costs 10.
                if (browser.Chrome && !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesCH]))
                {
                    finalScore -= 10;
                }

                if (browser.Firefox && !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesFF]))
                {
                    finalScore -= 10;
                }

                if (browser.Opera && !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesOPERA]))
                {
                    finalScore -= 10;
                }

                if (browser.IE && !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesIE]))
                {
                    finalScore -= 10;
                }

                if (browser.Edge && !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesEDGE]))
                {
                    finalScore -= 10;
                }

                // When no browser has its flag on, each browser that is not installed costs
                // another 10. Because the step above forces absent browsers to false, this test
                // depends only on the installed browsers' flags.
                if (!Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesCH]) &&
                    !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesFF]) &&
                    !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesOPERA]) &&
                    !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesIE]) &&
                    !Convert.ToBoolean(globalOverride[Constants.ConfigKey.GlobalFGChangesEDGE]))
                {
                    if (!browser.Chrome)
                    {
                        finalScore -= 10;
                    }

                    if (!browser.Firefox)
                    {
                        finalScore -= 10;
                    }

                    if (!browser.Opera)
                    {
                        finalScore -= 10;
                    }

                    if (!browser.IE)
                    {
                        finalScore -= 10;
                    }

                    if (!browser.Edge)
                    {
                        finalScore -= 10;
                    }
                }

                // Each installed browser loses GetCookieSchedulerScore of its interval, from 0 for
                // hourly clearing to 6 for none.
                if (browser.Chrome)
                {
                    finalScore -= GetCookieSchedulerScore(globalOverride[Constants.ConfigKey.CookieClearIntervalCH]);
                }

                if (browser.Opera)
                {
                    finalScore -= GetCookieSchedulerScore(globalOverride[Constants.ConfigKey.CookieClearIntervalOpera]);
                }

                if (browser.Firefox)
                {
                    finalScore -= GetCookieSchedulerScore(globalOverride[Constants.ConfigKey.CookieClearIntervalFF]);
                }

                if (browser.IE)
                {
                    finalScore -= GetCookieSchedulerScore(globalOverride[Constants.ConfigKey.CookieClearIntervalIE]);
                }

                if (browser.Edge)
                {
                    finalScore -= GetCookieSchedulerScore(globalOverride[Constants.ConfigKey.CookieClearIntervalEdge]);
                }

                // When all five intervals are 0, each browser that is not installed costs another
                // 6. Convert.ToInt32 on an empty interval throws, and the catch returns 0.
                if (Convert.ToInt32(globalOverride[Constants.ConfigKey.CookieClearIntervalCH]) == 0 &&
                    Convert.ToInt32(globalOverride[Constants.ConfigKey.CookieClearIntervalOpera]) == 0 &&
                    Convert.ToInt32(globalOverride[Constants.ConfigKey.CookieClearIntervalFF]) == 0 &&
                    Convert.ToInt32(globalOverride[Constants.ConfigKey.CookieClearIntervalIE]) == 0 &&
                    Convert.ToInt32(globalOverride[Constants.ConfigKey.CookieClearIntervalEdge]) == 0)
                {
                    if (!browser.Chrome)
                    {
                        finalScore -= 6;
                    }

                    if (!browser.Opera)
                    {
                        finalScore -= 6;
                    }

                    if (!browser.Firefox)
                    {
                        finalScore -= 6;
                    }

                    if (!browser.IE)
                    {
                        finalScore -= 6;
                    }

                    if (!browser.Edge)
                    {
                        finalScore -= 6;
                    }
                }

                // The user cookie whitelist file has to exist; otherwise ReadAllLines throws and
                // the score becomes 0. More than five entries cost a flat 10, otherwise 2 per
                // entry, so five entries cost 10 as well.
                var companyArray = System.IO.File.ReadAllLines(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath +
                                                                       "\\VelrarenAntiTrackPremiumFiles\\CookieWhitelist.txt").Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToArray();

                if (companyArray.Count() > 5)
                {
                    finalScore -= 10;
                }
                else
                {
                    finalScore -= (companyArray.Count() * 2);
                }

                // Penalties can exceed the points granted, for instance with no browser installed,
                // so the total is clamped at 0.
                finalScore = finalScore < 0 ? 0 : finalScore;
                return finalScore;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetPrivacyScore");
                return 0;
            }
        }

        /// <summary>
        /// To Get Cookie Scheduler score
        /// </summary>
        /// <param name="scheduler"></param>
        /// <returns></returns>
        public int GetCookieSchedulerScore(string scheduler)
        {
            try
            {
                // Interval hours map to a penalty that grows with the gap between clearings: 168
                // costs 5, 24 costs 4, down to 1 which costs 0. Anything else, including the "0"
                // default and an empty string, costs 6. These strings are the ones
                // EnableCookieClearingScheduler returns.
                switch (scheduler)
                {
                    case "168":
                        return 5;
                    case "24":
                        return 4;
                    case "12":
                        return 3;
                    case "6":
                        return 2;
                    case "3":
                        return 1;
                    case "1":
                        return 0;
                    default:
                        return 6;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetCookieSchedulerScore");
                return 0;
            }
        }

        /// <summary>
        /// Week of the year under the current culture's calendar, week rule and first day of week,
        /// or 1 if that throws; ResetTrackingAttempt compares these numbers, so the culture decides
        /// where a week starts.
        /// </summary>
        private int GetWeekNumber(DateTime date)
        {
            try
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                return ci.Calendar.GetWeekOfYear(date, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetWeekNumber");
                return 1;
            }
        }

        /// <summary>
        /// To reset tracking attempt count
        /// </summary>
        public void ResetTrackingAttempt()
        {
            try
            {
                // Each period is reset independently by comparing its stored Cleared_ time with
                // now; a reset zeroes the counter and stores now as the new Cleared_ time.
                configKeyHelper = new ConfigKeyHelper();

                //Week
                DateTime now = DateTime.Now;
                DateTime clearedWeek = Extensions.ToLocalDateTime(configKeyHelper
                    .GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Week));
                // A new week is either an earlier stored year or a higher week number; the weekly
                // cookie tally is reset together with the weekly tracking counter.
                if ((clearedWeek.Year < now.Year) || (GetWeekNumber(now) > GetWeekNumber(clearedWeek)))
                {
                    configKeyHelper.Update(Constants.ConfigKey.CookieClearedByWeek, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Week, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Week, now.ToString());
                }

                //Month
                DateTime clearedMonth = Extensions.ToLocalDateTime(configKeyHelper
                    .GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Month));
                // A new month is an earlier stored year or an earlier month number.
                if ((clearedMonth.Year < now.Year) || (clearedMonth.Month < now.Month))
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Month, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Month, now.ToString());
                }

                //Year
                DateTime clearedYear = Extensions.ToLocalDateTime(configKeyHelper
                    .GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Year));
                if (clearedYear.Year < now.Year)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Year, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Year, now.ToString());
                }

                //Today
                DateTime clearedToday = Extensions.ToLocalDateTime(configKeyHelper
                    .GetAppValue(Constants.ConfigKey.TrackingAttemptsCleared_Today));

                // Today is reset after more than 24 hours, not at midnight: cleared at 23:00, the
                // counter is still kept at 10:00 the next morning, 11 hours later.
                if ((now - clearedToday).TotalDays > 1)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsBlocked_Today, "0");
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptsCleared_Today, now.ToString());
                }
            }
            catch (Exception ex)
            {
                // An exception in one period stops the periods after it for this call.
                Helper.WriteLogEntries(ex, "velrarenHelper => ResetTrackingAttempt");
            }
        }

        /// <summary>
        /// To kill the given process in the given name
        /// </summary>
        /// <param name="ProcessName"></param>
        public void KillProcess(string ProcessName)
        {
            try
            {
                // First taskkill with /t /f ends the named image and its child processes from a
                // hidden window and is waited for; then any process still running whose name
                // starts with the given name is killed directly.
                ProcessName = ProcessName.ToLower();
                Process cmd = new Process();
                ProcessStartInfo ps = new ProcessStartInfo("taskkill.exe", $"/im {ProcessName} /t /f");
                ps.WindowStyle = ProcessWindowStyle.Hidden;
                cmd.StartInfo = ps;
                cmd.Start();
                cmd.WaitForExit();

                // Process names from Process.GetProcesses carry no .exe, so the extension is
                // removed before the prefix match; chrome.exe thus matches any process whose name
                // begins with chrome.
                ProcessName = ProcessName.Replace(".exe", "");

                if (Process.GetProcesses().Any(a =>
                    !string.IsNullOrEmpty(a.ProcessName) && a.ProcessName.ToLower().StartsWith(ProcessName)))
                {
                    foreach (var proc in Process.GetProcesses().Where(a => !string.IsNullOrEmpty(a.ProcessName) && a.ProcessName.ToLower().StartsWith(ProcessName)))
                    {
                        if (!proc.HasExited)
                        {
                            proc.Kill();
                        }
                    }
                }
                // A half-second pause gives killed processes time to exit before the caller
                // continues.
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => KillProcess");
            }
        }

        /// <summary>
        /// To Check if browser is running or not
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="processToKillIfAny"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool IsBrowserAlreadyRunning(AllowedBrowsers browser, out string processToKillIfAny, out string message)
        {
            // The process image and the localized close-the-browser message are set from the
            // browser before the running check, so they are filled in even when false is returned;
            // a browser without a case leaves both empty and returns false.
            processToKillIfAny = message = string.Empty;
            bool isAlreadyRunning = false;
            try
            {
                string browserName = string.Empty;
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        browserName = "chrome";
                        processToKillIfAny = "chrome.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "ChromeNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        browserName = "firefox";
                        processToKillIfAny = "firefox.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "FirefoxNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.Opera:
                        browserName = "opera";
                        processToKillIfAny = "opera.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "OperaNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        browserName = "iexplore";
                        processToKillIfAny = "iexplore.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "InternetExplorerNeedsToBeClosedToClearProperly"]);
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        browserName = "MicrosoftEdge";
                        processToKillIfAny = "microsoftedge.exe";
                        message = Convert.ToString(Constants.Dictionary.LanguageDictionary[
                            "EdgeNeedsToBeClosedToClearProperly"]);
                        break;
                }

                if (String.IsNullOrEmpty(browserName))
                {
                    return false;
                }

                browserName = browserName.ToLower();
                // Running means any process whose lower-cased name starts with the browser name,
                // so microsoftedge also matches longer names that begin with it.
                foreach (Process clsProcess in Process.GetProcesses())
                    if (clsProcess.ProcessName.ToLower().StartsWith(browserName))
                    {
                        isAlreadyRunning = true;
                        break;
                    }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsBrowserAlreadyRunning");
            }

            return isAlreadyRunning;
        }

        /// <summary>
        /// To get the given DB to temp folder
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public string CopyDBToLocal(string browser, string source)
        {
            try
            {
                bool isSucced;
                // The copy goes to TempBrowserDB under the product folder, named by the source
                // file name with the browser appended, so Cookies from Chrome becomes
                // CookiesChrome; an existing copy is overwritten. Working on a copy means the
                // browser's own file is only read. An empty string comes back when the copy fails,
                // for instance when the source does not exist.
                string dbFolderPath = GetLocalAppDataTrackOFFPath(out isSucced) + @"\TempBrowserDB";
                if (!Directory.Exists(dbFolderPath))
                {
                    Directory.CreateDirectory(dbFolderPath);
                }

                var fileName = Path.GetFileName(source);
                var sourcePath = dbFolderPath + "\\" + fileName + browser;
                File.Copy(source, sourcePath, true);
                return sourcePath;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => CopyDBToLocal");
                return string.Empty;
            }
        }

        /// <summary>
        /// To delete the local DB
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool DeleteLocalDb(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    // A file that does not exist counts as success, so the empty path from a
                    // failed copy returns true.
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => DeleteLocalDb");
                return false;
            }
        }

        /// <summary>
        /// To Get Google Chrome Cookie Count
        /// </summary>
        /// <returns></returns>
        public int GetGoogleChromeCookieCount()
        {
            try
            {
                // Chrome's cookie database in the last-used profile under local app data; a path
                // containing Local Settings is rebuilt under Application Data instead.
                string lastUsedProfileName = velraren.SDK.Helper.Helper.GetChromeLastUsedProfileName();
                var path = System.IO.Path.Combine(GetLocalAppDataPath(), "Google\\Chrome\\User Data\\" + lastUsedProfileName + "\\Cookies");
                if (path.Contains("Local Settings"))
                {
                    path = System.IO.Path.Combine(GetLocalAppDataPath(), "Application Data\\Google\\Chrome\\User Data\\" + lastUsedProfileName + "\\Cookies");
                }

                // An empty dbpath from a failed copy fails File.Exists below, and the method
                // returns 0 after DeleteLocalDb accepts the empty path.
                var dbpath = CopyDBToLocal("Chrome", path);
                string whereCondition = string.Empty;
                List<string> defaultWhiteList = ReadDefaultCookieWhiteListEntry();
                int cookiesLeft = 0;

                if (System.IO.File.Exists(dbpath))
                {
                    using (SQLiteConnection cnn =
                        new SQLiteConnection(string.Format("Data Source={0}", dbpath)))
                    {
                        var cmd = new SQLiteCommand();
                        string query = "SELECT COUNT(*) FROM COOKIES";
                        // One NOT LIKE condition per default-whitelist entry, each bound as
                        // %entry%, so the count covers cookies whose host matches no entry. With
                        // two entries the query ends with where host_key not like
                        // @defaultWhitelist1 and host_key not like @defaultWhitelist2. A blank
                        // line in the whitelist becomes the pattern %%, which matches every host
                        // and makes the count 0.
                        if (defaultWhiteList != null && defaultWhiteList.Count > 0)
                        {
                            int index = 1;
                            foreach (var whiteList in defaultWhiteList)
                            {
                                if (string.IsNullOrEmpty(whereCondition))
                                {
                                    whereCondition = $" where host_key not like @defaultWhitelist{index}";
                                    query += whereCondition;
                                }
                                else
                                {
                                    query += $" and host_key not like @defaultWhitelist{index}";
                                }
                                cmd.Parameters.AddWithValue($"@defaultWhitelist{index}", "%" + whiteList + "%");

                                index++;
                            }
                        }

                        // The connection opens only after every parameter is bound; the command is
                        // disposed and the connection closed before DeleteLocalDb removes the
                        // temporary copy.
                        cnn.Open();
                        cmd.CommandText = query;
                        cmd.Connection = cnn;

                        cookiesLeft = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.Dispose();
                        cnn.Close();
                    }
                }
                DeleteLocalDb(dbpath);
                return cookiesLeft;

            }
            catch (Exception ex)
            {
                // Failures are logged only when debugLogging is on; the count is reported as 0
                // either way.
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetGoogleChromeCookieCount");
                }
                return 0;
            }
        }

        /// <summary>
        /// To Get Opera Cookie Count
        /// </summary>
        /// <returns></returns>
        public int GetOperaCookieCount()
        {
            try
            {
                // Opera keeps its cookie database at a constant path under roaming app data; the
                // counting is the same as for Chrome.
                var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                   @"Opera Software\Opera Stable\Cookies");
                var dbpath = CopyDBToLocal("Opera", path);
                string whereCondition = string.Empty;
                List<string> defaultWhiteList = ReadDefaultCookieWhiteListEntry();
                int cookiesLeft = 0;

                if (System.IO.File.Exists(dbpath))
                {
                    using (SQLiteConnection cnn =
                        new SQLiteConnection(string.Format("Data Source={0}", dbpath)))
                    {
                        var cmd = new SQLiteCommand();
                        string query = "SELECT COUNT(*) FROM COOKIES";
                        if (defaultWhiteList != null && defaultWhiteList.Count > 0)
                        {
                            int index = 1;
                            foreach (var whiteList in defaultWhiteList)
                            {
                                if (string.IsNullOrEmpty(whereCondition))
                                {
                                    whereCondition = $" where host_key not like @defaultWhitelist{index}";
                                    query += whereCondition;
                                }
                                else
                                {
                                    query += $" and host_key not like @defaultWhitelist{index}";
                                }
                                cmd.Parameters.AddWithValue($"@defaultWhitelist{index}", "%" + whiteList + "%");

                                index++;
                            }
                        }

                        cnn.Open();
                        cmd.CommandText = query;
                        cmd.Connection = cnn;

                        cookiesLeft = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.Dispose();
                        cnn.Close();
                    }
                }
                DeleteLocalDb(dbpath);
                return cookiesLeft;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetOperaCookieCount");
                }
                return 0;
            }
        }

        /// <summary>
        /// To Get Mozilla Firefox Cookie Count
        /// </summary>
        /// <returns></returns>
        public int GetMozillaFirefoxCookieCount()
        {
            try
            {
                // Firefox's cookies.sqlite in the profile from ReadFirefoxProfile, normally a
                // relative path such as Profiles/name; with no profile found the path points
                // straight into the Firefox folder, where the file normally does not exist, so the
                // copy fails and the count is 0.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                   @"Mozilla\Firefox", ReadFirefoxProfile(), @"cookies.sqlite");

                var dbpath = CopyDBToLocal("Firefox", path);
                string whereCondition = string.Empty;
                List<string> defaultWhiteList = ReadDefaultCookieWhiteListEntry();
                int cookiesLeft = 0;

                if (System.IO.File.Exists(dbpath))
                {
                    using (SQLiteConnection cnn =
                        new SQLiteConnection(string.Format("Data Source={0}", dbpath)))
                    {
                        var cmd = new SQLiteCommand();
                        // Firefox names its table moz_cookies and the host column host; otherwise
                        // the query is built as for Chrome.
                        string query = "SELECT COUNT(*) FROM moz_cookies";
                        if (defaultWhiteList != null && defaultWhiteList.Count > 0)
                        {
                            int index = 1;
                            foreach (var whiteList in defaultWhiteList)
                            {
                                if (string.IsNullOrEmpty(whereCondition))
                                {
                                    whereCondition = $" where host not like @defaultWhitelist{index}";
                                    query += whereCondition;
                                }
                                else
                                {
                                    query += $" and host not like @defaultWhitelist{index}";
                                }
                                cmd.Parameters.AddWithValue($"@defaultWhitelist{index}", "%" + whiteList + "%");

                                index++;
                            }
                        }

                        cnn.Open();
                        cmd.CommandText = query;
                        cmd.Connection = cnn;

                        cookiesLeft = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.Dispose();
                        cnn.Close();
                    }
                }
                DeleteLocalDb(dbpath);
                return cookiesLeft;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetMozillaFirefoxCookieCount");
                }
                return 0;
            }
        }

        /// <summary>
        /// TO Get the file count which does not have the white list entry on it.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        private int GetFileCountWithoutWhitelst(string folderPath)
        {
            // Counts files under folderPath, recursively, whose text contains none of the
            // default-whitelist entries, compared case-insensitively. A file that cannot be read
            // is skipped, not counted, and an empty file always counts, as does every file when
            // the whitelist is empty.
            int fileCount = 0;
            bool isAddFile = true;
            List<string> cookiesWhiteList = ReadDefaultCookieWhiteListEntry();
            try
            {
                var files = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    try
                    {
                        if (System.IO.File.Exists(file))
                        {
                            foreach (var defaultWhiteList in cookiesWhiteList)
                            {
                                if (!string.IsNullOrEmpty(System.IO.File.ReadAllText(file)) &&
                                    System.IO.File.ReadAllText(file).ToLower().Contains(defaultWhiteList.ToLower()))
                                {
                                    isAddFile = false;
                                    break;
                                }
                            }
                            if (isAddFile)
                            {
                                ++fileCount;
                            }
                            isAddFile = true;
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetFileCountWithoutWhitelst");
                }
            }

            return fileCount;
        }

        /// <summary>
        /// To Get Internet Explorer Cookie Count
        /// </summary>
        /// <returns></returns>
        public int GetIECookieCount()
        {
            try
            {
                // Counts every file, without whitelist filtering, in the user's cookie folder or,
                // when that folder does not exist, the roaming Microsoft Windows Cookies folder,
                // plus the two Flash Player shared-object folders.
                int cookiesLeft = 0;
                string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Cookies);

                if (System.IO.Directory.Exists(folderPath))
                {
                    cookiesLeft = cookiesLeft + (System.IO.Directory.GetFiles(folderPath, "*",
                                      System.IO.SearchOption.AllDirectories)).Length;
                }
                else
                {
                    // If cookie is null means, it cookies cleaned either using ClearOff or manually so force process get cookie path.
                    // It's handle IE and some other browser(Chrome, firefox, Opera) marquee in IE property cookies.

                    folderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                        @"Microsoft\Windows\Cookies");
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        cookiesLeft = cookiesLeft + (System.IO.Directory.GetFiles(folderPath, "*",
                                          System.IO.SearchOption.AllDirectories)).Length;
                    }
                }
                folderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                       @"Macromedia\Flash Player\#SharedObjects");
                if (System.IO.Directory.Exists(folderPath))
                {
                    cookiesLeft = cookiesLeft + (System.IO.Directory.GetFiles(folderPath, "*",
                                      System.IO.SearchOption.AllDirectories)).Length;
                }

                folderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    @"Macromedia\Flash Player\macromedia.com");
                if (System.IO.Directory.Exists(folderPath))
                {
                    cookiesLeft = cookiesLeft + (System.IO.Directory.GetFiles(folderPath, "*",
                                      System.IO.SearchOption.AllDirectories)).Length;
                }

                return cookiesLeft;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetIECookieCount");
                }
                return 0;
            }
        }

        /// <summary>
        /// To Get Microsoft Edge Cookie Count
        /// </summary>
        /// <returns></returns>
        public int GetEdgeCookieCount()
        {
            try
            {
                // Starts from the Internet Explorer count and adds files found in the legacy Edge
                // package's cookie and DOMStore folders, skipping any folder that does not exist.
                int total = GetIECookieCount();
                string edgePath = Environment.GetEnvironmentVariable("LocalAppData") +
                                  "\\Packages\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
                // The two numbered AC container folders and the plain AC folder are each checked
                // for Cookies, and the two numbered ones also for DOMStore.
                string cookiesPath = edgePath + @"\AC\#!001\MicrosoftEdge\Cookies";
                if (System.IO.Directory.Exists(cookiesPath))
                {
                    total = total + (System.IO.Directory.GetFiles(cookiesPath, "*",
                               System.IO.SearchOption.AllDirectories)).Length;
                }

                cookiesPath = edgePath + @"\AC\#!002\MicrosoftEdge\Cookies";
                if (System.IO.Directory.Exists(cookiesPath))
                {
                    total = total + (System.IO.Directory.GetFiles(cookiesPath, "*",
                               System.IO.SearchOption.AllDirectories)).Length;
                }

                cookiesPath = edgePath + @"\AC\MicrosoftEdge\Cookies";
                if (System.IO.Directory.Exists(cookiesPath))
                {
                    total = total + (System.IO.Directory.GetFiles(cookiesPath, "*",
                               System.IO.SearchOption.AllDirectories)).Length;
                }

                if (System.IO.Directory.Exists(edgePath + @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore"))
                {
                    total = total + (System.IO.Directory.GetFiles(edgePath + @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore", "*",
                              System.IO.SearchOption.AllDirectories)).Length;
                }

                if (System.IO.Directory.Exists(edgePath + @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore"))
                {
                    total = total + (System.IO.Directory.GetFiles(edgePath + @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore", "*",
                                      System.IO.SearchOption.AllDirectories)).Length;
                }

                return total;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetEdgeCookieCount");
                }
                return 0;
            }
        }

        /// <summary>
        /// To get IE and Edge Cookie count without Whitelist
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        [Obsolete]
        private int GetEdgeFileCountWithoutWhitelst(string folderPath)
        {
            try
            {
                int fileCount = 0;
                bool isAddFile = true;
                List<string> cookiesWhiteList = ReadCookieWhiteListEntry();
                var files = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    if (System.IO.File.Exists(file))
                    {
                        foreach (var defaultWhiteList in cookiesWhiteList)
                        {
                            string onlyFileName = defaultWhiteList.Substring(0, defaultWhiteList.LastIndexOf("."));

                            string regexString = @"w*(" + onlyFileName + @"[[0-9]*].xml)$";

                            if (Regex.IsMatch(Path.GetFileName(file), regexString))
                            {
                                isAddFile = false;
                                break;
                            }
                        }
                        if (isAddFile == true)
                        {
                            ++fileCount;
                        }
                        isAddFile = true;
                    }
                }
                return fileCount;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetFileCountWithoutWhitelst");
                }
                return 0;
            }
        }
        /// <summary>
        /// To get cookie count of all the browser
        /// </summary>
        /// <returns></returns>
        public BrowserCookieCount GetCookieCount()
        {
            try
            {
                // Each count is taken only for an installed browser; a browser that is not
                // installed contributes 0.
                BrowserFingerprinting browserPrint = new BrowserFingerprinting();

                BrowserCookieCount _cookie = new BrowserCookieCount
                {
                    GoogleChrome = browserPrint.IsChromeBrowserInstalled() ? GetGoogleChromeCookieCount() : 0,
                    Opera = browserPrint.IsOperaBrowserInstalled() ? GetOperaCookieCount() : 0,
                    MozillaFirefox = browserPrint.IsFirefoxBrowserInstalled() ? GetMozillaFirefoxCookieCount() : 0,
                    InternetExplorer = browserPrint.IsIEBrowserInstalled() ? GetIECookieCount() : 0,
                    MicrosoftEdge = browserPrint.IsMicrosoftEdgeBrowserInstalled() ? GetEdgeCookieCount() : 0
                };
                // TotalCookies is the plain sum of the five per-browser counts.
                _cookie.TotalCookies = _cookie.GoogleChrome
                                       + _cookie.MozillaFirefox
                                       + _cookie.Opera
                                       + _cookie.InternetExplorer
                                       + _cookie.MicrosoftEdge;
                return _cookie;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => GetCookieCount");
                }
                return new BrowserCookieCount();
            }
        }

        /// <summary>
        /// To Get weekly cookies cleared
        /// </summary>
        /// <returns></returns>
        public int? GetWeeklyCookiesCleared()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();

                int cookiesWeekly = 0;
                // Zero or an unparsable value is reported as null rather than 0.
                int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearedByWeek), out cookiesWeekly);
                return cookiesWeekly != 0 ? (int?)cookiesWeekly : null;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetWeeklyCookiesCleared");
                return 0;
            }
        }

        /// <summary>
        /// To Get Cookie Clear Scheduler Parameters
        /// </summary>
        /// <returns></returns>
        public CookieClearScheduler GetCookieClearSchedulerParam()
        {
            CookieClearScheduler _schedule = new CookieClearScheduler();
            try
            {
                // Fields are assigned one by one, so a conversion failure part-way leaves earlier
                // intervals set and later ones at their defaults. Convert.ToInt16 throws on empty
                // text and on values outside Int16.
                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> SchedulerDir = new Dictionary<string, string>();

                SchedulerDir.Add(Constants.ConfigKey.CookieClearIntervalCH, "");
                SchedulerDir.Add(Constants.ConfigKey.CookieClearIntervalFF, "");
                SchedulerDir.Add(Constants.ConfigKey.CookieClearIntervalOpera, "");
                SchedulerDir.Add(Constants.ConfigKey.CookieClearIntervalIE, "");
                SchedulerDir.Add(Constants.ConfigKey.CookieClearIntervalEdge, "");

                configKeyHelper.GetAppConfingItemValues(ref SchedulerDir);

                _schedule.CookieClearSchedulerCH =
                    Convert.ToInt16(SchedulerDir[Constants.ConfigKey.CookieClearIntervalCH]);
                _schedule.CookieClearSchedulerFF =
                    Convert.ToInt16(SchedulerDir[Constants.ConfigKey.CookieClearIntervalFF]);
                _schedule.CookieClearSchedulerOpera =
                    Convert.ToInt16(SchedulerDir[Constants.ConfigKey.CookieClearIntervalOpera]);
                _schedule.CookieClearSchedulerIE =
                    Convert.ToInt16(SchedulerDir[Constants.ConfigKey.CookieClearIntervalIE]);
                _schedule.CookieClearSchedulerEdge =
                    Convert.ToInt16(SchedulerDir[Constants.ConfigKey.CookieClearIntervalEdge]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetCookieClearSchedulerParam");
            }
            return _schedule;
        }

        /// <summary>
        /// To Enable Cookie Clearing Scheduler
        /// </summary>
        /// <param name="ClearCookiesIntervalSelection"></param>
        /// <param name="isChromeScheduled"></param>
        /// <param name="isFirefoxScheduled"></param>
        /// <param name="isOperaScheduled"></param>
        /// <param name="isIEScheduled"></param>
        /// <param name="isEdgeScheduled"></param>
        /// <returns></returns>
        public string EnableCookieClearingScheduler(int ClearCookiesIntervalSelection, bool isChromeScheduled, bool isFirefoxScheduled, bool isOperaScheduled, bool isIEScheduled, bool isEdgeScheduled)
        {
            string setNewSchedule = string.Empty;
            configKeyHelper = new ConfigKeyHelper();
            try
            {
                // The scheduling flag is written before the interval is chosen, so it becomes true
                // even for a selection outside 0 to 5, which returns an empty string. Only the
                // flag is stored here; the hour string is returned, not written.
                configKeyHelper.Update(Constants.ConfigKey.EnabledSchedCookieClearing, "true");
                // Selections 0 to 5 map to 168, 24, 12, 6, 3 and 1 hours, the strings
                // GetCookieSchedulerScore scores from 5 down to 0.
                switch (ClearCookiesIntervalSelection)
                {
                    case 0:
                        setNewSchedule = "168";
                        break;
                    case 1:
                        setNewSchedule = "24";
                        break;
                    case 2:
                        setNewSchedule = "12";
                        break;
                    case 3:
                        setNewSchedule = "6";
                        break;
                    case 4:
                        setNewSchedule = "3";
                        break;
                    case 5:
                        setNewSchedule = "1";
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => EnableCookieClearingScheduler");
            }
            return setNewSchedule;
        }

        /// <summary>
        /// To Disable Cookie Clearing Scheduler
        /// </summary>
        public void DisableCookieClearingScheduler()
        {
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                configKeyHelper.Update(Constants.ConfigKey.EnabledSchedCookieClearing, "false");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => DisableCookieClearingScheduler");
            }
        }

        /// <summary>
        /// Read the cookie default config file and return the whitelist details.
        /// </summary>
        /// <returns>list</returns>
        private List<string> ReadDefaultCookieWhiteListEntry()
        {
            List<string> listfromtext = new List<string>();
            try
            {
                var appPath = System.Environment.GetEnvironmentVariable("appdata");
                string configFilePath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + @"\VelrarenAntiTrackPremiumFiles\DefaultCookieWhitelist.txt";
                if (System.IO.File.Exists(configFilePath))
                {
                    // Distinct runs before trimming and lower-casing, so "A.com" and "a.com " both
                    // survive and end up as two a.com entries. Lines are not cut at |, unlike in
                    // ReadCookieWhiteListEntry. A file that does not exist gives an empty list.
                    listfromtext = File.ReadAllLines(configFilePath).Distinct().ToList();
                }
                // Null lines are dropped and the rest trimmed and lower-cased, which the cookie
                // queries and file scans rely on when matching.
                listfromtext = listfromtext.Where(c => c != null).Select(c => c.ToLower().Trim()).ToList();
                return listfromtext;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => ReadDefaultCookieWhiteListEntry:- Read the cookie-white-List entry's.");
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// To Read cookie whilelist entry
        /// </summary>
        /// <returns></returns>
        private List<string> ReadCookieWhiteListEntry()
        {
            List<string> listfromtext = new List<string>();
            try
            {
                var appPath = System.Environment.GetEnvironmentVariable("appdata");
                string userconfigFilePath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + @"\VelrarenAntiTrackPremiumFiles\CookieWhitelist.txt";
                string defaultconfigFilePath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + @"\VelrarenAntiTrackPremiumFiles\DefaultCookieWhitelist.txt";
                // The default list is merged in only when the user list exists; without a user
                // file the result is empty even if the default file exists. Both lists are cut at
                // the first |, and Union removes duplicates.
                if (System.IO.File.Exists(userconfigFilePath))
                {
                    listfromtext = File.ReadAllLines(userconfigFilePath)?.Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToList();


                    if (System.IO.File.Exists(defaultconfigFilePath))
                    {
                        var defaultListfromtext = File.ReadAllLines(defaultconfigFilePath).Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToList();
                        listfromtext = listfromtext.Union(defaultListfromtext).ToList();
                    }
                }
                listfromtext = listfromtext.Where(c => c != null).Select(c => c.ToLower().Trim()).ToList();
                return listfromtext;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.WriteLogEntries(ex, "velrarenHelper => ReadCookieWhiteListEntry:- Read the cookie-white-List entry's.");
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// To Get Browser Obfuscation Status
        /// </summary>
        /// <returns></returns>
        public BrowserStatus GetBrowsersObfuscationStatus()
        {
            BrowserStatus status = new BrowserStatus();
            try
            {
                // All five flags are converted before status is replaced, so a bad value returns
                // the default BrowserStatus instead of a partly filled one.
                configKeyHelper = new ConfigKeyHelper();

                Dictionary<string, string> configDir = new Dictionary<string, string>
                {
                    { Constants.ConfigKey.GlobalFGChangesCH, "" },
                    { Constants.ConfigKey.GlobalFGChangesFF, "" },
                    { Constants.ConfigKey.GlobalFGChangesOPERA, "" },
                    { Constants.ConfigKey.GlobalFGChangesIE, "" },
                    { Constants.ConfigKey.GlobalFGChangesEDGE, "" }
                };

                configKeyHelper.GetAppConfingItemValues(ref configDir);

                status = new BrowserStatus
                {
                    Chrome = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesCH]),
                    Firefox = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesFF]),
                    Opera = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesOPERA]),
                    IE = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesIE]),
                    Edge = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesEDGE])
                };
                return status;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetBrowsersObfuscationStatus");
                return status;
            }
        }

        /// <summary>
        /// To Check if the requested extension is present in the given browser
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="extensionID"></param>
        /// <returns></returns>
        public bool IsExtensionInstalledForBrowser(AllowedBrowsers? browser, string extensionID)
        {
            bool isInstalled = true;
            bfp = new BrowserFingerprinting();

            try
            {
                // Only Chrome and Firefox are checked; any other browser, a null value and an
                // exception all report true.
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        isInstalled = bfp.IsChromeExtensionInstalled(extensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        isInstalled = bfp.IsFirefoxExtensionInstalled(extensionID);
                        break;
                    default:
                        isInstalled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsExtensionInstalledForBrowser");
            }
            return isInstalled;
        }

        /// <summary>
        /// To Check if the requested Browser Extension is enabled or not
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="extensionID"></param>
        /// <returns></returns>
        public bool IsBrowserExtensionEnabled(AllowedBrowsers? browser, string extensionID)
        {
            bool isEnabled = true;
            bfp = new BrowserFingerprinting();
            try
            {
                // As in IsExtensionInstalledForBrowser, only Chrome and Firefox are checked, and
                // everything else, including failures, reports enabled.
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        isEnabled = bfp.IsChromeExtensionEnabled(extensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        isEnabled = bfp.IsFirefoxExtensionEnabled(extensionID);
                        break;
                    default:
                        isEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => IsBrowserExtensionEnabled");
            }
            return isEnabled;
        }

        /// <summary>
        /// To open Chrome with Extension Page
        /// </summary>
        public void OpenChromeWithExtensionPage(string extensionPath)
        {
            try
            {
                // Tries the 32-bit Program Files location, then the 64-bit one, then the per-user
                // install under the user profile, and finally the browser list; extensionPath is
                // passed as the command-line argument.
                string chromeexeFilename = @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe";
                if (System.IO.File.Exists(chromeexeFilename))
                {
                    Process.Start(chromeexeFilename, extensionPath);
                }
                else
                {
                    chromeexeFilename = @"C:\Program Files\Google\Chrome\Application\chrome.exe";
                    if (System.IO.File.Exists(chromeexeFilename))
                    {
                        Process.Start(chromeexeFilename, extensionPath);
                    }
                    else
                    {
                        chromeexeFilename = @"C:\Users\" + System.Environment.UserName 
                            + @"\AppData\Local\Google\Chrome\Application\chrome.exe";
                        if (System.IO.File.Exists(chromeexeFilename))
                        {
                            Process.Start(chromeexeFilename, extensionPath);
                        }
                        else
                        {
                            LaunchBrowserWithRegistryExePath(Browsers.GoogleChrome, extensionPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => OpenChromeWithExtensionPage");
            }
        }

        /// <summary>
        /// To open Opera with Extension Page
        /// </summary>
        public void OpenOperaWithExtensionPage()
        {
            try
            {
                // Opera's launcher is tried in both Program Files locations before the browser
                // list; the page comes from Constants.ConfigKey.OperaExtensionPath.
                string operaPath = Constants.ConfigKey.OperaExtensionPath;
                string operaexeFilename = @"C:\Program Files (x86)\Opera\launcher.exe";
                if (System.IO.File.Exists(operaexeFilename))
                {
                    Process.Start(operaexeFilename, operaPath);
                }
                else
                {
                    operaexeFilename = @"C:\Program Files\Opera\launcher.exe";
                    if (System.IO.File.Exists(operaexeFilename))
                    {
                        Process.Start(operaexeFilename, operaPath);
                    }
                    else
                    {
                        LaunchBrowserWithRegistryExePath(Browsers.Opera, operaPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => OpenOperaWithExtensionPage");
            }
        }

        /// <summary>
        /// To open Firefox with Extension Page
        /// </summary>
        public void OpenFirefoxWithExtensionPage()
        {
            try
            {
                // Copies the bundled extension files into the default Firefox profile, registers
                // an entry by editing extensions.json as text, then restarts Firefox on its
                // add-ons page; nothing happens without a profile.
                var profile = ReadFirefoxProfile();
                if (!string.IsNullOrEmpty(profile))
                {
                    configKeyHelper = new ConfigKeyHelper();
                    // The profile value is expected to look like Profiles/name; element 1 after
                    // splitting on / is the profile folder, and a value without a slash throws,
                    // which the catch logs.
                    string[] profileName = profile.Split('/');
                    string profilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla"), "firefox"), "Profiles"), profileName[1]);
                    string extensionfolderPath = Path.Combine(profilePath, "extensions");
                    string extensionfilePath = Path.Combine(profilePath, "extensions.json");
                    string output = System.IO.File.ReadAllText(extensionfilePath);
                    bool isHasExtensionFile = false;
                    // Every file in the bundled Support\Extensions folder is copied into the
                    // profile's extensions folder, overwriting existing files; an empty folder
                    // stops the method before extensions.json is changed.
                    var defaultExtensionFiles = System.IO.Directory.GetFiles(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + @"\Support\Extensions");
                    string onlyFileName = "";
                    string destpath = "";
                    foreach (var file in defaultExtensionFiles)
                    {
                        onlyFileName = System.IO.Path.GetFileName(file);
                        destpath = Path.Combine(extensionfolderPath, onlyFileName);
                        System.IO.File.Copy(file, destpath, true);
                        isHasExtensionFile = true;
                    }
                    if (isHasExtensionFile)
                    {

                        // The new entry is inserted as text, not as parsed JSON: everything before
                        // the last ] is kept, then a comma and the entry, then that ] and whatever
                        // follows it. For ...}]} the result is ...},{entry}]}. A file with no ]
                        // makes Substring throw, and the catch logs it.
                        int length = output.Length;

                        int indexFromEnd = output.LastIndexOf(']');

                        int countlastToEnd = length - indexFromEnd;

                        int SubstringIndex = output.Length - countlastToEnd;

                        string substring0ToIndex = output.Substring(0, output.Length - countlastToEnd);
                        string substringIndexToLength = output.Substring(SubstringIndex, length - SubstringIndex);
                        StringBuilder sb = new StringBuilder();

                        sb.Append("{ \"id\":");
                        sb.Append("\"");
                        // The entry id is the FF_Extn_File file name wrapped in braces, and both
                        // descriptor and sourceURI point at that file in the profile's extensions
                        // folder.
                        sb.Append("{" + System.IO.Path.GetFileName(configKeyHelper.GetAppValue("FF_Extn_File")) + "}");
                        sb.Append("\"");
                        sb.Append(",\"syncGUID\":\"QLoNbLXNzfAJ\",\"location\":\"app-profile\",\"version\":\"0.1\",\"type\":\"extension\",\"internalName\":null,\"updateURL\":null,");
                        sb.Append("\"updateKey\":null,\"optionsURL\":null,\"optionsType\":null,\"aboutURL\":null,\"iconURL\":null,\"icon64URL\":null,");
                        sb.Append("\"defaultLocale\":{\"name\":\"TrackOff\",\"description\":\"a basic add-on\",\"creator\":null,\"homepageURL\":null},\"visible\":true,\"active\":true,\"userDisabled\":false,");
                        sb.Append("\"appDisabled\":false,\"descriptor\":\"");
                        sb.Append(System.IO.Path.Combine(extensionfolderPath, configKeyHelper.GetAppValue("FF_Extn_File")));
                        sb.Append("\",\"installDate\":");
                        // Install and update times are written as yyyyMMddHHmmssffff digits.
                        sb.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        sb.Append(",\"updateDate\":");
                        sb.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        sb.Append(",\"applyBackgroundUpdates\":1,\"bootstrap\":true, \"size\":19495,");
                        sb.Append("\"sourceURI\":\"");
                        sb.Append("file:///" + System.IO.Path.Combine(extensionfolderPath, configKeyHelper.GetAppValue("FF_Extn_File")));
                        sb.Append("\",\"releaseNotesURI\":null,\"softDisabled\":false,\"foreignInstall\":false,\"hasBinaryComponents\":false,\"strictCompatibility\":false,\"locales\":[],");
                        sb.Append("\"targetApplications\":[{\"id\":\"{ec8030f7-c20a-464f-9b0e-13a3a9e97384}\",\"minVersion\":\"26.0\",\"maxVersion\":\"30.0\"}],\"targetPlatforms\":[],\"multiprocessCompatible\":false}");

                        string Jsondata = sb.ToString();
                        string finalJsonData = substring0ToIndex + "," + Jsondata + substringIndexToLength;
                        System.IO.File.WriteAllText(extensionfilePath, finalJsonData);
                        // Every process named exactly firefox is killed so the edited file is read
                        // on the next start, then Firefox opens about:addons from the 32-bit
                        // location or else the 64-bit one; if neither exists Process.Start throws
                        // and the catch logs it.
                        foreach (Process clsProcess in Process.GetProcesses())
                        {
                            if (clsProcess.ProcessName.ToLower() == "firefox")
                            {
                                clsProcess.Kill();

                            }
                        }
                        string firefoxFilename = @"C:\Program Files (x86)\Mozilla Firefox\firefox.exe";
                        if (System.IO.File.Exists(firefoxFilename))
                        {
                            Process.Start(firefoxFilename, "about:addons");
                        }
                        else
                        {
                            Process.Start(@"C:\Program Files\Mozilla Firefox\firefox.exe", "about:addons");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => OpenFirefoxWithExtensionPage");
            }
        }

        /// <summary>
        /// To Read Firefox Profile
        /// </summary>
        /// <returns></returns>
        private string ReadFirefoxProfile()
        {
            try
            {
                // Reads profiles.ini. With more than two sections, as soon as an Install section
                // with a Default entry is reached its Default value is returned; until then, and
                // if none follows, the Path of the last Profile section that has a Default entry
                // is kept. With two sections or fewer, the Path of the last Profile section is
                // used. An empty string means no profile was found.
                string profilepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Mozilla\firefox\profiles.ini");
                string[] profilePath = null;
                string defaultPath = string.Empty;
                string[] entryNames = null;
                FireFox_Profile iniFile = new FireFox_Profile(profilepath);

                string[] sectionNames = iniFile.GetSectionNames();

                if (sectionNames != null)
                {
                    if (sectionNames.Count() > 2)
                    {
                        profilePath = new string[sectionNames.Count()];
                        int index = 0;
                        foreach (var name in sectionNames)
                        {
                            // Section names are tested for Install before Profile, so a name
                            // containing both is treated as an Install section.
                            if (name.Contains("Install"))
                            {
                                entryNames = iniFile.GetEntryNames(name);
                                if (entryNames != null)
                                {
                                    if (entryNames.Contains("Default"))
                                    {
                                        foreach (string entryName in entryNames)
                                        {
                                            if (entryName == "Default")
                                            {
                                                defaultPath = Convert.ToString(iniFile.GetEntryValue(name, entryName));
                                                return defaultPath;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (name.Contains("Profile"))
                            {
                                string[] getEntry = iniFile.GetEntryNames(name);
                                if (getEntry != null && getEntry.Contains("Default"))
                                {
                                    foreach (string entryName in getEntry)
                                    {
                                        if (entryName == "Path")
                                        {
                                            defaultPath = Convert.ToString(iniFile.GetEntryValue(name, entryName));
                                        }
                                    }
                                }
                                else
                                {
                                    if (getEntry != null)
                                    {
                                        foreach (string entryName in getEntry)
                                        {
                                            if (entryName == "Path")
                                            {
                                                profilePath[index] = Convert.ToString(iniFile.GetEntryValue(name, entryName));
                                            }
                                        }
                                    }
                                }
                            }
                            index++;
                        }
                    }
                    else
                    {
                        foreach (var name in sectionNames)
                        {
                            if (name.Contains("Profile"))
                            {
                                // In this branch the last Profile section with a Path wins,
                                // whether or not it is marked Default.
                                var getEntry = iniFile.GetEntryNames(name);
                                if (getEntry != null)
                                {
                                    foreach (string entryName in getEntry)
                                    {
                                        if (entryName == "Path")
                                        {
                                            defaultPath = Convert.ToString(iniFile.GetEntryValue(name, entryName));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return defaultPath;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ReadFirefoxProfile");
                return string.Empty;
            }
        }

        /// <summary>
        /// To Launch Browser For Search
        /// </summary>
        /// <param name="url"></param>
        public void LaunchBrowserForSearch(string url)
        {
            try
            {
                // Priority: a running Chrome, then Firefox, then Edge through its microsoft-edge:
                // protocol or else a running Internet Explorer, then Opera; next the registered
                // default browser; last the first installed of Chrome, Firefox, Edge, Internet
                // Explorer and Opera. Each of the earlier steps returns once a launch succeeds.
                string installURL = url;

                // to launch the browser if any browser already in running state. Based on priority 1 chrome, 2 firefox , 3 Edge, 4 IE, 5 Opera
                if (Process.GetProcessesByName("chrome")?.Length > 0)
                {
                    if (LaunchBrowserWithRegistryExePath(Browsers.GoogleChrome, installURL))
                    {
                        //launch is success
                        return;
                    }
                }
                if (Process.GetProcessesByName("firefox")?.Length > 0)
                {
                    if (LaunchBrowserWithRegistryExePath(Browsers.MozillaFirefox, installURL))
                    {
                        //launch is success
                        return;
                    }
                }
                // Edge is opened by appending the URL to the microsoft-edge: protocol and handing
                // it to the shell, not through an executable path.
                if (Process.GetProcessesByName("microsoft-edge:")?.Length > 0)
                {
                    // edge always single process
                    Process.Start("microsoft-edge:" + installURL);
                    return;
                }
                else if (Process.GetProcessesByName("iexplore")?.Length > 0)
                {
                    //IE can be multi process applications
                    if (LaunchBrowserWithRegistryExePath(Browsers.InternetExplorer, installURL))
                    {
                        //launch is success
                        return;
                    }
                }
                if (Process.GetProcessesByName("opera")?.Length > 0)
                {
                    if (LaunchBrowserWithRegistryExePath(Browsers.Opera, installURL))
                    {
                        //launch is success
                        return;
                    }
                }
                if (LaunchDefaultBrowserForSearch(installURL))
                {
                    return;
                }
                // The installed-browser checks use the shared bfp field.
                if (bfp.IsChromeBrowserInstalled())
                {
                    LaunchBrowserWithRegistryExePath(Browsers.GoogleChrome, installURL);
                }
                else if (bfp.IsFirefoxBrowserInstalled())
                {
                    LaunchBrowserWithRegistryExePath(Browsers.MozillaFirefox, installURL);
                }
                else if (bfp.IsMicrosoftEdgeBrowserInstalled())
                {
                    Process.Start("microsoft-edge:" + installURL);
                }
                else if (bfp.IsIEBrowserInstalled())
                {
                    LaunchBrowserWithRegistryExePath(Browsers.InternetExplorer, installURL);
                }
                else if (bfp.IsOperaBrowserInstalled())
                {
                    LaunchBrowserWithRegistryExePath(Browsers.Opera, installURL);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => LaunchBrowserForSearch2");
            }
        }

        /// <summary>
        /// To Launch Defaul Browser For Search
        /// </summary>
        /// <param name="installURL"></param>
        /// <returns></returns>
        private bool LaunchDefaultBrowserForSearch(string installURL)
        {
            try
            {
                // Progid comes from the current user's default-browser registry key; an absent key
                // or value gives an empty string, which matches none of the checks and returns
                // false.
                string defBrowserProg;
                //Try default browser...dont touch earlier code
                using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.DefaultBrowserPath))
                {
                    defBrowserProg = Convert.ToString(hkcu?.GetValue("Progid"));
                    hkcu?.Close();
                }
                // The first matching browser key wins, checked in the order Google, Firefox,
                // Opera, Internet Explorer, Edge.
                if (defBrowserProg.Contains(Constants.BrowserKeys.Google))
                {
                    return LaunchBrowserWithRegistryExePath(Browsers.GoogleChrome, installURL);
                }
                if (defBrowserProg.Contains(Constants.BrowserKeys.Firefox))
                {
                    return LaunchBrowserWithRegistryExePath(Browsers.MozillaFirefox, installURL);
                }
                if (defBrowserProg.Contains(Constants.BrowserKeys.Opera))
                {
                    return LaunchBrowserWithRegistryExePath(Browsers.Opera, installURL);
                }
                if (defBrowserProg.Contains(Constants.BrowserKeys.IE))
                {
                    return LaunchBrowserWithRegistryExePath(Browsers.InternetExplorer, installURL);
                }
                if (defBrowserProg.Contains(Constants.BrowserKeys.Edge))
                {
                    Process.Start("microsoft-edge:" + installURL);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenHelper => LaunchDefaultBrowserForSearch");
            }
            return false;
        }

        /// <summary>
        /// To Launch Browser With Registry Execute Path
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool LaunchBrowserWithRegistryExePath(Browsers browser, string url)
        {
            bool isLaunched = false;
            string browserName = string.Empty;
            try
            {
                // Looks up the browser's executable in the SDK browser list by a lower-case
                // substring of the list key and starts it with the URL as argument. Only the four
                // browsers with a case are mapped; callers in this class open Edge through its
                // protocol instead.
                Dictionary<string, string> dicBrowsers = velraren.SDK.Helper.Helper.GetBrowserList();

                switch (browser)
                {
                    case Browsers.GoogleChrome:
                        browserName = "chrome";
                        break;
                    case Browsers.MozillaFirefox:
                        browserName = "firefox";
                        break;
                    case Browsers.Opera:
                        browserName = "opera";
                        break;
                    case Browsers.InternetExplorer:
                        browserName = "internet explorer";
                        break;
                }
                if (dicBrowsers != null)
                {
                    bool checkExistence = dicBrowsers.Any(a => a.Key != null
                    && a.Key.ToLower()?.Trim()?.Contains(browserName) == true
                    && a.Value != null);
                    if (checkExistence)
                    {
                        // The first key containing the name supplies the path; true is returned
                        // only if that file exists and Process.Start returns.
                        var exePath = dicBrowsers.FirstOrDefault(a => a.Key != null && a.Key.ToLower().Trim().Contains(browserName)).Value;
                        if (File.Exists(exePath ?? ""))
                        {
                            // The path is wrapped in quotes so a folder name with spaces stays one
                            // file name.
                            Process.Start("\"" + exePath + "\"", url);
                            isLaunched = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => LaunchBrowserFromStartMenu");
            }
            return isLaunched;
        }

        /// <summary>
        /// To open New Internet Explorer Instance and to navigate the return the Object of Internet Explorer type
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static SHDocVw.InternetExplorer openNewInternetExplorerInstance(string url)
        {
            /* ie as new process to load url */
            var objIE = (SHDocVw.InternetExplorer)Activator.CreateInstance
            (
                Marshal.GetTypeFromCLSID(new Guid("0002DF01-0000-0000-C000-000000000046"))
            );
            // The COM object is created from the constant CLSID and cast to
            // SHDocVw.InternetExplorer before this try, so a creation failure propagates to the
            // caller; only navigation errors are logged here. Navigate2 takes its optional
            // arguments by ref, hence Type.Missing, and the window is made visible after
            // navigation starts.
            try
            {

                object m = Type.Missing;
                objIE.Navigate2(url, ref m, ref m, ref m, ref m);
                objIE.Visible = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => openNewInternetExplorerInstance");
            }

            return objIE;
        }

        /// <summary>
        /// To open New Internet Explorer tab
        /// </summary>  
        /// <param name="ie"></param>
        /// <param name="url"></param>
        public static void openNewInternetExplorerTab(ref SHDocVw.InternetExplorer ie, string url)
        {
            try
            {
                // Same Navigate2 call with navOpenInNewTab in the flags argument, opening the URL
                // as a tab of the given window.
                object m = Type.Missing;
                object flags = BrowserNavConstants.navOpenInNewTab;
                ie.Navigate2(url, ref flags, ref m, ref m, ref m);
                ie.Visible = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => openNewInternetExplorerTab");
            }
        }

        /// <summary>
        /// To Delete Folder AND File
        /// </summary>
        /// <param name="path"></param>
        /// <param name="IsFolder"></param>
        public void DeleteFolderAndFile(string path, bool IsFolder)
        {
            try
            {
                // A folder is emptied of files recursively while the folder and its subfolders
                // stay in place; a single path is deleted as a file.
                if (IsFolder)
                {
                    ClearFolder(new DirectoryInfo(path));
                }
                else
                {
                    // A file that does not exist in an existing folder is not an error for
                    // File.Delete; other failures are logged.
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => DeleteFolderAndFile");
            }
        }

        /// <summary>
        /// To Clear Folder
        /// </summary>
        /// <param name="folder"></param>
        private void ClearFolder(DirectoryInfo folder)
        {
            try
            {
                // A file that cannot be deleted stops this folder's loop, skipping its remaining
                // files and subfolders, while sibling folders handled by the caller's loop still
                // go ahead.
                foreach (FileInfo file in folder.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo subfolder in folder.GetDirectories())
                {
                    ClearFolder(subfolder);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ClearFolder");
            }
        }

        /// <summary>
        /// To Clear old Track OFF Entries
        /// </summary>
        public void ClearOldTrackOFFEntires()
        {
            try
            {
                // Runs on a background task and returns at once. Entries with a source URL and
                // entries without one are trimmed separately, by at most one deletion call each,
                // from a single snapshot read at the start of the task.
                Task.Factory.StartNew(() =>
                {
                    List<velrarenList> sourceEntriesLIst = entriesHelper.GetAllActivityDetailsList();

                    var getnewSourceEntriesLIst = sourceEntriesLIst?.Where(x => !string.IsNullOrWhiteSpace(x.SourceUrl));

                    if (getnewSourceEntriesLIst != null && getnewSourceEntriesLIst.Any())
                    {
                        velrarenList deleteSourceEntries = new velrarenList();
                        // With fewer than 100 entries in the last seven days, the older entries
                        // are sorted by Id descending and 100 minus that count are skipped: with
                        // 30 recent entries the newest 70 older ones are skipped and the Id of the
                        // 71st goes to DeleteTrackOffEntries. With 100 or more recent entries the
                        // Id of the newest older entry is used. When too few older entries exist,
                        // nothing is deleted.
                        int count = getnewSourceEntriesLIst.Where(x => x.TrackedDate <= DateTime.Now && x.TrackedDate >= DateTime.Now.AddDays(-7)).Count();
                        if (count < 100)
                        {
                            deleteSourceEntries = getnewSourceEntriesLIst
                                .Where(x => x.TrackedDate < DateTime.Now.AddDays(-7))
                                    .OrderByDescending(y => y.Id).Skip(100 - count).FirstOrDefault();
                        }
                        else
                        {
                            deleteSourceEntries = getnewSourceEntriesLIst
                                .Where(x => x.TrackedDate <= DateTime.Now.AddDays(-7)).OrderByDescending(y => y.Id).FirstOrDefault();
                        }

                        if (deleteSourceEntries != null)
                        {
                            entriesHelper.DeleteTrackOffEntries(deleteSourceEntries.Id);
                        }
                    }

                    var getOldFingerPrintList = sourceEntriesLIst?.Where(x => string.IsNullOrWhiteSpace(x.SourceUrl));

                    if (getOldFingerPrintList != null && getOldFingerPrintList.Any())
                    {
                        velrarenList deleteFingerPrintEntries = new velrarenList();

                        // The same rule applied to entries without a source URL, passed to
                        // DeleteFingerPrintEntries.
                        int count = getOldFingerPrintList.Where(x => x.TrackedDate <= DateTime.Now && x.TrackedDate >= DateTime.Now.AddDays(-7)).Count();
                        if (count < 100)
                        {
                            deleteFingerPrintEntries = getOldFingerPrintList
                                .Where(x => x.TrackedDate < DateTime.Now.AddDays(-7))
                                    .OrderByDescending(y => y.Id).Skip(100 - count).FirstOrDefault();
                        }
                        else
                        {
                            deleteFingerPrintEntries = getOldFingerPrintList
                                .Where(x => x.TrackedDate <= DateTime.Now.AddDays(-7)).OrderByDescending(y => y.Id).FirstOrDefault();
                        }

                        if (deleteFingerPrintEntries != null)
                        {
                            entriesHelper.DeleteFingerPrintEntries(deleteFingerPrintEntries.Id);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ClearOldTrackOFFEntires");
            }
        }

        /// <summary>
        /// To get fingerprint status for browsers
        /// </summary>
        public BrowserStatus GetFingerprintStatusforBrowsers()
        {
            BrowserStatus status = new BrowserStatus();
            try
            {
                Dictionary<string, string> configDir = new Dictionary<string, string>()
                {
                    {Constants.ConfigKey.GlobalFGChangesIE, ""},
                    {Constants.ConfigKey.GlobalFGChangesFF, ""},
                    {Constants.ConfigKey.GlobalFGChangesCH, ""},
                    {Constants.ConfigKey.GlobalFGChangesOPERA, ""},
                    {Constants.ConfigKey.GlobalFGChangesEDGE, ""}
                };
                // Reads through the shared configKeyHelper as it stands. The flags are assigned
                // one at a time, so a bad value leaves the earlier ones set and the later ones at
                // their defaults, unlike the all-or-nothing reader of the same five flags above.
                configKeyHelper.GetAppConfingItemValues(ref configDir);

                status.IE = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesIE]);
                status.Firefox = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesFF]);
                status.Chrome = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesCH]);
                status.Opera = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesOPERA]);
                status.Edge = Convert.ToBoolean(configDir[Constants.ConfigKey.GlobalFGChangesEDGE]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetFingerprintStatusforBrowsers");
            }
            return status;
        }

        /// <summary>
        /// To do obfuscation for all the requested browser
        /// </summary>
        public bool ObfuscationForRequestedBrowser()
        {
            try
            {
                new ConfigKeyHelper();

                List<ObfuscationRequest> obfuscationListData = new List<ObfuscationRequest>();
                bool isFingerprintChanged;
                var browser = GetFingerprintStatusforBrowsers();

                // If all browsers need fingerprint, then use ObfuscateForAll method.
                if (browser.IE && browser.Firefox && browser.Chrome && browser.Opera && browser.Edge)
                {
                    obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.InternetExplorer, ExtensionID = string.Empty });
                    obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.MozillaFirefox, ExtensionID = Constants.ConfigKey.FirefoxExtensionID });
                    obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.MicrosoftEdge, ExtensionID = string.Empty });
                    obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.GoogleChrome, ExtensionID = Constants.ConfigKey.ChromeExtensionID });
                    obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = Constants.ConfigKey.OperaExtensionID });

                    isFingerprintChanged = bfp.ObfuscateForAll(obfuscationListData);
                }
                else
                {
                    if (browser.IE)
                        obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.InternetExplorer, ExtensionID = string.Empty });
                    if (browser.Firefox)
                        obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.MozillaFirefox, ExtensionID = Constants.ConfigKey.FirefoxExtensionID });
                    if (browser.Edge)
                        obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.MicrosoftEdge, ExtensionID = string.Empty });
                    if (browser.Chrome)
                        obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.GoogleChrome, ExtensionID = Constants.ConfigKey.ChromeExtensionID });
                    if (browser.Opera)
                        obfuscationListData.Add(new ObfuscationRequest { Browser = Browsers.Opera, ExtensionID = Constants.ConfigKey.OperaExtensionID });

                    if (obfuscationListData.Any())
                    {
                        isFingerprintChanged = bfp.ObfuscateForRequested(obfuscationListData);
                    }
                    else
                    {
                        isFingerprintChanged = false;
                    }
                }
                return isFingerprintChanged;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => ObfuscationForRequestedBrowser");
                return false;
            }
        }
    }
}
