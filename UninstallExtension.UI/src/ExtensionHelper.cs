/*
 * Detects and removes browser extensions on Windows for Chrome, Firefox and Opera by reading the
 * registry, the browsers' profile folders and their JSON preference files. Each public
 * Is...ExtensionInstalled method first confirms the browser through the private registry and file
 * checks, then looks for the extension's folder or file in the profile data, and turns any
 * exception into false. The Remove methods delete the extension's folders, registry MAC values and
 * preference entries, and rewrite the JSON files in place; the Chrome and Opera ones report
 * failure as false, while the Firefox one rethrows. The operating system caption from
 * GetMachineConfiguration is used only to choose between two folder layouts.
 * ShutdownBrowserProcess force-ends a named process with taskkill; the class keeps no state, so
 * any call order is left to the caller.
 */
using Microsoft.Win32;
using velraren.SDK.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Diagnostics;
using System.Threading;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Provides helper for Chrome, Firefox and Opera Browsers.
    /// </summary>
    public static class ExtensionHelper
    {
        #region Private Members

        /// <summary>
        /// Gets machine configuration
        /// </summary>
        /// <returns></returns>
        private static string GetMachineConfiguration()
        {
            string responseMsg = string.Empty;

            try
            {
                // Asks WMI for the operating system caption and keeps only the first instance; if
                // the query yields no instances, the empty string is returned. Callers use the
                // result only to look for the text Windows XP.
                var oMC = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");

                foreach (var oMO in oMC.Get())
                {
                    responseMsg = ((ManagementObject)oMO)["Caption"].ToString();
                    break;
                }

                return responseMsg;
            }
            catch (Exception)
            {
                // When WMI fails, the ProductName value under the CurrentVersion key is used
                // instead. A missing key gives an empty string.
                try
                {
                    var rk = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion");
                    if (rk != null)
                    {
                        responseMsg = (string)rk.GetValue("ProductName");
                        return responseMsg;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                catch (Exception)
                {
                    // If the registry read also fails, the fixed caption "Windows 10" is returned,
                    // which sends callers down the non-XP folder layout.
                    return "Windows 10";
                }
            }
        }

        /// <summary>
        /// Read FireFox Profile
        /// </summary>
        /// <returns></returns>
        private static string ReadFirefoxProfile()
        {
            // Builds the profiles.ini path under the roaming application data folder and reads its
            // sections through FireFox_Profile.
            var strProfilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Mozilla", "firefox", "profiles.ini");

            string[] path = null;
            var profile = new FireFox_Profile(strProfilePath);

            var strPath = "";
            var sections = profile.GetSectionNames();
            if (sections != null)
            {
                // With more than two sections, the result is the Path entry of the last section
                // whose name contains Profile and which also has a Default entry; Profile sections
                // without Default do not change the result. For example, sections General,
                // Profile0 (with Default) and Profile1 give the Path of Profile0.
                if (sections.Count() > 2)
                {
                    path = new string[sections.Count()];
                    int existingIndex = 0;
                    foreach (string section in sections)
                    {
                        if (section.Contains("Profile"))
                        {
                            var entries = profile.GetEntryNames(section);
                            if (entries != null)
                            {
                                if (entries.Contains("Default"))
                                {
                                    foreach (var entry in entries)
                                    {
                                        if (entry == "Path")
                                        {
                                            strPath = Convert.ToString(profile.GetEntryValue(section, entry));
                                            path[existingIndex] = Convert.ToString(profile.GetEntryValue(section, entry));
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var entry in entries)
                                    {
                                        if (entry == "Path")
                                        {
                                            path[existingIndex] = Convert.ToString(profile.GetEntryValue(section, entry));
                                        }
                                    }
                                }
                            }
                        }
                        existingIndex = existingIndex + 1;
                    }
                }
                else
                {
                    // With two or fewer sections, the Default entry is ignored and the Path of the
                    // last Profile section is returned. If no Path is found, or GetSectionNames
                    // returns null, the result stays the empty string.
                    foreach (string section in sections)
                    {
                        if (section.Contains("Profile"))
                        {
                            var entries = profile.GetEntryNames(section);
                            if (entries != null)
                            {
                                foreach (var entry in entries)
                                {
                                    if (entry == "Path")
                                    {
                                        strPath = Convert.ToString(profile.GetEntryValue(section, entry));
                                    }
                                }
                            }
                        }
                    }
                }

            }

            return strPath;
        }

        /// <summary>
        /// Gets All The Browsers registry
        /// </summary>
        /// <returns></returns>
        private static string[] GetBrowserRegistryKeys()
        {
            try
            {
                // Lists the subkey names under StartMenuInternet. The WOW6432Node view is read
                // when it exists and the native view only when it does not; the two lists are
                // never merged. When neither key exists, an empty array comes back rather than
                // null.
                var internetSubkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");
                if (internetSubkey == null)
                {
                    internetSubkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");
                }
                if (internetSubkey == null)
                {
                    return new List<string>().ToArray();
                }

                return internetSubkey.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>
        /// Determines whether specified brwoser exists in Registry.
        /// </summary>
        /// <param name="browserToCheck">The brwoser to check.</param>
        /// <returns>
        ///   <c>true</c> if [is brwoser exists in registry] [the specified brwoser to check]; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.Exception"></exception>
        private static bool IsBrowserKeyExistsInRegistry(string browserToCheck)
        {
            try
            {
                var installedBrowsers = GetBrowserRegistryKeys();

                if (installedBrowsers == null)
                {
                    return false;
                }
                else
                {
                    // A browser counts as registered when any subkey name contains browserToCheck,
                    // ignoring case; for example, a subkey named FIREFOX.EXE matches FIREFOX.
                    var response = installedBrowsers.Any(b => b.IndexOf(browserToCheck, StringComparison.CurrentCultureIgnoreCase) > -1);

                    // Because && binds tighter than ||, this returns when a match was found (true)
                    // or when IEXPLORE.EXE was not found (false). IE therefore gets no further
                    // checks, while the other names fall through to browser-specific registry
                    // keys.
                    if (!response && (browserToCheck == "IEXPLORE.EXE") || response)
                    {
                        return response;
                    }

                    switch (browserToCheck)
                    {
                        // Chrome counts as present when the ChromeHTML class key exists under
                        // HKLM.
                        case "Google Chrome":
                            var chromeRegistry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\ChromeHTML");
                            return chromeRegistry != null;
                        // Firefox is checked through two class keys under HKLM: the HTML one
                        // first, and the URL one if that is missing.
                        case "FIREFOX":
                            var ffRegistry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\FirefoxHTML-308046B0AF4A39CB");
                            if (ffRegistry == null)
                            {
                                ffRegistry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\FirefoxURL-308046B0AF4A39CB");
                            }
                            return ffRegistry != null;
                        case "Opera":
                            return OperaExistsInRegistry();
                        // Any other name that was not found in StartMenuInternet is reported as
                        // absent.
                        default:
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Opera exists in registry.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static bool OperaExistsInRegistry()
        {
            try
            {
                // Opera counts as present if any of three keys exists: OperaStable for all users,
                // OperaStable for the current user, or the per-user Applications entry for
                // opera.exe. Registry exceptions are passed on to the caller.
                var operaRegistryForAllUsers = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                var operaRegistryForCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                var operaRegistryForApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\Applications\opera.exe");

                return operaRegistryForAllUsers != null || operaRegistryForCurrentUser != null || operaRegistryForApp != null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Gets the Chrome profiles based on the local state file.
        /// </summary>
        /// <param name="chromeLocalStateFilePath">The chrome local state file path.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static string[] GetChromeProfiles(string chromeLocalStateFilePath)
        {
            try
            {
                // Read profiles from local state file of chrome, which will contains 
                // detail of all profiles under Chrome
                var profiles = new List<string>();
                // The whole file is parsed as untyped JSON and its top-level properties are
                // walked. The one whose path is profile is parsed again from its text so that its
                // children can be enumerated.
                dynamic parsedJsonLocalState = JsonConvert.DeserializeObject(File.ReadAllText(chromeLocalStateFilePath));

                var possibleProfiles = (IEnumerable)parsedJsonLocalState;
                foreach (var localState in possibleProfiles)
                {
                    var prop = (JProperty)localState;
                    if (prop?.Path?.ToLower() == "profile")
                    {
                        dynamic profileInfo = JsonConvert.DeserializeObject(prop.Value.ToString());
                        var profileInfos = (IEnumerable)profileInfo;
                        foreach (var property in profileInfos)
                        {
                            var profile = (JProperty)property;
                            // Each key of profile.info_cache is taken as a profile folder name
                            // relative to the User Data directory. If the file has no such object,
                            // the array is empty; a missing or malformed file throws, and the
                            // exception goes to the caller.
                            if (profile?.Name?.ToLower() == "info_cache")
                            {
                                foreach (JProperty info in profile.Value)
                                {
                                    profiles.Add(info?.Name);
                                }
                            }
                        }
                    }
                }

                return profiles.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Determines whether [is chrome brwoser installed] [the specified extension ID].
        /// Check's for Google chrome installation by checking the Chrome Installation Directory,
        /// Environment Variable and finally checking the Registry.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static bool IsChromeBrowserInstalled()
        {
            try
            {
                // The checks run in order and return true at the first hit: the StartMenuInternet
                // or ChromeHTML keys, the two default install paths, a CHROME_PATH environment
                // variable that names an existing file, and finally the App Paths entry.
                if (IsBrowserKeyExistsInRegistry("Google Chrome"))
                {
                    return true;
                }

                if (File.Exists(@"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"))
                {
                    return true;
                }

                if (File.Exists(@"C:\Program Files\Google\Chrome\Application\chrome.exe"))
                {
                    return true;
                }

                if (Environment.GetEnvironmentVariable("CHROME_PATH") != null && File.Exists(Environment.GetEnvironmentVariable("CHROME_PATH")))
                {
                    return true;
                }

                var alternateWayToCheckInRegistry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                // GetValue(null) reads the key's default value. The result is true only when that
                // value names an existing file, and File.Exists returns false for a null value.
                return alternateWayToCheckInRegistry != null && File.Exists((string)alternateWayToCheckInRegistry.GetValue(null));
            }
            catch (Exception)
            {
                // Any exception from the registry or file checks is reported as not installed.
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is firefox brwoser installed] [the specified extension ID].
        /// Check's for FF installation by checking the FF Installation Directory
        /// and Registry.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static bool IsFirefoxBrowserInstalled()
        {
            try
            {
                // Firefox detection uses the registry only: first StartMenuInternet, then the two
                // Firefox class keys.
                return IsBrowserKeyExistsInRegistry("FIREFOX");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is opera brwoser installed] [the specified extension ID].
        /// Check's for Opera installation by checking the Registry.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static bool IsOperaBrowserInstalled()
        {
            try
            {
                // When the lookup says no, the same three Opera keys that OperaExistsInRegistry
                // reads are checked again directly.
                bool response = IsBrowserKeyExistsInRegistry("Opera");

                if (!response)
                {
                    var operaRegistryForAllUsers = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                    var operaRegistryForCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                    var operaRegistryForApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\Applications\opera.exe");

                    response = operaRegistryForAllUsers != null || operaRegistryForCurrentUser != null || operaRegistryForApp != null;
                }

                return response;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is IE brwoser installed] [the specified extension ID].
        /// Check's for IE installation by checking the Registry.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private static bool IsIEBrowserInstalled()
        {
            try
            {
                // For IE, only the StartMenuInternet subkeys are consulted, because
                // IsBrowserKeyExistsInRegistry returns early for IEXPLORE.EXE.
                return IsBrowserKeyExistsInRegistry("IEXPLORE.EXE");
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Determines whether [is microsoft edge brwoser installed].
        /// Check's for Microsoft Edge installation by checking the Registry.
        /// </summary>
        /// <returns></returns>
        private static bool IsMicrosoftEdgeBrowserInstalled()
        {
            try
            {
                // Reads CurrentMajorVersionNumber from the WOW6432Node view of CurrentVersion, or
                // from the native view if that key is missing, and reports true only when the
                // value equals 10. A missing value converts to 0 and gives false; if neither key
                // opens, the resulting exception is caught and also gives false.
                var currentVerNumSubKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows NT\CurrentVersion");
                if (currentVerNumSubKey == null)
                {
                    currentVerNumSubKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                }

                return Convert.ToInt64(currentVerNumSubKey.GetValue("CurrentMajorVersionNumber")) == 10;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Determines whether [is chrome extension installed] [the specified extension ID].
        /// </summary>
        /// <param name="ExtensionID">The extension ID.</param>
        /// <returns></returns>
        public static bool IsChromeExtensionInstalled(string ExtensionID)
        {
            try
            {
                var responseControl = string.Empty;
                var chromeBaseDirectory = string.Empty;

                // A null or empty ID, or a machine without Chrome, answers false before any file
                // is read.
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    return false;
                }

                if (!IsChromeBrowserInstalled())
                {
                    return false;
                }

                // Only captions containing Windows XP switch to the Local Settings layout; every
                // other caption, including an empty one, uses AppData\Local. The second path
                // segment ends with a backslash, so appending a profile name directly further down
                // yields a valid folder path.
                var configMachine = GetMachineConfiguration();

                chromeBaseDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    (configMachine.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1)
                        ? @"Local Settings\Application Data\Google\Chrome\User Data\"
                        : @"AppData\Local\Google\Chrome\User Data\");

                // Local State is parsed the same way as in GetChromeProfiles, but each profile is
                // checked as soon as it is found, so the first profile that holds the extension
                // ends the search.
                dynamic parsedJsonLocalState = JsonConvert.DeserializeObject(File.ReadAllText(Path.Combine(chromeBaseDirectory, "Local State")));

                var possibleProfiles = (IEnumerable)parsedJsonLocalState;
                foreach (var localState in possibleProfiles)
                {
                    var prop = (JProperty)localState;
                    if (prop?.Path?.ToLower() == "profile")
                    {
                        dynamic profileInfo = JsonConvert.DeserializeObject(prop.Value.ToString());

                        var profileInfos = (IEnumerable)profileInfo;
                        foreach (var property in profileInfos)
                        {
                            var profile = (JProperty)property;
                            if (profile?.Name?.ToLower() == "info_cache")
                            {
                                foreach (JProperty info in profile.Value)
                                {
                                    // For example, a base of
                                    // C:\Users\x\AppData\Local\Google\Chrome\User Data\ and a
                                    // profile key Default give ...\User Data\Default.
                                    var profileFolder = $"{chromeBaseDirectory}{info?.Name}";

                                    if (Directory.Exists(profileFolder))
                                    {
                                        // The match is on folder name, searched recursively below
                                        // Extensions. A profile folder without an Extensions
                                        // subfolder is skipped.
                                        if (Directory.Exists(profileFolder + "\\Extensions") && Directory.GetDirectories(profileFolder + "\\Extensions", ExtensionID, SearchOption.AllDirectories)?.Length > 0)
                                        {
                                            return true;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // A missing or unreadable Local State file, or any other failure, is reported as
                // not installed.
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is firefox extension installed] [the specified extension ID].
        /// </summary>
        /// <param name="ExtensionID">The extension ID.</param>
        /// <returns></returns>
        public static bool IsFirefoxExtensionInstalled(string ExtensionID)
        {
            try
            {
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    return false;
                }

                // Firefox must pass the registry check before profiles.ini is read.
                if (!IsFirefoxBrowserInstalled())
                {
                    return false;
                }

                var profileFolderPath = ReadFirefoxProfile();
                // The profile Path must contain a forward slash, and only its second segment is
                // used as the folder name under Mozilla\firefox\Profiles; for example,
                // Profiles/ab12.default gives ab12.default. A Path without a slash answers false.
                if (string.IsNullOrEmpty(profileFolderPath) || profileFolderPath.Split('/').Length <= 1)
                {
                    return false;
                }

                var extensionPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                                "Mozilla\\firefox\\Profiles", profileFolderPath.Split('/')[1], "extensions");

                // The extension counts as installed only when a file, not a folder, named exactly
                // ExtensionID exists in that profile's extensions folder. The ID must therefore
                // include any file extension the file carries.
                if (!Directory.Exists(extensionPath) || !File.Exists(Path.Combine(extensionPath, ExtensionID)))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is opera extension installed] [the specified extension ID].
        /// </summary>
        /// <param name="ExtensionID">The extension ID.</param>
        /// <returns></returns>
        public static bool IsOperaExtensionInstalled(string ExtensionID)
        {
            try
            {
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    return false;
                }

                if (!IsOperaBrowserInstalled())
                {
                    return false;
                }

                // The OS caption only picks a branch below. Both branches search Opera
                // Stable\Extensions under the roaming appdata folder for subfolders named
                // ExtensionID at any depth.
                var configMachine = GetMachineConfiguration();
                // On XP, the Extensions folder is searched without an existence check, so a
                // missing folder throws and the catch returns false. Elsewhere, a missing folder
                // returns false directly.
                if (configMachine.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    return Directory.GetDirectories($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Extensions", ExtensionID, SearchOption.AllDirectories).Length > 0;
                }
                else
                {
                    bool IsExtensionExists = false;
                    if (Directory.Exists($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Extensions"))
                    {
                        IsExtensionExists = Directory.GetDirectories($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Extensions", ExtensionID, SearchOption.AllDirectories).Length > 0;
                    }

                    return IsExtensionExists;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shutdowns the browser process.
        /// </summary>
        public static void ShutdownBrowserProcess(string BrowserName)
        {
            try
            {
                // The name is lowercased and must consist only of letters, digits, dots,
                // underscores and hyphens, as in chrome.exe. A name with a space, slash or quote
                // makes the method return without running anything.
                BrowserName = BrowserName.ToLower();
                if (!BrowserName.All(c => char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-'))
                {
                    return;
                }
                Process process = new Process();
                // taskkill ends every process with that image name; /t also ends their child
                // processes, and /f forces termination.
                ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("taskkill.exe", $"/im {BrowserName} /t /f");
                myProcessStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = myProcessStartInfo;
                process.Start();
                // Blocks until taskkill exits, then pauses half a second. A null name, a failed
                // start and every other error are swallowed, so the caller gets no sign of
                // failure.
                process.WaitForExit();
                Thread.Sleep(500);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Remove entry from chrome prefrence file
        /// </summary>
        /// <param name="prefFileContent"></param>
        /// <param name="extensionID"></param>
        private static string RemoveExtnEntryFromPreferenceChrome(string prefFileContent, string extensionID)
        {
            try
            {
                // Converting json string to JSon Object
                JObject tmpPrefJSON = JObject.Parse(prefFileContent);

                if (tmpPrefJSON != null)
                {
                    // Each step tolerates a missing node, but a node of the wrong JSON type makes
                    // the cast throw, and the exception reaches the caller. Entries are removed in
                    // four places: extensions.settings, extensions.toolbar,
                    // extensions.install_signature.ids and protection.macs.extensions.settings.
                    var tmpPrefJSONextensions = (JObject)tmpPrefJSON["extensions"];
                    if (tmpPrefJSONextensions != null)
                    {
                        var tmpPrefJSONSettings = (JObject)tmpPrefJSONextensions["settings"];
                        // The settings entry is keyed by the ID itself and is removed as a whole
                        // property.
                        if (tmpPrefJSONSettings != null && tmpPrefJSONSettings.Property(extensionID) != null)
                        {
                            tmpPrefJSONSettings.Property(extensionID).Remove();
                        }

                        var tmpPrefJSONtoolbar = (JArray)tmpPrefJSONextensions["toolbar"];
                        if (tmpPrefJSONtoolbar != null && tmpPrefJSONtoolbar.Count > 0)
                        {
                            // The toolbar and signature lists hold bare IDs. Matching ignores
                            // case, and only the first matching element is removed, so later
                            // duplicates stay in the returned JSON.
                            var tmpPrefToolBar = tmpPrefJSONtoolbar.FirstOrDefault(tmp => tmp != null && tmp.ToString().ToLower() == extensionID.ToLower());
                            tmpPrefToolBar?.Remove();
                        }

                        var tmpPrefJSONinstall_signature = (JObject)tmpPrefJSONextensions["install_signature"];
                        if (tmpPrefJSONinstall_signature != null)
                        {
                            var tmpPrefJSONinstall_signature_ids = (JArray)tmpPrefJSONinstall_signature["ids"];
                            if (tmpPrefJSONinstall_signature_ids != null && tmpPrefJSONinstall_signature_ids.Count > 0)
                            {
                                var tmpPrefInstallId = tmpPrefJSONinstall_signature_ids.FirstOrDefault(tmp => tmp != null && tmp.ToString().ToLower() == extensionID.ToLower());
                                tmpPrefInstallId?.Remove();
                            }
                        }
                    }

                    // The stored MAC for the extension's settings is removed under the same key,
                    // below protection.macs.extensions.settings.
                    var tmpPrefJSONprotection = (JObject)tmpPrefJSON["protection"];
                    if (tmpPrefJSONprotection != null)
                    {
                        var tmpPrefJSONprotectionmacs = (JObject)tmpPrefJSONprotection["macs"];
                        if (tmpPrefJSONprotectionmacs != null)
                        {
                            var tmpPrefJSONprotectionmacsextensions = (JObject)tmpPrefJSONprotectionmacs["extensions"];
                            if (tmpPrefJSONprotectionmacsextensions != null)
                            {
                                var tmpPrefJSONprotectionmacsextensionsettings = (JObject)tmpPrefJSONprotectionmacsextensions["settings"];
                                if (tmpPrefJSONprotectionmacsextensionsettings != null && tmpPrefJSONprotectionmacsextensionsettings.Property(extensionID) != null)
                                {
                                    tmpPrefJSONprotectionmacsextensionsettings.Property(extensionID).Remove();
                                }
                            }
                        }
                    }
                }
                // JObject.ToString produces indented JSON, so the returned text is indented
                // however the input was formatted.
                return tmpPrefJSON.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Removes the extension from all Chrome profiles.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public static bool ChromeRemoveExtension(string ExtensionID)
        {
            try
            {
                var responseControl = string.Empty;
                var chromeBaseDirectory = string.Empty;

                // Uses the same XP-dependent User Data path as IsChromeExtensionInstalled but
                // skips the browser check. A missing Local State file makes GetChromeProfiles
                // throw, and the method then returns false.
                var configMachine = GetMachineConfiguration();

                chromeBaseDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    (configMachine.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1)
                        ? @"Local Settings\Application Data\Google\Chrome\User Data\"
                        : @"AppData\Local\Google\Chrome\User Data\");

                var localStatePath = Path.Combine(chromeBaseDirectory, "Local State");

                // Each profile listed in Local State is cleaned in turn. Any exception stops the
                // loop and returns false, and profiles already processed stay changed.
                foreach (string item in GetChromeProfiles(localStatePath))
                {
                    //remvoe from user specific preference MACs registry entry
                    RegistryKey userMACsSetting = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Google\Chrome\PreferenceMACs\" + item + @"\extensions.settings", true);
                    // The key is opened writable, and the value named by the ID is deleted only if
                    // it exists.
                    if (userMACsSetting != null && userMACsSetting.GetValue(ExtensionID) != null)
                    {
                        userMACsSetting.DeleteValue(ExtensionID);
                        userMACsSetting.Close();
                    }

                    //remove from the common pref mac reg entry
                    userMACsSetting = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Google\Chrome\PreferenceMACs\System Profile\extensions.settings", true);
                    // The System Profile key is the same for every profile, so once one pass
                    // deletes the value, later passes find nothing.
                    if (userMACsSetting != null && userMACsSetting.GetValue(ExtensionID) != null)
                    {
                        userMACsSetting.DeleteValue(ExtensionID);
                        userMACsSetting.Close();
                    }

                    string directoryPath = string.Empty;
                    string destFilePath = string.Empty;
                    string tmpPrefContent = string.Empty;
                    //remove install directory
                    directoryPath = $"{chromeBaseDirectory}\\{item}\\Extensions\\{ExtensionID}";
                    // The extension folder and its local settings folder are deleted recursively
                    // with their contents; absent folders are skipped.
                    if (Directory.Exists(directoryPath))
                    {
                        Directory.Delete(directoryPath, true);
                    }

                    //remove local extn setting directory
                    directoryPath = $"{chromeBaseDirectory}\\{item}\\Local Extension Settings\\{ExtensionID}";
                    if (Directory.Exists(directoryPath))
                    {
                        Directory.Delete(directoryPath, true);
                    }


                    destFilePath = $"{chromeBaseDirectory}\\{item}\\Preferences";
                    // Both preference files must exist, or ReadAllText throws and the method
                    // returns false. After the structured removal, every remaining occurrence of
                    // the ID text anywhere in the file is replaced with nothing, including inside
                    // other strings that contain it.
                    tmpPrefContent = RemoveExtnEntryFromPreferenceChrome(File.ReadAllText(destFilePath), ExtensionID);
                    File.WriteAllText(destFilePath, tmpPrefContent.Replace(ExtensionID, ""));

                    destFilePath = $"{chromeBaseDirectory}\\{item}\\Secure Preferences";
                    tmpPrefContent = RemoveExtnEntryFromPreferenceChrome(File.ReadAllText(destFilePath), ExtensionID);
                    File.WriteAllText(destFilePath, tmpPrefContent.Replace(ExtensionID, ""));

                    // Pauses half a second after each profile before moving on to the next.
                    Thread.Sleep(500);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the Opera browser extension.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public static bool OperaRemoveExtension(string ExtensionID)
        {
            try
            {
                string directoryPath = string.Empty;
                string destFilePath = string.Empty;

                // Directory.Delete throws when the Extensions folder is missing, and the method
                // then returns false before Preferences is touched. A missing Local Extension
                // Settings folder is skipped.
                Directory.Delete($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Extensions\\{ExtensionID}", true);
                if (Directory.Exists($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Local Extension Settings\\{ExtensionID}"))
                {
                    Directory.Delete($"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Local Extension Settings\\{ExtensionID}", true);
                }

                Thread.Sleep(500);

                // Opera uses a single Preferences file under Opera Stable. Only its
                // extensions.settings entry for the ID is removed, with no text replacement and no
                // change to Secure Preferences or MAC values.
                string PreferenceFilePath = $"{Environment.GetEnvironmentVariable("appdata")}\\Opera Software\\Opera Stable\\Preferences";

                // A missing or malformed Preferences file throws after the folders are already
                // deleted, and the method returns false.
                JObject tmpPrefJSON = JObject.Parse(File.ReadAllText(PreferenceFilePath));

                if (tmpPrefJSON != null)
                {
                    var tmpPrefJSONextensions = (JObject)tmpPrefJSON["extensions"];
                    if (tmpPrefJSONextensions != null)
                    {
                        var tmpPrefJSONSettings = (JObject)tmpPrefJSONextensions["settings"];
                        if (tmpPrefJSONSettings != null && tmpPrefJSONSettings.Property(ExtensionID) != null)
                        {
                            tmpPrefJSONSettings.Property(ExtensionID).Remove();
                        }
                    }
                }

                // The file is rewritten as indented JSON even when no entry matched.
                File.WriteAllText(PreferenceFilePath, tmpPrefJSON.ToString());

                Thread.Sleep(500);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Removes the extension from all Firefox profiles.
        /// </summary>
        /// <param name="ExtensionID">The extension file name.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public static bool FirefoxRemoveExtension(string ExtensionID)
        {
            try
            {
                // Every folder under Mozilla\firefox\Profiles is treated as a profile, including
                // folders not listed in profiles.ini. A missing Profiles folder throws, and this
                // method passes exceptions to its caller instead of returning false.
                string[] subdirs = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Mozilla\\firefox\\Profiles");
                // The add-on id is the file name without its extension; for example, addon.xpi
                // gives addon. It is matched against the id fields in extensions.json.
                var tmpExtnId = Path.GetFileNameWithoutExtension(ExtensionID);

                string responseMsg = string.Empty;
                string filePath = string.Empty;

                foreach (string item in subdirs)
                {
                    var extensionPath = $@"{item}\{"extensions"}\{ExtensionID}";
                    // File.Delete does nothing when the file is absent, but a profile without an
                    // extensions folder or an extensions.json throws and stops the loop.
                    File.Delete(extensionPath);
                    filePath = $@"{item}\{"extensions.json"}";
                    JObject extensionsJson = JObject.Parse(File.ReadAllText(filePath));

                    if (extensionsJson != null)
                    {

                        // Only the first add-on whose id matches, compared without case, is
                        // removed; breaking right away ends the enumeration once the array has
                        // changed. A missing addons array or a non-object element throws.
                        foreach (JObject byIndex in extensionsJson["addons"])
                        {
                            if (byIndex.Property("id") != null)
                            {

                                if (byIndex.Property("id").Value?.ToString().ToLower() == tmpExtnId.ToLower())
                                {

                                    byIndex.Remove();
                                    break;
                                }
                            }



                        }
                    }

                    // Before saving, every occurrence of both the file name and the bare id is
                    // also stripped from the text, wherever it appears in the JSON.
                    File.WriteAllText(filePath, extensionsJson.ToString().Replace(ExtensionID, "").Replace(tmpExtnId, ""));

                }

                // Returns true once every profile folder has been processed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion
    }
}
