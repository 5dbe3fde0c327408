/*
 * Supplies the settings and callbacks that a licensing library asks for through the implemented
 * interfaces, backed mostly by the Windows registry. LicenseLogicAndAccountSettings answers
 * read-only queries with fixed values, values read from HKCU and HKLM uninstall keys, and paths
 * chosen by static flags on velrarenDashboard. Its registry reads swallow exceptions and fall back
 * to false or an empty string. LicenseLogicAndAccountCallbacks keeps a per-instance key/value
 * store. When a license changes, it writes activation state into the same HKCU key the settings
 * struct reads, then signals a named system event so other waiters learn of the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using lilNET;
using Microsoft.Win32;
using velraren.ModelHelper;

namespace dravoVik.ModelHelper
{
    public struct LicenseLogicAndAccountSettings : ILicenseLogicSettings, ISettingsBase, IAccountSettings
    {
        public int GetInterfaceVersion()
        {
            return 1;
        }

        /// <summary>
        /// The HKCU subkey is only checked for existence; the flag itself comes from
        /// velrarenDashboard.hklmConfig. A missing key, a missing value, anything other than "true"
        /// after ToLTString, or any exception all give false.
        /// </summary>
        public bool UseStageServers()
        {
            try
            {
                bool useStage = false;
                RegistryKey subkey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                if (subkey1 != null)
                {
                    useStage = System.Convert.ToString(velrarenDashboard.hklmConfig?.GetValue("alphastage")).ToLTString() == "true"; 
                    subkey1.Close();
                }
                return useStage;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public string GetProductId()
        {
            return "00000000-0000-0000-0000-000000000000";
        }

        /// <summary>
        /// Convert.ToString on a null registry value yields an empty string, so a missing key, a
        /// missing GUID value or an exception all return empty.
        /// </summary>
        public string GetSetupGuid()
        {
           string guid = string.Empty;
           try
            {
                RegistryKey subkey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                if (subkey1 != null)
                {
                    guid = Convert.ToString(subkey1.GetValue("GUID"));
                    subkey1.Close();
                }
           }
                catch (Exception ex)
            {
                //to do nothing
            }

            return guid;
        }

        public string GetSetupCookie()
        {
            return String.Empty;
        }

        /// <summary>
        /// Looks in the Wow64 uninstall path first and falls back to the plain path only when that
        /// key does not open; returns DisplayVersion from whichever key opened, or an empty string.
        /// </summary>
        public string GetAppVersion()
        {
            string version = string.Empty;
            try
            {
                RegistryKey subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPathWow64);
                if (subkey == null)
                {
                    subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPath);
                }

                if (subkey != null)
                {
                    version = Convert.ToString(subkey.GetValue("DisplayVersion"));
                    subkey.Close();
                }
            }
            catch (Exception ex)
            {
                //to do nothing
            }

            return version;
        }

        public string GetLicenseFilePath()
        {
            // The path depends on a flag held by velrarenDashboard. When the flag is false, the
            // fixed fallback path is returned.
            if (velrarenDashboard.alphaFolderShifted)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VELRAREN Software\AntiTrack\Subscription\license.avastat.lic";
            }
            return @"c:\temp\example.lic";
        }

        /// <summary>
        /// The registry location of active products is chosen by
        /// velrarenDashboard.alphaRegistryShifted, in the same way GetLicenseFilePath uses
        /// alphaFolderShifted.
        /// </summary>
        public string GetActiveProductRegistryKey()
        {
            if (velrarenDashboard.alphaRegistryShifted)
            {
                return @"SOFTWARE\VELRAREN Software\Subscriptions\ActiveProducts";
            }
            return @"SOFTWARE\Example product\Subscriptions\ActiveProducts";
        }

        public bool GetActiveProductUse32bitRegistry()
        {
            return false;
        }

        /// <summary>
        /// Name is a culture tag such as "en-US"; it is empty for the invariant culture, in which
        /// case the two-letter language code is returned instead.
        /// </summary>
        public string GetCountryCode()
        {
            if (!string.IsNullOrWhiteSpace(CultureInfo.CurrentCulture.Name))
            {
                return CultureInfo.CurrentCulture.Name;
            }
            else
            {
                return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;                
            }
        }

        public bool EnablePushNotifications()
        {
            return true;
        }
    }

    /// <summary>
    /// The value store in dict lives only in memory for the life of this instance, so stored values
    /// are lost when the instance is discarded.
    /// </summary>
    public class LicenseLogicAndAccountCallbacks : ILicenseLogicCallbacks, IValueStorageCallbacks, IAccountCallbacks
    {
        protected Dictionary<string, string> dict = new Dictionary<string, string>();

        public int GetInterfaceVersion()
        {
            return 1;
        }

        public void StoreValue(string key, string val)
        {
            dict[key] = val;
        }

        /// <summary>
        /// A missing key gives an empty string rather than an exception, so callers cannot tell an
        /// absent key from one stored as empty.
        /// </summary>
        public string LoadValue(string key)
        {
            if (!dict.ContainsKey(key))
            {
                return "";
            }
            return dict[key];
        }

        /// <summary>
        /// Runs the activation side effects for a new license: refreshes the current license, saves
        /// newLicense.WalletKey through ConfigKeyHelper and into the HKCU key, then signals the
        /// named event. Any exception, including one from a null newLicense, is swallowed, so a
        /// failure partway leaves earlier writes in place and the event unsignaled.
        /// </summary>
        public void LicenseChanged(ILicense oldLicense, ILicense newLicense)
        {
            try
            {
                AlphaHelper.GetCurrentLicense();
                velrarenHelper velrarenHelper = new velrarenHelper();
                ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
                configKeyHelper.Update(Constants.ConfigKey.ActivationKey, newLicense.WalletKey);

                // Opened writable by the second argument; if the key does not exist nothing is
                // written to the registry, but the event below is still signaled.
                RegistryKey subkey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (subkey1 != null)
                {
                    subkey1.SetValue(AlphaConstants.atalphmgr, "true");
                    subkey1.SetValue(AlphaConstants.p_alp, "1");
                    subkey1.SetValue(AlphaConstants.p_atlic, AlphaHelper.GetContainerID());
                    subkey1.SetValue(Constants.ConfigKey.ActivationKey, newLicense.WalletKey);
                    // Each activation records its own time and resets the disabled epoch to "0".
                    subkey1.SetValue(Constants.IPMConfig.epochAtLicenseActivate, String.Format("{0}", (int)velrarenHelper.GetCurrentEpochTime()));
                    subkey1.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");

                    velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationSuccess, string.Empty, string.Empty);

                    // No GUID yet means a first activation on this key, so a GUID is generated and
                    // the install time and first IPM time are recorded once.
                    if (string.IsNullOrWhiteSpace(System.Convert.ToString(subkey1.GetValue("GUID"))))
                    {
                        string guid = velrarenHelper.GetRandomString();
                        GoogleAnalyticsHelper googleAnalyticsHelper = new GoogleAnalyticsHelper();
                        subkey1.SetValue("GUID", guid);

                        //Time when ATv installed
                        subkey1.SetValue(Constants.IPMConfig.epochAtInstall, string.Format("{0}", velrarenHelper.GetCurrentEpochTime()));

                        //next IPM Epoch time
                        double currentEpochTime = (DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds;
                        // The next IPM time is Unix seconds for now plus LaunchWait, truncated by
                        // the int cast; for example, now at 1,000,000 seconds with LaunchWait 3600
                        // stores "1003600".
                        subkey1.SetValue(Constants.IPMConfig.epochForNextIPM, string.Format("{0}", (int)currentEpochTime));
                    }

                    // Reached when a GUID already existed but no install epoch was stored; the
                    // helper is handed the still-open key, so this must run before Close.
                    if (subkey1.GetValue(Constants.IPMConfig.epochAtInstall) == null)
                    {
                        velrarenHelper.UpdateEpochAtInstallForGuidExists(subkey1);
                    }

                    subkey1.Close();
                }

                // A manual-reset event stays signaled after Set until something resets it, so a
                // thread or process that opens the same name sees the change while the event
                // exists, even if it starts waiting later.
                var changed = new EventWaitHandle(false, EventResetMode.ManualReset, "AVATP-GLOBAL_AlphaLicenseChange");
                changed.Set();
            }
            catch(Exception ex)
            {
                //no action
            }
        }

        public void AccountChanged()
        {
        }
    }

    public class CrossProductLicensingSettingsImpl : CrossProductLicensingSettings
    {
        public override string GetProductId() {
            return "00000000-0000-0000-0000-000000000000";
        }
    }

    /// <summary>
    /// Registry value names that LicenseChanged writes under the HKCU key.
    /// </summary>
    public static class AlphaConstants
    {
        public static readonly string atalphmgr = "atalphmgr";
        public static readonly string p_alp = "p_alp";
        public static readonly string p_atlic = "p_atlic";
    }
}
