using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using dravoVik.Models;

namespace dravoVik.ModelHelper
{
    /// <summary>
    /// The app's own static helpers: logging, enum and date helpers, the network clock, and the
    /// browser-extension steps of fingerprint obfuscation. Logging, enum parsing and registry
    /// reads are the SDK's (velraren.SDK.Helper.Helper); they are passed on to it.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Appends the failure to the error log (see velraren.SDK.Helper.Helper.WriteLogEntries).
        /// </summary>
        public static void WriteLogEntries(this Exception ex, string method)
        {
            velraren.SDK.Helper.Helper.WriteLogEntries(ex, method);
        }

        /// <summary>
        /// Appends a trace line to Log.txt in the app's local data folder. Callers check
        /// debugLogging first.
        /// </summary>
        public static void WriteLog(string message, string method)
        {
            try
            {
                string folder = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath;
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelrarenAntiTrackPremium");
                }
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "Log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + method + ": " + message + Environment.NewLine);
            }
            catch
            {
                // Logging must never raise a failure of its own.
            }
        }

        public static T GetEnumValueFromString<T>(string value) where T : struct
        {
            return velraren.SDK.Helper.Helper.GetEnumValueFromString<T>(value);
        }

        /// <summary>
        /// The member names of the enum, in declaration order.
        /// </summary>
        public static List<string> GetEnumList<T>()
        {
            return Enum.GetNames(typeof(T)).ToList();
        }

        /// <summary>
        /// A value of the app's uninstall key in HKLM (e.g. DisplayVersion).
        /// </summary>
        public static string ReadRegistryKey(string name)
        {
            return velraren.SDK.Helper.Helper.ReadRegistryKey(name);
        }

        /// <summary>
        /// The date in the language's own format, with the time unless dateOnly.
        /// </summary>
        public static string GetLocalizedDate(bool dateOnly, DateTime date, velrarenLanguages language)
        {
            string format;
            switch (language)
            {
                case velrarenLanguages.German:
                case velrarenLanguages.Russian:
                case velrarenLanguages.Finnish:
                case velrarenLanguages.Danish:
                    format = "dd.MM.yyyy";
                    break;
                case velrarenLanguages.French:
                case velrarenLanguages.Spanish:
                case velrarenLanguages.Italian:
                case velrarenLanguages.Czech:
                case velrarenLanguages.Norwegian:
                case velrarenLanguages.Turkish:
                    format = "dd/MM/yyyy";
                    break;
                case velrarenLanguages.Chinese:
                case velrarenLanguages.Japanese:
                    format = "yyyy-MM-dd";
                    break;
                case velrarenLanguages.Dutch:
                    format = "dd-MM-yyyy";
                    break;
                default:
                    format = "MM-dd-yyyy";
                    break;
            }
            return date.ToString(dateOnly ? format : format + " HH:mm:ss");
        }

        /// <summary>
        /// The current local time from the SNTP server named by the app setting "NtpServer"
        /// (.exe.config appSettings). Without that setting, or when the server does not answer
        /// within two seconds, the computer's clock.
        /// </summary>
        public static DateTime GetNetworkTime()
        {
            try
            {
                string server = ConfigurationManager.AppSettings["NtpServer"];
                if (string.IsNullOrWhiteSpace(server))
                {
                    return DateTime.Now;
                }
                var request = new byte[48];
                request[0] = 0x1B; // version 3, client mode
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.ReceiveTimeout = 2000;
                    socket.Connect(Dns.GetHostAddresses(server).First(a => a.AddressFamily == AddressFamily.InterNetwork), 123);
                    socket.Send(request);
                    var reply = new byte[48];
                    if (socket.Receive(reply) < 48)
                    {
                        return DateTime.Now;
                    }
                    // Transmit timestamp: seconds and fraction since 1900-01-01 UTC, big-endian.
                    ulong seconds = (ulong)reply[40] << 24 | (ulong)reply[41] << 16 | (ulong)reply[42] << 8 | reply[43];
                    ulong fraction = (ulong)reply[44] << 24 | (ulong)reply[45] << 16 | (ulong)reply[46] << 8 | reply[47];
                    double milliseconds = seconds * 1000d + fraction * 1000d / 0x100000000L;
                    return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
                }
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => GetNetworkTime");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Fingerprint obfuscation needs the app's extension in Chrome (IE, Edge and Opera work
        /// without one). True when it is in place; otherwise the store page is opened for the user
        /// and false is returned, so the toggle stays off until the extension is added.
        /// </summary>
        public static bool InstallBrowserExtension(AllowedBrowsers? browser, string extensionID)
        {
            try
            {
                var helper = new velrarenHelper();
                if (string.IsNullOrEmpty(extensionID) || helper.IsExtensionInstalledForBrowser(browser, extensionID))
                {
                    return true;
                }
                if (browser == AllowedBrowsers.GoogleChrome)
                {
                    helper.OpenChromeWithExtensionPage(Constants.ConfigKey.ChromeExtensionPath);
                }
                return false;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => InstallBrowserExtension");
                return false;
            }
        }

        /// <summary>
        /// True when the Firefox extension is installed; otherwise the shipped extension files
        /// are put into the Firefox profile (Firefox restarts on its add-ons page) and false is
        /// returned. extensionPath is not used: the files come from Support\Extensions.
        /// </summary>
        public static bool InstallMozillaExtension(string extensionID, string extensionPath)
        {
            try
            {
                var helper = new velrarenHelper();
                if (helper.IsExtensionInstalledForBrowser(AllowedBrowsers.MozillaFirefox, extensionID))
                {
                    return true;
                }
                helper.OpenFirefoxWithExtensionPage();
                return false;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => InstallMozillaExtension");
                return false;
            }
        }

        /// <summary>
        /// Removes the app's extension from the browser with UninstallExtension.UI.exe from the
        /// install folder (HKLM uninstall key, InstallLocation). Browsers without an extension are
        /// left alone.
        /// </summary>
        public static void UninstallBrowserExtension(AllowedBrowsers? browser)
        {
            try
            {
                string argument;
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        argument = "--chrome=" + Constants.ConfigKey.ChromeExtensionID;
                        break;
                    case AllowedBrowsers.Opera:
                        argument = "--opera=" + Constants.ConfigKey.OperaExtensionID;
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        argument = "--firefox=" + Constants.ConfigKey.FirefoxExtensionID;
                        break;
                    default:
                        return;
                }
                string installLocation = ReadRegistryKey("InstallLocation")?.Trim('"');
                string uninstaller = Path.Combine(installLocation ?? string.Empty, "UninstallExtension.UI.exe");
                if (!string.IsNullOrEmpty(installLocation) && File.Exists(uninstaller))
                {
                    Process.Start(uninstaller, "--ui=false " + argument)?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => UninstallBrowserExtension");
            }
        }
    }
}
