using velraren.ModelHelper;
using velraren.SDK;
using velraren.SDK.Model;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using dravoVik.Models;
using CefSharp.Wpf;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Action = System.Action;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using Clipboard = System.Windows.Clipboard;
using Timer = System.Timers.Timer;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Find a specific parent of the clicked element.
        /// </summary>
        private static T FindParent<T>(DependencyObject child, string parentName) where T : DependencyObject
        {
            // A null child returns null at once, before any walk of the visual tree.
            if (child == null)
            {
                return null;
            }
            T parent = null;
            // The search starts at the child's parent, so the child itself is never matched, even
            // if its name and type fit.
            var parentObject = VisualTreeHelper.GetParent(child);

            do
            {
                var frameworkElement = parentObject as FrameworkElement;
                // An ancestor matches only when its Name equals parentName and it is also a T. A
                // match on just one of these keeps the walk going upward.
                if (frameworkElement.Name == parentName && parentObject is T objectT)
                {
                    parent = objectT;
                    break;
                }
                // Climbs one level per pass. The root's parent is null, which ends the loop.
                parentObject = VisualTreeHelper.GetParent(parentObject);
            } while (parentObject != null);
            // Null here means no ancestor up to the root had both the name and the type.
            return parent;
        }

        /// <summary>
        /// Executed when user clicks on the TESTIPM Button.
        /// </summary>
        /// <param name="sender">Proper TESTIPM Button's BUttonBase.</param>
        /// <param name="e">Proper TESTIPM Button's RoutedEventArgs.</param>
        private void btnTestExecuteIPM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The IPMHelper is built on the first click and kept in the field, so later clicks
                // reuse the same instance.
                if (ipmHelper == null)
                {
                    ipmHelper = new IPMHelper(this);
                }
                ipmHelper.IPMExecute(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnExecuteIPM_Click");
            }
        }

        /// <summary>
        /// Hyper-link for brwoser extensions.
        /// </summary>
        /// <param name="sender">The Button.</param>
        /// <param name="e">The routedEvent args.</param>
        private void lnkWhyBrowserExtension_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the URL held in the constant through LaunchBrowserForSearch. A failure is
                // only logged, and the user sees nothing.
                velrarenHelper.LaunchBrowserForSearch(ApplicationConst.VelrarenLaunchUrl1);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkWhyBrowserExtension_Click");
            }
        }

        /// <summary>
        /// Hyper-link for digital FP.
        /// </summary>
        /// <param name="sender">The Button.</param>
        /// <param name="e">The Routed EventArgs.</param>
        private void lnkWhatIsMyDigitalFP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                velrarenHelper.LaunchBrowserForSearch(ApplicationConst.VelrarenLaunchUrl2);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkWhatIsMyDigitalFP_Click");
            }
        }

        /// <summary>
        /// Executed when user clicks on  Buy Now anchor label Button.
        /// </summary>
        private void ButtonBuyNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // TriggerIPM runs on a pool thread and is not awaited, so the activation screen
                // opens at once. Exceptions inside that task do not reach this catch.
                Task.Factory.StartNew(velrarenHelper.TriggerIPM);
                OpenActivationScreen();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ButtonBuyNow_Click");
            }
        }

        /// <summary>
        /// For Obfuscating Fingerprint settings on Browsers.
        /// </summary>
        /// <param name="browser">
        /// Enum AllowedBrOWSERS for Browser Specification..</param>
        private bool ObfuscateFingerprint(AllowedBrowsers browser, string extensionID)
        {
            try
            {
                // Each case adds exactly one task, so the list holds one task at most.
                var tasks = new List<Task<bool>>();
                // Chrome, Firefox and Opera pass the extension ID to their browser-specific call.
                // Internet Explorer and Edge call theirs with no argument, but still pass the ID
                // to the install step.
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        // The install step is chained after the browser-specific call. Because &&
                        // short-circuits, the extension is installed only when prev.Result is
                        // true. A false result skips the install and yields false.
                        tasks.Add(Task.Factory.StartNew(() => bfp.ObfuscateChromeFingerprint(extensionID)).ContinueWith((prev) =>
                        {
                            return prev.Result && Helper.InstallBrowserExtension(browser, extensionID);
                        }));

                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        tasks.Add(Task.Factory.StartNew(() => bfp.ObfuscateFirefoxFingerprint(extensionID)).ContinueWith((prev) =>
                        {
                            // Firefox installs through InstallMozillaExtension with an empty
                            // second argument, not through InstallBrowserExtension like the other
                            // browsers.
                            return prev.Result && Helper.InstallMozillaExtension(extensionID, "");
                        }));
                        break;
                    case AllowedBrowsers.Opera:
                        tasks.Add(Task.Factory.StartNew(() => bfp.ObfuscateOperaFingerprint(extensionID)).ContinueWith((prev) =>
                        {
                            return prev.Result && Helper.InstallBrowserExtension(browser, extensionID);
                        }));
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        tasks.Add(Task.Factory.StartNew(() => bfp.ObfuscateIEFingerprint()).ContinueWith((prev) =>
                        {
                            return prev.Result && Helper.InstallBrowserExtension(browser, extensionID);
                        }));
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        tasks.Add(Task.Factory.StartNew(() => bfp.ObfuscateEdgeFingerprint()).ContinueWith((prev) =>
                        {
                            return prev.Result && Helper.InstallBrowserExtension(browser, extensionID);
                        }));
                        break;
                }
                // Blocks until both chained steps finish and returns the combined result. An
                // exception in either step surfaces here wrapped in an AggregateException and goes
                // to the catch below. The caller runs this on a pool thread, so the wait does not
                // hold the UI thread.
                return tasks[0].Result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ObfuscateFingerprint");
                // Rethrows after logging, so the caller gets the failure instead of a false
                // result.
                throw ex;
            }
        }

        /// <summary>
        /// Toggle Button's Obfuscate  mechanism for Browsers..
        /// </summary>
        /// <param name="sender">The ToggleButton.</param>
        /// <param name="e">The Routed EventArgs.</param>
        private void tglBrowsersObfuscation_Click(object sender, RoutedEventArgs e)
        {
            // The toggle's name is appended to this context string, so log entries show which
            // browser toggle failed.
            var logContext = "velrarenDashboard => tglBrowsersObfuscation_Click";
            try
            {
                AllowedBrowsers? browser;
                new ConfigKeyHelper();
                // The sender is cast straight to ToggleButton. Any other sender throws here, and
                // the error is only logged.
                var toggle = (ToggleButton)sender;
                logContext = logContext + " -> " + toggle.Name;
                // A click on a hidden toggle is ignored, and no flag, key or extension is touched.
                if (toggle.Visibility == Visibility.Hidden)
                {
                    return;
                }

                // The toggle has already switched when Click is raised, so IsChecked is the state
                // asked for. Convert.ToBoolean treats a null IsChecked as false. True takes the
                // enable path and false takes the disable path.
                bool toggleState = Convert.ToBoolean(toggle.IsChecked);
                var toggleStateLabelName = string.Empty;
                // browser stays null when the toggle's name matches none of the five cases below.
                browser = null;
                // Only the Chrome, Firefox and Opera cases set a flag on brwState. The object is
                // passed to the extension instruction popup, so it shows only the browser being
                // changed.
                var brwState = new BrowserStatus();

                #region Switch for template

                string brwStatic = string.Empty;
                string extensionID = string.Empty;
                // Only the Chrome and Opera cases set this flag. It asks for a delay before the
                // fingerprint work when the extension popup was shown.
                var isToAddDelayForObfuscation = false;

                // Maps the toggle's name to the browser, the status label's name, the extension ID
                // from ConfigKey and the analytics name. Internet Explorer and Edge keep an empty
                // extension ID.
                switch (toggle.Name)
                {
                    case "tglBrowsersIE":
                        browser = AllowedBrowsers.InternetExplorer;
                        toggleStateLabelName = "lblBrowsersStatusIE";
                        brwStatic = BrowsersStatic.IE;
                        break;
                    case "tglBrowsersCH":
                        browser = AllowedBrowsers.GoogleChrome;
                        brwState.Chrome = true;
                        toggleStateLabelName = "lblBrowsersStatusCH";
                        extensionID = ConfigKey.ChromeExtensionID;
                        brwStatic = BrowsersStatic.Chrome;
                        isToAddDelayForObfuscation = true;
                        break;
                    case "tglBrowsersFF":
                        browser = AllowedBrowsers.MozillaFirefox;
                        brwState.Firefox = true;
                        toggleStateLabelName = "lblBrowsersStatusFF";
                        extensionID = ConfigKey.FirefoxExtensionID;
                        brwStatic = BrowsersStatic.Firefox;
                        break;
                    case "tglBrowsersEdge":
                        browser = AllowedBrowsers.MicrosoftEdge;
                        toggleStateLabelName = "lblBrowsersStatusEdge";
                        brwStatic = BrowsersStatic.Edge;
                        break;
                    case "tglBrowsersOpera":
                        browser = AllowedBrowsers.Opera;
                        brwState.Opera = true;
                        toggleStateLabelName = "lblBrowsersStatusOpera";
                        extensionID = ConfigKey.OperaExtensionID;
                        brwStatic = BrowsersStatic.Opera;
                        isToAddDelayForObfuscation = true;
                        break;
                }

                #endregion

                var extensionHelper = new velrarenHelper();
                // The status label is found by name under LayoutRoot. It is null when LayoutRoot
                // is null or when no element has that name.
                var toggleStateLabel = (Label)LayoutRoot?.FindName(toggleStateLabelName);
                // Turning protection on in the FreeLimited version never starts the fingerprint
                // work: it updates that version's settings and offers the upgrade popup instead.
                // Turning protection off skips this branch, even in that version.
                if (toggleState && VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                {
                    UpdateSettingsForFreeLimited();
                    var upgradePopup = new velraren_UpgradePopup(this, Convert.ToString(languageDictionary["OopsYouAreAllOutOfFingerprintChanges"]), Convert.ToString(languageDictionary["ToContinueStayingProtectedFromOnlineTrackersAndKeepingYourPersonalInformationSafe"])) { Owner = this };
                    // ShowDialog blocks until the popup closes. Only a true result opens the
                    // activation screen; false or null leaves things as they are.
                    var result = upgradePopup.ShowDialog();
                    if (result.HasValue)
                    {
                        if (result.Value)
                        {
                            OpenActivationScreen();
                        }
                    }
                }
                else
                {
                    if (toggleState)
                    {
                        // Sets the UI flag and config key on a pool thread, without waiting, while
                        // this handler goes on to the extension check.
                        Task.Factory.StartNew(() => ObfuscateFGForBrowser_UI(browser));

                        // The instruction popup is shown only when the helper reports the
                        // extension as not enabled for this browser and ID.
                        var isToShowExtensionPopup = !extensionHelper.IsBrowserExtensionEnabled(browser, extensionID);
                        if (isToShowExtensionPopup)
                        {
                            gaHelper.EventActionCallout(GAConfig.Screenview.Browsers, GAConfig.EventCategory.Browsers, GAConfig.EventAction.Browsers_Enable, GAConfig.EventLabel.Click, string.Empty, GetGACDParameters(brwStatic));
                            // ShowDialog holds this handler until the instruction popup closes, so
                            // the fingerprint task below starts only after the user dismisses it.
                            new velraren_ExtensionInstruction(brwState, this) { Owner = this }.ShowDialog();
                        }

                        Task<bool>.Factory.StartNew(() =>
                        {
                            // Sleeps only when both flags are true: the popup was shown and the
                            // browser is Chrome or Opera. For example, Chrome with its extension
                            // already enabled starts at once, and Firefox never waits.
                            if (isToShowExtensionPopup & isToAddDelayForObfuscation)
                            {
                                Thread.Sleep(AppSettingsConfig.ObfuscationDelayInMilliseconds);
                            }
                            return ObfuscateFingerprint(browser.Value, extensionID);
                        }).ContinueWith(prev =>
                        {
                            if (prev.Result)
                            {
                                gaHelper.EventActionCallout(GAConfig.Screenview.Browsers, GAConfig.EventCategory.Browsers, GAConfig.EventAction.Browsers_Enable, GAConfig.EventLabel.Done, string.Empty, GetGACDParameters(brwStatic));
                            }
                            else
                            {
                                RevertObfuscateFGForBrowser_UI(browser);
                            }
                            return prev.Result;
                        });
                    }
                    else
                    {
                        RevertObfuscateFGForBrowser_UI(browser);
                        UnObfuscateFingerprintForBrowser(browser, brwStatic);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, logContext);
            }
        }

        /// <summary>
        ///  UI to Obfuscate Fingerprint.
        /// </summary>
        /// <param name="browser">Browser Equivalent to Enumerated type.</param>
        private void ObfuscateFGForBrowser_UI(AllowedBrowsers? browser)
        {
            try
            {
                // Each case sets one browser's bound flag and writes "true" to that browser's
                // config key. A null browser matches no case and changes neither, but the score
                // below is still recomputed.
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        IsChromeBrowserEnabled = true;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, "true");
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        IsFireFoxBrowserEnabled = true;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "true");
                        break;
                    case AllowedBrowsers.Opera:
                        IsOperaBrowserEnabled = true;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, "true");
                        break;
                    case  AllowedBrowsers.InternetExplorer:
                        IsIEBrowserEnabled = true;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesIE, "true");
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        IsEdgeBrowserEnabled = true;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesEDGE, "true");
                        break;
                }
                // The privacy score is read again after the flag and key are written, and it is
                // stored as a string in PrivacyScoreValue.
                PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ObfuscateFGForBrowser_UI");
                // Rethrows after logging, so the task or handler that called this method gets the
                // error.
                throw ex;
            }
        }
        
        /// <summary>
        /// To set the UI if the Obfu is false.
        /// </summary>
        /// <param name="browser">Browser Nam for setting the properties.</param>
        private void RevertObfuscateFGForBrowser_UI(AllowedBrowsers? browser)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        IsChromeBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, "false");
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        IsFireFoxBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "false");
                        break;
                    case AllowedBrowsers.Opera:
                        IsOperaBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, "false");
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        IsIEBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesIE, "false");
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        IsEdgeBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesEDGE, "false");
                        break;
                }
                PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => RevertObfuscateFGForBrowser_UI");
                // Rethrows after logging. When this runs inside the toggle handler's continuation,
                // the error stays in that task and is not logged by the handler.
                throw ex;
            }
        }

        /// <summary>
        /// Turns fingerprint protection off for the browser and removes its extension in the background.
        /// </summary>
        /// <param name="browser">The browser to turn off.</param>
        /// <param name="brwStatic">The browser's analytics name.</param>
        private void UnObfuscateFingerprintForBrowser(AllowedBrowsers? browser, string brwStatic)
        {
            try
            {
                // The disable event is sent on the calling thread before the background work
                // starts, so it goes out even if the later removal fails.
                gaHelper.EventActionCallout(GAConfig.Screenview.Browsers, GAConfig.EventCategory.Browsers, GAConfig.EventAction.Browsers_Disable, GAConfig.EventLabel.Done, string.Empty, GetGACDParameters(brwStatic));
                // The extension is uninstalled, and then CleanUpFaileddFPCommands runs, in that
                // order on one pool thread. The task is not awaited, so exceptions inside it do
                // not reach this catch.
                Task.Factory.StartNew(() =>
                {
                    Helper.UninstallBrowserExtension(browser);
                    new velrarenHelper().CleanUpFaileddFPCommands();
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UnObfuscateFingerprintForBrowser");
                throw ex;
            }
        }

        /// <summary>
        /// Open PopUp for Cookie Whitelist.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnAddRemoveCookieWhitelist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The analytics event is sent before the popup opens, so it is recorded even if
                // the user closes the popup at once.
                gaHelper.EventActionCallout(GAConfig.Screenview.MyTracks, GAConfig.EventCategory.MyTracks, GAConfig.EventAction.MyTracks_OpenWhitelist, string.Empty, string.Empty, GetGACDParameters());
                // The popup is owned by this window and receives the language dictionary.
                // ShowDialog blocks this handler until the popup closes.
                var popup = new velraren_CookieWhitelistPopup(this, languageDictionary) { Owner = this };
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnAddRemoveCookieWhitelist_Click");
            }
        }

        /// <summary>
        /// Inernel Explorer ClearDAta button click event.
        /// </summary>
        private void btnClearDataIE_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The five clear-data handlers pass the same sender and arguments and differ only
                // in the browser value.
                OpenClearDataPopup(sender, e, AllowedBrowsers.InternetExplorer);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearDataIE_Click");
            }
        }

        /// <summary>
        /// Chrome Clear Button Click Event.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnClearDataChrome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.GoogleChrome);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearDataChrome_Click");
            }
        }

        /// <summary>
        /// Firefox Clear Data Button Click Event!.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnClearDataFirefox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.MozillaFirefox);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearDataFirefox_Click");
            }
        }

        /// <summary>
        /// Microsoft Edge Clear Button's Event.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnClearDataEdge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.MicrosoftEdge);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearDataEdge_Click");
            }
        }

        /// <summary>
        /// Opera Browsers Clear Button onClick Event
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnClearDataOpera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenClearDataPopup(sender, e, AllowedBrowsers.Opera);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearDataOpera_Click");
            }
        }

        /// <summary>
        /// Hyper-link for Privacy Score Report
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnImprovePrivacyCondition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current PrivacyScoreValue string is sent as the event's value.
                gaHelper.EventActionCallout(GAConfig.Screenview.Dashboard, GAConfig.EventCategory.Dashboard, GAConfig.EventAction.ImproveMyPrivacyScore, string.Empty, PrivacyScoreValue, GetGACDParameters());
                // Sends the screenview here only when the score tab is already selected. Setting
                // IsSelected to the value it already holds raises no selection change.
                if (tabReportPrivacyScore.IsSelected)
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_PrivacyScore, GetGACDParameters());
                }
                // Clears the dashboard tab, then selects the report tab and its privacy score
                // sub-tab.
                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                tabReportPrivacyScore.IsSelected = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnImprovePrivacyCondition_Click");
            }
        }

        /// <summary>
        /// Pagination Load for Rows and Columns.
        /// </summary>
        /// <param name="sender">ListControl.</param>
        /// <param name="e">ScrollChangedEventArgs.</param>
        private void lstPotentialTrackingActivityList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Marks the routed event as handled, so it does not bubble on to parent elements.
                e.Handled = true;
                bfp = new BrowserFingerprinting();
                // At most six rows are appended each time the threshold below is reached.
                int rowsToLoad = 6;
                var sv = e.OriginalSource as ScrollViewer;
                var trackingDetails = bfp.GetPotentialTrackingAttempts(100000);
                // Loading starts once the scroll offset reaches 80% of the scrollable height. For
                // example, an offset of 400 on a height of 500 gives 80 and loads more rows, while
                // an offset of 350 gives 70 and loads none.
                if ((sv.VerticalOffset / sv.ScrollableHeight) * 100 >= 80)
                {
                    // Loads only while the list shows fewer items than were fetched. When either
                    // count is null, the comparison is false.
                    if (lstPotentialTrackingActivityList?.Items.Count < trackingDetails?.Count && lstPotentialTrackingActivityList?.Items.Count != null && trackingDetails?.Count != null)
                    {
                        int count = lstPotentialTrackingActivityList.Items.Count;
                        // With 30 fetched and 16 shown, 14 remain, so six are added, indexes 16 to
                        // 21. With 20 fetched and 16 shown, 4 remain, which is under six, so the
                        // else branch adds just those 4.
                        if (trackingDetails.Count - count >= rowsToLoad)
                        {
                            for (int ctr = 0; ctr < rowsToLoad; ctr++)
                            {
                                // Items are taken by index starting at the list's current count,
                                // so new rows continue where the shown rows stop in the fetched
                                // order.
                                lstPotentialTrackingActivityList.Items.Add(trackingDetails[count + ctr]);
                            }
                        }
                        else
                        {
                            int counter = trackingDetails.Count - count;
                            for (int ctr = 0; ctr < counter; ctr++)
                            {
                                lstPotentialTrackingActivityList.Items.Add(trackingDetails[count + ctr]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lstPotentialTrackingActivityList_ScrollChanged");
            }
        }

        /// <summary>
        /// Open Reports!.
        /// </summary>
        /// <param name="sender">Button/Link.</param>
        /// <param name="e">RoutedEventArgs</param>
        private void lnkViewAllTrackingActivity_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Like the privacy score link, this sends the screenview only when the sub-tab is
                // already selected, because re-selecting it raises no selection change.
                if (tabReportsTrackingActivity.IsSelected)
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_TrackingActivity, GetGACDParameters());
                }
                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                tabReportsTrackingActivity.IsSelected = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkViewAllTrackingActivity_Click");
            }
        }

        /// <summary>
        /// Copy to Clipboard based on the link of MenuItem.
        /// </summary>
        /// <param name="sender">MenuItem.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void LinkClickCopyToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = sender as MenuItem;
                // Only a MenuItem sender is handled; any other sender does nothing.
                if (menuItem != null)
                {
                    // A menu item with a tooltip copies the tooltip's content. If the tooltip is
                    // not a ToolTip object, the content is null, and Convert.ToString turns it
                    // into an empty string.
                    if (menuItem.ToolTip != null)
                    {
                        var toolTip = menuItem.ToolTip as ToolTip;
                        Clipboard.SetText(Convert.ToString(toolTip?.Content)); ;
                    }
                    else
                    {
                        // With no tooltip, the row's data is read as TrackingDetails from the
                        // item's templated parent ContentPresenter. Either cast gives null when
                        // the type does not fit.
                        var contentPresenter = menuItem?.TemplatedParent as ContentPresenter;
                        var trackingDetails = contentPresenter?.Content as TrackingDetails;
                        // The item named MenuItemCopySource copies TrackingSource. Any other name
                        // copies TrackingChildSource.
                        if (menuItem.Name == "MenuItemCopySource")
                        {
                            Clipboard.SetText(Convert.ToString(trackingDetails?.TrackingSource));
                        }
                        else
                        {
                            Clipboard.SetText(Convert.ToString(trackingDetails?.TrackingChildSource));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LinkClickCopyToClipboard");
            }
        }


        /// <summary>
        /// Settings onCLick Event
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenSettingView();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnSettings_Click");
            }
        }

        /// <summary>
        /// Open Manage All Windows System Preferences. 
        /// </summary>
        private void OpenManageAllPreferences()
        {
            try
            {
                // Does nothing unless IsWindowsTen is true. In that case it sends the screenview,
                // brings the main application to the front, and then opens the settings-changed
                // popup, in that order.
                if (IsWindowsTen)
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.SystemPrivacy_Preferences_Popup, GetGACDParameters());
                    FocusMainApplication();
                    OpenSettingsChangedPopup();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenManageAllPreferences");
            }
        }

        /// <summary>
        /// Open Reports view counting for Tracking History Link on OS Privacy MAnager!.
        /// </summary>
        private void OpenReportsTrackingHistory()
        {
            try
            {
                // Creates or opens a system-wide manual-reset event with this name, starting
                // unset, and sets it. Any waiter on the same name is released, and the event stays
                // set until something resets it.
                EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                eventWaitHandle.Set();
                // The report tab and its tracking activity sub-tab open first, so the list is
                // shown before it is scrolled.
                OpenPopUpWindow(tabItmReport, null, tabReportsTrackingActivity);
                // Scrolls to the first item. An empty list throws here, and the error is only
                // logged.
                ListBoxTrackingActivityReport.ScrollIntoView(ListBoxTrackingActivityReport.Items[0]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenReportsTrackingHistory");
            }
        }


        /// <summary>
        /// Open Setting 
        /// </summary>
        private void OpenSettingView()
        {
            try
            {
                CheckActivationKeyInRegistry();
                ActivationCode = configKeyHelper.GetAppValue(ConfigKey.ActivationKey);
                // Keeps the score from before the settings view opens, so it can be compared after
                // InitializePrivacySettings runs.
                var oldPrivacyScore = PrivacyScoreValue;
                // Sets the same named system-wide event that OpenReportsTrackingHistory sets.
                EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                eventWaitHandle.Set();
                
                OpenPopUpWindow(null, PopupWindows.PrivacySettings);
                InitializePrivacySettings();
                // Compares the score strings, so the storyboard plays on any change, whether up or
                // down, and not when the text is equal.
                if (PrivacyScoreValue != oldPrivacyScore)
                {
                    // Runs the animation through the window's Dispatcher. The null-conditional
                    // operators skip it when the indicator element or the resource cast gives
                    // null.
                    Dispatcher.Invoke(() =>
                    {
                        ((Storyboard)privacyActivationIndicator?.FindResource("privacy_score_increase"))?.Begin(privacyActivationIndicator, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenSettingView");
            }
        }

        /// <summary>
        /// checks whether any changes was done on System Preferences Window and rebuild and restart the PC.
        /// </summary>
        private void PrivacyRestartPC()
        {
            try
            {
                if (IsWindowsTen)
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.SystemPrivacy_Dashboard, GetGACDParameters());
                    // ShowAllPreferences is captured before OpenPopUpWindow runs. This saved
                    // value, not the current one, decides whether EnableApplyChanges is
                    // recomputed.
                    bool showAllPreferencesTemp = ShowAllPreferences;
                    OpenPopUpWindow(tabItmOSPrivacy);
                    if (showAllPreferencesTemp)
                    {
                        EnableApplyChanges = !IsInitialRecommendData();
                    }
                    // ApplyChangesAndRestartPC runs whether or not EnableApplyChanges was
                    // recomputed above.
                    ApplyChangesAndRestartPC();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => PrivacyRestartPC");
            }
        }


        /// <summary>
        /// Executed on Support Label Button Click,Opens Help Article For Specific Language using deault web Browser.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void lnkSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The link carries the helper's language code and CurrentVersion as query values.
                // The browser is opened on a pool thread so the click returns at once, and errors
                // inside that task are not logged by this handler.
                var velrarenSupportLink = $@"https://ipm-provider.example/?action=2&p_elm=202&p_lng={velrarenHelper.GetLanguageCodeBaseOnScienceStandard()}&p_pro=91&p_vep={CurrentVersion}&p_scr=276";
                Task.Factory.StartNew(() =>
                {
                    velrarenHelper.LaunchBrowserForSearch(velrarenSupportLink);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkSupport_Click");
            }
        }

        /// <summary>
        /// Keeps the window from staying maximized.
        /// </summary>
        /// <param name="sender">The window.</param>
        /// <param name="e">SizeChangedEventArgs.</param>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Whenever this runs while the window is maximized, the window is set back to
                // Normal. That includes a maximize made by ButtonResize_Click.
                if (WindowState == WindowState.Maximized)
                    WindowState = WindowState.Normal;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => MainWindow_SizeChanged");
            }
        }

        /// <summary>
        /// Closes the window when Hide is Pressed.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnCloseApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Hide event is reported with CurrentScreenName before the window is closed.
                gaHelper.EventActionCallout(CurrentScreenName, GAConfig.EventCategory.System, GAConfig.EventAction.Hide, string.Empty, string.Empty, GetGACDParameters());
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnCloseApp_Click");
            }
        }

        /// <summary>
        /// Mimimize the window and shows the application in taskbar/.
        /// </summary>
        /// <param name="sender">ButtonBase.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void btnMinimizeApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowInTaskbar is turned on so the minimized window has a taskbar entry. The
                // event is sent after the state change.
                WindowState = WindowState.Minimized;
                ShowInTaskbar = true;
                gaHelper.EventActionCallout(CurrentScreenName, GAConfig.EventCategory.System, GAConfig.EventAction.Minimize, string.Empty, string.Empty, GetGACDParameters());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnMinimizeApp_Click");
            }
        }

        /// <summary>
        /// RESIZE CURRENT WINDOW TO MAXIMIZE AND MINIMIZE.
        /// </summary>
        /// <param name="sender">buttonbase</param>
        /// <param name="e">RoutedEventArgs</param>
        private void ButtonResize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switches only between Normal and Maximized; a window in any other state goes to
                // Normal.
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
                ShowInTaskbar = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ButtonResize_Click");
            }
        }

        /// <summary>
        /// Close all other child windows if any already open.
        /// </summary>
        /// <param name="mainWnd">The Main window that is open.</param>
        private void CloseChildWindows(Window mainWnd)
        {
            try
            {
                // A null window does nothing.
                if (mainWnd != null)
                {
                    // Closes owned windows two levels deep. Each owned window's own owned windows
                    // close first, then the window itself. Windows further down are not visited
                    // here.
                    foreach (Window ownedWindow in mainWnd.OwnedWindows)
                    {
                        if (ownedWindow?.OwnedWindows?.Count > 0)
                        {
                            foreach (Window item in ownedWindow.OwnedWindows)
                            {
                                item?.Close();
                            }
                        }
                        ownedWindow?.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => CloseChildWindows");
            }
        }

        /// <summary>
        /// Sets CurrentScreenName, which the Hide and Minimize events report, and sends a
        /// screenview for the selected report sub-tab. The first selected tab in the order tracking
        /// activity, fingerprint changes, privacy score wins. When none of them is selected,
        /// nothing changes.
        /// </summary>
        private void tabControl_Reports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Marks the selection change as handled, so it does not bubble on to handlers on
                // outer elements.
                e.Handled = true;
                if (tabReportsTrackingActivity.IsSelected)
                {
                    CurrentScreenName = "reports tracking activity";
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_TrackingActivity, GetGACDParameters());
                }
                else if (tabReportsFingerprintChanges.IsSelected)
                {
                    CurrentScreenName = "reports fingerprint changes";
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_FingerprintChanges, GetGACDParameters());
                }
                else if (tabReportPrivacyScore.IsSelected)
                {
                    CurrentScreenName = "reports privacy score";
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.Reports_PrivacyScore, GetGACDParameters());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => tabControl_Reports_SelectionChanged");
            }
        }
    }
}
