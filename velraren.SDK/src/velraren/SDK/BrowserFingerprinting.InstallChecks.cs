/*
 * Detects which browsers and browser extensions are on the local Windows machine, and records a
 * result code and text for each check. Each public check starts with ResetCodeAndDescription, then
 * tries sources in turn: the browser list from Helper.GetBrowserList, registry lookups through
 * IsBrowserKeyExistsInRegistry, and fixed file or folder paths. The first positive source usually
 * ends the check with a Success code. The extension checks first call the matching browser check,
 * then look under that browser's profile folders for the extension. Exceptions are logged and
 * turned into an Exception code, with the message and the value from GetExceptionCode, and the
 * method returns false.
 */
using velraren.SDK.Helper;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace velraren.SDK
{
    /// <summary>
    /// This class is implements IBrowserFingerprinting interface
    /// This class exposes all the browser fingerprinting methods
    /// </summary>
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        /// <summary>
        /// Method to check whether Chrome browser is installed
        /// </summary>
        /// <returns></returns>
        public bool IsChromeBrowserInstalled()
        {
            // Registry or file access below can throw. Any exception is caught at the end, which
            // records an Exception code and returns false instead of letting the error reach the
            // caller.
            try
            {
                // Runs before every check, so each exit path below records its own result after
                // it.
                ResetCodeAndDescription();
                // The list may be null. In that case the method goes straight to the registry and
                // path fallbacks without failing.
                var browserList = Helper.Helper.GetBrowserList();
                if (browserList != null)
                {
                    // Contains is a case-sensitive substring test on each key, so a key holding
                    // extra words around "Google Chrome" also counts as a match.
                    if (browserList.Any(a => a.Key.Contains(@"Google Chrome")))
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                        return true;
                    }
                }

                // This registry fallback runs both when the list was null and when it had no
                // matching key.
                if (IsBrowserKeyExistsInRegistry("Google Chrome"))
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    return true;
                }

                // Only the default install folders on drive C are probed, first the 32-bit Program
                // Files folder and then the 64-bit one below.
                if (File.Exists(@"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"))
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    return true;
                }
                if (File.Exists(@"C:\Program Files\Google\Chrome\Application\chrome.exe"))
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    return true;
                }

                // Builds the per-user local data folder from the user name under C:\Users. The
                // folder merely existing is enough to report Chrome as installed.
                if (Directory.Exists(@"C:\Users\" + Environment.UserName + @"\AppData\Local\Google\Chrome"))
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    return true;
                }

                // The CHROME_PATH variable counts only if it is set and names a file that exists.
                if (Environment.GetEnvironmentVariable("CHROME_PATH") != null && File.Exists(Environment.GetEnvironmentVariable("CHROME_PATH")))
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    return true;
                }

                // The default value of the App Paths key, read with GetValue(null), holds the
                // registered full path to chrome.exe.
                RegistryKey app_Path = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                // If the key is missing or its value is null, File.Exists gets null and returns
                // false, so Error is recorded. When the key exists, the block below sets the code
                // again.
                if (app_Path == null || !File.Exists((string)app_Path.GetValue(null))) UpdateCodeAndDescription(ResultCode.Error, "Google Chrome is not installed.");

                if (app_Path != null)
                {
                    if (File.Exists((string)app_Path.GetValue(null)))
                        UpdateCodeAndDescription(ResultCode.Success, "Google Chrome is installed.");
                    else
                        UpdateCodeAndDescription(ResultCode.Error, "Google Chrome is not installed.");

                    // The file test is evaluated again for the return value. The returned bool
                    // matches the code recorded just above unless the file changes in between.
                    return File.Exists((string)app_Path.GetValue(null));
                }
                // Reached only when the App Paths key is absent. Error was already recorded on the
                // line above the key check.
                return false;
            }
            catch (Exception ex)
            {
                // The tag names the class and method, so log entries can be traced back to this
                // check.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsChromeBrowserInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }

        }

        /// <summary>
        /// Method to check whether Firefox browser is installed
        /// </summary>
        /// <returns></returns>
        public bool IsFirefoxBrowserInstalled()
        {
            try
            {
                ResetCodeAndDescription();
                // Same first source as the Chrome check: a substring match on the keys of the
                // browser list.
                var browserList = Helper.Helper.GetBrowserList();
                if (browserList != null)
                {
                    if (browserList.Any(a => a.Key.Contains(@"Mozilla Firefox")))
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Mozilla Firefox is installed.");
                        return true;
                    }
                }

                // Unlike the Chrome check, there are no file or environment fallbacks here. The
                // registry result alone decides both the code and the return value.
                var isBrowserInstalled = IsBrowserKeyExistsInRegistry("FIREFOX");

                if (!isBrowserInstalled)
                {
                    UpdateCodeAndDescription(ResultCode.Error, "Mozilla Firefox is not installed");
                }
                else
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Mozilla Firefox is installed.");
                }

                return isBrowserInstalled;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsFirefoxBrowserInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Opera browser is installed
        /// </summary>
        /// <returns></returns>
        public bool IsOperaBrowserInstalled()
        {
            try
            {
                ResetCodeAndDescription();
                var browserList = Helper.Helper.GetBrowserList();
                if (browserList != null)
                {
                    // "Opera" is a bare substring, so any list key that contains it counts,
                    // including longer product names.
                    if (browserList.Any(a => a.Key.Contains(@"Opera")))
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Opera is installed.");
                        return true;
                    }
                }

                // As with Firefox, the registry lookup is the only fallback after the list.
                var isBrowserInstalled = IsBrowserKeyExistsInRegistry("Opera");

                if (!isBrowserInstalled)
                {
                    UpdateCodeAndDescription(ResultCode.Error, "Opera is not installed");
                }
                else
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Opera is installed.");
                }

                return isBrowserInstalled;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsOperaBrowserInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Internet Explorer browser is installed
        /// </summary>
        /// <returns></returns>
        public bool IsIEBrowserInstalled()
        {
            try
            {
                ResetCodeAndDescription();
                var browserList = Helper.Helper.GetBrowserList();
                if (browserList != null)
                {
                    if (browserList.Any(a => a.Key.Contains(@"Internet Explorer")))
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Internet Explorer is installed.");
                        return true;
                    }
                }

                // The registry lookup uses the executable name IEXPLORE.EXE rather than a product
                // name.
                var isBrowserInstalled = IsBrowserKeyExistsInRegistry("IEXPLORE.EXE");

                if (!isBrowserInstalled)
                {
                    UpdateCodeAndDescription(ResultCode.Error, "Internet Explorer is not installed");
                }
                else
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Internet Explorer is installed.");
                }

                return isBrowserInstalled;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsIEBrowserInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Microsfot Edge is installed
        /// </summary>
        /// <returns></returns>
        public bool IsMicrosoftEdgeBrowserInstalled()
        {
            try
            {
                ResetCodeAndDescription();
                var browserList = Helper.Helper.GetBrowserList();
                if (browserList != null)
                {
                    // Only this list match looks for Edge itself. The fallback below tests the
                    // Windows version instead.
                    if (browserList.Any(a => a.Key.Contains(@"Microsoft Edge")))
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Microsoft Edge is installed.");
                        return true;
                    }
                }

                // Tries the WOW6432Node view of the Windows NT CurrentVersion key first and falls
                // back to the native path. If neither opens, localKey stays null, the GetValue
                // call throws, and the catch records an Exception code.
                var localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows NT\CurrentVersion");
                if (localKey == null)
                {
                    localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                }
                // Convert.ToInt64 of a missing value (null) gives 0, so a system without
                // CurrentMajorVersionNumber gets Error. Only a value of exactly 10 counts as
                // installed.
                if (Convert.ToInt64(localKey.GetValue("CurrentMajorVersionNumber")) != 10)
                {
                    UpdateCodeAndDescription(ResultCode.Error, "Microsoft Edge is not installed");
                }
                else
                {
                    UpdateCodeAndDescription(ResultCode.Success, "Microsoft Edge is installed.");
                }
                // Reads the registry value again for the return, using the same test as the code
                // recorded above.
                return Convert.ToInt64(localKey.GetValue("CurrentMajorVersionNumber")) == 10;

            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsMicrosoftEdgeBrowserInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Chrome extension is installed
        /// </summary>
        /// <param name="ExtensionID">ExtensionID or ExtensionName</param>
        /// <returns></returns>
        public bool IsChromeExtensionInstalled(string ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();
                // A null or empty ID returns false with InvalidParams before any browser or file
                // access.
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }
                // When Chrome is absent, the code left behind is whatever IsChromeBrowserInstalled
                // recorded (Error or Exception), not an extension code.
                if (!IsChromeBrowserInstalled()) return false;

                // IsWindowsXP chooses the older profile layout. Both tails end in a backslash, so
                // profile folder names can be appended without a separator.
                var pathToAppend = (IsWindowsXP())
                   ? @"\Local Settings\Application Data\Google\Chrome\User Data\" : @"\AppData\Local\Google\Chrome\User Data\";
                var userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + pathToAppend;
                // Chrome's "Local State" JSON is read whole. A missing file or invalid JSON throws
                // into the catch and yields an Exception code.
                var parsedJsonFile = JsonConvert.DeserializeObject<dynamic>(File.ReadAllText(Path.Combine(userDataPath, "Local State")));
                foreach (var element in parsedJsonFile)
                {
                    var jprop = (JProperty)element;
                    // On a freshly parsed root object, a top-level property's Path equals its
                    // name, so comparing Path against "profile" works here.
                    if (jprop?.Path.ToLower() == "profile")
                    {
                        // The value is parsed again from its text, which makes it a new root whose
                        // direct children can be enumerated as JProperty items.
                        var profile = JsonConvert.DeserializeObject<dynamic>(jprop.Value.ToString());
                        foreach (var prof in profile)
                        {
                            var prp = (JProperty)prof;
                            if (prp?.Name.ToLower() == "info_cache")
                            {
                                // Each property name under info_cache is used as a profile folder
                                // name. It is appended straight to userDataPath, which already ends in
                                // a backslash, e.g. userDataPath + "Default".
                                foreach (JProperty p in prp.Value)
                                {
                                    var profileDir = string.Format("{0}{1}", userDataPath, p?.Name);
                                    if (Directory.Exists(profileDir))
                                    {
                                        // ExtensionID is used as a GetDirectories search pattern,
                                        // matched against folder names at any depth under
                                        // Extensions, and wildcards in it are honoured. If
                                        // Extensions is missing, the profile counts as a miss.
                                        if (!Directory.Exists(profileDir + @"\Extensions") || Directory.GetDirectories(profileDir + @"\Extensions", ExtensionID, SearchOption.AllDirectories)?.Length < 1)
                                        {
                                            // A miss in one profile only records
                                            // ExtensionNotInstalled and the loop moves on. The
                                            // first profile whose Extensions folder matches
                                            // returns true.
                                            UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Google Chrome is not installed");
                                        }
                                        else
                                        {
                                            UpdateCodeAndDescription(ResultCode.Success, "Extension for Google Chrome is installed");
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // No profile matched. If at least one profile folder existed, the code is
                // ExtensionNotInstalled. If none existed, or there was no info_cache, the Success
                // left by IsChromeBrowserInstalled remains while false is returned.
                return false;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsChromeExtensionInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Firefox extension is installed
        /// </summary>
        /// <param name="ExtensionID">ExtensionID or ExtensionName</param>
        /// <returns></returns>
        public bool IsFirefoxExtensionInstalled(string ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();
                // Same parameter guard as the Chrome check: it runs before the browser check, so
                // InvalidParams is never overwritten.
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                if (!IsFirefoxBrowserInstalled()) return false;

                // The profile value must contain a '/'; the part after the first one is used as
                // the folder name. For example, "Profiles/abc.default" splits into two parts, and
                // "abc.default" is used.
                var profileName = ReadFirefoxProfile();
                if (string.IsNullOrEmpty(profileName) || profileName.Split('/').Length <= 1)
                {
                    // A value that is null, empty, or has no '/' is treated as "not installed"
                    // rather than as an error.
                    UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Mozilla Firefox is not installed");
                    return false;
                }

                // Resolves to %APPDATA%\Mozilla\firefox\Profiles\<folder>\extensions in the
                // roaming application data folder.
                var profilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"Mozilla\firefox\Profiles", profileName.Split('/')[1], "extensions");
                // Here ExtensionID is an exact file name checked with File.Exists, not a search
                // pattern. Wildcards don't apply, and a folder with that name does not count.
                if (!Directory.Exists(profilePath) || !File.Exists(Path.Combine(profilePath, ExtensionID)))
                {
                    UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Mozilla Firefox is not installed");
                    return false;
                }
                UpdateCodeAndDescription(ResultCode.Success, "Extension for Mozilla Firefox is installed");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsFirefoxExtensionInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Method to check whether Opera extension is installed
        /// </summary>
        /// <param name="ExtensionID">ExtensionID or ExtensionName</param>
        /// <returns></returns>
        public bool IsOperaExtensionInstalled(string ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();
                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                // As in the other extension checks, an absent browser leaves the browser check's
                // code in place.
                if (!IsOperaBrowserInstalled()) return false;

                // The XP branch is chosen when the machine configuration text contains "Windows
                // XP", in any letter case.
                if (GetMachineConfiguration().IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    // No existence check precedes this search on XP, so a missing Extensions
                    // folder throws into the catch. ExtensionID is a search pattern matched at any
                    // depth.
                    var path = Directory.GetDirectories(
                        Environment.GetEnvironmentVariable("appdata") + @"\Opera Software\Opera Stable\Extensions",
                        ExtensionID, SearchOption.AllDirectories);
                    // On this branch a miss records ExtensionNotInstalled, but a hit sets no new
                    // code, so the Success from IsOperaBrowserInstalled remains.
                    if (path.Length < 1)
                    {
                        UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Opera is not installed");
                    }

                    // True when the search found at least one matching folder.
                    return path.Length != 0;
                }

                // Stays false when the Extensions folder is missing, and that case is recorded as
                // ExtensionNotInstalled.
                var returnValue = false;

                // The appdata variable gives the roaming application data folder. The folder is
                // checked before searching, so its absence leads to a result code instead of an
                // exception.
                if (Directory.Exists(Environment.GetEnvironmentVariable("appdata") + @"\Opera Software\Opera Stable\Extensions"))
                {
                    var path = Directory.GetDirectories(
                        Environment.GetEnvironmentVariable("appdata") + @"\Opera Software\Opera Stable\Extensions",
                        ExtensionID, SearchOption.AllDirectories);
                    if (path.Length < 1)
                    {
                        UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Opera is not installed");
                    }
                    else
                    {
                        UpdateCodeAndDescription(ResultCode.Success, "Extension for Opera is installed");
                    }
                    // Matches the code recorded above: true exactly when at least one folder name
                    // matched the pattern.
                    returnValue = path.Length != 0;
                }
                else
                {
                    UpdateCodeAndDescription(ResultCode.ExtensionNotInstalled, "Extension for Opera is not installed");
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsOperaExtensionInstalled");
                UpdateCodeAndDescription(ResultCode.Exception,
                    string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                return false;
            }
        }

        #region Chrome Specific Methods

        /// <summary>
        /// Method to check the extension state
        /// </summary>
        /// <param name="ExtensionID"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool ChromeCheckForTheExtensionState(string ExtensionID, string filePath)
        {
            try
            {
                // Walks extensions, then settings, then the entry whose name equals the ID, then
                // its state, in the given JSON file. It returns true only when that state's text
                // is "1".
                var file = filePath;
                var parsedJsonFile = JsonConvert.DeserializeObject<dynamic>(File.ReadAllText(file));
                // Unlike the public checks, this method never updates the result code. It only
                // returns a bool.
                foreach (var element in parsedJsonFile)
                {
                    var jprop = (JProperty)element;
                    if (jprop?.Path.ToLower() == "extensions")
                    {
                        // Each level is parsed again from its text, so every child becomes a
                        // top-level property of a new root, and its Path is just its own name.
                        var extensionSettings = JsonConvert.DeserializeObject<dynamic>(jprop.Value?.ToString());
                        foreach (var extSettings in extensionSettings)
                        {
                            var jp = (JProperty)extSettings;
                            // "settings" is compared with its case intact, while the other levels
                            // are lowercased before comparing.
                            if (jp?.Path == "settings")
                            {
                                var settings = JsonConvert.DeserializeObject<dynamic>(jp.Value?.ToString());
                                foreach (var t in settings)
                                {
                                    var j1 = (JProperty)t;
                                    // The ID is compared case-insensitively after lowercasing both
                                    // sides. A null ExtensionID throws here and ends in the catch
                                    // with false.
                                    if (j1?.Path.ToLower() == ExtensionID.ToLower())
                                    {
                                        var state = JsonConvert.DeserializeObject<dynamic>(j1.Value?.ToString());
                                        foreach (var t1 in state)
                                        {
                                            var j2 = (JProperty)t1;
                                            if (j2?.Path.ToLower() == "state")
                                            {
                                                // A numeric 1 and a string "1" both give the text
                                                // "1", so either form counts as enabled. Any other
                                                // state value leaves the search running.
                                                if (j2.Value?.ToString() == "1") return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached when the file has no matching extension entry, or none of its state
                // values is "1".
                return false;
            }
            catch (Exception ex)
            {
                // Failures such as a missing file or malformed JSON are logged and reported as
                // false, leaving any earlier result code untouched.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => Chrome -> CheckForTheExtensionState");
                return false;
            }
        }
        #endregion
    }
}
