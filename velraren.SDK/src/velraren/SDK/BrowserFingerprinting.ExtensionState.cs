/*
 * Determines whether a browser extension, given by its ID, is enabled in Chrome or Opera by
 * reading the browsers' JSON preference files with Json.NET. The Chrome path reads the "Local
 * State" file, walks the profile.info_cache entries and, for each profile folder that exists,
 * checks that folder's Preferences and then its Secure Preferences through
 * ChromeCheckForTheExtensionState. The Opera path checks the Preferences and Secure Preferences
 * files of the Opera Stable folder under roaming application data with OperaExtensionStateCheck.
 * Both public methods reset the shared result code and description first and need the browser and
 * the extension to be reported as installed. On an exception they log it, record an exception
 * result and return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace velraren.SDK
{
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        /// <summary>
        /// Checks Chrome Browser Extension state.
        /// Requirement Json.NET
        /// </summary>
        /// <returns>Return true/false based on Extension state</returns>
        public bool IsChromeExtensionEnabled(String ExtensionID)
        {
            try
            {
                string PreferencePath = string.Empty;
                string userDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData\\Local\\Google\\Chrome\\User Data\\");
                ResetCodeAndDescription();
                // Validation runs after the reset, so an InvalidParams result is what the caller
                // sees for a null or empty ID.
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }
                // If either installation check fails, control falls through to the final return
                // false and this method records no result of its own.
                if (IsChromeBrowserInstalled() && IsChromeExtensionInstalled(ExtensionID))
                {
                    // Windows XP keeps profiles in a different folder. The leading backslash is
                    // needed because the path is joined to the user profile by plain
                    // concatenation, not Path.Combine.
                    string path = IsWindowsXP() ? "\\Local Settings\\Application Data\\Google\\Chrome\\User Data\\" : "\\AppData\\Local\\Google\\Chrome\\User Data\\";
                    userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path;
                    // Deserializing to dynamic gives a JObject, so enumerating it yields JProperty
                    // items, which the casts below rely on.
                    var localstate = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(System.IO.File.ReadAllText(System.IO.Path.Combine(userDataPath, "Local State")));
                    PreferencePath = string.Empty;
                    
                    foreach (var LSProp in localstate)
                    {
                        var LSProperty = (JProperty) LSProp;
                        if (LSProperty?.Path?.ToLower() == "profile")
                        {
                            // Turning the value back into text and parsing it again gives a fresh
                            // root, so the child names can be matched directly.
                            var profileSection = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(LSProperty?.Value?.ToString());
                            foreach (var profile in profileSection)
                            {
                                var ProfileProperty = (JProperty) profile;
                                // The keys under info_cache are profile folder names such as
                                // "Default" or "Profile 1".
                                if (ProfileProperty?.Name?.ToLower() == "info_cache")
                                {
                                    // If different folder is created under Chrome root folder in future and this code
                                    // is not removed the parsing logic would result in Exception, therefore a condition
                                    // is added to check if the folder exits or not
                                    foreach (JProperty profileEntry in (IEnumerable<JToken>)ProfileProperty?.Value)
                                    {
                                        PreferencePath = string.Empty;

                                        // userDataPath ends in a backslash, so simple formatting
                                        // gives a path like "...\User Data\Default". Profiles
                                        // listed in info_cache whose folder is missing are
                                        // skipped.
                                        if (System.IO.Directory.Exists(string.Format("{0}{1}", userDataPath, profileEntry?.Name)))
                                        {
                                            // Check Preference File for Chrome Browser
                                            PreferencePath = string.Format("{0}\\Preferences", System.IO.Path.Combine(userDataPath, profileEntry?.Name));
                                            // The first profile that shows the extension enabled
                                            // ends the search. Secure Preferences is read only
                                            // when Preferences does not show it enabled.
                                            if (ChromeCheckForTheExtensionState(ExtensionID, PreferencePath))
                                            {
                                                return true;
                                            }

                                            // Check Secure Preference File for Chrome Browser
                                            PreferencePath = string.Format("{0}\\Secure Preferences", System.IO.Path.Combine(userDataPath, profileEntry?.Name));
                                            if (ChromeCheckForTheExtensionState(ExtensionID, PreferencePath))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when the install checks fail or no profile file shows the extension
                // enabled.
                return false;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsChromeExtensionEnabled");
                // The message combines the code from GetExceptionCode with the exception text.
                UpdateCodeAndDescription(Helper.ResultCode.Exception, "Exception Occurred: Code - " + GetExceptionCode(ex) + " | Message - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only if an entry under extensions.settings or extensions.opsettings whose
        /// key matches the ID, ignoring case, has is_pending_third_party_install equal to "false"
        /// (any case) and state equal to "1". A failure is logged and gives false without touching
        /// the result code.
        /// </summary>
        private bool OperaExtensionStateCheck(string ExtensionID, String prefFile)
        {
            try
            {
                // A missing file is a normal "not enabled" answer rather than an error, since
                // either preference file may be absent.
                if (string.IsNullOrWhiteSpace(prefFile) || !File.Exists(prefFile))
                {
                    return false;
                }
                var preferences =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(System.IO.File.ReadAllText(prefFile));
                bool ExtensionEnabled = false;
                // value is set together with ExtensionEnabled and is checked at each loop level,
                // so a match breaks out of all three nested loops.
                bool value = false;
                foreach (var prefProp in preferences)
                {
                    var prefProperty = (JProperty)prefProp;
                    // Because each level is parsed again from text, Path on a child equals its
                    // plain key (for example "settings" rather than "extensions.settings").
                    if (prefProperty.Path.ToLower() == "extensions")
                    {
                        var extensions = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(prefProperty.Value.ToString());
                        foreach (var extension in extensions)
                        {
                            var extProperty = (JProperty) extension;
                            if (extProperty.Path.ToLower() == "settings" || extProperty.Path.ToLower() == "opsettings")
                            {
                                var extSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(extProperty.Value.ToString());
                                foreach (var setting in extSettings)
                                {
                                    var SettingProperty = (JProperty) setting;
                                    if (SettingProperty.Path.ToLower() == ExtensionID.ToLower())
                                    {
                                        var extensionSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(SettingProperty.Value.ToString());
                                        // A blank flag becomes empty after the next line and
                                        // therefore never counts as not pending.
                                        string isPending = Convert.ToString(extensionSetting["is_pending_third_party_install"]);
                                        isPending = string.IsNullOrWhiteSpace(isPending) ? string.Empty : isPending.ToLower();
                                        string state = Convert.ToString(extensionSetting["state"]);
                                        // Both values are compared as text. For example, state "1"
                                        // with is_pending_third_party_install "False" passes,
                                        // while state "0" or a pending install fails.
                                        if (isPending == "false" && state == "1")
                                        {
                                            ExtensionEnabled = true;
                                            value = true;
                                            break;
                                        }
                                        if (value)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            // Carries the break from the settings loop out to the extensions loop.
                            if (value)
                            {
                                break;
                            }
                        }
                    }
                    // Carries the break out to the top-level loop over the preference file.
                    if (value)
                    {
                        break;
                    }
                }
                return ExtensionEnabled;
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "OperaExtensionStateCheck");
                return false;
            }
        }

        public bool IsOperaExtensionEnabled(string ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                // This early return and the next one set no result code, so the caller sees the
                // state left by ResetCodeAndDescription.
                if (!IsOperaBrowserInstalled())
                {
                    return false;
                }

                if (!IsOperaExtensionInstalled(ExtensionID))
                {
                    return false;
                }


                GetMachineConfiguration();
                // Only the Opera Stable profile under roaming application data is examined.
                string PrefPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Opera Software\\Opera Stable\\Preferences");
                string SecurePrefPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Opera Software\\Opera Stable\\Secure Preferences");
                
                bool ExtensionEnabled = OperaExtensionStateCheck(ExtensionID, PrefPath);

                if (!ExtensionEnabled)
                {
                    // Secure Preferences is consulted only when the plain Preferences file does
                    // not show the extension enabled.
                    ExtensionEnabled = OperaExtensionStateCheck(ExtensionID, SecurePrefPath);
                }
                
                if (!ExtensionEnabled)
                {
                    // Unlike the Chrome method, this one records a result for both outcomes.
                    UpdateCodeAndDescription(5, "Extension for Opera is not enabled");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Extension for Opera is enabled");
                }

                return ExtensionEnabled;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsOperaExtensionEnabled");
                // The same exception reporting as the Chrome method, with this method's name in
                // the log entry.
                UpdateCodeAndDescription(Helper.ResultCode.Exception, "Exception Occurred: Code - " + GetExceptionCode(ex) + " | Message - " + ex.Message);
                return false;
            }
        }
    }
}
