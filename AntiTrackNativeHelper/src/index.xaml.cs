/*
 * Hidden window that acts as a browser native-messaging host: it reads one length-prefixed JSON
 * request from standard input, runs the requested action, then writes one length-prefixed JSON
 * reply to standard output and exits. The constructor drives the whole run. UpdateNativeData
 * starts a background reader that fills the static commandInput, polls for it, and passes the
 * parsed request to ExecuteAction. ExecuteAction either signals an already running main app
 * through a stored command and a named event, or launches the app with the command as arguments.
 * UpdateNativeData then builds the Response from registry values, database values and whitelist
 * data, percent-escapes it and wraps it in a {"text":...} envelope.
 */
using AntiTrackNativeHelper.Model;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Models.Helpers;
using GetDomain = PrivacyCore.Helper.GetDomain;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace AntiTrackNativeHelper
{
    /// <summary>
    /// Interaction logic for index.xaml
    /// </summary>
    public partial class Index : Window
    {
        /// <summary>
        /// Written by the background stdin reader and polled by UpdateNativeData. It stays empty
        /// until a full message has been read, so while it is empty the polling loop keeps waiting.
        /// </summary>
        private static string commandInput = string.Empty;
        private static string MainAppName = string.Empty;
        /// <summary>
        /// Licence type strings that unlock features. They are compared against the lower-cased,
        /// trimmed registry licence value, and they also decide TrialExpired in the reply.
        /// </summary>
        private static List<string> AllowedLicense = new List<string>();
        /// <summary>
        /// Index constructor
        /// </summary>
        public Index()
        {
            // The window is made invisible, kept off the taskbar and minimised because it only
            // exists to host the stdin/stdout exchange.
            try
            {
                InitializeComponent();
                Opacity = 0;
                ShowInTaskbar = false;
                Left = 0;
                Top = 0;
                WindowState = WindowState.Minimized;

                // These values are loaded before any request handling because the licence checks
                // and the main-app process lookup read them later.
                AllowedLicense = App.genericHelper?.GetAllowedLicense().ToList();
                MainAppName = App.genericHelper?.GetMainAppName();
                // Only the three listed browser values are served. Any other browser, or none,
                // gets an empty Response, and the process is killed inside ReturnEmptyAndClose.
                if (App.tBrowser != null && (App.tBrowser == Browser.GoogleChrome || App.tBrowser == Browser.MozillaFirefox || App.tBrowser == Browser.Opera))
                {
                    //do nothing
                }
                else
                {
                    ReturnEmptyAndClose();
                }
                // Handles exactly one request per process. Exit follows immediately, so a browser
                // must start a new host process for each message.
                UpdateNativeData();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Any failure while setting up still sends the browser an empty Response, so the
                // extension never waits for a reply that will not come.
                ReturnEmptyAndClose();
            }
        }
        #region PRIVATE METHODS
        /// <summary>
        /// Return Empty and close
        /// </summary>
        public void ReturnEmptyAndClose()
        {
            try
            {
                // An empty Response goes through the same escape-and-wrap path as a full reply, so
                // the extension parses it the same way. Killing the process ends the run,
                // including the constructor's remaining steps.
                OpenStandardStreamOut(Uri.EscapeDataString(JsonConvert.SerializeObject(new Response())));
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Gets the configuration key for the browser.
        /// </summary>
        private string GetBrowserConfigKey(Browser browser)
        {
            try
            {
                // Maps each supported browser to the database key that holds its fingerprinting
                // on/off flag. Any other value yields an empty key.
                switch (browser)
                {
                    case Browser.GoogleChrome:
                        return "GlobalFGChangesCH";
                    case Browser.MozillaFirefox:
                        return "GlobalFGChangesFF";
                    case Browser.Opera:
                        return "GlobalFGChangesOPERA";
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Reads the browser request, executes it and writes the response.
        /// </summary>
        public void UpdateNativeData()
        {
            try
            {
                // Reads the licence from the current-user registry hive, lower-cased and trimmed,
                // so later comparisons ignore case and surrounding spaces.
                string licenseType = App.registryHelper.GetHKCUKeyValue("LicenseType")?.ToString()?.ToLower()?.Trim();
                // A "freeunlimited" licence counts as "freelimited" once more than 30 days have
                // passed since the install epoch. For example, an install 31 days ago is
                // downgraded, and one 29 days ago is not.
                if (licenseType == "freeunlimited")
                {
                    double epochAtInstall;
                    // If the stored value does not parse, TryParse leaves epochAtInstall at 0, and
                    // that 0 is what gets converted.
                    double.TryParse(Convert.ToString(App.registryHelper.GetHKCUKeyValue("epochAtInstall")), out epochAtInstall);
                    DateTime d1 = epochAtInstall.EpochToLocalNoNull();
                    DateTime d2 = DateTime.Now;
                    if ((d2 - d1).TotalDays > 30)
                    {
                        licenseType = "freelimited";
                    }
                }

                // Reading stdin runs on a separate task so the wait below can stop after a fixed
                // time instead of blocking on an input stream that never sends data.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        OpenStandardStreamIn();
                    }
                    catch (Exception ex)
                    {

                    }
                });

                // Checks every 200 ms, at most 15 times, so it waits about 3 seconds in total. It
                // stops as soon as the reader has stored a non-blank message.
                int waitCount = 0;
                do
                {
                    Thread.Sleep(200);
                    waitCount++;
                }
                while (waitCount < 15 && string.IsNullOrWhiteSpace(commandInput));

                ActionEnum action = ActionEnum.IconClicked;
                Request request = new Request();
                // If there is no input, the JSON is malformed, or the action name is unknown, the
                // code falls back to a blank Request and IconClicked. IconClicked produces no
                // command and only triggers the status reply.
                try
                {
                    request = JsonConvert.DeserializeObject<Request>(commandInput);
                    action = (ActionEnum)Enum.Parse(typeof(ActionEnum), request.action, true);
                }
                catch (Exception ex)
                {
                    request = new Request();
                    action = ActionEnum.IconClicked;
                }
                bool showNotification;
                // The action runs before the reply is built. showNotification reports the case
                // where a command could not be delivered while the browser is Firefox.
                ExecuteAction(licenseType, action, request, out showNotification);

                UAIntercept uaIntercept = App.dbHelper.GetUAIntercept(App.tBrowser.Value);
                List<string> pluginIDStrings = new List<string>();
                List<Plugin> plugins = new List<Plugin>();
                // Without a user-agent record for this browser, no status reply is built, and the
                // extension receives the empty Response instead.
                if (uaIntercept != null)
                {
                    Response response = new Response();
                    response.tabId = request.tabId;
                    response.windowId = request.windowId;
                    response.Browser = App.tBrowser.String();
                    // The plugin list is a comma-separated list of IDs. Entries that are empty,
                    // non-numeric or not found in the database are skipped. For example, "3,,x,7"
                    // looks up only 3 and 7.
                    pluginIDStrings.AddRange(uaIntercept.Plugins?.Split(',').ToList() ?? new List<string>());

                    foreach (string pluginIDstr in pluginIDStrings)
                    {
                        if (!string.IsNullOrEmpty(pluginIDstr) && int.TryParse(pluginIDstr, out int pluginID))
                        {
                            Plugin plugin = App.dbHelper.GetPluginByID(pluginID);
                            if (plugin != null)
                            {
                                plugins.Add(plugin);
                            }
                        }
                    }

                    response.LicenseType = licenseType;
                    string nameWithoutExtn = Path.GetFileNameWithoutExtension(MainAppName);
                    // Process names have no extension, so the configured main app file name is
                    // stripped of its extension before the comparison.
                    bool isRunning = Process.GetProcesses()?.Any(a => a.ProcessName == nameWithoutExtn) ?? false;
                    // The spoofed user agent and plugin list are only sent while the main app is
                    // running and the fingerprint flag for this browser parses as true. With
                    // Product.TrackOFF, the licence must also be in the allowed list. A flag that
                    // does not parse leaves the value false.
                    if (isRunning)
                    {
                        if (App.tProduct == Product.TrackOFF && AllowedLicense.Contains(licenseType))
                        {
                            bool fingerPrintingOn;
                            bool.TryParse(App.dbHelper.GetValue(GetBrowserConfigKey(App.tBrowser.Value).String()), out fingerPrintingOn);
                            if (fingerPrintingOn)
                            {
                                response.UA = uaIntercept.UserAgent;
                                response.Plugins = plugins;
                            }
                        }
                        else if (App.tProduct != Product.TrackOFF)
                        {
                            bool fingerPrintingOn;
                            bool.TryParse(App.dbHelper.GetValue(GetBrowserConfigKey(App.tBrowser.Value).String()), out fingerPrintingOn);
                            if (fingerPrintingOn)
                            {
                                response.UA = uaIntercept.UserAgent;
                                response.Plugins = plugins;
                            }
                        }
                    }

                    response.InstalledVersion = App.registryHelper.GetHKLMKeyValue("DisplayVersion").String();
                    response.AppLanguage = App.registryHelper.GetHKLMKeyValue("InstallerLanguage").String();
                    response.P_atlst = App.registryHelper.GetHKCUKeyValue("p_atlst").String();
                    // Domain is empty when the request has no active URL, and that sends the
                    // branch below to the "generic" category with a zero count.
                    response.Domain = string.IsNullOrWhiteSpace(request?.activeUrl) ? "" : GetDomain.GetDomainFromUrl(request.activeUrl);
                    List<Trackings> trackings = new List<Trackings>();
                    if (string.IsNullOrWhiteSpace(response.Domain))
                    {
                        response.Category = "generic";
                        response.TrackingCount = 0;
                    }
                    else
                    {
                        // 43200 minutes equals 30 days. A tracker record counts for this page when
                        // its lower-cased source contains the page's domain.
                        var tempTrackings = App.dbHelper.GetTrackersMinutesBefore(43200)?.Where(t => t.Source?.ToLower().Contains(response.Domain) == true || t.Source?.ToLower().Contains(response.Domain) == true);
                        trackings = tempTrackings?.ToList();
                        // The category comes from the newest matching record. TrackingCount counts
                        // every match in the 30-day window.
                        Trackings lastTracking = tempTrackings?.OrderByDescending(o => o.DateTime).FirstOrDefault();
                        if (lastTracking != null)
                        {
                            response.Category = lastTracking.Category;
                            response.TrackingCount = tempTrackings.Count();
                        }
                        else
                        {
                            response.Category = "generic";
                            response.TrackingCount = 0;
                        }
                    }

                    if (App.tProduct == Product.VelrarenAntiTrack)
                    {
                        var now = DateTime.Now;
                        var start = new DateTime(now.Year, now.Month, 1);
                        // The window runs from midnight on the first day of the current month to
                        // now. For example, on the 3rd at 06:00 it is 2 days and 6 hours, which is
                        // 3240 minutes, and the top 3 trackers are taken from that span.
                        response.TopTrackers = App.dbHelper.GetTopTrackers(3, (int)(DateTime.Now - start).TotalMinutes);
                        response.FingerprintChanges = App.dbHelper.GetLastNObfuscationHistory(10);
                        response.CookieClearConfig = App.dbHelper.GetValue("ClearDataSelectionSetting").String();
                        response.P_atlst = App.registryHelper.GetHKCUKeyValue("p_atlst").String();
                        response.DefaultWhitelisted = App.whitelistHelper.GetDefaultCookieWhitelist();
                    }
                    if (App.tProduct == Product.TrackOFF)
                    {
                        // For Product.TrackOFF, an entry matches if it begins with the domain
                        // followed by "|", or if it appears anywhere in the active URL. If the
                        // whitelist file yields null, the result is false.
                        response.Whitelisted = App.whitelistHelper.GetCookieWhitelistFromFile()?.Any(a => a.String().StartsWith(response.Domain + "|") || (request.activeUrl?.Contains(a) ?? false)) ?? false;
                    }
                    else
                    {
                        // This branch only checks that the entry starts with the domain, with no
                        // separator, so "example.com" also matches an entry for "example.com.au".
                        response.Whitelisted = App.whitelistHelper.GetCookieWhitelistFromFile()?.Any(a => a.String().StartsWith(response.Domain) || request.activeUrl.Contains(a)) ?? false;
                    }
                    // An enum value interpolates as its member name, so the key is the fixed
                    // prefix followed by the browser name, for example
                    // "TrackignDetailsGoogleChrome". The prefix's spelling has to match the stored
                    // key exactly.
                    string key = $"TrackignDetails{App.tBrowser.Value}";
                    ObfuscationAvatarDetails avatarDetails = JsonConvert.DeserializeObject<ObfuscationAvatarDetails>(App.dbHelper.GetValue(key));
                    if (avatarDetails != null)
                    {
                        response.AvatarID = avatarDetails.AvatarID;
                        response.AvatarName = avatarDetails.AvatarName;
                        int currentID = 0;
                        int.TryParse(App.dbHelper.GetValue("TrackingAttemptsBlocked_CurrentID").String(), out currentID);
                        response.CurrentTrackingID = currentID;
                        // The detailed tracker list is only added for Product.VelrarenAntiTrack,
                        // when the current page has at least one match. It is ordered by newest Id
                        // first.
                        if (response.TrackingCount > 0)
                        {
                            if (App.tProduct == Product.VelrarenAntiTrack)
                            {
                                response.Trackers = trackings?.OrderByDescending(o => o.Id).ToList();
                            }
                        }
                    }
                    // TrialExpired is just the inverse of the allowed-licence check, so it is true
                    // for any licence not on that list, including "freelimited" after the 30-day
                    // downgrade.
                    response.TrialExpired = !AllowedLicense.Contains(licenseType);
                    response.DateTime = App.dbHelper.GetValue("EpochAtTimerTrackingIDChangedAt");
                    if (App.tProduct == Product.TrackOFF)
                    {
                        // If the value is null, Convert.ToInt32 gives 0. If the text is not
                        // numeric, it throws, and the outer catch then ends the method without
                        // writing any reply.
                        response.MinutesLeftForTrackIDChange = Convert.ToInt32(App.dbHelper.GetValue("NextTrackingIDChangeIn"));
                    }
                    response.ShowNotification = showNotification;
                    response.AppVersion = App.registryHelper.GetHKCUKeyValue("app_version").String();
                    response.GUID = App.registryHelper.GetHKCUKeyValue("GUID").String();

                    // Percent-escaping leaves only ASCII characters with no quotes or backslashes,
                    // so the payload can sit inside the JSON string of the envelope without
                    // further escaping.
                    OpenStandardStreamOut(Uri.EscapeDataString(JsonConvert.SerializeObject(response)));

                }
                else
                {
                    ReturnEmptyAndClose();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// ExecuteAction
        /// </summary>
        private void ExecuteAction(string licenseType, ActionEnum action, Request request, out bool showNotification)
        {
            // The flag is set before any other step, so it is false on every path except the
            // undelivered-Firefox case.
            showNotification = false;
            try
            {
                string command = string.Empty;
                // Each action becomes a command-line switch string for the main app. An empty
                // command means nothing is sent, either because the licence check failed, the
                // value was rejected, or the action needs no command.
                switch (action)
                {
                    case ActionEnum.OpenTrackOFF:
                        command = "-action=getappinfront";
                        break;
                    case ActionEnum.OpenAntiTrack:
                        command = "-action=destination -destination=dashboard";
                        break;
                    case ActionEnum.ViewAllTrackers:
                        command = "-action=destination -destination=reportstrackingactivity";
                        break;
                    case ActionEnum.ViewAllFingerprintChanges:
                        command = "-action=destination -destination=reportsfingerprintchanges";
                        break;
                    case ActionEnum.OpenTrackOFFSettings:
                        command = "-action=destination -destination=settings";
                        break;
                    case ActionEnum.ChangeFingerprint:
                        // VelrarenAntiTrack allows this regardless of licence; TrackOFF needs an
                        // allowed licence. Any browser value other than firefox or opera maps to
                        // the Chrome command.
                        if (App.tProduct == Product.VelrarenAntiTrack || AllowedLicense.Contains(licenseType))
                        {
                            string fmCommand = "changechromefp";
                            if (request?.browser == "firefox")
                            {
                                fmCommand = "changefirefoxfp";
                            }
                            else if (request?.browser == "opera")
                            {
                                fmCommand = "changeoperafp";
                            }
                            command = "-action=" + fmCommand;
                        }
                        break;
                    case ActionEnum.TurnOnProtection:
                        if (App.tProduct == Product.VelrarenAntiTrack || AllowedLicense.Contains(licenseType))
                        {
                            string fpCommand = "switchchromeon";
                            if (request?.browser == "firefox")
                            {
                                fpCommand = "switchfirefoxon";
                            }
                            else if (request?.browser == "opera")
                            {
                                fpCommand = "switchoperaon";
                            }
                            command = "-action=" + fpCommand;
                        }
                        break;
                    case ActionEnum.AddCookieWhitelist:
                        // VelrarenAntiTrack edits the whitelist file directly. TrackOFF instead
                        // passes the domain to the main app as a command-line switch.
                        if (App.tProduct == Product.VelrarenAntiTrack)
                        {
                            // Here the whitelist is changed directly and the success flag is
                            // ignored. The command stays empty, so the main app is neither
                            // signalled nor launched.
                            App.whitelistHelper.AddCookieWhitelistEntryWithoutTimestamp(GetDomain.GetDomainFromUrl(request.activeUrl), out bool success);
                        }
                        else if (AllowedLicense.Contains(licenseType))
                        {
                            string addDomain = GetDomain.GetDomainFromUrl(request.activeUrl);
                            // The domain is placed unquoted inside the argument string, so a value
                            // containing whitespace or a quote is rejected and no command is
                            // built. For example, "a b.com" is rejected.
                            if (IsSingleArgument(addDomain))
                            {
                                command = "-action=addcookiewhitelist -addcookiewhitelist=" + addDomain;
                            }
                        }
                        break;
                    case ActionEnum.RemoveCookieWhitelist:
                        if (App.tProduct == Product.VelrarenAntiTrack)
                        {
                            App.whitelistHelper.DeleteCookieWhitelistEntry(GetDomain.GetDomainFromUrl(request.activeUrl), out bool success);
                        }
                        else if (AllowedLicense.Contains(licenseType))
                        {
                            string removeDomain = GetDomain.GetDomainFromUrl(request.activeUrl);
                            if (IsSingleArgument(removeDomain))
                            {
                                command = "-action=removecookiewhitelist -removecookiewhitelist=" + removeDomain;
                            }
                        }
                        break;
                    case ActionEnum.ClearSelectedData:
                        if (App.tProduct == Product.VelrarenAntiTrack || AllowedLicense.Contains(licenseType))
                        {
                            string ccdCommand = "clearchromedata";
                            if (request?.browser == "firefox")
                            {
                                ccdCommand = "clearfirefoxdata";
                            }
                            else if (request?.browser == "opera")
                            {
                                ccdCommand = "clearoperadata";
                            }
                            // For example, browser "opera" with config "cookies,cache" gives
                            // "-action=clearoperadata -clearoperadata=cookies,cache". A null
                            // config passes the check and leaves nothing after the "=".
                            if (IsSingleArgument(request.cookieclearconfig))
                            {
                                command = "-action=" + ccdCommand + " -" + ccdCommand + "=" + request.cookieclearconfig;
                            }
                        }
                        break;
                    // A plain icon click only needs the status reply, so no command is built.
                    // Unlisted actions fall through to bringing the app to the front.
                    case ActionEnum.IconClicked:
                        break;
                    default:
                        command = "-action=getappinfront";
                        break;
                }
                if (!string.IsNullOrWhiteSpace(command))
                {
                    // If the main app is running, the command goes through the shared database and
                    // an event. Otherwise the app is started with the command as its arguments,
                    // except under Firefox, where only the notification flag is set.
                    if (App.genericHelper.IsApplicationRunning())
                    {
                        ExecuteRaiseEventListener(command);
                    }
                    else
                    {
                        if (App.tBrowser == Browser.MozillaFirefox)
                        {
                            showNotification = true;
                        }
                        else
                        {
                            ExecuteCommandWithApp(command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Checks that a switch value stays a single command-line token.
        /// </summary>
        private static bool IsSingleArgument(string value)
        {
            // Returns true when the value has no whitespace and no double quote, so it stays one
            // token in the argument string. A null value also returns true.
            return value == null || !value.Any(c => char.IsWhiteSpace(c) || c == '"');
        }

        /// <summary>
        /// ExecuteRaiseEventListener
        /// </summary>
        private void ExecuteRaiseEventListener(string command)
        {
            try
            {
                // The command must be stored before the event is set, so the listener can read
                // CommandArgs as soon as it wakes up. For a product value with no event name, the
                // command is stored but nothing is signalled.
                App.dbHelper.UpdateValueByKey("CommandArgs", command);
                string eventName = "";
                if (App.tProduct == Product.TrackOFF)
                {
                    eventName = "TO-GLOBAL_TrackOFFDataListener";
                }
                else if (App.tProduct == Product.VelrarenAntiTrack)
                {
                    eventName = "ATP-GLOBAL_VelrarenAntiTrackDataListener";
                }
                if (!string.IsNullOrWhiteSpace(eventName))
                {
                    // This opens, or creates, the system-wide named event the main app waits on.
                    // The event is manual-reset and stays set once signalled.
                    EventWaitHandle obj = new EventWaitHandle(false, EventResetMode.ManualReset, eventName);
                    obj.Set();
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// ExecuteCommandWithApp
        /// </summary>
        private void ExecuteCommandWithApp(string command)
        {
            try
            {
                // Install directories in the registry may be quoted, so surrounding quotes are
                // removed before the path checks.
                string dirPath = App.registryHelper.GetHKLMKeyValue("InstallLocation")?.ToString();
                dirPath = string.IsNullOrEmpty(dirPath) ? string.Empty : dirPath.Trim('"');
                if (Directory.Exists(dirPath))
                {
                    string appPath = dirPath + "\\" + MainAppName;
                    // The app is only started if both the install directory and the main app file
                    // exist at that location. Otherwise the command is dropped silently.
                    if (File.Exists(appPath))
                    {
                        Process.Start(new ProcessStartInfo()
                        {
                            WorkingDirectory = dirPath,
                            Arguments = command,
                            FileName = appPath
                        });
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// OpenStandardStreamIn
        /// </summary>
        private static string OpenStandardStreamIn()
        {
            try
            {
                // Chrome-style native messaging prefixes each message with a 4-byte little-endian
                // length.
                Stream consoleStreamIn = Console.OpenStandardInput();
                // The four bytes are combined as a little-endian length. For example, 1A 00 00 00
                // gives 26.
                int length = consoleStreamIn.ReadByte();
                length |= consoleStreamIn.ReadByte() << 8;
                length |= consoleStreamIn.ReadByte() << 16;
                length |= consoleStreamIn.ReadByte() << 24;
                byte[] buffer = new byte[length];
                consoleStreamIn.Read(buffer, 0, length);
                string text = "";
                for (int i = 0; i < length; i++)
                {
                    try
                    {
                        // Each byte becomes the char with the same code, one byte at a time. Bytes
                        // above 127 therefore turn into single Latin-1 characters rather than
                        // decoded multi-byte UTF-8 text.
                        text += ((char)buffer[i]).ToString();
                    }
                    catch { }
                }
                // Assigning the text here is what releases the polling loop in UpdateNativeData.
                // The return value is not used by the caller.
                commandInput = text;
                return text;

            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// OpenStandardStreamOut
        /// </summary>
        private static void OpenStandardStreamOut(string stringData)
        {
            try
            {
                // The reply is always wrapped in a single "text" field. For example, "abc" becomes
                // {"text":"abc"}, which is 14 characters.
                var text = "{\"text\":\"" + stringData + "\"}";
                // The prefix uses the character count. Because the payload is percent-escaped
                // ASCII, this count normally matches the byte count the browser reads.
                int length = text.Length;
                Stream ConsoleStreamOut = Console.OpenStandardOutput();
                // The length is written low byte first, matching the input framing. For example,
                // 14 is sent as 0E 00 00 00.
                ConsoleStreamOut.WriteByte((byte)(length & 0xFF));
                ConsoleStreamOut.WriteByte((byte)(length >> 8 & 0xFF));
                ConsoleStreamOut.WriteByte((byte)(length >> 16 & 0xFF));
                ConsoleStreamOut.WriteByte((byte)(length >> 24 & 0xFF));

                Console.Write(text);
            }
            catch (Exception ex)
            {

            }
        }

        #endregion
    }
}
