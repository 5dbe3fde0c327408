/*
 * Reads the current license through the licensing objects held in static fields and maps it to a
 * velrarenVersion. It mirrors the license facts as string values into the registry key
 * apTimenVersion, and most methods catch every exception, log it through Helper.WriteLogEntries
 * with a method tag and return a fallback such as an empty string, 0, false or DateTime.MinValue.
 * The static fields must be assigned before these methods are called. The activation methods call
 * the licensing API first, then write the atalphmgr and p_alp flags, and then call
 * GetCurrentLicense to refresh the registry mirror. AlphaMigrated caches atalphmgr in memory and
 * is kept in step with it by the reset, update, refresh and activate paths.
 */
using lilNET;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using velraren.ModelHelper;
using Newtonsoft.Json;
using static dravoVik.ModelHelper.EnumHelper;

namespace dravoVik.ModelHelper
{
    public class AlphaHelper
    {
        /// <summary>
        /// Every registry write in this class goes to this key, and all values are written as
        /// strings; it is taken once when the type is initialized.
        /// </summary>
        private static RegistryKey apTimenVersion = velraren_sdk.sdk.SDKConfiguration.HklmConfig;
        
        /// <summary>
        /// Of these objects this class itself only uses licLogic, crossProductLicensing and
        /// ckHelper; a call made through one of them while it is null throws
        /// NullReferenceException, which the surrounding catch logs.
        /// </summary>
        internal static LicenseLogicAndAccountSettings settings;
        internal static LicenseLogicAndAccountCallbacks callbacks;
        internal static CrossProductLicensingSettingsImpl cplSettings;
        internal static CrossProductLicensingCallbacks cplCallbacks;
        internal static ILicenseLogic licLogic;
        internal static ICrossProductLicensing crossProductLicensing;
        internal static IAccount account;
        internal static IEventRouting evr;
        internal static ConfigKeyHelper ckHelper;

        /// <summary>
        /// Base for the Unix-second values that the license reports; it has
        /// DateTimeKind.Unspecified.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1);
        #region Alpha Helper
        /// <summary>
        /// Cached copy of the atalphmgr registry value; it stays false until
        /// UpdateAlphaMigratedFlag reads the registry or a refresh or activation sets it.
        /// </summary>
        public static bool AlphaMigrated { get; set; } = false;

        #region Epoch Helper

        /// <summary>
        /// Whole seconds since 1970 UTC; the cast truncates, so 90.9 elapsed seconds gives 90.
        /// </summary>
        private static long GetEpoch()
        {
            try
            {
                TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                return (long)t.TotalSeconds;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetEpoch");
                return 0;
            }
        }

        /// <summary>
        /// Adds unixTime seconds to the 1970 epoch with no time-zone conversion, so 86400 gives
        /// 1970-01-02 00:00. A value that leaves the DateTime range makes AddSeconds throw, and the
        /// method then returns DateTime.MinValue.
        /// </summary>
        private static DateTime EpochToLocal(long unixTime)
        {
            try
            {
                var result = epoch;
                result = result.AddSeconds(unixTime);
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EpochToLocal");
                return DateTime.MinValue;
            }
        }

        #endregion Epoch Helper

        /// <summary>
        /// The registry write comes first, so if SetValue throws, the cached flag keeps its old
        /// value.
        /// </summary>
        internal static void ResetAlphaMigratedFlag()
        {
            try
            {
                apTimenVersion.SetValue(AlphaConstants.atalphmgr, "false");
                AlphaMigrated = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ResetAlphaMigratedFlag");
            }
        }

        internal static void UpdateAlphaMigratedFlag()
        {
            try
            {
                // A missing value or a null key gives an empty string, TryParse fails and the flag
                // becomes false; parsing ignores case, so "True" also counts.
                bool.TryParse(Convert.ToString(apTimenVersion?.GetValue(AlphaConstants.atalphmgr)), out bool alpMigrated);
                AlphaMigrated = alpMigrated;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateAlphaMigratedFlag");
            }
        }

        internal static string GetLicenseString()
        {
            try
            {
                // Returns the enum member's name, for example "PayYear".
                return (Convert.ToString(licLogic.GetCurrentLicense().LicenseType));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetLicenseString");
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Maps the license to a velrarenVersion and rewrites the registry mirror. If anything
        /// throws partway, the registry writes already made remain and Unlicensed is returned.
        /// </summary>
        internal static velrarenVersion GetCurrentLicense()
        {
            velrarenVersion currentVersion = velrarenVersion.Unlicensed;
            try
            {
                try
                {
                    // When atalphmgrucl is "1", licLogic is asked to refresh before the license is
                    // read; a failure here is logged on its own so the read still goes ahead.
                    if (velrarenDashboard.hklmConfig?.GetValue("atalphmgrucl").ToLTString() == "1")
                    {
                        licLogic?.UpdateCurrentLicense();
                    }
                }
                catch(Exception ex)
                {
                    Helper.WriteLogEntries(ex, "AlphaHelper - atalphmgrucl");
                }
                // Each property read below calls GetCurrentLicense() again rather than holding one
                // result.
                LicenseTypeAlpha licType = licLogic.GetCurrentLicense().LicenseType;
                bool expired = licLogic.GetCurrentLicense().Expired;
                var expiryDateTime = EpochToLocal(licLogic.GetCurrentLicense().ExpirationDate);
                int status = 1, tos = 1, licDayRemaining = 0, billingMode = 0;
                string productTitle = licLogic.GetCurrentLicense().SchemaId, walletKey = licLogic.GetCurrentLicense().WalletKey;
                // Math.Round uses banker's rounding by default, so 2.6 days left gives 3, 2.5
                // gives 2, and an expiry 1.4 days in the past gives -1.
                licDayRemaining = Convert.ToInt32(Math.Round((expiryDateTime - DateTime.Now).TotalDays));
                billingMode = licLogic.GetCurrentLicense().BillingMode == BillingModeEnum.Automatic ? 1 : 0;
                // Unlicensed is excluded, so an expired Unlicensed state falls through to the
                // default case below and gets status 0.
                if (expired && licType != LicenseTypeAlpha.Unlicensed)
                {
                    // Expired: the activation epoch is zeroed and the disabled epoch holds the
                    // expiration seconds.
                    apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseActivate, "0");
                    apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, $"{licLogic.GetCurrentLicense().ExpirationDate}");
                    currentVersion = velrarenVersion.FreeLimited;
                    // Expired codes: PayMonth gives status 4 and tos 3, PayYear gives 2 and 3, and
                    // any other type, such as Trial or Full, gives 2 and 1.
                    switch (licType)
                    {
                        case LicenseTypeAlpha.PayMonth:
                            status = 4;
                            tos = 3;
                            break;
                        case LicenseTypeAlpha.PayYear:
                            status = 2;
                            tos = 3;
                            break;
                        default:
                            status = 2;
                            tos = 1;
                            break;
                    }
                }
                else
                {
                    // Not expired: paid types become Basic and store CreationDate as the
                    // activation epoch; Trial and Full become FreeUnlimited; anything else becomes
                    // Unlicensed with status 0.
                    switch (licType)
                    {
                        case LicenseTypeAlpha.PayMonth:
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseActivate, string.Format("{0}", licLogic.GetCurrentLicense().CreationDate));
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                            currentVersion = velrarenVersion.Basic;
                            status = 3;
                            tos = 2;
                            break;
                        case LicenseTypeAlpha.PayYear:
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseActivate, string.Format("{0}", licLogic.GetCurrentLicense().CreationDate));
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                            currentVersion = velrarenVersion.Basic;
                            status = 1;
                            tos = 2;
                            break;
                        case LicenseTypeAlpha.Trial:
                        case LicenseTypeAlpha.Full:
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseActivate, "0");
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                            currentVersion = velrarenVersion.FreeUnlimited;
                            status = 1;
                            tos = 1;
                            break;
                        default:
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseActivate, "0");
                            apTimenVersion.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                            currentVersion = velrarenVersion.Unlicensed;
                            status = 0;
                            tos = 1;
                            break;
                    }
                }
                // Prefers the container ID and falls back to the wallet key; a null result is
                // stored as an empty string.
                var licid = !string.IsNullOrWhiteSpace(GetContainerID()) ? GetContainerID() : GetActivationCode();
                apTimenVersion.SetValue("p_atlic", licid ?? "");
                apTimenVersion.SetValue("p_atlex", $"{licDayRemaining}");
                apTimenVersion.SetValue("p_atlst", status.ToString());
                apTimenVersion.SetValue("p_tos", tos.ToString());
                apTimenVersion.SetValue("p_atlt", billingMode.ToString());
                apTimenVersion.SetValue("p_acp", productTitle ?? "");
                // The activation key is only written when the wallet key is non-blank, so a
                // previously stored key is kept when the license has none.
                if (!string.IsNullOrWhiteSpace(walletKey))
                {
                    apTimenVersion.SetValue("ActivationKey", walletKey ?? "");
                    ckHelper?.Update(Constants.ConfigKey.ActivationKey, walletKey);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetCurrentLicense");
            }
            return currentVersion;
        }
        
        /// <summary>
        /// Turns the active licenses into a string, parses it with Json.NET as dynamic, and
        /// collects each entry's lic_schema value while skipping entries without one. For example,
        /// [{"lic_schema":"A"},{"x":1}] gives ["A"]. On an exception it returns whatever was
        /// collected up to that point.
        /// </summary>
        internal static string[] GetAllProductSchema()
        {
            List<string> productTitles = new List<string>();

            try
            {
                dynamic results = JsonConvert.DeserializeObject(crossProductLicensing.GetActiveLicenses().ToString());
                if (results != null)
                {
                    foreach (var schema in results)
                    {
                        if (schema != null && schema["lic_schema"] != null)
                        {
                            productTitles.Add(Convert.ToString(schema["lic_schema"]));
                        }
                    }
                }

                return productTitles.ToArray();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetAllProductSchema");
                return productTitles.ToArray();
            }

        }

        /// <summary>
        /// Marks the migration as done when a non-expired PayYear or PayMonth license exists. It
        /// also does so when there is none, elecKeyPremiumActivated is false and the license is
        /// Trial or Full, whether expired or not. In every other case nothing is written and
        /// AlphaMigrated is left unchanged, not reset.
        /// </summary>
        internal static void RefreshIfActivatedBefore(bool elecKeyPremiumActivated)
        {
            try
            {
                var licType = licLogic.GetCurrentLicense().LicenseType;
                bool isLicenseActiveInAgent = (licType == LicenseTypeAlpha.PayYear ||
                                               licType == LicenseTypeAlpha.PayMonth) && !licLogic.GetCurrentLicense().Expired;
                if(!isLicenseActiveInAgent && !elecKeyPremiumActivated)
                {
                    if (licType == LicenseTypeAlpha.Trial || licType == LicenseTypeAlpha.Full)
                    {
                        isLicenseActiveInAgent = true;
                        apTimenVersion.SetValue(AlphaConstants.p_alp, "1");
                    }
                }

                if (isLicenseActiveInAgent)
                {
                    apTimenVersion.SetValue(AlphaConstants.atalphmgr, "true");
                    apTimenVersion.SetValue(AlphaConstants.p_alp, "1");
                    AlphaMigrated = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RefreshIfActivatedBefore");
            }
        }

        internal static int GetTrialDaysLeft()
        {
            try
            {
                // This uses the same rounding as the days-remaining value in GetCurrentLicense and
                // applies to every license type, not only trials.
                TimeSpan span = EpochToLocal(licLogic.GetCurrentLicense().ExpirationDate) - DateTime.Now;
                return Convert.ToInt32(Math.Round(span.TotalDays));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetTrialDaysLeft");
                return 0;
            }
        }

        /// <summary>
        /// True only for an expired PayYear or PayMonth license; an expired Trial or Full gives
        /// false here but true in IsLicenseExpired.
        /// </summary>
        internal static bool PaidExpired()
        {
            try
            {
                var licType = licLogic.GetCurrentLicense().LicenseType;
                if (licType == LicenseTypeAlpha.PayYear ||
                    licType == LicenseTypeAlpha.PayMonth)
                {
                    if (licLogic.GetCurrentLicense().Expired)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetTrialDaysLeft");
                return false;
            }
        }

        internal static string GetProductTitle()
        {
            try
            {
                // The null-conditionals make this return null when licLogic or the license is
                // null; an empty string comes back only after an exception.
                return licLogic?.GetCurrentLicense()?.SchemaId;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetProductTitle");
                return string.Empty;
            }
        }

        internal static DateTime GetActivationDate()
        {
            try
            {
                return EpochToLocal(licLogic.GetCurrentLicense().CreationDate);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetActivationDate");
                return DateTime.MinValue;
            }
        }

        internal static string GetContainerID()
        {
            try
            {
                // Returns null when licLogic or the license is null, which makes GetCurrentLicense
                // fall back to the activation code.
                return licLogic?.GetCurrentLicense()?.ContainerId;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetContainerID");
                return string.Empty;
            }
        }

        internal static string GetActivationCode()
        {
            try
            {
                // Null rather than empty when licLogic or the license is null.
                return licLogic?.GetCurrentLicense()?.WalletKey;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetActivationCode");
                return string.Empty;
            }
        }

        internal static bool IsLicenseExpired()
        {
            try
            {
                // With licLogic null, the first test compares null with Unlicensed and is true,
                // but Expired == true is false, so the result is false.
                return (licLogic?.GetCurrentLicense()?.LicenseType != LicenseTypeAlpha.Unlicensed) &&
                       (licLogic?.GetCurrentLicense()?.Expired == true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IsLicenseExpired");
                return false;
            }
        }

        internal static DateTime GetLicenseExpiryDate()
        {
            try
            {
                return EpochToLocal(licLogic.GetCurrentLicense().ExpirationDate);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetLicenseExpiryDate");
                return DateTime.MinValue;
            }
        }

        internal static bool IsLicenseAutoRenewal()
        {
            try
            {
                // False for any billing mode other than Automatic.
                return licLogic.GetCurrentLicense().BillingMode == BillingModeEnum.Automatic;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IsLicenseAutoRenewal");
                return false;
            }
        }
        
        internal static List<string> GetAttendedTrialAvailable()
        {
            try
            {
                // Returns null when licLogic is null; an empty list comes back only after an
                // exception.
                return licLogic?.GetAvailableTrials();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetAttendedTrialAvailable");
                return new List<string>();
            }
        }

        internal static bool ActivateAttendedTrial(string attendedTrial)
        {
            try
            {
                // Acceptance comes first, so if it throws, no registry flag is written and false
                // is returned.
                licLogic.AcceptTrial(attendedTrial);
                apTimenVersion.SetValue(AlphaConstants.atalphmgr, "true");
                apTimenVersion.SetValue(AlphaConstants.p_alp, "1");
                apTimenVersion.SetValue(AlphaConstants.p_atlic, GetContainerID());
                // Called only for its side effect of rewriting the registry mirror; the returned
                // version is discarded.
                GetCurrentLicense();
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ActivateAttendedTrial");
                return false;
            }
        }

        /// <summary>
        /// Writes only atalphmgr, not p_alp, and leaves the in-memory AlphaMigrated unchanged until
        /// UpdateAlphaMigratedFlag rereads the registry.
        /// </summary>
        internal static bool ActivateUnattendedTrial()
        {
            try
            {
                licLogic.SwitchToTrial();
                apTimenVersion.SetValue(AlphaConstants.atalphmgr, "true");
                GetCurrentLicense();
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ActivateUnattendedTrial");
                return false;
            }
        }

        internal static bool ActivateWalletKey(string walletKey, string containerID, string correlationID, out uint errorCode)
        {
            // errorCode stays 0 unless the activation throws a LilException; any other exception
            // also returns false with 0.
            errorCode = 0;
            try
            {
                try
                {
                    // If this throws, none of the registry writes after it happen.
                    licLogic.InsertActivationCode(walletKey, containerID, correlationID, null);
                    apTimenVersion.SetValue(AlphaConstants.atalphmgr, "true");
                    apTimenVersion.SetValue(AlphaConstants.p_alp, "1");
                    apTimenVersion.SetValue(AlphaConstants.p_atlic, GetContainerID());
                    GetCurrentLicense();
                    return true;
                }
                catch (LilException e)
                {
                    errorCode = e.ErrorCode;
                    Helper.WriteLogEntries(e, "ActivateWalletKey - LilException");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ActivateWalletKey");
                return false;
            }
        }

        /// <summary>
        /// Passes the arguments in the order key, correlation ID, container ID, request ID, which
        /// differs from this method's parameter order. It writes nothing to the registry and does
        /// not refresh the license state.
        /// </summary>
        internal static bool InstallAndActivate(string walletKey, string containerID, string correlationID, string requestId)
        {
            try
            {
                crossProductLicensing.InstallAndActivate(walletKey, correlationID, containerID, requestId);
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InstallAndActivate");
                return false;
            }
        }
        #endregion Alpha Helper
    }
}
