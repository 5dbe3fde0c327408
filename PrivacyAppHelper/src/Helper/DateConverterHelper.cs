/*
 * Converts stored date values to epoch format for one product. It logs, runs
 * CheckappInstance.CheckappInstanceToCloseApp, then runs the shared conversion and then the one
 * chosen by the products argument, in that order. Each conversion method catches and logs its own
 * exceptions. A failure inside one method skips only that method's remaining calls, so a
 * shared-step failure still lets the product step run. An exception from the close check or the
 * log call skips both conversions, because they share the outer try.
 */
using static PrivacyCore.Models.Constants;
using System;
using System.Collections;

namespace PrivacyAppHelper.Helper
{
    public static class DateConverterHelper
    {
        /// <summary>
        /// A Products value not matched by the switch gets only the shared conversion. The log
        /// message names Program.AppName, while the switch branches on the products argument.
        /// </summary>
        public static void ConvertDateToEpochFormat(Products products)
        {
            try
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info(Environment.NewLine + String.Format("First to close the running application of {0}", Program.AppName.Value));
                CheckappInstance.CheckappInstanceToCloseApp();

                Common_ConvertDateToEpochFormat();
                switch (products)
                {
                    case Products.EllaLio: EllaLio_ConvertDateToEpochFormat(); break;
                    case Products.Velraren: Velraren_ConvertDateToEpochFormat(); break;
                    case Products.MIDALIN: MIDALIN_ConvertDateToEpochFormat(); break;
                    case Products.PrivacyGuardian: PrivacyGuardian_ConvertDateToEpochFormat(); break;
                    default: break;
                }
              
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        /// <summary>
        /// Converts values every product shares: the HKLM install date, the cookie and
        /// tracking-cleared settings, and the EllaLio entry dates in the database.
        /// </summary>
        private static void Common_ConvertDateToEpochFormat()
        {
            try {
                Generic.SetNewHKLMRegistryKeyToEpoch(new ArrayList { HKLMRegistryKey.InstallDate });
                Generic.UpdateConfigKeyValueToEpoch(new ArrayList { ConfigKey.CookiesLastCleared, ConfigKey.TrackingAttemptsCleared_Month, ConfigKey.TrackingAttemptsCleared_Today, ConfigKey.TrackingAttemptsCleared_Week, ConfigKey.TrackingAttemptsCleared_Year });

                // Changes the column type from "datetime" to "NVARCHAR(64)" before the entries are
                // rewritten, so the rewrite below works on the altered column. If the alter
                // throws, the rewrite is skipped.
                PrivacyCore.PrivacyCore.Instance.CommonDbHelper.AlterTableColumn(DBTables.EllaLioEntries, EllaLioEntryKey.EllaLioEntryDate, "datetime", "NVARCHAR(64)");
                Generic.UpdateTrackingEntriesKeyValueToEpoch(EllaLioEntryKey.EllaLioEntryDate);
            } catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
            
        }

        /// <summary>
        /// Converts the HKLM key first and then the HKCU keys. If the HKLM call throws, none of the
        /// HKCU keys are converted.
        /// </summary>
        private static void EllaLio_ConvertDateToEpochFormat()
        {
            try {
                Generic.SetNewHKLMRegistryKeyToEpoch(new ArrayList { HKLMRegistryKey.EllaLioInstalledDate });
                Generic.SetNewHKCURegistryKeyToEpoch(new ArrayList { HKCURegistryKey.EllaLio, HKCURegistryKey.EllaLioInstalledDate });
            } catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }

        }
        /// <summary>
        /// The HKCU list pairs PrivacyGuardian with talneniaInstalledDate. An exception from the
        /// HKLM call leaves both unconverted.
        /// </summary>
        private static void PrivacyGuardian_ConvertDateToEpochFormat()
        {
            try
            {
                Generic.SetNewHKLMRegistryKeyToEpoch(new ArrayList { HKLMRegistryKey.PrivacyGuardianInstalledDate });
                Generic.SetNewHKCURegistryKeyToEpoch(new ArrayList { HKCURegistryKey.PrivacyGuardian, HKCURegistryKey.talneniaInstalledDate });
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        private static void Velraren_ConvertDateToEpochFormat()
        {
            try {
                Generic.SetNewHKLMRegistryKeyToEpoch(new ArrayList { HKLMRegistryKey.VelrarenAntiTrackPremiumInstalledDate });
                // Velraren also converts the EllaLio HKCU value and its own config InstallDate.
                Generic.SetNewHKCURegistryKeyToEpoch(new ArrayList { HKCURegistryKey.VelrarenIDProtection, HKCURegistryKey.EllaLio, HKCURegistryKey.velrarenInstalledDate });
                // Runs last, so any registry failure above leaves the config InstallDate
                // unconverted.
                Generic.UpdateConfigKeyValueToEpoch(new ArrayList { ConfigKey.InstallDate });
            } catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        private static void MIDALIN_ConvertDateToEpochFormat()
        {
            try {
                Generic.SetNewHKLMRegistryKeyToEpoch(new ArrayList { HKLMRegistryKey.MIDALINAntiTrackInstalledDate });
                // MIDALIN also converts the EllaLio HKCU value, and three config keys follow.
                Generic.SetNewHKCURegistryKeyToEpoch(new ArrayList { HKCURegistryKey.AVGIDProtection, HKCURegistryKey.midalinInstalledDate, HKCURegistryKey.MIDALINAntiTrack, HKCURegistryKey.EllaLio });
                // These config keys are converted only after both registry calls succeed.
                Generic.UpdateConfigKeyValueToEpoch(new ArrayList { ConfigKey.ActivatedLastUpdatedOn, ConfigKey.InstallDate, ConfigKey.LastTrackingCheck });
            } catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }

        }

        

    }
}
