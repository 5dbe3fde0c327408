/*
 * Seeds the local configuration database at startup with default keys, table columns and tables,
 * and picks the set by product edition. Create_and_Update_DBEntries runs the common step and then
 * at most one edition-specific method. Each of these builds a dictionary of key/default pairs and
 * passes every pair to Create_or_Update_ConfigKey. That method writes only into keys that are
 * still empty, except that listed date keys get a fresh epoch value when their stored text passes
 * a date-format check. The common step must come first, because it fills the date-key set the
 * writer reads and gives ActivationKey the "null" default that two editions inspect. Each method
 * catches and logs its own exceptions, so a failure halts only the rest of that method.
 */
using PrivacyCore;
using PrivacyCore.Helper;
using static PrivacyCore.Models.Constants;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PrivacyAppHelper.Helper
{
    /// <summary>
    /// Static and stateful: the fields below are shared by every call, so seeding is meant to run
    /// as one sequence, not from several threads at once.
    /// </summary>
    public static class EnsureDBEntriesHelper
    {
        /// <summary>
        /// Each edition method assigns a new dictionary here before filling it, so after seeding it
        /// holds only the pairs of the last edition that ran. A key added twice makes
        /// Dictionary.Add throw, which skips that edition's whole write loop.
        /// </summary>
        static Dictionary<string, string> configKeys;
        /// <summary>
        /// Keys whose stored value may be replaced even when it is already present; any key not
        /// listed here keeps whatever non-empty value it has.
        /// </summary>
        static string[] dateKeyNames = new string[] {
                     ConfigKey.TrackingAttemptsCleared_Month,
                     ConfigKey.TrackingAttemptsCleared_Today,
                     ConfigKey.TrackingAttemptsCleared_Week,
                     ConfigKey.TrackingAttemptsCleared_Year,
                     ConfigKey.EpochAtTimerTrackingIDChangedAt,
                     ConfigKey.InstallDate,
                     ConfigKey.ActivatedLastUpdatedOn
                 };
        /// <summary>
        /// Empty until EnsureCommonDBEntries copies dateKeyNames into it. If that method throws
        /// before the copy, no key is treated as a date key and the edition branches only fill
        /// empty keys.
        /// </summary>
        static StringCollection dateKeys = new StringCollection();
        /// <summary>
        /// Scratch holder for the value read in Create_or_Update_ConfigKey; no other member reads
        /// it.
        /// </summary>
        static string keyValue;

        /// <summary>
        /// Entry point for seeding. The common entries are written first, then the branch for the
        /// given edition; a Products value without a case gets only the common entries.
        /// </summary>
        public static void Create_and_Update_DBEntries(Products products)
        {
            // Must precede the switch, because it populates dateKeys and defaults ActivationKey to
            // "null", both of which the edition branches depend on.
            EnsureCommonDBEntries();
            switch (products)
            {
                case Products.EllaLio:
                    EnsureEllaLioDBEntries();
                    break;
                case Products.VelrarenSecureBrowser:
                    EnsureVelrarenDBEntries();
                    break;
                case Products.MIDALINSecureBrowser:
                    EnsureAVGDBEntries();
                    break;
                case Products.PrivacyGuardian:
                    EnsurePrivacyGuardianDBEntries();
                    break;
                case Products.EvviriaSecureBrowser:
                    EnsureEvviriaDBEntries();
                    break;
                default:
                    break;
            }
        }

        static void EnsureCommonDBEntries()
        {
            try
            {
                // Adds the column only when it is missing, so rerunning on an existing database
                // leaves the schema unchanged.
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("UA_Intercept", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                // Instance is dereferenced without a null check here, unlike the surrounding
                // calls, so a missing core instance throws at this line and lands in the catch
                // below. That skips every later column and key in this method.
                if (PrivacyCore.PrivacyCore.Instance.InterceptHelper.ResetUAInterceptForBrowsers())
                {
                    // When the helper reports a reset, a blank intercept row with all flags false
                    // is saved for each browser. The browser set depends on Program.AppName rather
                    // than on the products argument.
                    PrivacyCore.PrivacyCore.Instance?.InterceptHelper?.Save(string.Empty, string.Empty, false, false, false, Browsers.ALL);
                    PrivacyCore.PrivacyCore.Instance?.InterceptHelper?.Save(string.Empty, string.Empty, false, false, false, Browsers.CH);
                    PrivacyCore.PrivacyCore.Instance?.InterceptHelper?.Save(string.Empty, string.Empty, false, false, false, Browsers.FF);
                    // Only these two editions get blank IE and OH rows as well; every other
                    // edition stops after ALL, CH and FF.
                    if (Program.AppName == Products.EllaLio || Program.AppName == Products.PrivacyGuardian)
                    {
                        PrivacyCore.PrivacyCore.Instance?.InterceptHelper?.Save(string.Empty, string.Empty, false, false, false, Browsers.IE);
                        PrivacyCore.PrivacyCore.Instance?.InterceptHelper?.Save(string.Empty, string.Empty, false, false, false, Browsers.OH);
                    }
                }
                // Columns passed false get a literal default, such as "1", "'generic'", "-1" or
                // "-999". Those passed true get an empty string.
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "IsBlocked", "BIT", false, "1");
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "Category", "NVARCHAR(64)", false, "'generic'");
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "TrackingScore", "NVARCHAR(32)", true, string.Empty);
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "AvatarId", "INT", false, "-1");
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "AvatarName", "nvarchar(256)", false, "-999");

                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateFieldIfNotExists("EllaLioEntries", "TrackersLost", "INT", false, "-1");
                // Values are stored as written, including mixed casing such as "True" and "false".
                // The four TrackingAttemptsCleared entries all take the same current-time epoch
                // and are date keys, so they can be refreshed on later runs.
                Dictionary<string, string> commonConfigKeys = new Dictionary<string, string> {
                    {ConfigKey.FontPath, @"\Resources\Fonts"},
                    {ConfigKey.ActivationKey, @"null"},
                    {ConfigKey.CookiesLastCleared,@"Never"},
                    {ConfigKey.EnabledSchedCookieClearing,"false"},
                    {ConfigKey.GlobalFGChangesEDGE, "false"},
                    {ConfigKey.GlobalFGChangesOPERA, "false"},
                    {ConfigKey.HasSeenHowTo,"True"},
                    {ConfigKey.isEllaLioElite, "false"},
                    {ConfigKey.LastShownTrackingActivityID,"0"},
                    {ConfigKey.MinimizedAtStart, "False"},
                    {ConfigKey.SeeTrackingAttempts,"false"},
                    {ConfigKey.sent30DayEmail,"True"},
                    {ConfigKey.TotalCookiesCleared,"0"},
                    {ConfigKey.TrackingAttemptInterval,TrackingAttemptFrequency.Minutes.String()},
                    {ConfigKey.TrackingAttemptsBlocked_Month,"0"},
                    {ConfigKey.TrackingAttemptsBlocked_Today,"0"},
                    {ConfigKey.TrackingAttemptsBlocked_Total,"0"},
                    {ConfigKey.TrackingAttemptsBlocked_Week,"0"},
                    {ConfigKey.TrackingAttemptsBlocked_Year,"0"},
                    {ConfigKey.TrackingAttemptsCleared_Month,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    {ConfigKey.TrackingAttemptsCleared_Today,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    {ConfigKey.TrackingAttemptsCleared_Week,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    {ConfigKey.TrackingAttemptsCleared_Year,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())}
                };
                // Fills the date-key set before the first write so Create_or_Update_ConfigKey can
                // recognise date keys. StringCollection keeps duplicates if this runs again, and
                // Contains still answers correctly.
                dateKeys.AddRange(dateKeyNames);
                // Every pair goes through the same conditional writer; an exception thrown by it
                // is caught there, so one bad key does not stop the rest.
                foreach (var item in commonConfigKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }

            }
            catch (Exception ex)
            {
                // Any failure earlier in the method ends up here and is logged, and nothing is
                // rethrown to the caller.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Writes value into key only when the stored value is null or empty. An existing value is
        /// kept unless the key is a date key whose value ValidateValueToDateFormat accepts.
        /// Example: CookiesLastCleared holding "Never" stays as it is, while
        /// TrackingAttemptsCleared_Week holding a value that the date check accepts is overwritten
        /// with the current epoch string.
        /// </summary>
        static void Create_or_Update_ConfigKey(string key, string value)
        {
            try
            {
                // If the core instance or its ConfigHelper is null, GetValue yields null, so this
                // branch is taken. The write that follows then does nothing because of the same
                // null-conditional chain.
                if (string.IsNullOrEmpty(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(key)))
                {
                    // The literal text "null" counts as a real value here, so keys seeded with
                    // "null" are never refilled on later runs.
                    PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(key, value);
                }
                else
                {
                    // Only keys listed in dateKeys reach the refresh path; all other populated
                    // keys are left untouched.
                    if (dateKeys.Contains(key))
                    {
                        // The value is read a second time into the shared keyValue field rather
                        // than reusing the first read.
                        keyValue = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(key);
                        if (!string.IsNullOrEmpty(keyValue))
                        {
                            // HasValue means the stored text parsed in the accepted date format.
                            // Only then is it replaced with the supplied value, which for date
                            // keys is an epoch number computed from Program.currentDateTime.
                            if (PrivacyCore.Helper.Generic.ValidateValueToDateFormat(keyValue).HasValue)
                            {
                                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(key, value);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors for a single key are logged here, so the caller's loop moves on to the
                // next pair.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Creates the two tables used by email monitoring. CreateTableIfNotExists leaves existing
        /// tables alone, so this is repeatable. It is public and is also called from the EllaLio
        /// seeding.
        /// </summary>
        public static void EnsureDWSEntries()
        {
            // Both tables share one try block, so if creating ScanEmailReports throws,
            // EmailMonitoring is not attempted on this run.
            try
            {
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateTableIfNotExists("ScanEmailReports");
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.CreateTableIfNotExists("EmailMonitoring");
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        static void EnsureEllaLioDBEntries()
        {
            try
            {
                // Creates the email-monitoring tables before any keys are seeded; a failure there
                // is logged inside EnsureDWSEntries and does not stop this method.
                EnsureDWSEntries();
                // Replaces the shared dictionary. EpochAtTimerTrackingIDChangedAt is a date key,
                // so its stored value can be refreshed to the current epoch on later runs.
                configKeys = new Dictionary<string, string>
                {
                    { ConfigKey.AllowHttpsTracking, "true"},
                    { ConfigKey.BasicCallout,"false"},
                    { ConfigKey.ClearCookiesInterval, "168"},
                    { ConfigKey.ClearDataSelectionSetting, "null"},
                    { ConfigKey.CommandArgs,"-action=getappinfront"},
                    {ConfigKey.CookieClearedByWeek,"0" },
                    {ConfigKey.CookieClearedToday ,"-1"},
                    {ConfigKey.CookieClearIntervalCH,"0"},
                    {ConfigKey.CookieClearIntervalEdge,"0"},
                    {ConfigKey.CookieClearIntervalFF,"0"},
                    {ConfigKey.CookieClearIntervalIE,"0"},
                    {ConfigKey.CookieClearIntervalOpera,"0"},
                    {ConfigKey.DWSEmailMonitor,"null"},
                    {ConfigKey.DWSEmailMonitoringEnabled,"false"},
                    {ConfigKey.DWSEmailVerificationStatus,"Empty"},
                    {ConfigKey.DWSEpochAtVerificationEmailSent,"0"},
                    {ConfigKey.DWSFirstLoad,"1"},
                    {ConfigKey.DWSLastEmailVerified,"null"},
                    {ConfigKey.DWSNewIntalled,"false"},
                    { ConfigKey.EliteCallout,"false"},
                    {ConfigKey.EpochAtTimerTrackingIDChangedAt,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    {ConfigKey.EpochInstalledDate,"null"},
                    { ConfigKey.FreemiumCallout,"false"},
                    { ConfigKey.FreemiumCookieClearCount,"0"},
                    {ConfigKey.FreemiumObfuscationCount, "0"},
                    {ConfigKey.IsSaveMySetting, "false"},
                    {ConfigKey.IsVPNToConnectAtStart, "false"},
                    {ConfigKey.IsVPNToConsider, "true"},
                    {ConfigKey.NextTrackingIDChangeIn, "30"},
                    {ConfigKey.OnBoardingSteps, "Done"}
                };
                // ActivationKey was defaulted to "null" by the common step, so on a fresh database
                // this gives "false". Since the writer fills only empty keys,
                // ResellerCalloutSuccess keeps its first value even if activation changes later.
                if (string.IsNullOrEmpty(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.ActivationKey)) || PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.ActivationKey) == "null")
                {
                    configKeys.Add(ConfigKey.ResellerCalloutSuccess, "false");
                }
                else
                {
                    configKeys.Add(ConfigKey.ResellerCalloutSuccess, "true");
                }
                // These keys are added after the conditional so the whole set is complete before
                // the single write loop; reusing a key already in the initializer would throw and
                // skip the loop.
                configKeys.Add(ConfigKey.RestoreBackupData,"Done");
                configKeys.Add(ConfigKey.ScheduleClearCookiesCH, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesEdge, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesFF, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesIE, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesOpera, "false");
                configKeys.Add(ConfigKey.SessionDataEncrypted,"0");
                configKeys.Add(ConfigKey.StartEllaLioAtBoot,"True");
                configKeys.Add(ConfigKey.TotalDataEncrypted,"0");
                // One default instance is serialised four times, so all four per-browser tracking
                // details start with identical JSON.
                ObfuscationAvatarDetails obfuscationAvatarDetails = new ObfuscationAvatarDetails();
                configKeys.Add(ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
                configKeys.Add(ConfigKey.UserEmail, "");
                configKeys.Add(ConfigKey.VPNEndpointSelected, "null");
                configKeys.Add(ConfigKey.VpnNetworkState,"0");
                // Each pair is written only if the key is empty, apart from date keys handled by
                // Create_or_Update_ConfigKey.
                foreach (KeyValuePair<string, string> item in configKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                // A duplicate key, a serialisation error or a core failure during the dictionary
                // build lands here, and no key from this edition is written.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Seeds the Velraren edition's keys after the common ones, using the same fill-if-empty
        /// loop.
        /// </summary>
        static void EnsureVelrarenDBEntries()
        {
            try
            {
                // AllowHttpsTracking defaults to the text "null" here, but to "true" in EllaLio
                // and PrivacyGuardian. The stored value's meaning therefore depends on the
                // edition.
                configKeys = new Dictionary<string, string>
                {
                    {ConfigKey.FFPluginPath, @"\Resources\Plugins"},
                    {ConfigKey.AllowHttpsTracking, "null"},
                    {ConfigKey.BasicCalloutSuccess,"false"},
                    {ConfigKey.ClearDataSelectionSetting, "null"},
                    {ConfigKey.CommandArgs,"-action=getappinfront"},
                    {ConfigKey.CookieClearedByWeek,"0" },
                    {ConfigKey.CookieClearIntervalCH,"0"},
                    {ConfigKey.CookieClearIntervalEdge,"0"},
                    {ConfigKey.CookieClearIntervalFF,"0"},
                    {ConfigKey.CookieClearIntervalIE,"0"},
                    {ConfigKey.CookieClearIntervalOpera,"0"},
                    {ConfigKey.EliteCalloutSuccess,"false"},
                    {ConfigKey.epochAtLicenseActivate,"0"},
                    {ConfigKey.epochAtLicenseDisabled,"0"},
                    {ConfigKey.FreeCalloutSuccess,"false"},
                    {ConfigKey.InstallDate,Program.currentDateTime.LocalToEpochNoNull().ToInt().String()},
                    {ConfigKey.IsSaveMySetting, "false"},
                    {ConfigKey.StartVelrarenAtBoot,"True"},
                    {ConfigKey.TrackingAttemptsBlocked_CurrentID, "0"}
                };
                // Shares the four per-browser tracking defaults with the other editions,
                // serialised from a fresh default instance.
                ObfuscationAvatarDetails obfuscationAvatarDetails = new ObfuscationAvatarDetails();
                configKeys.Add(ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(obfuscationAvatarDetails));

                // InstallDate is both a date key and an epoch value truncated through ToInt, so a
                // stored date-format install date is replaced with the current epoch on the next
                // run.
                foreach (KeyValuePair<string, string> item in configKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or writing is logged, and the remaining keys of this
                // edition are skipped.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Runs for MIDALINSecureBrowser. Unlike the other editions it seeds a data-clearing
        /// selection per browser, plus ActivatedLastUpdatedOn and InstallDate, both of which are
        /// date keys.
        /// </summary>
        static void EnsureAVGDBEntries()
        {
            try
            {
                // Both date keys use the current epoch truncated through ToInt, while the common
                // TrackingAttemptsCleared keys use Convert.ToString on the untruncated epoch.
                configKeys = new Dictionary<string, string>
                {
                    { ConfigKey.FFPluginPath,@"\Resources\Plugins"},
                    { ConfigKey.ActivatedLastUpdatedOn,Program.currentDateTime.LocalToEpochNoNull().ToInt().String()},
                    { ConfigKey.AllowHttpsTracking,"null"},
                    { ConfigKey.BasicCalloutSuccess,"false"},
                    { ConfigKey.ClearDataSelectionSettingAll, "null"},
                    { ConfigKey.ClearDataSelectionSettingCH, "null"},
                    { ConfigKey.ClearDataSelectionSettingFF,"null"},
                    { ConfigKey.ClearDataSelectionSettingIE,"null"},
                    { ConfigKey.ClearDataSelectionSettingEdge,"null"},
                    { ConfigKey.ClearDataSelectionSettingOpera,"null"},
                    { ConfigKey.CookieClearedByWeek,"0"},
                    { ConfigKey.CookieClearedToday,"0"},
                    { ConfigKey.CookieClearIntervalCH,"0"},
                    { ConfigKey.CookieClearIntervalEdge,"0"},
                    { ConfigKey.CookieClearIntervalFF,"0"},
                    { ConfigKey.CookieClearIntervalIE,"0"},
                    { ConfigKey.CookieClearIntervalOpera,"0"},
                    { ConfigKey.EliteCalloutSuccess,"false"},
                    { ConfigKey.EnableDigitalFingerprintObfuscation,"true"},
                    { ConfigKey.FreeCalloutSuccess,"false"},
                    { ConfigKey.InstallDate,Program.currentDateTime.LocalToEpochNoNull().ToInt().String()}, 
                    { ConfigKey.IsSaveMySetting,"false"},
                    { ConfigKey.LastProtectionTime,"0"},
                    { ConfigKey.LastTrackingCheck,"null"},
                    { ConfigKey.LastSixDaysData,"null"},
                    { ConfigKey.LastSixMonthsData,"null"},
                    { ConfigKey.NextTrackingIDChangeIn,"30"},
                    { ConfigKey.NotifyAboutSoftwareUpdates,"true"},
                    { ConfigKey.StartMIDALINAtBoot,"True"},
                    { ConfigKey.TrackingAttemptsBlocked_Yesterday,"0"},
                    {ConfigKey.TrackingAttemptsBlocked_CurrentID, "0"}
                };
                // The same per-browser tracking defaults as the other editions, serialised from
                // one default instance.
                ObfuscationAvatarDetails obfuscationAvatarDetails = new ObfuscationAvatarDetails();
                configKeys.Add(ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                // Writes each pair through the fill-if-empty writer, so existing user values for
                // these keys survive.
                foreach (KeyValuePair<string, string> item in configKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                // Logs the failure; an exception thrown while building the dictionary means
                // nothing from this edition is written.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Seeds PrivacyGuardian defaults after the common step has run.
        /// </summary>
        static void EnsurePrivacyGuardianDBEntries()
        {
            try
            {
                // This edition seeds StartEllaLioAtBoot rather than a key of its own.
                // IsVPNToConsider defaults to "false" here, unlike the other editions.
                configKeys = new Dictionary<string, string>
                {
                    { ConfigKey.FFPluginPath,@"\Resources\Plugins"},
                    { ConfigKey.BasicCalloutSuccess,"false"},
                    { ConfigKey.ClearCookiesInterval, "168"},
                    {ConfigKey.EliteCalloutSuccess,"false"},
                    {ConfigKey.FreeCalloutSuccess,"false"},
                    { ConfigKey.IsVPNToConsider,"false"},
                    { ConfigKey.ScheduleClearCookiesCH, "false"},
                    { ConfigKey.ScheduleClearCookiesEdge, "false"},
                    { ConfigKey.ScheduleClearCookiesFF, "false"},
                    { ConfigKey.ScheduleClearCookiesIE, "false"},
                    { ConfigKey.ScheduleClearCookiesOpera, "false"},
                    {ConfigKey.StartEllaLioAtBoot,"True"},
                    {ConfigKey.UserEmail, ""},
                    { ConfigKey.AllowHttpsTracking, "true"},
                    { ConfigKey.CommandArgs,"-action=getappinfront"},
                    {ConfigKey.CookieClearedByWeek,"0" },
                    {ConfigKey.CookieClearedToday ,"-1"},
                    {ConfigKey.EpochAtTimerTrackingIDChangedAt,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    {ConfigKey.IsSaveMySetting, "false"},
                    {ConfigKey.NextTrackingIDChangeIn, "30"},
                    {ConfigKey.OnBoardingSteps, "Done"}
                };
                // The tracking-detail JSON and the CurrentID counter are added after the
                // initializer; adding either there as well would throw and skip the loop.
                ObfuscationAvatarDetails obfuscationAvatarDetails = new ObfuscationAvatarDetails();
                configKeys.Add(ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
                // EpochAtTimerTrackingIDChangedAt is the only date key in this set, so it is the
                // only entry that can be overwritten once present.
                foreach (KeyValuePair<string, string> item in configKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                // Any failure in this edition is logged and the remaining entries are not written.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// This mirrors the EllaLio seeding, without the DWS tables and with fewer keys.
        /// </summary>
        static void EnsureEvviriaDBEntries()
        {
            try
            {
                // Unlike the EllaLio branch, AllowHttpsTracking is not seeded here, and
                // EnsureDWSEntries is not called.
                configKeys = new Dictionary<string, string>
                {
                    { ConfigKey.BasicCallout,"false"},
                    { ConfigKey.ClearCookiesInterval, "168"},
                    { ConfigKey.ClearDataSelectionSetting, "null"},
                    { ConfigKey.CommandArgs,"-action=getappinfront"},
                    {ConfigKey.CookieClearedByWeek,"0" },
                    {ConfigKey.CookieClearIntervalCH,"0"},
                    {ConfigKey.CookieClearIntervalEdge,"0"},
                    {ConfigKey.CookieClearIntervalFF,"0"},
                    {ConfigKey.CookieClearIntervalIE,"0"},
                    {ConfigKey.CookieClearIntervalOpera,"0"},
                    {ConfigKey.EliteCallout,"false"},
                    {ConfigKey.EpochAtTimerTrackingIDChangedAt,Convert.ToString(Program.currentDateTime.LocalToEpochNoNull())},
                    { ConfigKey.FreemiumCallout,"false"},
                    { ConfigKey.FreemiumCookieClearCount,"0"},
                    {ConfigKey.FreemiumObfuscationCount, "0"},
                    {ConfigKey.IsSaveMySetting, "false"},
                    {ConfigKey.IsVPNToConnectAtStart, "false"},
                    {ConfigKey.IsVPNToConsider, "true"},
                    {ConfigKey.NextTrackingIDChangeIn, "30"},
                    {ConfigKey.OnBoardingSteps, "Done"}
                };
                // Same activation rule as the EllaLio branch. An empty ActivationKey or the
                // literal "null" gives "false", and the result is written only if the key is still
                // empty.
                if (string.IsNullOrEmpty(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.ActivationKey)) || PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.ActivationKey) == "null")
                {
                    configKeys.Add(ConfigKey.ResellerCalloutSuccess, "false");
                }
                else
                {
                    configKeys.Add(ConfigKey.ResellerCalloutSuccess, "true");
                }
                // The remaining defaults are added after the activation check so the set is
                // complete before the single write loop.
                configKeys.Add(ConfigKey.ScheduleClearCookiesCH, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesEdge, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesFF, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesIE, "false");
                configKeys.Add(ConfigKey.ScheduleClearCookiesOpera, "false");
                configKeys.Add(ConfigKey.SessionDataEncrypted, "0");
                configKeys.Add(ConfigKey.StartEllaLioAtBoot, "True");
                configKeys.Add(ConfigKey.TotalDataEncrypted, "0");
                // Four identical default JSON strings, one per browser, from a single default
                // instance.
                ObfuscationAvatarDetails obfuscationAvatarDetails = new ObfuscationAvatarDetails();
                configKeys.Add(ConfigKey.TrackignDetailsAutomatic, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsChrome, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsFirefox, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackignDetailsOpera, JsonConvert.SerializeObject(obfuscationAvatarDetails));
                configKeys.Add(ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
                configKeys.Add(ConfigKey.UserEmail, "");
                configKeys.Add(ConfigKey.VPNEndpointSelected, "null");
                configKeys.Add(ConfigKey.VpnNetworkState, "0");
                // Only empty keys are filled, and EpochAtTimerTrackingIDChangedAt is the one date
                // key that may be refreshed.
                foreach (KeyValuePair<string, string> item in configKeys)
                {
                    Create_or_Update_ConfigKey(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, and the caller continues as if seeding had finished.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
    }
}
