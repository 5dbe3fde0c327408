using System;
using System.Collections.Generic;
using Microsoft.Win32;
using PrivacyCore.Helper;
using PrivacyCore.Models;

namespace PFNetFilterCS.Helper
{
    /// <summary>
    /// The filter's shared state (per-connection request tracks, category thresholds) and its ways
    /// into the product: log, database, HKLM install key and the browser's TLS settings.
    /// </summary>
    static class AppHelper
    {
        public static List<RequestTrack> RequestTracker { get; set; }

        /// <summary>Minimum score per tracker category; Form1 fills it from PrivacyCore.</summary>
        public static Dictionary<string, int> CategoryThreshold { get; set; } = new Dictionary<string, int>();

        private static Generic Generic => PrivacyCore.PrivacyCore.Instance.CommonHelper;

        public static void WriteLogEntries(Exception ex, string method)
        {
            PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, method);
        }

        public static string GetConnectionString()
        {
            return PrivacyCore.PrivacyCore.Instance.CommonHelper.GetDBConnectionString();
        }

        public static string GetBrowserFromUserAgent(string userAgent)
        {
            return new FilterHelper().GetBrowserFromUserAgent(userAgent);
        }

        /// <summary>A value of the product's HKLM uninstall key, "" when it is missing.</summary>
        public static string ReadRegistryKey(string name)
        {
            using (RegistryKey key = Generic.GetHKLMAppRegistryKey())
            {
                return Convert.ToString(key?.GetValue(name));
            }
        }

        /// <summary>
        /// Reads the user's SecureProtocols (Internet Settings): a TLS version whose bit is clear is
        /// disabled. Without the value nothing counts as disabled.
        /// </summary>
        public static void GetTLSProtocols(out bool tls10Disabled, out bool tls11Disabled, out bool tls12Disabled, out bool tls13Disabled)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.SecureProtocolsPath))
            {
                object value = key?.GetValue("SecureProtocols");
                int protocols = value == null ? -1 : Convert.ToInt32(value);
                tls10Disabled = (protocols & 0x80) == 0;
                tls11Disabled = (protocols & 0x200) == 0;
                tls12Disabled = (protocols & 0x800) == 0;
                tls13Disabled = (protocols & 0x2000) == 0;
            }
        }
    }
}
