using dravoVik.ModelHelper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Registry helper - represents an registry action helper implementation
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// This function opens the registry in the constants file.
        /// </summary>
        /// <returns>This function returns the source of the registry</returns>
        public static RegistryKey InitializeRegistry()
        {
            try
            {
                // Opened writable, so a caller without write access to the machine hive gets an
                // exception here, which is logged and turned into null.
                RegistryKey objRegistry = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPath, true);
                if (objRegistry == null)
                {
                    // Falls back to the 32-bit view path when the native path is absent; if both
                    // are missing the key counts as not found.
                    objRegistry = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenPathWow64, true);
                    if (objRegistry == null)
                    {
                        // Thrown only to reach the shared catch, so a missing key is logged like
                        // any other failure and the caller still receives null.
                        throw new Exception("Registry key not found");
                    }
                }
                return objRegistry;
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => InitializeRegistry");
                return null;
            }
        }

        /// <summary>
        /// This function opens the registry in the constants file for velraren.
        /// </summary>
        /// <returns>This function returns the source of the registry</returns>
        public static RegistryKey InitializeRegistryForVelraren()
        {
            try
            {
                RegistryKey objRegistry = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPath, true);
                if (objRegistry == null)
                {
                    objRegistry = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.VelrarenPathWow64, true);
                    if (objRegistry == null)
                    {
                        // Unlike the uninstall lookup, a missing key here is an expected state and
                        // is logged only when debug logging is on.
                        if (Constants.AppSettingsConfig.debugLogging)
                        {
                            Helper.WriteLogEntries(new Exception("Registry key not found"), "InitializeRegistryForVelraren");
                        }
                        return null;
                    }
                }
                return objRegistry;
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => InitializeRegistryForVelraren");
                return null;
            }
        }

        /// <summary>
        /// This function opens the registry in the constants file for user
        /// </summary>
        /// <returns>This function returns the source of the user registry</returns>
        public static RegistryKey InitializeUserRegistry()
        {
            try
            {
                // Reads from the current user hive with no fallback; OpenSubKey returns null when
                // the key is absent, and that null is passed back without logging.
                return Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => InitializeUserRegistry");
                return null;
            }
        }

        /// <summary>
        /// This function opens the registry defined by the registryKey parameter.
        /// </summary>
        /// <returns>This function returns the source of the registry</returns>
        public static RegistryKey GetRegistry(string registryKey)
        {
            try
            {
                // The path is taken relative to the machine hive only; user keys cannot be opened
                // through this method.
                RegistryKey objRegistry = Registry.LocalMachine.OpenSubKey(registryKey, true);
                if (objRegistry == null)
                {
                    throw new Exception("Registry key not found");
                }
                return objRegistry;
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => GetRegistry");
                return null;
            }
        }

        /// <summary>
        /// Reads the keys from the registry.
        /// </summary>
        public void ReadRegistryKey(ref Dictionary<string, string> keyvalues, RegistryKey registryKey)
        {
            try
            {
                // Builds a fresh dictionary and swaps it in only after every read succeeds, so on
                // failure the caller's dictionary is left untouched.
                Dictionary<string, string> updatedKeyValues = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> key in keyvalues)
                {
                    if (key.Key != null)
                    {
                        // A missing value comes back as null and is converted to an empty string,
                        // so absent and empty values look the same to the caller.
                        string returnvalue = Convert.ToString(registryKey.GetValue(key.Key));
                        updatedKeyValues.Add(key.Key, returnvalue);
                    }
                }
                keyvalues = updatedKeyValues;
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => ReadRegistryKey");
            }
        }

        /// <summary>
        /// Writes the keys into registry.
        /// </summary>
        public void WriteRegistryKey(ref Dictionary<string, string> keyvalues, RegistryKey registryKey, RegistryValueKind registryValueKind = RegistryValueKind.None)
        {
            try
            {
                // Values are written one at a time; a failure stops the loop and leaves earlier
                // writes in place.
                foreach (KeyValuePair<string, string> key in keyvalues)
                {
                    if (key.Key != null)
                    {
                        // None means no kind was given, so SetValue picks the kind itself; for
                        // string values that gives a plain string entry.
                        if (registryValueKind == RegistryValueKind.None)
                        {
                            registryKey.SetValue(key.Key, key.Value);
                        }
                        else
                        {
                            // Each value is still a string, so the chosen kind must accept string
                            // data or SetValue throws.
                            registryKey.SetValue(key.Key, key.Value, registryValueKind);
                        }
                    }
                }
            }
            catch (Exception exx)
            {
                Helper.WriteLogEntries(exx, "RegistryHelper => WriteRegistryKey");
            }
        }
    }
}
