using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Management;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using velraren.SDK.Helper;
using static dravoVik.ModelHelper.Constants;
using velraren.SDK.Model;
using Newtonsoft.Json;
using PrivacyCore;
using velraren.ModelHelper;
using AvatarConst = PrivacyCore.Models.Constants.AvatarConst;

namespace velraren.SDK
{
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        /// <summary>
        /// Change the user agent for internet explorer
        /// </summary>
        /// <param name="UserAgent"></param>
        private void ChangeUserAgentIE(String UserAgent)
        {
            //method to change the User agent only for internet explorer
            try
            {
                //create random object
                var random = new Random();

                // The interceptor is read from the PrivacyCore singleton on every call; this class
                // keeps no reference to it between calls.
                var uaHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;                
                // The agent gets "-" and the current minute appended, so "Agent" at 10:07 becomes
                // "Agent-7"; the ID list holds 1 to 3 numbers from 1 to 9, because Random.Next
                // excludes its upper bound, e.g. "4,9". The three false flags and the browser
                // value are passed straight to Save, which defines their meaning.
                uaHelper.Save(UserAgent + "-" + DateTime.Now.Minute.ToString(), GetRandomPluginIDBetween(random.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.InternetExplorer);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller gets no sign that the agent
                // was not saved.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ChangeUserAgentIE");
            }
        }

        /// <summary>
        /// Change User agent for Microsoft Edge
        /// </summary>
        /// <param name="UserAgent"></param>
        private void ChangeUserAgentEdge(String UserAgent)
        {
            //method to change the User agent only for Microsoft Edge
            try
            {
                //create random object
                var random = new Random();

                // Same lookup as the Internet Explorer variant; only the browser argument of the
                // Save call below differs.
                var uaHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // Built exactly as in ChangeUserAgentIE: minute suffix and 1 to 3 IDs in 1..9,
                // with MicrosoftEdge as the target browser.
                uaHelper.Save(UserAgent + "-" + DateTime.Now.Minute.ToString(), GetRandomPluginIDBetween(random.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.MicrosoftEdge);
            }
            catch (Exception exUserAgent)
            {
                // Logged and swallowed, so a failed Edge change is invisible to the caller.
                Helper.Helper.WriteLogEntries(exUserAgent, "BrowserFingerprinting => ChangeUserAgentEdge");
            }
        }

        /// <summary>
        /// Restore User agent for Internet Explorer
        /// </summary>
        /// <returns></returns>
        private bool RestoreUserAgentIE()
        {
            // Restores Internet Explorer by deleting every value under the current user's Post
            // Platform key; it does not call the PrivacyCore interceptor that ChangeUserAgentIE
            // writes to.
            try
            {
                //open the registry current user and open the specific key
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                // OpenSubKey returns null when the key is absent, so it is created here and the
                // loop below always has a key to work on.
                if (registryKey == null)
                {
                    registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform");
                    // The key handle from CreateSubKey is replaced by a second writable open of
                    // the same path, which DeleteValue needs.
                    registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                }

                //get the names of the key:
                foreach (var name in registryKey.GetValueNames())
                {
                    //delete the name:
                    registryKey.DeleteValue(name);
                }
                // Reached only when every delete succeeded; an exception in the loop jumps
                // straight to the catch.
                registryKey.Close();

                // True means the key existed or was created and ended with no values; a key that
                // was already empty also gives true.
                return true;
            }
            catch (Exception exRestoreUserAgentIE)
            {
                Helper.Helper.WriteLogEntries(exRestoreUserAgentIE, "BrowserFingerprinting => RestoreUserAgentIE");
                return false;
            }
        }

        /// <summary>
        /// Method to generate a random string for UA
        /// </summary>
        /// <returns>Returns a randome UA(custom/browser)</returns>
        private string GenerateRandomUACustomString()
        {
            // Repeats the 62-character alphabet eight times and picks one random character from
            // each copy, giving an 8-character string in which characters may repeat, e.g.
            // "a7Qa0zK2".
            try
            {
                //list of values from which rendom strings can be choosed:
                const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

                //create random object:
                Random random = new Random();

                //using extension method to get a random element within the choosen list
                //Then converting it to char list
                //Then converting it to array
                //Then converting it to string
                return new string(Enumerable.Repeat(Alphabet, 8)
                                            .Select(s => s[random.Next(s.Length)])
                                            .ToArray());
            }
            catch (Exception ex)
            {
                // Callers receive "" on failure and must treat it as no string.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GenerateRandomUACustomString");
                return string.Empty;
            }
        }

        /// <summary>
        /// Get Random comma seperated number of plugin id within a range
        /// </summary>
        /// <param name="count">No of plugin id that needs to be fetched randomly</param>
        /// <param name="min">Minimum number from which we generate randomly</param>
        /// <param name="max">Maximum number before which we generate randomly</param>
        /// <returns></returns>
        private string GetRandomPluginIDBetween(int count, int min, int max)
        {
            // Draws count integers in [min, max), since Random.Next excludes max, and joins them
            // with commas; duplicates are allowed, e.g. count 3, min 1, max 10 may give "7,2,7".
            try
            {
                var numbers = new List<int>();
                var random = new Random();
                // The parameter itself is counted down, so a count of zero or less runs no pass
                // and the method returns "".
                for (; count > 0; count--)
                {
                    //numbers will contains intergers
                    numbers.Add(random.Next(min, max));
                }

                //joining the list to a comma seperated string
                return string.Join(",", numbers);
            }
            catch (Exception ex)
            {
                // A min greater than max makes Random.Next throw, which ends here and returns "".
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetRandomPluginIDBetween");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the full path of FirefoxTemp.txt inside a VelrarenAntiTrackPremiumFiles folder
        /// under the LocalAppDataFolder path, creating that folder first so a later write to the
        /// file does not fail for a missing directory; returns "" on any failure.
        /// </summary>
        private string GetFirefoxIntermediatorFilePath()
        {
            try
            {
                var appDataPath = LocalAppDataFolder.LocalAppDataVelrarenPath;
                // Joined by plain concatenation with a leading backslash, so the base path is
                // expected to have no trailing separator.
                appDataPath += @"\VelrarenAntiTrackPremiumFiles";
                if (!Directory.Exists(appDataPath))
                {
                    Directory.CreateDirectory(appDataPath);
                }

                return Path.Combine(appDataPath, "FirefoxTemp.txt");
            }
            catch (Exception exFFIntermediator)
            {
                Helper.Helper.WriteLogEntries(exFFIntermediator, "BrowserFingerprinting => GetFirefoxIntermediatorFilePath");
                return string.Empty;
            }
        }

        /// <summary>
        /// Obfuscates Firefox user agent and writes the UA to a intermediator file
        /// </summary>
        /// <param name="UserAgent"></param>
        /// <param name="IsUAAuto">Represents to change the UA ID's</param>
        /// <returns></returns>
        private bool ObfuscateFirefoxUserAgent(string UserAgent, bool IsUAAuto, string FFIntermediatorPath)
        {
            // Writes a FirefoxFileSupport object holding the agent and the auto flag as JSON to
            // the given path, such as the one from GetFirefoxIntermediatorFilePath, replacing any
            // earlier content.
            try
            {
                var ffObject = new FirefoxFileSupport();
                ffObject.UA = UserAgent;
                // The flag is stored as the text "True" or "False" rather than a bool, so whatever
                // reads the file must compare text.
                ffObject.IsUAAuto = IsUAAuto ? "True" : "False";

                //Truncates the file if it already exists in the given location
                if (File.Exists(FFIntermediatorPath))
                {
                    // File.Create truncates an existing file to zero length and Dispose releases
                    // the handle at once, so the write below is not blocked by an open stream.
                    File.Create(FFIntermediatorPath).Dispose();
                }

                // An empty path, such as the "" returned when the folder could not be created,
                // throws here and the method returns false after logging.
                File.WriteAllText(FFIntermediatorPath, JsonConvert.SerializeObject(ffObject));
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateFirefoxUserAgent");
                return false;
            }
        }

        /// <summary>
        /// Obfuscates firefox plug-ins by coping random plug-ins from the installed machine
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private bool ObfuscateFirefoxPlugins(int count)
        {
            // Builds the plug-in source folder from the InstallLocation registry value plus the
            // FF_PluginPath app setting and, when that folder exists, has CopyPluginFile place
            // count random DLLs from it into the user's Mozilla Plugins folder.
            try
            {
                var configKeyHelper = new ConfigKeyHelper();
                //get the intall location from registry;
                string installPath = Helper.Helper.ReadRegistryKey("InstallLocation");
                // Surrounding double quotes are trimmed from the install path; null or empty
                // becomes "", so the concatenation below then yields only the setting value.
                installPath = string.IsNullOrEmpty(installPath) ? string.Empty : installPath.Trim(new char[] { '"' });

                //validate the directory:
                string pluginPath = installPath + configKeyHelper.GetAppValue("FF_PluginPath");
                // A missing folder is not treated as an error: the copy is skipped and true is
                // still returned.
                if (Directory.Exists(pluginPath))
                {
                    CopyPluginFile(pluginPath, count);
                }

                // True only means no exception reached this method; CopyPluginFile logs its own
                // errors and returns nothing, so a failed copy still gives true.
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateFirefoxPlugins");
                return false;
            }
        }

        /// <summary>
        /// Get a random plugin from the source folder
        /// </summary>
        /// <param name="source">Source folder which needs to be traversed</param>
        /// <returns></returns>
        private string GetRandomPlugin(string source)
        {
            // Lists the top-level .dll files of source and returns the full path of one picked
            // uniformly at random.
            try
            {
                var filelists = new ArrayList();
                var directoryInfo = new DirectoryInfo(source);
                foreach (FileInfo fileInfo in directoryInfo.GetFiles("*" + ".dll"))
                    filelists.Add(fileInfo.FullName);

                var randoms = new Random();
                // Next(0, 0) returns 0, and indexing an empty list then throws, so a folder with
                // no DLLs leads to "" through the catch.
                int n = randoms.Next(0, filelists.Count);
                return filelists[n].ToString();
            }
            catch (Exception ex)
            {
                // Also reached when source does not exist, since GetFiles then throws.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetRandomPlugin");
                return string.Empty;
            }
        }

        /// <summary>
        /// Copy the file desynchronisation method which needs to be done once.....
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="count"></param>
        private void CopyPluginFile(string directoryPath, int count)
        {
            // First deletes DLLs in the roaming Mozilla\Plugins folder whose file name appears in
            // a source path, then copies count distinct randomly drawn top-level DLLs from the
            // source there, overwriting files of the same name.
            try
            {
                var appdataLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string mozilla_path = @"\Mozilla\Plugins";

                var sourcePath = directoryPath;
                var destFolder = appdataLocation + "\\" + mozilla_path;

                // Creating the folder first lets the GetFiles call on it below succeed on a first
                // run.
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }

                //get files;
                var extension = new List<string>(new string[] { ".dll" });
                // Both listings include subfolders and keep only paths whose extension equals
                // ".dll" exactly; List.Contains compares case-sensitively, so a name ending in
                // ".DLL" is left out.
                var sourcefiles = Directory.GetFiles(directoryPath, "*.*", SearchOption.AllDirectories).Where(s => extension.Contains(Path.GetExtension(s)));
                // Where is lazy, so each listing is filtered only when enumerated below.
                var destfiles = Directory.GetFiles(destFolder, "*.*", SearchOption.AllDirectories).Where(s => extension.Contains(Path.GetExtension(s)));

                //Deleting existing plugins:               
                foreach (var path in destfiles)
                {
                    // Takes the text after the last backslash, the file name, e.g. "npfoo.dll"
                    // from "...\Plugins\npfoo.dll".
                    var substr = path.Substring(path.LastIndexOf(@"\") + 1);
                    // The test is a substring match on each full source path rather than an exact
                    // name comparison, so any source path containing the destination name causes
                    // the delete.
                    if (sourcefiles.ToList().Any(f => f.Contains(substr)))
                    {
                        File.Delete(path);
                    }
                }


                // Holds the file names already drawn in this call, so a pass that draws a repeat
                // copies nothing and draws again.
                var copyStack = new List<string>();

                //never pick more plugins than the source folder holds
                count = Math.Min(count, Directory.GetFiles(sourcePath, "*.dll").Length);

                // Because count was capped at the number of top-level DLLs, each needed name can
                // still be drawn and the loop ends; e.g. with 5 DLLs and count 3, three different
                // files are copied.
                while (count > 0)
                {
                    var filepath = GetRandomPlugin(sourcePath);
                    // Only a name not drawn before counts towards count; a repeat leaves count
                    // unchanged.
                    if (!copyStack.Contains(Path.GetFileName(filepath)))
                    {
                        copyStack.Add(Path.GetFileName(filepath));
                        var destination = Path.GetFileName(filepath);
                        if (Directory.Exists(sourcePath))
                        {
                            // Scans the top-level source files for the drawn name and copies the
                            // match into the destination folder with overwrite enabled.
                            var files = Directory.GetFiles(sourcePath);
                            foreach (var file in files)
                            {
                                var name = Path.GetFileName(file);
                                if (name == destination)
                                {
                                    // destination changes here from the bare file name to the full
                                    // target path.
                                    destination = Path.Combine(destFolder, name);
                                    File.Copy(file, destination, true);
                                }
                            }
                        }
                        // count drops once per new name, whether or not a matching file was
                        // copied.
                        count--;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => CopyPluginFile");
            }
        }

        /// <summary>
        /// Restores the UA and Plugins for the given browser 
        /// </summary>
        /// <param name="browser"></param>
        /// <returns></returns>
        private bool RestoreFingerprintForTheBrowser(Browsers browser)
        {
            // Restores a browser through the PrivacyCore interceptor: it reads the current
            // intercept for the browser, then saves empty agent and ID strings with the first flag
            // true, the same Save call the IE and Edge changers make with that flag false.
            try
            {
                var obj = new ChromeInformation();
                obj.PR = "true";

                var uaIntercept = new PrivacyCore.Models.Helpers.UAIntercept();
                var uaHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // browser.ToString() passes the member name, which GetEnumValueFromString turns
                // into the PrivacyCore Browsers value; the same conversion is repeated for the
                // Save call.
                uaHelper.GetUAIntercept(Helper.Helper.GetEnumValueFromString<PrivacyCore.Models.Enum.Browsers>(browser.ToString()));
                uaHelper.Save(string.Empty, string.Empty, true, false, false, Helper.Helper.GetEnumValueFromString<PrivacyCore.Models.Enum.Browsers>(browser.ToString()));
                // True means both interceptor calls returned without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => RestoreFingerprintForTheBrowser");
                return false;
            }
        }

        /// <summary>
        /// Retrieves the subkeys from StartMenuInternet subkey in registry. 
        /// </summary>
        /// <returns></returns>
        private string[] GetBrowserRegistryKeys()
        {
            // Returns the subkey names of StartMenuInternet under HKLM, trying the WOW6432Node
            // path first and the plain path when that is absent; with neither present, or on
            // error, an empty array is returned rather than null.
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");

                if (key == null)  // for 32 bit machine  
                {
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");
                }

                return key == null ? new List<string>().ToArray() : key.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetBrowserRegistryKeys");
                return new List<string>().ToArray();
            }
        }

        /// <summary>
        /// Gets the subkeys from the StartMenuInternet registry key and checks if the specified browser is installed.
        /// </summary>
        /// <param name="browserToCheck"></param>
        /// <returns></returns>
        private bool IsBrowserKeyExistsInRegistry(string browserToCheck)
        {
            try
            {
                var arrBrowsers = GetBrowserRegistryKeys();

                if (arrBrowsers == null)
                {
                    return false;
                }

                // Case-insensitive substring search over the subkey names, so "FIREFOX" matches a
                // key named "FIREFOX.EXE".
                bool isBrowserAvailable = arrBrowsers.Any(b => b.IndexOf(browserToCheck, StringComparison.CurrentCultureIgnoreCase) > -1);

                //if Internet Explorer is not found in StartMenuInternet sub keys, there is no other key to check.
                if (!isBrowserAvailable && browserToCheck == "IEXPLORE.EXE")
                {
                    // Internet Explorer has no fallback key, so a miss in StartMenuInternet is
                    // final and returns false.
                    return isBrowserAvailable;
                }

                if (!isBrowserAvailable)
                {
                    // Case labels compare exact, case-sensitive strings, so only "Google Chrome",
                    // "FIREFOX" and "Opera" reach a fallback check; any other unmatched name
                    // returns false.
                    switch (browserToCheck)
                    {
                        case "Google Chrome":
                            var chromeKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\ChromeHTML");
                            return chromeKey != null;
                        case "FIREFOX":
                            // Either of the two Firefox class keys is enough; ?? opens the second
                            // only when the first is null.
                            var firefoxRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\FirefoxHTML-308046B0AF4A39CB") ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\FirefoxURL-308046B0AF4A39CB");
                            return firefoxRegistryKey != null;
                        case "Opera":
                            return OperaExistsInRegistry();
                        default:
                            return false;
                    }
                }

                return isBrowserAvailable;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsBrowserKeyExistsInRegistry");
                return false;
            }
        }

        /// <summary>
        /// Checks if Opera browser key exists in registry
        /// </summary>
        /// <returns></returns>
        private bool OperaExistsInRegistry()
        {
            // Any one of three keys counts: the OperaStable class under HKLM or HKCU, or the
            // opera.exe Applications entry under HKCU.
            try
            {
                var defaultKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                var localUserKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\OperaStable");
                var curUserKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\Applications\opera.exe");

                return defaultKey != null || localUserKey != null || curUserKey != null;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaExistsInRegistry");
                return false;
            }
        }

        /// <summary>
        /// Checks if Velraren is supporting for configuration. 
        /// </summary>
        /// <returns></returns>
        private bool IsVelrarenSupportForConfig()
        {
            // Returns false only for Windows XP whose service pack text contains "Service Pack 1"
            // or "Service Pack 2", or on an error; XP with "Service Pack 3", or with no service
            // pack text, gives true, as does every other system.
            try
            {
                if (IsWindowsXP())
                {
                    // ServicePack is the text reported by Environment.OSVersion, empty when none
                    // is installed.
                    var servicePack = Environment.OSVersion.ServicePack;

                    if (servicePack.IndexOf("Service Pack 1", StringComparison.InvariantCultureIgnoreCase) > -1 ||
                        servicePack.IndexOf("Service Pack 2", StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsVelrarenSupportForConfig");
                return false;
            }
        }

        private void ResetCodeAndDescription()
        {
            try
            {
                // Clears the error state that UpdateCodeAndDescription sets: code 0 with an empty
                // description.
                this.ErrorCode = 0;
                this.ErrorDescription = string.Empty;
            }
            catch (Exception exReset)
            {
                Helper.Helper.WriteLogEntries(exReset, "BrowserFingerprinting => ResetCodeAndDescription");
            }
        }

        private void UpdateCodeAndDescription(int code, string description)
        {
            try
            {
                // Stores the pair exactly as given, with no check of its values.
                this.ErrorCode = code;
                this.ErrorDescription = description;
            }
            catch (Exception exUpdate)
            {
                Helper.Helper.WriteLogEntries(exUpdate, "BrowserFingerprinting => UpdateCodeAndDescription.");
            }
        }

        /// <summary>
        /// Check if OS is Windows XP
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsXP()
        {
            // Looks for "Windows XP" anywhere in the OS caption from GetMachineConfiguration; the
            // inner catch runs only if that call throws, and then treats a major version of 5 or
            // lower as XP.
            try
            {
                try
                {
                    // GetMachineConfiguration can return null when the registry ProductName is
                    // missing; IndexOf on null throws and lands in the inner catch.
                    return GetMachineConfiguration().IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1;
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "IsWindowsXP - GetMachineConfiguration");//Windows xp not avaible,try with other OS Version

                    // The ?. chain turns a missing version into a null comparison, which is false;
                    // version 5.1 gives true and 6.1 gives false.
                    return Environment.OSVersion?.Version?.Major <= 5;
                }

            }
            catch (Exception exXP)
            {
                Helper.Helper.WriteLogEntries(exXP, "BrowserFingerprinting => IsWindowsXP");
                return false;
            }
        }

        /// <summary>
        /// Check if OS is Windows 10
        /// </summary>
        /// <returns></returns>
        public bool IsWindows10()
        {
            // Matches "Windows 10" in the OS caption; if that throws, reads ProductName from the
            // registry, the plain path first and the WOW6432Node path second, and requires it to
            // start with "Windows 10".
            try
            {
                try
                {
                    return GetMachineConfiguration().IndexOf("Windows 10", StringComparison.InvariantCultureIgnoreCase) > -1;
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsWindows10 - GetMachineConfiguration");//os version not available, try registry

                    string productName = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")?.GetValue("ProductName");

                    if (string.IsNullOrWhiteSpace(productName))
                    {
                        productName = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows NT\CurrentVersion")?.GetValue("ProductName");
                    }

                    // StartsWith here is case-sensitive, unlike the case-insensitive IndexOf used
                    // on the caption.
                    return !string.IsNullOrWhiteSpace(productName) && productName.StartsWith("Windows 10");
                }

            }
            catch (Exception exWin10)
            {
                Helper.Helper.WriteLogEntries(exWin10, "BrowserFingerprinting => IsWindows10");
                // Unlike IsWindowsXP, an outer failure here reports true.
                return true; // Send true to continue the process.
            }
        }

        /// <summary>
        /// Gets the OS details
        /// </summary>
        /// <returns></returns>
        public string GetMachineConfiguration()
        {
            // Reads the Caption of the first Win32_OperatingSystem instance through WMI, e.g.
            // "Microsoft Windows 10 Pro"; if WMI fails it reads ProductName from the registry, and
            // if that also fails it returns "Windows 10".
            string result = string.Empty;

            try
            {
                var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");

                foreach (ManagementObject os in searcher.Get())
                {
                    result = os["Caption"].ToString();
                    // break keeps only the first instance; with no instances the result stays "".
                    break;
                }
                return result;
            }
            catch (Exception exConfig)
            {
                Helper.Helper.WriteLogEntries(exConfig, "BrowserFingerprinting => GetMachineConfiguration");

                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");

                    if (key != null)
                    {
                        // A missing ProductName value casts to null, and that null is returned to
                        // the caller.
                        result = (string)key.GetValue("ProductName");
                        return result;
                    }

                    return string.Empty;
                }
                catch (Exception exInnerConfig)
                {
                    Helper.Helper.WriteLogEntries(exInnerConfig, "BrowserFingerprinting => Inner Exception - GetMachineConfiguration");
                    // This literal makes IsWindows10 answer true and IsWindowsXP answer false when
                    // neither WMI nor the registry could be read.
                    return "Windows 10";
                }
            }
        }

        /// <summary>
        /// Inserts the fingerprint records to the DB.
        /// </summary>
        /// <returns>Count of inserted records</returns>
        private int InsertMoqFingerprintRecordToUnitTestDelete(List<ObfuscationDetails> details)
        {
            // For each detail, inserts a record with its timestamp, empty strings and the event
            // type "Automatic", counting only the inserts that report success; a null list gives
            // 0.
            try
            {
                var sqlHelper = new velrarenEntriesHelper();

                int count = 0;
                if (details != null)
                {
                    foreach (var detail in details)
                    {
                        int avatarID; string avatarName;
                        // The avatar ID and name from the out parameters are not used further.
                        if (sqlHelper.InsertObfuscationRecord(detail.ObfuscatedDateTime, string.Empty, string.Empty, out avatarID, out avatarName, "Automatic"))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => InsertMoqFingerprintRecordToUnitTestDelete");
                // Unlike the tracking variant below, errors are logged and then rethrown, so the
                // caller sees the exception.
                throw ex;
            }
        }

        /// <summary>
        /// Inserts the moq tracking details to the DB, this method will be used for unit test
        /// </summary>
        /// <param name="details"></param>
        /// <returns>Count of inserted records</returns>
        private int InsertMoqTrackingRecordToUnitTestDelete(List<TrackingDetails> details)
        {
            // Inserts each detail's time, source and child source and counts the inserts that
            // report success; a null list gives 0, and any exception also gives 0 even when some
            // rows were already inserted.
            try
            {
                var sqlHelper = new velrarenEntriesHelper();
                int count = 0;
                if (details != null)
                {
                    foreach (var detail in details)
                    {
                        if (sqlHelper.Insert(detail.TrackingDateTime, detail.TrackingSource, detail.TrackingChildSource))
                        {
                            count++;
                        }
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => InsertMoqTrackingRecordToUnitTestDelete");
                return 0;
            }
        }

        /// <summary>
        /// Records one fingerprint change: moves the pending blocked-tracker count from config onto
        /// the last tracking row, inserts a new record tagged with the browser name or "Automatic",
        /// stores the returned avatar as JSON under per-browser config keys and increments a
        /// counter in the uninstall registry key.
        /// </summary>
        private bool InsertFingerprintChangeRecordToDB(Browsers? browser)
        {
            try
            {
                string eventType = browser == null ? "Automatic" : browser.ToString();

                //get tracker count:
                //Update the last Tracking entry count:
                var config = new ConfigKeyHelper();
                int trackerCount;
                // A missing or non-numeric setting leaves trackerCount at 0.
                int.TryParse(config.GetAppValue("TrackingAttemptsBlocked_CurrentID"), out trackerCount);
                // Reading and then resetting the setting to "0" means the next call starts from
                // zero.
                config.Update("TrackingAttemptsBlocked_CurrentID", "0");
                var sqlHelper = new velrarenEntriesHelper();
                sqlHelper.UpdateLastTrackerCount(trackerCount);

                int avatarID; string avatarName;
                // Its return value is not checked; the avatar ID and name are taken from the out
                // parameters.
                sqlHelper.InsertObfuscationRecord(DateTime.Now, string.Empty, string.Empty, out avatarID, out avatarName, eventType);
                var avatar = new ObfuscationAvatarDetails()
                {
                    AvatarID = avatarID,
                    AvatarName = avatarName
                };

                // Internet Explorer and Edge get no per-browser key; any other event type writes
                // "TrackignDetails" plus its name, including "TrackignDetailsAutomatic" for
                // automatic changes. The prefix must stay spelled as it is to reach the same keys.
                if (eventType != Browsers.InternetExplorer.ToString() && eventType != Browsers.MicrosoftEdge.ToString())
                {
                    config.Update("TrackignDetails" + eventType, JsonConvert.SerializeObject(avatar));
                }

                // A browser-specific change also overwrites the Automatic key, e.g.
                // InternetExplorer skips the key above and writes only TrackignDetailsAutomatic;
                // an automatic change instead copies the avatar to the Chrome, Firefox and Opera
                // keys.
                if (eventType != "Automatic")
                {
                    config.Update("TrackignDetailsAutomatic", JsonConvert.SerializeObject(avatar));
                }
                else
                {
                    config.Update("TrackignDetailsGoogleChrome", JsonConvert.SerializeObject(avatar));
                    config.Update("TrackignDetailsMozillaFirefox", JsonConvert.SerializeObject(avatar));
                    config.Update("TrackignDetailsOpera", JsonConvert.SerializeObject(avatar));
                }

                // Opened writable under HKCU at the path from RegistryPath; when the key is absent
                // nothing is counted.
                RegistryKey Installkey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (Installkey != null)
                {
                    int Tracks;
                    // Convert.ToString of a missing value gives "", which parses as 0, so the
                    // first increment stores "1".
                    int.TryParse(Convert.ToString(Installkey.GetValue("p_atfpc")), out Tracks);
                    Tracks += 1;
                    // Stored as a string value, not a DWORD.
                    Installkey.SetValue("p_atfpc", string.Format("{0}", Tracks));
                    Installkey.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => InsertFingerprintChangeRecordToDB");
                return false;
            }
        }

        /// <summary>
        /// Updates the avatar id in the tracking entries table
        /// </summary>
        /// <param name="id"></param>
        /// <param name="avatarId"></param>
        /// <returns></returns>
        public bool UpdateTrackingentryForAvatarID(int id, int avatarId)
        {
            // Delegates to UpdateTrackOffEntries on a new velrarenEntriesHelper; false comes back
            // either from the helper or from an exception.
            try
            {
                var sqlHelper = new velrarenEntriesHelper();
                return sqlHelper.UpdateTrackOffEntries(id, avatarId);
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => UpdateTrackingentryForAvatarID");
                return false;
            }
        }

        /// <summary>
        /// Updates the avatar name in the tracking entries table
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool UpdateTrackingentryForAvatarName(int id, string name)
        {
            // Same pattern for the avatar name, through UpdateTrackOffEntriesForAvatarName.
            try
            {
                var sqlHelper = new velrarenEntriesHelper();
                return sqlHelper.UpdateTrackOffEntriesForAvatarName(id, name);
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => UpdateTrackingentryForAvatarName");
                return false;
            }
        }

        /// <summary>
        /// Get random avatar that was not occured in last 10 entries.
        /// </summary>
        /// <param name="trackingIdList"></param>
        /// <returns></returns>
        public int GetRandomAvatarId(List<ObfuscationDetails> trackingIdList)
        {
            // Draws an avatar ID from MinAvatarId to MaxAvatarId inclusive, retrying while it
            // matches any of the LastNCheck most recent entries by timestamp, and after enough
            // retries scans upward from MinAvatarId for the first ID absent from those entries.
            try
            {
                //==========Pick Random Avatar in that condition, its not identical to last 10 used avatars

                int randomValue = 0, count = 0;
                // The loop continues while count is at most this value, so up to four draws
                // happen.
                int MaximumRetryCount = 3;
                IEnumerable<ObfuscationDetails> lastXSortedTrackingIds;

                do
                {
                    //1. First Pick a Random Avatar:
                    randomValue = rand.Next(AvatarConst.MinAvatarId, AvatarConst.MaxAvatarId + 1);
                    count++;

                    //2. Check if this Random Avatar, was not used within the Last 10 Entires Pick.
                    lastXSortedTrackingIds = trackingIdList.OrderByDescending(o => o.ObfuscatedDateTime).Take(AvatarConst.LastNCheck);
                }
                while (lastXSortedTrackingIds?.Any(a => a.AvatarId == randomValue) == true && count <= MaximumRetryCount);


                //Final Check: After MaximumRetryCount, that should be very rare scenario:
                //In this case, verify if a Valid Avatar which hasn't used within last 10 entries within SQlite.
                if (count >= MaximumRetryCount)// Picked Value is wrong, kill the possibility by iterating entiere Avatar which not used within the Tracking Entries List.
                {
                    // The scan runs whenever three or more draws were made, even if the third draw
                    // was already free, and then replaces it with the lowest free ID; e.g. with
                    // range 1..5 and recent IDs {1,2} it returns 3. If every ID is recent, no
                    // break happens and the last random draw is returned.
                    for (int i = AvatarConst.MinAvatarId; i <= AvatarConst.MaxAvatarId; i++)
                    {
                        // The same most-recent window is rebuilt for each candidate ID.
                        lastXSortedTrackingIds = trackingIdList.OrderByDescending(o => o.ObfuscatedDateTime).Take(AvatarConst.LastNCheck);
                        if (!(lastXSortedTrackingIds?.Any(a => a.AvatarId == i) == true))
                        {
                            randomValue = i;
                            break;
                        }
                    }
                }

                return randomValue;
            }
            catch (Exception ex)
            {
                // A null list makes OrderByDescending throw, which ends here with a plain random
                // draw over the full range.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetRandomAvatarId");

                //use normal way otherwise.
                return rand.Next(AvatarConst.MinAvatarId, AvatarConst.MaxAvatarId + 1);
            }
        }

        /// <summary>
        /// Parses profiles.ini under the roaming Mozilla\firefox folder through FireFox_Profile and
        /// returns a Path or Default value as written in the file. With more than two sections, an
        /// Install section's Default entry is returned as soon as that section is reached;
        /// otherwise the Path of the last Profile section holding a Default entry is kept. With two
        /// sections or fewer, the Path of the last Profile section is returned.
        /// </summary>
        private string ReadFirefoxProfile()
        {
            try
            {
                //*****************************************************************************
                //Method to read the Firefox profile. profile.ini file contains details about
                //the firefox profile path so that default profile can be read.
                string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Mozilla\firefox\profiles.ini");
                string[] _DefaultProfilePath = null;
                string _profilePath = string.Empty;
                string[] _EntryName = null;

                var profile = new FireFox_Profile(FilePath);
                string[] SectionNames = profile.GetSectionNames();

                if (SectionNames != null)
                {
                    // A file with a [General] section and one [Profile0] section has two sections
                    // and so takes the single-profile branch below.
                    if (SectionNames.Count() > 2)
                    {
                        _DefaultProfilePath = new string[SectionNames.Count()];

                        //************************************************************
                        //Get the default firefox profile with multiple profiles.
                        int count = 0;
                        foreach (var _SectionName in SectionNames)
                        {
                            // Section names are matched by substring, so any section whose name
                            // contains "Install" qualifies.
                            if (_SectionName.Contains("Install"))
                            {

                                _EntryName = profile.GetEntryNames(_SectionName);

                                if (_EntryName != null)
                                {
                                    // Contains here is an exact element match over the entry
                                    // names, not a substring test.
                                    if (_EntryName.Contains("Default"))
                                    {
                                        foreach (var name in _EntryName)
                                        {
                                            if (name == "Default")
                                            {
                                                // The first Install section with a Default entry
                                                // ends the search immediately.
                                                _profilePath = Convert.ToString(profile.GetEntryValue(_SectionName, name));
                                                return _profilePath;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (_SectionName.Contains("Profile"))
                            {
                                var entryName = profile.GetEntryNames(_SectionName);
                                if (entryName != null)
                                {
                                    if (entryName.Contains("Default"))
                                    {
                                        foreach (var name in entryName)
                                        {
                                            if (name == "Path")
                                            {
                                                // A later Profile section with a Default entry
                                                // overwrites the path kept from an earlier one.
                                                _profilePath = Convert.ToString(profile.GetEntryValue(_SectionName, name));
                                            }
                                        }
                                    }
                                    else if (entryName != null)
                                    {
                                        foreach (var name in entryName)
                                        {
                                            if (name == "Path")
                                            {
                                                // Indexed by the section position, so the array has
                                                // one slot per section.
                                                _DefaultProfilePath[count] = Convert.ToString(profile.GetEntryValue(_SectionName, name));
                                            }
                                        }
                                    }
                                }
                            }

                            // count advances for every section, including those matching neither
                            // Install nor Profile, keeping it equal to the section index.
                            count++;
                        }
                    }
                    else
                    {
                        //Will be executed when there is only one profile present.
                        foreach (var _SectionName in SectionNames)
                        {
                            // Only Profile sections are read here; the last Path found wins.
                            if (_SectionName.Contains("Profile"))
                            {
                                if (profile.GetEntryNames(_SectionName) != null)
                                {
                                    foreach (var name in profile.GetEntryNames(_SectionName))
                                    {
                                        if (name == "Path")
                                        {
                                            _profilePath = Convert.ToString(profile.GetEntryValue(_SectionName, name));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Returns "" when no matching section or entry was found, and also when the
                // section list is null.
                return _profilePath;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ReadFirefoxProfile");
                return string.Empty;
            }

        }

        /// <summary>
        /// Copies the extension file into the profile's extensions folder, splices a hand-built
        /// JSON entry into extensions.json before the last ']', then ends every Firefox process.
        /// Errors are logged and rethrown.
        /// </summary>
        private bool InstallFirefoxExtension(string DefaultProfilePath, string ExtensionPath, string ExtensionID)
        {
            try
            {

                //***********************************************************************
                // This method should copy the extension path from the installed 
                // directory of the velraren to the Default Firefox Profile extenstions path

                string _DestinationFilePath = Path.Combine(DefaultProfilePath, "extensions");
                string _extensDestjsonFile = Path.Combine(DefaultProfilePath, "extensions.json");
                // Read before the copy, so a missing extensions.json throws before any file is
                // copied.
                string _currentContent = File.ReadAllText(_extensDestjsonFile);

                // The extensions folder must already exist, since File.Copy does not create
                // folders; an existing file of the same name is overwritten.
                File.Copy(ExtensionPath, Path.Combine(_DestinationFilePath, Path.GetFileName(ExtensionPath)), true);

                //***********************************************************************
                // This will append the extension entry to the already existing
                // extensions.json file of the Firefox browser.

                int contentLength = _currentContent.Length;
                // The new entry goes just before the last ']' in extensions.json. For content
                // "[a]}" (length 4), ']' is at index 2, so tailLength = 2,
                // _OriginalContent = "[a" and _RestofTheContent = "]}".
                int LastBracketPosition = _currentContent.LastIndexOf(']');
                // With no ']' in the content, LastIndexOf gives -1, tailLength becomes length + 1
                // and the Substring below throws, ending in the catch.
                int tailLength = contentLength - LastBracketPosition;
                int headLength = _currentContent.Length - tailLength;


                var _OriginalContent = _currentContent.Substring(0, _currentContent.Length - tailLength);
                // headLength equals the bracket index, so this piece starts with the last ']'.
                var _RestofTheContent = _currentContent.Substring(headLength, contentLength - headLength);
                StringBuilder _ExtensionContent = new StringBuilder();

                _ExtensionContent.Append(@"{ ""id"":");
                _ExtensionContent.Append(@"""");
                // The file-name part of ExtensionID is wrapped in braces to form the id, e.g.
                // "abc" becomes "{abc}".
                _ExtensionContent.Append("{" + Path.GetFileName(ExtensionID) + "}");
                _ExtensionContent.Append(@"""");
                _ExtensionContent.Append(@",""syncGUID"":""QLoNbLXNzfAJ"",""location"":""app-profile"",""version"":""0.1"",""type"":""extension"",""internalName"":null,""updateURL"":null,");
                _ExtensionContent.Append(@"""updateKey"":null,""optionsURL"":null,""optionsType"":null,""aboutURL"":null,""iconURL"":null,""icon64URL"":null,");
                _ExtensionContent.Append(@"""defaultLocale"":{""name"":""VelrarenAntiTrackPremium"",""description"":""a basic add-on"",""creator"":null,""homepageURL"":null},""visible"":true,""active"":true,""userDisabled"":false,");
                _ExtensionContent.Append(@"""appDisabled"":false,""descriptor"":""");
                // Backslashes are doubled so the Windows path forms a JSON string, e.g. C:\p\ext
                // becomes C:\\p\\ext.
                _ExtensionContent.Append(Path.Combine(_DestinationFilePath, ExtensionID).Replace(@"\", @"\\"));
                _ExtensionContent.Append(@""",""installDate"":");
                // The local time is written as an unquoted 18-digit number, from four-digit year
                // to ten-thousandths of a second.
                _ExtensionContent.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                _ExtensionContent.Append(@",""updateDate"":");
                _ExtensionContent.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                _ExtensionContent.Append(@",""applyBackgroundUpdates"":1,""bootstrap"":true, ""size"":19495,");
                _ExtensionContent.Append(@"""sourceURI"":""");
                _ExtensionContent.Append(("file:///" + Path.Combine(_DestinationFilePath, ExtensionID)).Replace(@"\", @"\\"));
                _ExtensionContent.Append(@""",""releaseNotesURI"":null,""softDisabled"":false,""foreignInstall"":false,""hasBinaryComponents"":false,""strictCompatibility"":false,""locales"":[],");
                _ExtensionContent.Append(@"""targetApplications"":[{""id"":""{ec8030f7-c20a-464f-9b0e-13a3a9e97384}"",""minVersion"":""26.0"",""maxVersion"":""30.0""}],""targetPlatforms"":[],""multiprocessCompatible"":false}");



                var _FinalExtensionContent = _ExtensionContent.ToString();
                int _FinalContentLength = _FinalExtensionContent.Length;

                // A comma is placed before the new object so it follows the existing last element
                // of the array.
                string _FinalFileContent = _OriginalContent + "," + _FinalExtensionContent + _RestofTheContent;
                File.WriteAllText(_extensDestjsonFile, _FinalFileContent);

                //***********************************************************************
                // This method will recycle the Firefox so that the new extension will take
                // effect. Firefox is closed and starts forcefully.
                Process[] _CurrentRunningProcess = Process.GetProcesses();

                foreach (var Process in _CurrentRunningProcess)
                {
                    // Names are lowercased before comparing, so "Firefox" and "FIREFOX" both
                    // match, and every such process is ended, not only one using this profile.
                    if (Process.ProcessName.ToLower() == "firefox")
                    {
                        // Kill ends the process without a save prompt; if it throws, the loop
                        // stops and the remaining processes are left running.
                        Process.Kill();
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => InstallFirefoxExtension");
                // Rethrown after logging, so the caller must handle a failed install.
                throw ex;
            }
        }
    }
}
