using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Shared helpers of the SDK: logging, registry and path look-ups, the database connection string.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Appends the failure to the product's error log.
        /// </summary>
        public static void WriteLogEntries(Exception ex, string method)
        {
            TrackOffSupport.Helper.WriteLogEntries(ex, method);
        }

        /// <summary>
        /// Reads a value of the product's uninstall key (InstallLocation, DBRelativePath, the filter exe); empty when absent.
        /// </summary>
        public static string ReadRegistryKey(string name)
        {
            using (RegistryKey key = RegistryHelper.InitializeRegistry())
            {
                return Convert.ToString(key?.GetValue(name));
            }
        }

        /// <summary>
        /// Parses an enum member name (case ignored); default(T) when the text names no member.
        /// </summary>
        public static T GetEnumValueFromString<T>(string value) where T : struct
        {
            T result;
            return System.Enum.TryParse(value, true, out result) ? result : default(T);
        }

        /// <summary>
        /// Browsers registered under StartMenuInternet (machine and user): display name -> exe path.
        /// </summary>
        public static Dictionary<string, string> GetBrowserList()
        {
            var browsers = new Dictionary<string, string>();
            string[] paths = { @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet", @"SOFTWARE\Clients\StartMenuInternet" };
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (string path in paths)
                {
                    using (RegistryKey clients = root.OpenSubKey(path))
                    {
                        foreach (string name in clients?.GetSubKeyNames() ?? new string[0])
                        {
                            using (RegistryKey browser = clients.OpenSubKey(name))
                            using (RegistryKey command = clients.OpenSubKey(name + @"\shell\open\command"))
                            {
                                string displayName = Convert.ToString(browser?.GetValue(null));
                                displayName = string.IsNullOrEmpty(displayName) ? name : displayName;
                                if (!browsers.ContainsKey(displayName))
                                {
                                    browsers.Add(displayName, Convert.ToString(command?.GetValue(null)).Trim('"'));
                                }
                            }
                        }
                    }
                }
            }
            return browsers;
        }

        /// <summary>
        /// The profile folder Chrome used last (profile.last_used in "Local State"); "Default" when none is recorded.
        /// </summary>
        public static string GetChromeLastUsedProfileName()
        {
            try
            {
                string localState = Path.Combine(GetLocalAppDataPath(), @"Google\Chrome\User Data\Local State");
                if (File.Exists(localState))
                {
                    string lastUsed = (string)JObject.Parse(File.ReadAllText(localState)).SelectToken("profile.last_used");
                    if (!string.IsNullOrEmpty(lastUsed))
                    {
                        return lastUsed;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => GetChromeLastUsedProfileName");
            }
            return "Default";
        }

        /// <summary>
        /// Hex text (two digits a byte, as ByteArrayToString writes it) to bytes.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        public static bool IsEmailValid(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// The product database below the local application data folder.
        /// </summary>
        public static string GetConnectionString()
        {
            bool isLocalAppDataPath;
            return @"Data Source=" + GetLocalAppDataVelrarenPath(out isLocalAppDataPath) + @"\Data\MyTestSQLCompactDB.sdf;Persist Security Info=True;Password=DB_PASSWORD_PLACEHOLDER";
        }

        /// <summary>
        /// LOCALAPPDATA, or the parent of TEMP when it is unset.
        /// </summary>
        public static string GetLocalAppDataPath()
        {
            try
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    return Environment.GetEnvironmentVariable("LOCALAPPDATA");
                }
                return Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => GetLocalAppDataPath");
                return string.Empty;
            }
        }

        /// <summary>
        /// The product folder below the local application data folder; isSucceed is false when it cannot be told.
        /// </summary>
        public static string GetLocalAppDataVelrarenPath(out bool isSucceed)
        {
            string localAppDataPath = GetLocalAppDataPath();
            isSucceed = !string.IsNullOrEmpty(localAppDataPath);
            return isSucceed ? Path.Combine(localAppDataPath, "VelrarenAntiTrackPremium") : string.Empty;
        }
    }

    public static class LogExtensions
    {
        public static void WriteLogEntries(this Exception ex, string method)
        {
            Helper.WriteLogEntries(ex, method);
        }
    }
}
