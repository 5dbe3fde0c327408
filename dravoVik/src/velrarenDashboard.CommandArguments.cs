/*
 * Turns space-separated command strings into dashboard actions and runs the main window's
 * background work. VelrarenDataListener blocks on a named auto-reset event. On each signal it
 * reads the CommandArgs config value, splits it into tokens, queues ExecuteCommandArguments on the
 * window dispatcher, and starts a new listener task. ExecuteCommandArguments takes every
 * "-action=name" token, finds the matching "-name=value" token, and routes to tab navigation
 * through ViewMore, fingerprint changes, a clear-data popup, cookie whitelist edits or window
 * hiding. The other members fill bound properties from background tasks, write the install path
 * into native helper JSON files, show tray balloons and clear cookies through ClearCookiesIE.
 */
using Hardcodet.Wpf.TaskbarNotification;
using dravoVik.ModelHelper;
using dravoVik.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml 
    /// </summary>
    public partial class velrarenDashboard : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region PrivateLocalMethod

        /// <summary>
        /// Trigger specific number of time update is received from Velraren UI.
        /// </summary>
        private void VelrarenDataListener()
        {
            try
            {
                // The event is opened by name, so another process can signal it. AutoReset means
                // each wake consumes the signal, and several Set calls made before the wait
                // resumes produce only one pass.
                EventWaitHandle velrarenDataWait = new EventWaitHandle(false, EventResetMode.AutoReset, "ATP-GLOBAL_VelrarenAntiTrackDataListener");

                // WaitAny over a one-element array returns 0 when that handle is signaled. It has
                // no timeout and blocks indefinitely, so this method has to run off the UI thread.
                int wait_result = WaitHandle.WaitAny(new[] { velrarenDataWait });

                if (wait_result == 0)
                {
                    // A new helper instance reads whatever command string the signaling side last
                    // stored under CommandArgs. An empty or whitespace value skips execution, but
                    // listening still resumes below.
                    velraren.ModelHelper.ConfigKeyHelper configKey = new velraren.ModelHelper.ConfigKeyHelper();
                    var rawAction = configKey.GetAppValue(Constants.ConfigKey.CommandArgs);
                    if (!string.IsNullOrWhiteSpace(rawAction))
                    {
                        // Splits on single spaces, so "-action=destination -destination=settings"
                        // becomes two tokens. A value that itself contains a space is split apart
                        // as well.
                        var result = rawAction.Split(' ');
                        // The actions touch WPF controls, so they are queued on the dispatcher.
                        // The listener does not wait for them before it re-arms.
                        Dispatcher.BeginInvoke(new Action(() => { ExecuteCommandArguments(result); }));
                    }

                    // Listening continues by starting a fresh task rather than by looping. An
                    // exception before this line goes to the catch, and no further listener is
                    // started from this chain.
                    Task.Factory.StartNew(VelrarenDataListener);
                }
            }
            catch (Exception ex)
            {
                // Anything thrown while opening the event or reading the config value is logged
                // here, and the method then returns without starting another listener task.
                Helper.WriteLogEntries(ex, "velrarenDashboard => VelrarenDataListener");
            }
        }
        /// <summary>
        /// To execute the arguments received from the setup
        /// </summary>
        /// <param name="input">arguments</param>
        private void ExecuteCommandArguments(string[] input)
        {
            try
            {
                // A null or empty array does nothing.
                if (input != null && input.Length > 0)
                {
                    // Selects every token that starts with "-action", compared in lower case, and
                    // processes them in order, so one string can carry several actions. The ??
                    // false skips null tokens.
                    var actions = input.Where(a => a?.ToLower().StartsWith("-action") ?? false).ToArray();
                    foreach (var item in actions)
                    {
                        // "-action=Destination" splits into ["-action", "Destination"]. Plain
                        // "-action" gives a single element and leaves action empty.
                        var data = item.Split('=');
                        string action = string.Empty;
                        if (data.Length > 1)
                        {
                            action = data[1];
                        }
                        // An empty or missing name becomes "invalidaction", which brings the
                        // window forward. Otherwise the name is lower-cased and trimmed, so
                        // "Destination" becomes "destination".
                        action = string.IsNullOrWhiteSpace(action) ? "invalidaction" : action.ToLower().Trim();
                        //get value at particular action
                        var actionData = input.FirstOrDefault(a => a.ToLower().StartsWith("-" + action));
                        string[] actionOutput = null;

                        // An action name with no matching case passes through the switch and has
                        // no effect.
                        switch (action)
                        {
                            //first need to show velraren application in front in case invalid action,
                            //in the background other action might be executed like using system tray menu or task bar
                            case "getappinfront":
                            case "invalidaction":
                                // An explicit request and a malformed action both end here.
                                GetAppInFront();
                                break;
                            #region destination_screen
                            case "destination":
                                if (!string.IsNullOrWhiteSpace(actionData))
                                {
                                    // Splitting "-destination=settings" on '=' gives
                                    // ["-destination", "settings"].
                                    actionOutput = actionData.Split('=');
                                }

                                //validate length of action
                                if (actionOutput != null && actionOutput.Length > 1)
                                {
                                    // Takes the last piece after '=', so a value that itself
                                    // contains '=' passes on only its final segment.
                                    ViewMore(actionOutput.LastOrDefault());
                                }
                                break;
                            #endregion destination_screen

                            #region changechromefp,changefirefoxfp,changeoperafp
                            case "changechromefp":
                            case "switchchromeon":
                            case "changefirefoxfp":
                            case "switchfirefoxon":
                            case "changeoperafp":
                            case "switchoperaon":
                                // Each pair of labels selects one browser together with its
                                // extension ID key. The "change…fp" and "switch…on" forms of a
                                // pair behave identically.
                                AllowedBrowsers? browser = null;
                                string _extnId = string.Empty;
                                if (action == "changechromefp" || action == "switchchromeon")
                                {
                                    browser = AllowedBrowsers.GoogleChrome;
                                    _extnId = Constants.ConfigKey.ChromeExtensionID;
                                }
                                else if (action == "changefirefoxfp" || action == "switchfirefoxon")
                                {
                                    browser = AllowedBrowsers.MozillaFirefox;
                                    _extnId = Constants.ConfigKey.FirefoxExtensionID;
                                }
                                else if (action == "changeoperafp" || action == "switchoperaon")
                                {
                                    browser = AllowedBrowsers.Opera;
                                    _extnId = Constants.ConfigKey.OperaExtensionID;
                                }
                                // For the FreeLimited and Unlicensed versions, a modal built from
                                // a custom element URL is shown instead. The break leaves the
                                // switch before any fingerprint work starts.
                                if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited || VelrarenVersion == EnumHelper.velrarenVersion.Unlicensed)
                                {
                                    ipmHelper.ShowModalWindow(ipmHelper?.GetCustomElemUrl(Constants.IPMCustomElement.Browsers_enable_fingerprint_change, string.Empty));
                                    break;
                                }
                                // Every label above sets both values, so this check fails only if
                                // a new label were added without a matching branch.
                                if (browser != null && !string.IsNullOrWhiteSpace(_extnId))
                                {
                                    // The UI change runs on its own task alongside the real change
                                    // below, and the two are not ordered against each other.
                                    Task.Factory.StartNew(() =>
                              {
                                          ObfuscateFGForBrowser_UI(browser);
                                      });
                                    Task<bool>.Factory.StartNew(() => ObfuscateFingerprint((AllowedBrowsers)browser, _extnId)).ContinueWith(prev =>
                              {
                                        if (prev.Result)
                                  {
                                            gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Browsers, Constants.GAConfig.EventCategory.Browsers, Constants.GAConfig.EventAction.Browsers_Enable, Constants.GAConfig.EventLabel.Done, string.Empty, GetGACDParameters(((AllowedBrowsers)browser).ToString(), ""));
                                  }
                                  else
                                  {
                                            RevertObfuscateFGForBrowser_UI(browser);
                                        }
                                        return prev.Result;
                                    });
                                }
                                break;
                            #endregion

                            #region clear chrome data
                            case "clearchromedata":
                                if (!string.IsNullOrWhiteSpace(actionData))
                                {
                                    // Strips the prefix and leaves a query string such as
                                    // "a=true&w=false&b=true".
                                    actionData = actionData.Replace("-clearchromedata=", "");
                                }
                                // If no "-clearchromedata" token was present, actionData is still
                                // null here. ParseQueryString then throws ArgumentNullException,
                                // and the outer catch logs it and skips any actions that follow in
                                // the same command.
                                var nvc = HttpUtility.ParseQueryString(actionData);
                                if (nvc != null && nvc.Count > 0)
                                {
                                    //load privacy settings;
                                    MySettingsStatus status = new MySettingsStatus();
                                    bool isParsed = false;
                                    // Each single-letter key maps to one setting. bool.TryParse
                                    // ignores case and sets its out value to false on failure.
                                    // With "a=True&w=yes", IsAddressBarHistory is true, and
                                    // IsWebsiteHistory is false, as is every key that is absent.
                                    bool.TryParse(nvc["a"], out isParsed);
                                    status.IsAddressBarHistory = isParsed;

                                    isParsed = false;
                                    bool.TryParse(nvc["w"], out isParsed);
                                    status.IsWebsiteHistory = isParsed;

                                    isParsed = false;
                                    bool.TryParse(nvc["b"], out isParsed);
                                    status.IsBrowserCache = isParsed;

                                    isParsed = false;
                                    bool.TryParse(nvc["f"], out isParsed);
                                    status.IsFlashCookies = isParsed;

                                    isParsed = false;
                                    bool.TryParse(nvc["t"], out isParsed);
                                    status.IsTemporaryInternetFiles = isParsed;

                                    isParsed = false;
                                    bool.TryParse(nvc["m"], out isParsed);
                                    status.IsMicrosoftSilverlight = isParsed;


                                    //after load setting open cleardata popup for browser.
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // Runs in this order: close the main window's child
                                        // windows, load the cookie removal data, select its tab,
                                        // then open the popup preset with the parsed flags.
                                        CloseChildWindows(Application.Current.MainWindow);
                                        LoadCookieRemovalDetails();
                                        tabItmCookieRemoval.IsSelected = true;

                                        //open clear data popup for chrome using common popup control.
                                        OpenClearDataPopup(null, null, AllowedBrowsers.GoogleChrome, status);
                                    }));

                                    // This call is made directly rather than queued. When this
                                    // method runs from the dispatcher, the queued block above
                                    // therefore runs after GetAppInFront returns.
                                    GetAppInFront();
                                }
                                break;
                            #endregion

                            #region addcookiewhitelist
                            case "addcookiewhitelist":

                                if (!string.IsNullOrWhiteSpace(actionData))
                                {
                                    actionOutput = actionData.Split('=');
                                }

                                if (actionOutput != null && actionOutput.Length > 1)
                                {
                                    bool isRejected;
                                    // The out flag from the add is discarded, so a rejected entry
                                    // is not reported back to the caller.
                                    AddCookieWhitelistEntry(actionOutput.LastOrDefault(), out isRejected);
                                }
                                break;
                            #endregion

                            #region removecookiewhitelist
                            case "removecookiewhitelist":

                                if (!string.IsNullOrWhiteSpace(actionData))
                                {
                                    actionOutput = actionData.Split('=');
                                }

                                if (actionOutput != null && actionOutput.Length > 1)
                                {
                                    // Removes the text after the last '=' of the matching token.
                                    // Nothing happens when that token is missing or has no '='.
                                    RemoveEntryFromCookieWhitelist(actionOutput.LastOrDefault());
                                }
                                break;
                            #endregion

                            #region MinimizeVelraren
                            //from windows 7 and above, only icon will be displayed on the task bar
                            case "taskbar":
                                Dispatcher?.BeginInvoke(new Action(() =>
                                {
                                    // Sets ShowInTaskbar to true before minimizing, so the window
                                    // keeps a taskbar button while minimized.
                                    ShowInTaskbar = true;
                                    WindowState = WindowState.Minimized;
                                }));
                                break;
                            case "systray":
                                Dispatcher?.BeginInvoke(new Action(() =>
                                {
                                    // Restores Normal before hiding, so a later Show brings the
                                    // window back at normal size rather than minimized.
                                    WindowState = WindowState.Normal;
                                    Hide();
                                }));
                                break;
                                #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The try wraps the whole loop, so one exception stops any remaining actions in
                // the same command string.
                Helper.WriteLogEntries(ex, "velrarenDashboard => ExecuteCommandArguments");
            }
        }

        /// <summary>
        /// Open Specific tab.
        /// </summary>
        /// <param name="destination">Tab name.</param>
        public void ViewMore(string destination)
        {
            try
            {
                // Queued first, ahead of the destination-specific work. Dispatcher operations at
                // the same priority run in queue order, so OpenPopUpWindow runs before the tab
                // changes below.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    OpenPopUpWindow(null, null, null);
                }));
                // The destination is matched against the ViewMoreDestination constants. A null or
                // unmatched value only gets the popup and bring-to-front steps.
                switch (destination)
                {
                    case Constants.ViewMoreDestination.settings:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OpenSettingView();
                        }));
                        break;
                    case Constants.ViewMoreDestination.dashboard:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            LoadDashboardDetails(false);
                            tabItmDashboard.IsSelected = true;
                        }));
                        // CurrentScreenName is set on the calling thread straight away, while the
                        // tab change itself runs later from the queue.
                        CurrentScreenName = "dashboard";
                        break;
                    case Constants.ViewMoreDestination.mytracks:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            LoadCookieRemovalDetails();
                            tabItmCookieRemoval.IsSelected = true;
                        }));
                        CurrentScreenName = "my tracks";
                        break;
                    case Constants.ViewMoreDestination.cookiewhitelist:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //load tab next to dashboard
                            LoadCookieRemovalDetails();
                            tabItmCookieRemoval.IsSelected = true;

                            CurrentScreenName = "my tracks";

                            // The whitelist popup is owned by this window. ShowDialog holds this
                            // queued callback until the popup closes.
                            velraren_CookieWhitelistPopup cookieWhiteList = new velraren_CookieWhitelistPopup(this, languageDictionary);
                            cookieWhiteList.Owner = this;
                            cookieWhiteList.ShowDialog();
                        }));
                        break;
                    case Constants.ViewMoreDestination.browsers:
                        // The browsers data load runs directly on the calling thread; only the tab
                        // selection is queued.
                        LoadBrowsersTabDetails(false);
                        Dispatcher.BeginInvoke(new Action(() => { tabItmBrowsers.IsSelected = true; }));
                        CurrentScreenName = "browsers";
                        break;
                    case Constants.ViewMoreDestination.systemprivacy:
                        // Outside Windows 10 this destination changes no tab and leaves
                        // CurrentScreenName unchanged.
                        if (IsWindowsTen)
                        {
                            Dispatcher?.BeginInvoke(new Action(() => { tabItmOSPrivacy.IsSelected = true; }));
                            CurrentScreenName = "systemprivacy";

                            // Overwrites the stored command, so a later listener wake that finds
                            // no newer value brings the app forward instead of repeating this
                            // navigation.
                            configKeyHelper.Update(Constants.ConfigKey.CommandArgs, "-action=getappinfront");
                        }
                        break;
                    // Both constants lead to the same tracking-history view.
                    case Constants.ViewMoreDestination.TrackingActivity:
                    case Constants.ViewMoreDestination.reportstrackingactivity:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OpenReportsTrackingHistory();
                        }));
                        CurrentScreenName = "reports tracking activity";
                        break;
                    case Constants.ViewMoreDestination.reportsfingerprintchanges:
                    // Both constants open the fingerprint changes sub-tab inside the reports tab.
                    case Constants.ViewMoreDestination.TrackingID:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            GetFingerprintChanges();
                            tabItmReport.IsSelected = true;
                            tabReportsFingerprintChanges.IsSelected = true;
                        }));
                        CurrentScreenName = "reports fingerprint changes";
                        break;
                    case Constants.ViewMoreDestination.reportsprivacyscore:
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            LoadReportDetails();
                            tabReportPrivacyScore.IsSelected = true;
                        }));
                        CurrentScreenName = "reports privacy score";
                        break;
                }

                // Queued after any case-specific work, so the window comes forward once the tab
                // changes have been applied.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowApplicationInFront();
                }));
            }
            catch (Exception ex)
            {
                // Exceptions thrown here while queuing or while loading the browsers tab are
                // logged. Work that is already queued still runs.
                Helper.WriteLogEntries(ex, "velrarenDashboard => ViewMore");
            }
        }

        /// <summary>
        /// To control extension enable functionality - manage background thread for browser enable functionality
        /// </summary>
        /// <param name="keyValues">Concering key value collection which need to be updated.</param>
        private void BrowserExtensionEnableFunctionality(System.Collections.Generic.Dictionary<string, string> keyValues)
        {
            try
            {
                // One background task sends a single batch request with five entries. The
                // InternetExplorer and MicrosoftEdge entries carry an empty ExtensionID. The try
                // around this only covers starting the task; an exception thrown inside the task
                // does not reach this catch.
                Task.Factory.StartNew(() =>
                {

                    //Obfuscate
                    bfp.ObfuscateForRequested(new List<velraren.SDK.Model.ObfuscationRequest>()
                    {
                        new velraren.SDK.Model.ObfuscationRequest() { Browser=velraren.SDK.Model.Browsers.MozillaFirefox, ExtensionID= Constants.ConfigKey.FirefoxExtensionID},
                        new velraren.SDK.Model.ObfuscationRequest() { Browser=velraren.SDK.Model.Browsers.InternetExplorer ,ExtensionID =string.Empty},
                        new velraren.SDK.Model.ObfuscationRequest() { Browser=velraren.SDK.Model.Browsers.MicrosoftEdge ,ExtensionID =string.Empty},
                        new velraren.SDK.Model.ObfuscationRequest() { Browser=velraren.SDK.Model.Browsers.GoogleChrome, ExtensionID= Constants.ConfigKey.ChromeExtensionID},
                        new velraren.SDK.Model.ObfuscationRequest() { Browser=velraren.SDK.Model.Browsers.Opera, ExtensionID=Constants.ConfigKey.OperaExtensionID },
                    });
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => BrowserExtensionEnableFunctionality");
            }
        }

        public bool ObfuscateBrowserFingerprint(KeyValuePair<AllowedBrowsers?, string> browser)
        {
            try
            {
                bool response = false;
                string browserToBeUpdated = string.Empty;
                // browserToBeUpdated and response are captured locals. The pool task writes them
                // and the continuation reads them after it.
                Task.Factory.StartNew(() =>
                {
                    switch (browser.Key)
                    {
                        case AllowedBrowsers.GoogleChrome:
                            browserToBeUpdated = Constants.ConfigKey.GlobalFGChangesCH;
                            response = bfp.ObfuscateChromeFingerprint(browser.Value);
                            break;
                        case AllowedBrowsers.MozillaFirefox:
                            browserToBeUpdated = Constants.ConfigKey.GlobalFGChangesFF;
                            response = bfp.ObfuscateFirefoxFingerprint(browser.Value);
                            break;
                        case AllowedBrowsers.Opera:
                            browserToBeUpdated = Constants.ConfigKey.GlobalFGChangesOPERA;
                            response = bfp.ObfuscateOperaFingerprint(browser.Value);
                            break;
                    }

                    return response;
                }).ContinueWith(prevObf =>
                {
                    // Stores the raw result, which Convert.ToString formats as "True" or "False".
                    // The switch below rewrites the same key in lower case.
                    configKeyHelper.Update(browserToBeUpdated, Convert.ToString(prevObf.Result));

                    if (prevObf.Result)
                    {
                        // The balloon is shown only on success and only when IsFingerprintNotify
                        // is set. The privacy score is recalculated on every success.
                        if (IsFingerprintNotify)
                        {
                            VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]), dravoVik.ModelHelper.Constants.ApplicationConst.FingerprintChanged);
                        }
                        PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                    }

                response = prevObf.Result;
                // Because the continuation runs on the UI context, the bound Is…BrowserEnabled
                // properties can be set here directly.
                switch (browser.Key)
                {
                    case AllowedBrowsers.GoogleChrome:

                        IsChromeBrowserEnabled = response;
                        configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, response ? "true" : "false");
                        break;
                    case AllowedBrowsers.MozillaFirefox:

                        IsFireFoxBrowserEnabled = response;
                        configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, response ? "true" : "false");
                        break;
                    case AllowedBrowsers.Opera:

                        IsOperaBrowserEnabled = response;
                        configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, response ? "true" : "false");

                        break;
                }
                    return prevObf.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext()
                );

                return response;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ObfuscateBrowserFingerprint");
            }
            return false;
        }
        /// <summary>
        /// Updates the extension JSON files while execution
        /// </summary>
        /// <param name="appDirectoryPath">Destination JSON path</param>
        private void SetChromeExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // The native helper manifest sits at a fixed relative path under the app
                // directory.
                string ChromeJSONFile = appDirectoryPath + "\\Support\\NativeHelper\\com.velraren.caltenex.chrome.json";

                if (File.Exists(ChromeJSONFile))
                {
                    string contents = File.ReadAllText(ChromeJSONFile);
                    // The placeholder is swapped for the real install path, with each backslash
                    // doubled for JSON string escaping; "C:\App" is written as "C:\\App". After
                    // one rewrite the placeholder is gone, so later calls leave the file alone.
                    if (contents.Contains("#caltenexchrome"))
                    {
                        contents = contents.Replace("#caltenexchrome", appDirectoryPath.Replace("\\", "\\\\"));
                        // The whole file is rewritten. A missing file is skipped, and read or
                        // write errors are logged.
                        File.WriteAllText(ChromeJSONFile, contents);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SetChromeExtensionJsonFile");
            }
        }
        /// <summary>
        /// Updates the extension JSON files while execution
        /// </summary>
        /// <param name="appDirectoryPath">Destination JSON path</param>
        private void SetOperaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                string operaJSONFile = appDirectoryPath + "\\Support\\NativeHelper\\com.velraren.caltenex.opera.json";
                if (File.Exists(operaJSONFile))
                {
                    string contents = File.ReadAllText(operaJSONFile);
                    // Same rewrite as the Chrome manifest, with this file's own placeholder token.
                    if (contents.Contains("#caltenexopera"))
                    {
                        contents = contents.Replace("#caltenexopera", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(operaJSONFile, contents);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SetOperaExtensionJsonFile");
            }
        }
        /// <summary>
        /// Updates the extension JSON files while execution
        /// </summary>
        /// <param name="appDirectoryPath">Destination JSON path</param>
        private void SetMozillaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                string firefoxJSONFile = appDirectoryPath + "\\Support\\NativeHelper\\messanger.json";
                if (File.Exists(firefoxJSONFile))
                {
                    string contents = File.ReadAllText(firefoxJSONFile);
                    // Same rewrite, with the Mozilla placeholder in the "messanger.json" manifest.
                    if (contents.Contains("#caltenexmozilla"))
                    {
                        contents = contents.Replace("#caltenexmozilla", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(firefoxJSONFile, contents);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SetMozillaExtensionJsonFile");
            }
        }
        /// <summary>
        /// Notify System tray notification
        /// </summary>
        /// <param name="message">Message to be displayed</param>
        private void VelrarenNotifyMe(string message, string type, BalloonIcon symbol = BalloonIcon.Info)
        {
            try
            {
                // The tray icon is loaded from window resources on first use and cached in
                // notifyIcon. FindResource throws if the key is missing, and the catch logs it.
                if (notifyIcon == null)
                {
                    notifyIcon = (TaskbarIcon)this.FindResource("NotifyIcon");
                }
                // On a Windows 10 machine string, the notification sound is muted while the
                // balloon shows. The default values of the ".Current" and ".Default" subkeys are
                // saved, then blanked.
                if (machineConfig.IndexOf("Windows 10", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.DefaultSoundNotificationPath, true);
                    RegistryKey regCurrentKey = key.OpenSubKey(".Current", true);
                    RegistryKey regDefaultKey = key.OpenSubKey(".Default", true);


                    // Convert.ToString turns a missing value into an empty string, so restoring
                    // later writes an empty string back.
                    var CurrentSoundNotificationKey = Convert.ToString(regCurrentKey?.GetValue(""));
                    var DefaultSoundNotificationKey = Convert.ToString(regDefaultKey?.GetValue(""));

                    regCurrentKey?.SetValue("", string.Empty);
                    regDefaultKey?.SetValue("", string.Empty);

                    // The balloon is shown on a pool task, which then sleeps 2000 ms. The
                    // continuation only restores the saved sound values and closes the keys after
                    // that pause, so the sound stays muted for at least those two seconds.
                    Task.Factory.StartNew(() =>
                    {
                        notifyIcon.ShowBalloonTip("Velraren AntiTrack Premium", message, type, symbol);
                        Thread.Sleep(2000);
                    }).ContinueWith(prev =>
                    {
                        regCurrentKey?.SetValue("", CurrentSoundNotificationKey);
                        regDefaultKey?.SetValue("", DefaultSoundNotificationKey);

                        regDefaultKey?.Close();
                        regCurrentKey?.Close();
                        key?.Close();
                    });
                }
                else
                {
                    // On other systems the balloon is shown directly, with no registry change.
                    notifyIcon.ShowBalloonTip("Velraren AntiTrack Premium", message, type, symbol);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => VelrarenNotifyMe");
            }
        }

        /// <summary>
        /// Fetch details required to be populated on the browsers tab such as web browsers to be obfuscated and security status.
        /// </summary>
        /// <returns>velrarenDashboardModel: Data required to populate the dashboard</returns>
        private velrarenDashboardModel GetDashboardDetails()
        {
            // The model is returned as soon as the seven tasks are started. Its fields are filled
            // later by the continuations, in whatever order the tasks finish. The bound properties
            // set in each continuation are what the UI reads.
            velrarenDashboardModel dashboardModel = new velrarenDashboardModel();

            try
            {
                velraren.ModelHelper.ConfigKeyHelper configKey = new velraren.ModelHelper.ConfigKeyHelper();

                Task.Factory.StartNew(() =>
                {
                    //Top Five Tracking List(websites, count)
                    return velrarenHelper.GetTopFiveTrackingWebsites();
                }).ContinueWith(prev =>
                {
                    // The five-site list goes both into the model and to
                    // FillTopFiveTrackingSitesDetails.
                    dashboardModel.TopFiveTrackingSites = prev.Result;
                    FillTopFiveTrackingSitesDetails(prev.Result);

                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    return velrarenHelper.GetTrackingAttemptCount();
                }).ContinueWith(prev =>
                {
                    dashboardModel.TrackingAttemptCount = prev.Result;
                    this.UpdateBlockedTrackingAttemptDetails(prev.Result);
                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    //Cookies last cleared and Total tracking cookies cleared
                    return velrarenHelper.GetBrowsingDataCleared();
                }).ContinueWith(prev =>
                {
                    dashboardModel.BrowsingDataCleared = prev.Result;

                    //assign variables
                    CookiesLastCleared = prev?.Result?.CookiesLastCleared;
                    TotalCookieCleared = prev?.Result?.TotalCookieCleared;

                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    //Privacy score
                    return velrarenHelper.GetPrivacyScore();
                }).ContinueWith(prev =>
                {
                    dashboardModel.PrivacyScore = prev.Result;
                    PrivacyScoreValue = Convert.ToString(prev.Result);
                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    //Tracking cookie count
                    return velrarenHelper.GetCookieCount();
                }).ContinueWith(prev =>
                {
                    // Per-browser counts and the total are copied only when a result exists.
                    // Otherwise the previous values stay.
                    if (prev != null && prev.Result != null)
                    {
                        dashboardModel.BrowserCookieCount = prev.Result;
                        ChromeCookieCount = prev.Result.GoogleChrome;
                        IECookieCount = prev.Result.InternetExplorer;
                        OperaCookieCount = prev.Result.Opera;
                        FirefoxCookieCount = prev.Result.MozillaFirefox;
                        EdgeCookieCount = prev.Result.MicrosoftEdge;
                        TotalCookies = Convert.ToString(prev.Result.TotalCookies);
                    }
                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    //Weekly cookies cleared
                    return velrarenHelper.GetWeeklyCookiesCleared();
                }).ContinueWith(prev =>
                {
                    dashboardModel.WeeklyCookiesCleared = prev.Result;
                    // A null weekly count is shown as 0.
                    CookieClearedByWeek = prev.Result.HasValue ? prev.Result.Value : 0;
                    return prev.Result;
                });


                Task.Factory.StartNew(() =>
                {
                    return velrarenHelper.GetFingerprintStatusforBrowsers();
                }).ContinueWith(prev =>
                {
                    if (prev != null && prev.Result != null)
                    {
                        // True when any of the five browsers has fingerprint changes enabled. A
                        // null status leaves IsBrowserEnabled unchanged.
                        IsBrowserEnabled = prev.Result.IE || prev.Result.Firefox || prev.Result.Chrome || prev.Result.Opera || prev.Result.Edge;
                    }
                    return IsBrowserEnabled;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetDashboardDetails");
            }

            return dashboardModel;
        }

        /// <summary>
        /// Clear Cookies related to IE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearCookiesIE(object sender, EventArgs e)
        {
            // The process list and a new fingerprinting instance are taken on each call, so every
            // timer tick sees the current running processes.
            var allRunningApps = velraren.SDK.Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
            bfp = new velraren.SDK.BrowserFingerprinting();

            int totalCookieCountDiff = 0, newIECookieCount = 0;
            // The cookie count is read before any clearing. It is sent with the analytics event
            // and is the baseline for the difference below, even when the option is Never.
            IECookieCount = velrarenHelper.GetIECookieCount();
            gaHelper.EventActionCallout(Constants.GAConfig.Screenview.MyTracks,
                Constants.GAConfig.EventCategory.MyTracks,
                Constants.GAConfig.EventAction.MyTracks_ClearData,
                Constants.GAConfig.EventLabel.Timer, Convert.ToString(IECookieCount), GetGACDParameters(dravoVik.ModelHelper.Constants.BrowsersStatic.IE.ToLower(), ""));

            // Seven data kinds are cleared together in one call. The braces only group the Add
            // calls.
            List<velraren.SDK.Model.BrowserAttribute> attribs = new List<velraren.SDK.Model.BrowserAttribute>();
            {
                attribs.Add(velraren.SDK.Model.BrowserAttribute.MicrosoftSilverlight);
                attribs.Add(velraren.SDK.Model.BrowserAttribute.TemporaryInternetFiles);
                attribs.Add(velraren.SDK.Model.BrowserAttribute.WebsiteHistory);

                attribs.Add(velraren.SDK.Model.BrowserAttribute.FlashCookies);
                attribs.Add(velraren.SDK.Model.BrowserAttribute.HTTPCookies);
                attribs.Add(velraren.SDK.Model.BrowserAttribute.Autocomplete);
                attribs.Add(velraren.SDK.Model.BrowserAttribute.BrowserCache);
            }

            try
            {
                // With the Never option this timer path clears nothing. The totals
                // below then stay unchanged, because the difference is 0.
                if (IESchedulerOption != SchedulerOptions.Never)
                {
                    // While "iexplore.exe" is in the running list, clearing is skipped and the
                    // user gets a balloon instead.
                    if (allRunningApps.Contains(@"iexplore.exe"))
                    {
                        VelrarenNotifyMe(Convert.ToString(languageDictionary["TrackOFFCannotClearCookiesWhileIE"]), dravoVik.ModelHelper.Constants.ApplicationConst.BrowserAlreadyOpen);
                    }
                    else
                    {
                        bfp.ClearIEHistoryAndStoredData(attribs);
                        newIECookieCount = velrarenHelper.GetIECookieCount();
                        // The difference is clamped at zero so that newly created cookies never
                        // lower the total. A count of 120 before and 30 after adds 90; 120 before
                        // and 130 after adds 0.
                        totalCookieCountDiff += (IECookieCount - newIECookieCount < 0 ? 0 : IECookieCount - newIECookieCount);
                        IECookieCount = newIECookieCount;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while clearing is logged here, and the total update below still runs
                // with whatever difference was reached.
                Helper.WriteLogEntries(ex, "velrarenDashboard => ScheduleClearCookiesIE");
            }

            try
            {
                //update number of cookies cleared
                configKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();
                int totalCookies = 0;
                // A missing or unparsable stored total counts as 0.
                int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared), out totalCookies);
                // Totals are written only when something was actually cleared. A stored "500" with
                // a difference of 90 becomes "590", and the weekly count grows by the same 90.
                if (totalCookieCountDiff > 0)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookies + totalCookieCountDiff));
                    TotalCookieCleared = totalCookies + totalCookieCountDiff;
                    CookieClearedByWeek += totalCookieCountDiff;

                    //Total tracking cookie number reported in Windows Programs and Features
                    //Below integrate the total cookie count for uninstall at the end of clear cookies action
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                    if (key != null)
                    {
                        int clearedCookiesTotal = 0;
                        // A missing or unparsable registry value starts from 0, and the new sum is
                        // written back as a string.
                        int.TryParse(Convert.ToString(key.GetValue("p_atcd")), out clearedCookiesTotal);
                        key.SetValue("p_atcd", string.Format("{0}", totalCookieCountDiff + clearedCookiesTotal));
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClearCookiesIE");
            }
        }
        #endregion
    }
}
