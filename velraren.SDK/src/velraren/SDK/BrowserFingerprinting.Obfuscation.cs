namespace velraren.SDK
{
    using System;
    using System.IO;
    using Microsoft.Win32;
    using velraren.SDK.Model;
    using velraren.ModelHelper;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Linq;

    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        #region Methods (public)

        public bool IsFirefoxExtensionEnabled(string ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();

                if(string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                // No code is set in this method on these two early exits.
                if (!IsFirefoxBrowserInstalled())
                    return false;

                if (!IsFirefoxExtensionInstalled(ExtensionID))
                    return false;

                string pnFirefoxProfile = ReadFirefoxProfile();
                // The profile value is split on '/' and its second segment is taken as the folder
                // name, e.g. a value like "Profiles/ab12cd.default" gives ab12cd.default under
                // %APPDATA%\Mozilla\firefox\Profiles. A value with no '/' makes index [1] throw,
                // which the outer catch turns into an Exception result.
                string extensionsJsonPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla\\firefox\\Profiles", pnFirefoxProfile.Split('/')[1]), "extensions.json");
                if (!File.Exists(extensionsJsonPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.ExtensionNotInstalled, "Extension for Mozilla Firefox is not installed");
                    return false;
                }

                // The file text passes two regex replacements before parsing: the first replaces
                // any @"..." style run with a pair of backslashes, and the second doubles every
                // single backslash. Json.NET then parses the result into a dynamic object whose
                // top-level properties are scanned below.
                dynamic JsonObject = JsonConvert.DeserializeObject(Regex.Replace(Regex.Replace(File.ReadAllText(extensionsJsonPath), @"@""(?:""""|[^""])*""", @"\\", RegexOptions.IgnorePatternWhitespace), @"\\", @"\\"));

                // isExtensionFound lets each loop level break out once a match is taken, so only
                // the first matching add-on entry counts.
                string sExtensionMatchedValue = string.Empty;
                bool isExtensionFound = false;
                foreach (var EnableStatus in JsonObject)
                {
                    // Only the top-level "addons" property is examined; its array value is turned
                    // back into text and parsed again so each entry can be walked as a JObject.
                    if (EnableStatus.Path == "addons")
                    {
                        dynamic JO = JsonConvert.DeserializeObject<object>(EnableStatus.Value.ToString());

                        string[] exts = Path.GetFileName(ExtensionID).Split('.');
                        foreach (JObject JP in JO)
                        {
                            // A malformed entry throws inside this try and is skipped, so the scan
                            // continues with the next entry.
                            try
                            {
                                // JP.First is the entry's first property, and its text holds both
                                // name and value, e.g. "id": "shield@acme", so a substring test on
                                // exts[0] accepts it. Because the test is containment, a shorter
                                // name also matches a longer value that includes it.
                                if(((JToken)JP.First).ToString().Contains(exts[0]))
                                {
                                    foreach (var Item in JP)
                                    {
                                        if (Item.Key == "active")
                                        {
                                            // Json.NET renders a boolean token as "True" or
                                            // "False"; the ToLower below turns it into "true" for
                                            // the comparison.
                                            sExtensionMatchedValue = Item.Value.ToString();
                                            isExtensionFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch(Exception)
                            {
                            }

                            if (isExtensionFound)
                                break;
                        }
                    }
                    if (isExtensionFound)
                        break;
                }

                // A missing or empty value becomes empty, which fails the "true" test and is
                // reported as not enabled.
                sExtensionMatchedValue = string.IsNullOrEmpty(sExtensionMatchedValue) ? string.Empty : sExtensionMatchedValue.ToLower();
                if (sExtensionMatchedValue != "true")
                {
                    // Code 5 covers both an entry whose "active" value is not true and an add-on
                    // never found in the file.
                    UpdateCodeAndDescription(5, "Extension for Mozilla Firefox is not enabled");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Extension for Mozilla Firefox is enabled");
                }

                return (sExtensionMatchedValue == "true");
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => IsFirefoxExtensionEnabled");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        /// <summary>
        /// Asks Chrome to open the given URI, taking its last '/' segment as the extension ID for
        /// the already-installed check. E.g. ".../detail/name/abcdefgh" yields "abcdefgh"; a URI
        /// ending in '/' yields an empty ID. Success is reported once the process starts; the
        /// method neither waits for nor confirms the install.
        /// </summary>
        public bool InstallChromeExtension(string ExtensionUri)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionUri))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionUri\" cannot be null or empty.");
                    return false;
                }

                if (!IsChromeBrowserInstalled())
                    return false;

                string sExtensionID = ExtensionUri.Split('/').LastOrDefault();
                sExtensionID = string.IsNullOrEmpty(sExtensionID) ? string.Empty : sExtensionID;
                if (IsChromeExtensionInstalled(sExtensionID))
                {
                    // Already installed counts as failure here: code 6 with a false return, so
                    // callers cannot tell it apart from other failures by the bool alone.
                    UpdateCodeAndDescription(6, "Extension for Google Chrome is already been installed.");
                    return false;
                }

                // chrome.exe is looked up in the 32-bit Program Files folder first, then the
                // 64-bit one, then the App Paths registry entry.
                if (File.Exists("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe"))
                {
                    Process.Start("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe", ExtensionUri);
                }
                else if(File.Exists("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe"))
                {
                    Process.Start("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe", ExtensionUri);
                }
                else
                {
                    // The key's default value holds the executable path. If the key is missing,
                    // appPath is null and the next line throws, landing in the catch with an
                    // Exception code.
                    RegistryKey appPath = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\chrome.exe");
                    Process.Start((string)appPath.GetValue(null), ExtensionUri);
                    appPath.Close();
                }

                UpdateCodeAndDescription(Helper.ResultCode.Success, "Added extension to Google Chrome now to make your browsing safe and secure.");
                return true;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => InstallChromeExtension");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        /// <summary>
        /// Installs an Opera add-on by opening a .nex file through the shell, after checking the
        /// ID, the path, its extension, the file's presence, the browser and that the ID is not
        /// already installed, in that order.
        /// </summary>
        public bool InstallOperaExtension(string ExtensionID, string ExtensionPath)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                if (string.IsNullOrEmpty(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionPath\" cannot be null or empty.");
                    return false;
                }

                // Path.GetExtension returns "" for a path without an extension, so such a path
                // fails this test too; "addon.NEX" passes because of ToLower.
                if (Path.GetExtension(ExtensionPath) != null && Path.GetExtension(ExtensionPath).ToLower() != ".nex")
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File format not supported.");
                    return false;
                }

                if (!File.Exists(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File not found to the path provided.");
                    return false;
                }

                if (!IsOperaBrowserInstalled())
                    return false;

                if (IsOperaExtensionInstalled(ExtensionID))
                {
                    UpdateCodeAndDescription(6, "Extension for Opera is already been installed.");
                    return false;
                }

                // Process.Start with only a file path lets Windows open it with its registered
                // handler; no browser executable is named here.
                Process.Start(ExtensionPath);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "Added extension to Opera now to make your browsing safe and secure.");
                // This path returns true together with code 0, so the result and the code agree
                // on success.
                return true;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => InstallOperaExtension");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        public bool InstallFirefoxExtension(string ExtensionPath)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionPath\" cannot be null or empty.");
                    return false;
                }

                if (Path.GetExtension(ExtensionPath) != null && Path.GetExtension(ExtensionPath).ToLower() != ".xpi")
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File format not supported.");
                    return false;
                }

                if (!File.Exists(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File not found to the path provided.");
                    return false;
                }

                if (!IsFirefoxBrowserInstalled())
                    return false;

                String sExtensionFileName = Path.GetFileName(ExtensionPath);
                if (IsFirefoxExtensionInstalled(sExtensionFileName))
                {
                    UpdateCodeAndDescription(6, "Extension for Mozilla Firefox is already been installed.");
                    return false;
                }

                string pnFirefoxProfile = ReadFirefoxProfile();
                string[] pnList = pnFirefoxProfile.Split('/');
                // Same second-segment rule as in IsFirefoxExtensionEnabled: a profile value
                // without '/' throws here and ends in the catch.
                string pnDir = Path.Combine( Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla\\firefox\\Profiles"), pnList[1]);

                // The overload receives the profile folder, the source file and its name; its bool
                // becomes this method's result.
                bool status = InstallFirefoxExtension(pnDir, ExtensionPath, sExtensionFileName);
                if (status)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Added extension to Mozilla Firefox now to make your browsing safe and secure.");
                    // If the 32-bit path is absent, the 64-bit path is started unchecked; should
                    // it also be missing, Process.Start throws and the catch replaces the Success
                    // code with an Exception code and returns false even though the overload
                    // succeeded.
                    if (File.Exists("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe"))
                    {
                        Process.Start("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe", "about:addons");
                    }
                    else
                    {
                        Process.Start("C:\\Program Files\\Mozilla Firefox\\firefox.exe", "about:addons");
                    }
                }

                return status;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => InstallFirefoxExtension");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        /// <summary>
        /// Copies the .xpi into the extensions folder of every directory under the Firefox Profiles
        /// folder, not only the active profile. No browser-installed check runs, and the call
        /// reports Success even when the Profiles folder has no subfolders.
        /// </summary>
        public bool InstallFirefoxExtensionByCopyXPI(string ExtensionPath)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionPath\" cannot be null or empty.");
                    return false;
                }

                if (Path.GetExtension(ExtensionPath) != null && Path.GetExtension(ExtensionPath).ToLower() != ".xpi")
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File format not supported.");
                    return false;
                }

                if (!File.Exists(ExtensionPath))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "File not found to the path provided.");
                    return false;
                }

                String sExtensionFileName = Path.GetFileName(ExtensionPath);
                string pnFirefoxProfile = ReadFirefoxProfile();
                string[] pnList = pnFirefoxProfile.Split('/');
                string pnDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla\\firefox\\Profiles");

                if (!Directory.Exists(pnDir))
                {
                    UpdateCodeAndDescription(2, "Firefox user profile directory not found.");
                    return false;
                }

                // Each profile gets an extensions folder if it lacks one; a profile that already
                // holds a file with this name is left as is, so the copy never replaces an
                // existing file.
                foreach (var item in Directory.GetDirectories(pnDir))
                {
                    if (!Directory.Exists(item + "\\extensions"))
                    {
                        Directory.CreateDirectory(item + "\\extensions");
                    }

                    if (!File.Exists(item + "\\extensions\\" + sExtensionFileName))
                    {
                        try
                        {
                            if (Directory.Exists(item + "\\extensions\\staged\\" + Path.GetFileNameWithoutExtension(ExtensionPath)))
                            {
                                Directory.Delete(item + "\\extensions\\staged\\" + Path.GetFileNameWithoutExtension(ExtensionPath), true);
                            }
                            if (Directory.Exists(item + "\\extensions\\trashed\\" + Path.GetFileNameWithoutExtension(ExtensionPath)))
                            {
                                Directory.Delete(item + "\\extensions\\trashed\\" + Path.GetFileNameWithoutExtension(ExtensionPath), true);
                            }
                        }
                        catch(Exception ExThrown)
                        {
                            Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => InstallFirefoxExtensionByCopyXPI->DeleteDirecotory");
                        }

                        // A failure of this copy is not caught inside the loop, so it ends the
                        // whole method in the outer catch and later profiles get nothing.
                        File.Copy(ExtensionPath, item + "\\extensions\\" + sExtensionFileName, true);
                    }
                }

                UpdateCodeAndDescription(Helper.ResultCode.Success, "Added extension to Mozilla Firefox now to make your browsing safe and secure.");
                return true;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => InstallFirefoxExtensionByCopyXPI");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        private bool EnableChromeExtension(string ExtensionID)
        {
            return false;
        }

        private bool DisableChromeExtension(string ExtensionID)
        {
            return false;
        }

        /// <summary>
        /// Calls InstallFonts with a random value from 2 to 5, since Random.Next's upper bound is
        /// exclusive. The private workers call this too, so each run resets and then overwrites the
        /// shared code.
        /// </summary>
        public bool ObfuscateFonts()
        {
            try
            {
                Random random = new Random();
                ResetCodeAndDescription();

                InstallFonts(random.Next(2, 6));
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Fonts obfuscated successfully.");

                return true;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateFonts");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        public bool ObfuscateChromeFingerprint(String ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();

                bool ret_value = ObfuscateChromeFingerprint(ExtensionID, true);
                if (ret_value)
                {
                    InsertFingerprintChangeRecordToDB(Browsers.GoogleChrome);
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateChromeFingerprint-1");
                return false;
            }
        }
        #endregion

        #region Methods (private)

        /// <summary>
        /// Checks the ID, the browser and that the extension is enabled, locates the database file,
        /// then saves one randomised record tagged for Chrome.
        /// </summary>
        private bool ObfuscateChromeFingerprint(String ExtensionID, bool isFontsToObfuscate)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                if (!IsChromeBrowserInstalled())
                    return false;

                // A false result here leaves the method with no code set in this method.
                if (!IsChromeExtensionEnabled(ExtensionID))
                    return false;

                ConfigKeyHelper configObj = new ConfigKeyHelper();
                string dbPath = Helper.Helper.ReadRegistryKey("DBRelativePath");
                // The registry value may be wrapped in quotes, e.g. "\"C:\data\app.db\"" becomes
                // C:\data\app.db; a missing value becomes empty, File.Exists then reports it
                // absent, and code 2 follows.
                dbPath = string.IsNullOrEmpty(dbPath) ? string.Empty : dbPath.Trim(new char[] { '"' });
                if (!System.IO.File.Exists(dbPath))
                {
                    UpdateCodeAndDescription(2, "Database not found.");
                    return false;
                }

                Random rnd = new Random();
                PrivacyCore.DBHelper.InterceptHelper db = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // The first argument joins a random custom string with the current minute (0 to
                // 59), e.g. "<string>-37"; rnd.Next(1, 4) yields 1, 2 or 3 as the first argument
                // to GetRandomPluginIDBetween, with 1 and 10 passed after it.
                bool ret_value = db.Save(GenerateRandomUACustomString() + "-" + DateTime.Now.Minute, GetRandomPluginIDBetween(rnd.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.GoogleChrome);

                if (isFontsToObfuscate)
                {
                    //Fonts obfuscated
                    ObfuscateFonts();
                }

                if (!ret_value)
                {
                    UpdateCodeAndDescription(8, "Unable to obfuscate google chrome fingerprint.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Google Chrome fingerprint obfuscate successfully.");
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateChromeFingerprint-2");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        /// <summary>
        /// Same wrapper pattern as for Chrome, recording the change for Opera only when the worker
        /// returns true.
        /// </summary>
        public bool ObfuscateOperaFingerprint(String ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();

                bool ret_value = ObfuscateOperaFingerprint(ExtensionID, true);
                if (ret_value)
                {
                    InsertFingerprintChangeRecordToDB(Browsers.Opera);
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateOperaFingerprint-1");
                return false;
            }
        }

        /// <summary>
        /// Unlike the Chrome and Firefox workers, no extension-enabled check runs here; ExtensionID
        /// is only checked for being non-empty.
        /// </summary>
        private bool ObfuscateOperaFingerprint(String ExtensionID, bool isFontsToObfuscate)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                if (!IsOperaBrowserInstalled())
                    return false;

                ConfigKeyHelper configObj = new ConfigKeyHelper();
                string dbPath = Helper.Helper.ReadRegistryKey("DBRelativePath");
                dbPath = string.IsNullOrEmpty(dbPath) ? string.Empty : dbPath.Trim(new char[] { '"' });
                if (!System.IO.File.Exists(dbPath))
                {
                    UpdateCodeAndDescription(2, "Database not found.");
                    return false;
                }

                Random rnd = new Random();
                PrivacyCore.DBHelper.InterceptHelper db = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // Same randomised save as the Chrome worker, tagged for Opera.
                bool ret_value = db.Save(GenerateRandomUACustomString() + "-" + DateTime.Now.Minute, GetRandomPluginIDBetween(rnd.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.Opera);

                if (isFontsToObfuscate)
                {
                    //Fonts obfuscated
                    ObfuscateFonts();
                }

                if (!ret_value)
                {
                    UpdateCodeAndDescription(8, "Unable to obfuscate opera fingerprint.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Opera fingerprint obfuscate successfully.");
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateOperaFingerprint-2");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        /// <summary>
        /// Same wrapper pattern, recording the change for Firefox only when the worker returns
        /// true.
        /// </summary>
        public bool ObfuscateFirefoxFingerprint(String ExtensionID)
        {
            try
            {
                ResetCodeAndDescription();

                bool ret_value = ObfuscateFirefoxFingerprint(ExtensionID, true);
                if (ret_value)
                {
                    InsertFingerprintChangeRecordToDB(Browsers.MozillaFirefox);
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateOperaFingerprint-1");
                return false;
            }
        }

        private bool ObfuscateFirefoxFingerprint(String ExtensionID, bool isFontsToObfuscate)
        {
            try
            {
                ResetCodeAndDescription();

                if (string.IsNullOrEmpty(ExtensionID))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"ExtensionID\" cannot be null or empty.");
                    return false;
                }

                if (!IsFirefoxBrowserInstalled())
                    return false;

                // IsFirefoxExtensionEnabled resets the shared state itself and sets Success when
                // the add-on is active, which is overwritten below; on false, the code it set
                // remains as the result.
                if (!IsFirefoxExtensionEnabled(ExtensionID))
                    return false;

                ConfigKeyHelper configObj = new ConfigKeyHelper();
                string dbPath = Helper.Helper.ReadRegistryKey("DBRelativePath");
                dbPath = string.IsNullOrEmpty(dbPath) ? string.Empty : dbPath.Trim(new char[] { '"' });
                if (!System.IO.File.Exists(dbPath))
                {
                    UpdateCodeAndDescription(2, "Database not found.");
                    return false;
                }

                Random rnd = new Random();
                PrivacyCore.DBHelper.InterceptHelper db = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // Same randomised save as the Chrome worker, tagged for Firefox.
                bool ret_value = db.Save(GenerateRandomUACustomString() + "-" + DateTime.Now.Minute, GetRandomPluginIDBetween(rnd.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.MozillaFirefox);

                if (isFontsToObfuscate)
                {
                    //Fonts obfuscated
                    ObfuscateFonts();
                }

                if (!ret_value)
                {
                    UpdateCodeAndDescription(8, "Unable to obfuscate mozilla firefox fingerprint.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Mozilla Firefox fingerprint obfuscate successfully.");
                }

                return ret_value;
            }
            catch (Exception ExThrown)
            {
                Helper.Helper.WriteLogEntries(ExThrown, "BrowserFingerprinting => ObfuscateOperaFingerprint-2");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ExThrown), ExThrown.Message));
                return false;
            }
        }

        #endregion
    }
}
