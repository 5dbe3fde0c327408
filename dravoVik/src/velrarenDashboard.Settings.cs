/*
 * Runs the settings side of the dashboard window: the update check, activation and clipboard
 * buttons, the privacy preferences popup with apply-and-restart, wheel scrolling for two panels,
 * and timers that detect changed privacy settings and raise notifications. It also places embedded
 * Chromium browser elements, shows tracking-attempt balloons, loads version information and stores
 * cookie scheduler choices. Long work runs in Task.Factory.StartNew, and UI work goes back through
 * CustDispatcher, the window Dispatcher or a captured synchronization context. The handlers share
 * configKeyHelper, languageDictionary, PrivacyGroups and the window's bindable properties. Some
 * steps need an order: LoadIpmElem must create a browser before LoadBrowser can navigate it, and
 * LoadSettingPopupDetails sets both version strings before LoadInitialSettings compares them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using dravoVik.CustomControl;
using velraren.ModelHelper;
using dravoVik.ModelHelper;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using CefSharp;
using CefSharp.Wpf;
using System.ComponentModel;
using System.Collections.Generic;
using System.Timers;
using Constants = dravoVik.ModelHelper.Constants;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Controls.Primitives;
using Priroto.TrackOFF.Model;
using Microsoft.Win32;
using Helper = dravoVik.ModelHelper.Helper;

namespace dravoVik
{
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// btnUpdateMyself_Click event handler
        /// Checks for any product update
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void btnUpdateMyself_Click(object sender, RoutedEventArgs e)
        {
            // This try only covers starting the task. Anything thrown inside the lambda runs on a
            // pool thread and lands in the task, not in this catch, so the continuation below is
            // what re-enables the button in that case.
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // The button stays disabled while the certificate check and the update call
                    // run. Every exit path of the lambda turns it back on.
                    IsCheckForUpdatesEnabled = false;
                    GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
                    // The click is recorded as an analytics event before any check, so it is
                    // logged even when the handler stops early below.
                    gaHelper.EventActionCallout(Constants.GAConfig.Screenview.Settings, Constants.GAConfig.EventCategory.System, Constants.GAConfig.EventAction.Updates, Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                    velrarenHelper velrarenHelper = new velrarenHelper();
                    // When the certificate check on the updates URL fails, no update call is made.
                    // The handler posts a notification, logs the event, re-enables the button and
                    // returns.
                    if (!velrarenHelper.IsUpdatesUrlHasCertificateValid())
                    {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["UpdateStatus"]), "IC 496: " + Convert.ToString(languageDictionary["YourSoftwareIsUpToDate"]), dravoVik.Models.NotificationsType.Info);
                        Helper.WriteLogEntries(new Exception(), "velrarenDashboard-Settings => btnUpdateMyself_Click => SSL Cert verification");
                        IsCheckForUpdatesEnabled = true;
                        return;
                    }
                    // CustDispatcher.Invoke blocks this pool thread until the call returns, so
                    // updateStatus is ready on the next line.
                    var updateStatus = CustDispatcher.Invoke(() => Uc.OpenUpdateSrv(UpdateResultProc));
                    if (!updateStatus.ErrorStatus)
                    {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["Error"]), updateStatus.ErrorMessage, dravoVik.Models.NotificationsType.Error);
                        IsCheckForUpdatesEnabled = true;
                        return;
                    }
                    // IsUptoDate is read only after the update call has returned. When it is
                    // false, no notification is posted here.
                    if (IsUptoDate)
                    {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["UpdateStatus"]), Convert.ToString(languageDictionary["YourSoftwareIsUpToDate"]), dravoVik.Models.NotificationsType.Info);
                    }
                    IsCheckForUpdatesEnabled = true;
                }).ContinueWith(prev =>
                {
                    // Runs after the task ends, whether it finished, returned early or threw, so
                    // the button cannot stay disabled.
                    IsCheckForUpdatesEnabled = true;
                });

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnUpdateMyself_Click");
                IsCheckForUpdatesEnabled = true;
            }
        }

        /// <summary>
        /// btnSettingsActivate_Click event handler
        /// Opens the activation screen
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void btnSettingsActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure while opening the activation screen is logged and not passed on to
                // WPF.
                OpenActivationScreen();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnSettingsActivate_Click");
            }
        }

        /// <summary>
        /// ButtonCopyToClipboard_Click event handler
        /// Copy the activation code to clipboard
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void ButtonCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on a null text or when the clipboard cannot be opened.
                // The catch keeps that from reaching the UI thread.
                Clipboard.SetText(ActivationCode);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ButtonCopyToClipboard_Click");
            }
        }

        /// <summary>
        /// btnSettingsClose_Click event handler
        /// when this is triggered it closes the settings popup
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void SettingsClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OpenPopUpWindow with no arguments is also what the cancel and save buttons below
                // call to close the popup.
                OpenPopUpWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SettingsClose_Click");
            }
        }

        /// <summary>
        /// ManageAllPreferences_Click event handler
        /// Opens up ManagePrivacySettings popup
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>  
        private void ManageAllPreferences_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Maps the dashboard status to a numeric label for analytics: High is 0, Medium is
                // 1, anything else is 2.
                int score = PrivacyDashboardStatus == EnumHelper.PrivacyScore.High ? 0 : (PrivacyDashboardStatus == EnumHelper.PrivacyScore.Medium ? 1 : 2);
                // The score goes out as the event's value string, so a Medium status is reported
                // as "1".
                gaHelper.EventActionCallout(Constants.GAConfig.Screenview.SystemPrivacy_Dashboard, Constants.GAConfig.EventCategory.Dashboard, Constants.GAConfig.EventAction.Manage_All_Preferences, Constants.GAConfig.EventLabel.Click, score.ToString(), GetGACDParameters());
                // The loading flag is raised before the popup opens and lowered only by the
                // continuation. The popup therefore shows its loading state while the counts and
                // tab selection refresh in the background.
                PreferencesLoadingState = true;
                OpenPopUpWindow(tabItmOSPrivacy, PopupWindows.AllPreferences);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The count and the Apply button state are refreshed first, from the
                        // current IsChecked values in PrivacyGroups.
                        UpdateCheckedSettingsCount();
                        UpdateApplyButtonState();
                        // Only the group whose Id is 1 is selected, and every other group is
                        // deselected. A null PrivacyGroups is treated as empty.
                        foreach (var tab in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                            tab.IsSelectedTab = tab.Id == 1;
                        // Scrolling must run on the UI thread, so it goes through CustDispatcher
                        // while the rest of the task stays on the pool thread.
                        CustDispatcher.Invoke(() => { PrivacySettingPanel.ScrollToTop(); });
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "velrarenDashboard => ManageAllPreferences_Click - Loading Screen Task");
                    }
                }).ContinueWith(result => { PreferencesLoadingState = false; });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ManageAllPreferences_Click");
            }
        }

        /// <summary>
        /// applyChangesAndRestartPC event handler
        /// Opens up popup to notify user about restarting the machine
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>  
        private void applyChangesAndRestartPC(object sender, RoutedEventArgs e)
        {
            try
            {
                ApplyChangesAndRestartPC();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => applyChangesAndRestartPC");
            }
        }

        /// <summary>
        /// saveAndApplyAndRestartPC event handler
        /// Opens up popup to notify user about restarting the machine
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void saveAndApplyAndRestartPC(object sender, RoutedEventArgs e)
        {
            try
            {
                // The whole save path runs only when IsWindowsTen is true. Otherwise the click
                // does nothing.
                if (IsWindowsTen)
                {
                    gaHelper.EventActionCallout(Constants.GAConfig.Screenview.SystemPrivacy_Preferences_Popup, Constants.GAConfig.EventCategory.Preferences, Constants.GAConfig.EventAction.Save_And_Apply, Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                    // The flags are set before the dialog is shown. They stay set even if the user
                    // then cancels.
                    IsRestart = true;
                    IsRevert = false;
                    var dialogResult = new SysPrivacyAlertPopup(this, Convert.ToString(languageDictionary["sysprivacy_alert_RestartComputerToApplyChanges"]), string.Empty, true, false) { Owner = this }.ShowDialog();
                    // ShowDialog returns a nullable bool, and only an explicit true continues.
                    // Closing or cancelling leaves every setting, the config and the machine
                    // untouched.
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        // When BeforeAtpUpdated reports false, default parameters for the current
                        // groups are written to the privacy database before any setting is
                        // changed.
                        if (!privacyDBHelper.BeforeAtpUpdated())
                        {
                            privacyDBHelper.InsertDefaultParameters(PrivacyGroups);
                        }
                        foreach (var group in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                        {
                            foreach (var setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                            {
                                // Only settings whose IsChecked differs from IsCheckedOriginal are
                                // written. For example, a setting checked now and checked
                                // originally is skipped. Group-level settings have no per-setting
                                // try, so a throw here ends the whole method before the restart.
                                if (setting.IsChecked != setting.IsCheckedOriginal)
                                {
                                    // The null-conditional calls skip the registry and task
                                    // updates without error when a helper is null.
                                    privacyRegistryHelper?.UpdateRegistries(setting.Registries, setting.IsChecked, false);
                                    privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, setting.IsChecked, false);
                                }
                            }
                            foreach (var subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                            {
                                foreach (var setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                {
                                    // Each subgroup setting has its own try. A failing setting is
                                    // logged, and the remaining settings are still applied.
                                    try
                                    {
                                        if (setting.IsChecked != setting.IsCheckedOriginal)
                                        {
                                            privacyRegistryHelper?.UpdateRegistries(setting.Registries, setting.IsChecked, false);
                                            privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, setting.IsChecked, false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "velrarenDashboard => saveAndApplyAndRestartPC - setting in subgroup.Settings loop");
                                    }
                                }
                            }
                        }
                        // The window is minimized only after all changed settings have been
                        // written.
                        WindowState = WindowState.Minimized;
                        // The command arguments and the Complete state are written before the
                        // restart call, so they are already stored when the machine goes down.
                        configKeyHelper.Update(Constants.ConfigKey.CommandArgs, "-action=destination -destination=systemprivacy");
                        configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyState, SystemPrivacyState.Complete.ToString());
                        // Start at boot is switched on only when it is currently off. An enabled
                        // setting is left as it is.
                        if (!IsStartAppAtSysteBoot)
                        {
                            ExecuteAppStartAtSystemBootSettingFunctionality(true);
                        }
                        // The restart comes last, after every write above. A null privacyHelper
                        // skips it.
                        privacyHelper?.RestartComputer();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => saveAndApplyAndRestartPC");
            }
        }

        /// <summary>
        /// PrivacySettingPanel_RightMouseClick event handler
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void PrivacySettingPanel_RightMouseClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marking the right-button event handled stops its routing at this panel, so
                // ancestors of the panel do not act on it.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => PrivacySettingPanel_RightMouseClick");
            }
        }

        /// <summary>
        /// PrivacySettingPanel_Loaded event handler
        /// to Add mouse wheel event on loaded event of accordianPanel
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void PrivacySettingPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The final true registers for wheel events even when a child control has already
                // marked them handled, so the panel still scrolls over inner controls.
                AccordianPanel.AddHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(AccordionPanel_MouseScroll), true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => PrivacySettingPanel_Loaded");
            }
        }

        /// <summary>
        /// AccordionPanel_MouseScroll event handler
        /// to handle Mouse wheel event explictly in accordianPanel
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void AccordionPanel_MouseScroll(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast relies on this handler being registered only for MouseWheelEvent, as
                // PrivacySettingPanel_Loaded does. Any other args type would make the Delta read
                // throw, and the catch would log it.
                var delta = (e as MouseWheelEventArgs).Delta;
                double currentOffset = PrivacySettingPanel.VerticalOffset;
                // Wheel delta is positive when the wheel rolls away from the user, so subtracting
                // it scrolls up. One notch of +120 from offset 300 moves to 180.
                PrivacySettingPanel.ScrollToVerticalOffset(currentOffset - delta);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => AccordionPanel_MouseScroll");
            }
        }

        /// <summary>
        /// SettingChangedPanel_Loaded event handler
        /// to add  mouse wheel event on loaded event of notificationpanel
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void SettingChangedPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This uses the same handled-events registration as the privacy panel. The events
                // come from SettingChangedPanel, while the scroll is applied to notificationpanel.
                SettingChangedPanel.AddHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(SettingChanged_MouseScroll), true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SettingChangedPanel_Loaded");
            }
        }

        /// <summary>
        /// SettingChanged_MouseScroll event handler
        /// to handle Mouse wheel event explictly in notificationpanel
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void SettingChanged_MouseScroll(object sender, RoutedEventArgs e)
        {
            try
            {
                var delta = (e as MouseWheelEventArgs).Delta;
                double currentOffset = notificationpanel.VerticalOffset;
                // Same arithmetic as the privacy panel: offset 0 with a delta of -120 moves to
                // 120.
                notificationpanel.ScrollToVerticalOffset(currentOffset - delta);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SettingChanged_MouseScroll");
            }
        }

        /// <summary>
        /// BtnManageCancel_Click event handler
        /// to close the Manage PrivacySetting popup
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>      
        private void BtnManageCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup without setting IsManageSettingsSaved, unlike SaveManage_Click.
            OpenPopUpWindow();
        }

        /// <summary>
        /// SaveManage_Click event handler
        /// to save the privacy settings in important info manager
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>  
        private void SaveManage_Click(object sender, RoutedEventArgs e)
        {
            // The saved flag is set before the popup closes, so it is already true while
            // OpenPopUpWindow runs.
            IsManageSettingsSaved = true;
            OpenPopUpWindow();
        }

        /// <summary>
        /// dtCheckSettingsChanged_Tick event handler
        /// to execute the logic based on time difference
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void dtCheckSettingsChanged_Tick(object sender, EventArgs e)
        {
            try
            {
                // The work runs on a pool thread, so the outer catch only covers scheduling.
                // Exceptions inside the lambda are not logged here.
                Task.Factory.StartNew(() =>
                {
                    // Nothing is refreshed unless CheckSettingsChanged reports a change.
                    if (CheckSettingsChanged())
                    {
                        // Active states are reread into PrivacyGroups before the recount, so the
                        // checked count uses the new states.
                        privacyHelper.GetSettingsActiveState(PrivacyGroups, false, true, null);
                        UpdateCheckedSettingsCount();
                        // showChangeNotification and the Changed status are set even when
                        // ChangedSettings is empty. The notification timer reads both of them.
                        showChangeNotification = true;
                        RecommendedStatus = RecommendedPrivacyStatus.Changed;

                        if (ChangedSettings != null && ChangedSettings.Any())
                        {
                            // ChangedSettings is copied into a new ObservableCollection, which
                            // replaces the displayed list as a whole.
                            DisplayChangedSettings = new ObservableCollection<PrivacySetting>(ChangedSettings);
                            int changedSettingsCount = DisplayChangedSettings.Count;
                            // Exactly one changed setting uses the singular text, and any other
                            // count uses the plural. With 3 settings, the "#value" marker becomes
                            // "3".
                            PrivacySettingsChangedText = changedSettingsCount == 1 ? Convert.ToString(languageDictionary["sysprivacy_dashboard_XPrivacySettingMayHave"]).Replace("#value", Convert.ToString(changedSettingsCount))
                                                                                             : Convert.ToString(languageDictionary["sysprivacy_dashboard_XPrivacySettingsMayHave"]).Replace("#value", Convert.ToString(changedSettingsCount));
                            // Status and score are recomputed only when there are changed settings
                            // to list.
                            GetSystemPrivacyStatus();
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dtCheckSettingsChanged_Tick");
            }
        }

        /// <summary>
        /// dtPrivacyChangeNotification_Tick event handler
        /// to check for changed settings iteratively
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The Event Args</param>
        private void dtPrivacyChangeNotification_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first and restarted only with a positive interval. A zero
                // or negative value from GetPrivacySettingsTimespan leaves it stopped after this
                // tick.
                dtPrivacyChangeNotification.Stop();
                int timespanInSec = GetPrivacySettingsTimespan();
                if (timespanInSec > 0)
                {

                    // The constructor is hours, minutes, seconds, so the value is used as seconds,
                    // as GetPrivacySettingsTimespan returns them; 5 gives an interval of 5 seconds.
                    dtPrivacyChangeNotification.Interval = new TimeSpan(0, 0, timespanInSec);
                    dtPrivacyChangeNotification.Start();
                }
                // The next notify time is computed and stored in config on every tick, whether or
                // not a notification is shown.
                SetPrivacySettingsNotifyEpochdate();
                configKeyHelper.Update(Constants.ConfigKey.NotifySystemPrivacySettingsOn, epochPrivacySettingsNotifyDt.ToString());
                //show notification
                if (showChangeNotification && RecommendedStatus == RecommendedPrivacyStatus.Changed)
                {

                    // The notification is built on each tick that qualifies. Its links go to
                    // OpenSettingView and its primary button to OpenManageAllPreferences.
                    SystemPrivacyNotification privacyChangeNotification = new SystemPrivacyNotification(this, PrivacyNotify.ManagePermission, Convert.ToString(languageDictionary["sysprivacy_ipm_WindowsHasChangedSomeOf"])
                                , Convert.ToString(languageDictionary["sysprivacy_ipm_AppsNowHaveAccessTo"]), Convert.ToString(languageDictionary["sysprivacy_ipm_ManagePermissions"]), "")
                    {
                        OpenSettingView = OpenSettingView,
                        PrimaryButtonClick = OpenManageAllPreferences
                    };

                    // The notification is shown only when no other privacy notification is open.
                    // The flag is cleared only on show, so a skipped notification is tried again
                    // on the next tick.
                    if (!SystemPrivacyNotification.IsPrivacyNotificationOpen)
                    {
                        privacyChangeNotification.Show();
                        showChangeNotification = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dtPrivacyChangeNotification_Tick");
            }
        }

        public void LoadElem234Content()
        {
            try
            {
                // The helper is created on first use and reused by later calls.
                if (ipmHelper == null)
                {
                    ipmHelper = new IPMHelper(this);
                }
                // The id list is read from a static member of IPMHelper, not from the instance
                // created above.
                string[] ipm234 = IPMHelper.Ipm234Reference;

                // A null or empty id list loads nothing.
                if (ipm234 != null && ipm234.Length > 0)
                {
                    foreach (string ui in ipm234)
                    {
                        // Blank ids are skipped. Ids that the switch below does not match still
                        // get a URL built, but nothing is loaded for them.
                        if (!string.IsNullOrWhiteSpace(ui))
                        {
                            string url = ipmHelper.GetCustomElemUrl(Constants.IPMConfig.elmWindow, ui);
                            // BeginInvoke queues the load on the window's dispatcher without
                            // waiting, because the browser controls are created and placed there.
                            // Since C# 5 the foreach variable is new for each iteration, so each
                            // queued action keeps its own ui and url.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Each element has its own browser and container grid, the
                                    // ones LoadBrowser loads by the same id.
                                    switch (ui)
                                    {
                                        case "headerui":
                                            // The fields are passed by ref, so a browser created
                                            // inside LoadIpmElem is stored back into the field.
                                            // Later calls reuse it instead of creating another.
                                            LoadIpmElem(ref cefBrowserHeader, ref IPM234ContainerHeader, ui, url);
                                            break;
                                        case "privacyscore":
                                            LoadIpmElem(ref cefBrowserPrivacyScore, ref IPM234ContainerPrivacyScore, ui, url);
                                            break;
                                        case "systemprivacy":
                                            LoadIpmElem(ref cefBrowserSystempPrivacy, ref IPM234ContainerSystemPrivacy, ui, url);
                                            break;
                                    }
                                }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadElem234Content");
            }
        }

        /// <summary>
        /// LoadIpmElem
        /// This will intialize and load the ipm element
        /// Note :This will be called n number of times based on the ipm custom elements are available in configkey.txt for specific DFM id.
        ///       The call will be executed by a seperate thread. Please do any thread safe operatio if something is added in this method.
        /// </summary>
        /// <param name="cefBrowser">Chromiumwebbrowser reference</param>
        /// <param name="ipmContainer">The container grid of the ipm element</param>
        /// <param name="ui">Unique custom element id</param>
        /// <param name="url">The localhost url</param>
        private void LoadIpmElem(ref ChromiumWebBrowser cefBrowser, ref Grid ipmContainer, string ui, string url)
        {
            try
            {
                // On the first call for a field, a browser is created, named and wired. Later
                // calls only change its Address.
                if (cefBrowser == null)
                {
                    cefBrowser = new ChromiumWebBrowser();
                    cefBrowser.Name = ui;
                    // With camel casing turned off, the bound object's members keep their .NET
                    // names in page script.
                    var bindSettings = new BindingOptions() { CamelCaseJavascriptNames = false };
                    // Each browser gets its own host object, built with its ui id and exposed to
                    // page script as "app".
                    cefBrowser.RegisterJsObject("app", new IPMNativeHost(true, ui, this), bindSettings);
                    //Initial Property Changed to navigate after the Browser is Initialized
                    cefBrowser.IsBrowserInitializedChanged += new DependencyPropertyChangedEventHandler((s, rgs) => { LoadBrowser(ui, url); });
                    // Load failures from every browser created here go to CefBrowser_LoadError.
                    cefBrowser.LoadError += CefBrowser_LoadError;
                }
                else
                {
                    // An existing browser is navigated by setting Address directly, without
                    // waiting for the initialization event.
                    cefBrowser.Address = url;
                }
                // assigning height 1 to avoid blank screen while ipm loading
                cefBrowser.Width = cefBrowser.Height = 1;
                // With a null container, the browser is set up but placed nowhere.
                if (ipmContainer != null)
                {
                    if (ipmContainer.Children?.Count > 0)
                    {
                        // Clearing first removes earlier content, including this same browser on a
                        // reload. A WPF element can have only one parent, so adding it again
                        // without clearing would throw.
                        ipmContainer.Children.Clear();
                    }
                    ipmContainer.Children.Add(cefBrowser);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadIpmElem");
            }
        }
        /// <summary>
        /// LoadBrowser
        /// This will load/navigate by custom element ui
        /// </summary>
        /// <param name="ui">Unique custom element id</param>
        /// <param name="url">Localhost url</param>
        private void LoadBrowser(string ui, string url)
        {
            try
            {
                // Each case loads only when its browser exists and is initialized. The method is
                // reached from the IsBrowserInitializedChanged handler, and an unknown id does
                // nothing.
                switch (ui)
                {
                    case "headerui":
                        if (cefBrowserHeader != null && cefBrowserHeader.IsBrowserInitialized)
                        {
                            cefBrowserHeader.Load(url);
                        }
                        break;
                    case "privacyscore":
                        if (cefBrowserPrivacyScore != null && cefBrowserPrivacyScore.IsBrowserInitialized)
                        {
                            cefBrowserPrivacyScore.Load(url);
                        }
                        break;
                    case "systemprivacy":
                        if (cefBrowserSystempPrivacy != null && cefBrowserSystempPrivacy.IsBrowserInitialized)
                        {
                            cefBrowserSystempPrivacy.Load(url);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadBrowser");
            }
        }

        /// <summary>
        /// IsProhibitedCountry
        /// Gets from velraren sw config whether the country is prohibited
        /// </summary>
        /// <returns>Returns true if country is prohibited else false</returns>
        private bool IsProhibitedCountry()
        {
            bool IsCountryProhibited = false;

            try
            {
                // TryParse leaves the flag false when the config value is missing or is not "true"
                // or "false" in any casing.
                bool.TryParse(GetValueFromVelrarenSW("ProhibitedCountry"), out IsCountryProhibited);

                // A prohibited country also writes "5" to the p_atlst registry value. When the key
                // is missing, OpenSubKey returns null and the write is skipped.
                if (IsCountryProhibited)
                    Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true)?.SetValue("p_atlst", "5");

                return IsCountryProhibited;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => IsProhibitedCountry");
                // The parsed value is returned even if the registry write threw, so a prohibited
                // country still reports true.
                return IsCountryProhibited;
            }
        }

        private void ShowCustomTrackingAttemptNotification(int trackingCount)
        {
            try
            {
                // The blocked state is checked over the last trackingCount records only.
                bool IsTrackingBlocked = velrarenEntriesHelper.CheckIfTrackingBlockedForLastNRecords(trackingCount);
                var messageToShow = "";
                // The config flag is compared case-insensitively, and a missing value counts as
                // off. No balloon is shown while IsApplicationLaunch is true.
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.IsTrackingNotify)?.ToLower() == "true" && !IsApplicationLaunch)
                {
                    // Counts of 1 or less use singular text. For example, 4 blocked attempts take
                    // the plural blocked text, and "#original_value" becomes "4".
                    if (IsTrackingBlocked)
                        messageToShow = trackingCount <= 1 ? Convert.ToString(languageDictionary["PotentialTrackingAttemptBlockedBalloon"]) : Convert.ToString(languageDictionary["PotentialTrackingAttemptsBlockedBalloon"]);
                    else
                        messageToShow = trackingCount <= 1 ? Convert.ToString(languageDictionary["PotentialTrackingAttemptDetectedBalloon"]) : Convert.ToString(languageDictionary["PotentialTrackingAttemptsDetectedBalloon"]);
                    messageToShow = messageToShow.Replace("#original_value", $"{trackingCount}");
                    var trackingAttempt = new TrackingAttemptNotification(trackingCount, messageToShow)
                    {
                        OpenSettingView = OpenSettingView,
                        OpenReportsTrackingHistory = OpenReportsTrackingHistory
                    };
                    // The balloon slides in at the bottom right for 6000 ms, but only while
                    // TaskbarIcon.IsIPMOpen is false.
                    if (TaskbarIcon.IsIPMOpen == false)
                    {
                        notifyIcon.ShowCustomBalloon(trackingAttempt, System.Windows.Controls.Primitives.PopupAnimation.Slide, 6000, BalloonPosition.BottomRight);
                    }
                }
                // This runs whether or not a balloon was shown, so the last shown ID also advances
                // when notifications are off. A zero or negative result keeps the previous ID.
                int lastTrackingActivityID = velrarenEntriesHelper.GetLastTrackingActivityID(LastShownTrackingActivityID);
                if (lastTrackingActivityID > 0)
                    LastShownTrackingActivityID = lastTrackingActivityID;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ShowCustomTrackingAttemptNotification");
            }
        }
        private void LoadSettingPopupDetails()
        {
            try
            {
                // GetInitialSettingsDetails runs on a pool thread. The continuation is scheduled
                // on the synchronization context captured here, so the bound properties are set on
                // the thread that called this method.
                Task.Factory.StartNew<Models.velrarenSettingsModel>(GetInitialSettingsDetails).ContinueWith(prev =>
                {
                    // GetInitialSettingsDetails catches its own errors and always returns a model,
                    // so reading prev.Result here gets that model.
                    CurrentVersion = prev.Result.CurrentVersion;
                    LastUpdated = prev.Result.AppLastUpdate.ToLocalDateTime().ToString("MM/dd/yyyy");
                    LatestVersion = string.IsNullOrEmpty(Uc?.VersionStr) ? "0.0.0.0" : Uc.VersionStr;
                    LatestVersionReleaseOn = string.IsNullOrEmpty(Uc?.ReleaseDateStr) ? "0.0.0.0" : Uc.ReleaseDateStr.ToLocalDateTime().ToString("MM/dd/yyyy");
                    // LoadInitialSettings is called only after both version properties have been
                    // set above.
                    LoadInitialSettings();
                    return prev.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadSettingPopupDetails");
            }
        }
        public void LoadInitialSettings()
        {
            try
            {
                // When either string is blank, IsToShowLatestVersionSection keeps its previous
                // value.
                if (!string.IsNullOrWhiteSpace(CurrentVersion) && !string.IsNullOrWhiteSpace(LatestVersion))
                {
                    // new Version throws on text that is not two to four dot-separated numbers.
                    // The catch logs it and leaves the flag unchanged.
                    var version = new Version(CurrentVersion);
                    var latestVersion = new Version(LatestVersion);
                    var updatestatus = latestVersion.CompareTo(version);
                    IsToShowLatestVersionSection = updatestatus > 0 ? true : false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LoadInitialSettings");
            }
        }
        public void InitializePrivacySettings()
        {
            try
            {
                LoadInitialSettings(); // to handle version info dislaying N/A because of late initialization.
                IsCheckForUpdatesEnabled = true;
                // The language and frequency lists are built from enum values by
                // Helper.GetEnumList.
                LanguageList = Helper.GetEnumList<velrarenLanguages>();
                // currentLanguage is given the same value as SelectedLanguage at this point.
                SelectedLanguage = Options.ToString();
                currentLanguage = SelectedLanguage;
                TrackingAttemptFrequencyList = Helper.GetEnumList<TrackingAttemptFrequency>();
                // The privacy settings frequency list is filled only when IsWindowsTen is true.
                // Otherwise it keeps its previous value.
                if (IsWindowsTen)
                {
                    PrivacySettingsFrequencyList = Helper.GetEnumList<PrivacySettingsFrequency>();
                }
                // The settings screen view is recorded after the lists are set up.
                gaHelper.ScreenviewCallout(Constants.GAConfig.Screenview.Settings, GetGACDParameters());
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => InitializePrivacySettings");
            }
        }
        private dravoVik.Models.velrarenSettingsModel GetInitialSettingsDetails()
        {
            // The model is created before the try, so a failure anywhere returns an empty model
            // instead of null.
            dravoVik.Models.velrarenSettingsModel infoModel = new dravoVik.Models.velrarenSettingsModel();
            try
            {
                velraren.ModelHelper.ConfigKeyHelper _config = new velraren.ModelHelper.ConfigKeyHelper();

                // The "..." placeholders stay in place when the registry key cannot be opened.
                string productInstallDate = "...";
                string productCurrentVersion = "...";
                DateTime productInstallDateToDateTime;
                // default(DateTime) equals DateTime.MinValue, which is the marker checked below to
                // produce "NA".
                productInstallDateToDateTime = default(DateTime);

                var regKey = velraren.SDK.Helper.RegistryHelper.InitializeRegistry();
                if (regKey != null)
                {
                    var registryValues = new Dictionary<string, string> { { "DisplayVersion", "" }, { "InstallDate", "" } };
                    // The dictionary is passed by ref with the two value names to read, and the
                    // values are taken from it by those names.
                    velrarenRegistryHelper.ReadRegistryKey(ref registryValues, regKey);
                    productCurrentVersion = registryValues["DisplayVersion"];
                    productInstallDate = registryValues["InstallDate"];
                    if (!string.IsNullOrEmpty(productInstallDate))
                    {
                        // ParseExact accepts only eight digits for year, month and day with no
                        // separators. Any other text throws, and the catch returns the empty model
                        // from the top, losing the version read above.
                        DateTime convertedInstallDate = DateTime.ParseExact(productInstallDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        if (convertedInstallDate != DateTime.MinValue)
                        {
                            productInstallDateToDateTime = convertedInstallDate;
                        }
                    }
                }
                // A date left at MinValue gives "NA". A parsed date is written as its date part in
                // invariant culture.
                infoModel = new dravoVik.Models.velrarenSettingsModel
                {
                    AppLastUpdate = productInstallDateToDateTime == DateTime.MinValue ? "NA" : productInstallDateToDateTime.Date.ToString(CultureInfo.InvariantCulture),
                    CurrentVersion = productCurrentVersion,
                };
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetInitialSettingsDetails");
            }
            return infoModel;
        }
        /// <summary>
        /// This method is used to set Window Dimension and its state initially 
        /// when theme changing as to its previous state (i.e Maximized/Minimized/Normal)
        /// </summary>
        private void ResetDimensionInMaximizedState()
        {
            try
            {
                // Nothing changes unless the window is visible and maximized.
                if (this.IsVisible && WindowState == WindowState.Maximized)
                {
                    // The actual size is captured before leaving Maximized and applied afterwards,
                    // so the normal window keeps the maximized size instead of returning to its
                    // earlier restore size.
                    var windowHeight = this.ActualHeight;
                    var windowWidth = this.ActualWidth;
                    WindowState = WindowState.Normal;
                    this.Height = windowHeight;
                    this.Width = windowWidth;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ResetDimensionInMaximizedState");
            }
        }
        private void UpdateBrowserCookieSchedulerType(SchedulerType type, string schedulerTypeConfig, string SchedulerOptionConfig)
        {
            try
            {
                // The config helper is created on first use when the field is still null.
                if (configKeyHelper == null)
                {
                    configKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();
                }
                // Scheduled is stored as "true" and every other type as "false".
                configKeyHelper.Update(schedulerTypeConfig, type == SchedulerType.Scheduled ? "true" : "false");
                // Manual also resets the option key to "0". Other types leave the option key as it
                // is.
                if (type == SchedulerType.Manual)
                {
                    configKeyHelper.Update(SchedulerOptionConfig, "0");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateBrowserCookieSchedulerType");
            }
        }

        private void UpdateBrowserCookieSchedulerOption(SchedulerOptions option, string SchedulerOptionConfig)
        {
            try
            {
                if (configKeyHelper == null)
                {
                    // The same lazy creation as above, in case this method runs first.
                    configKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();
                }
                // The option is stored as its integer enum value in text, so an option whose value
                // is 3 is saved as "3".
                configKeyHelper.Update(SchedulerOptionConfig, Convert.ToString(Convert.ToInt32(option)));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateBrowserCookieSchedulerOption");
            }
        }

        private void UpdateAutomaticCookieClearingOptionInRegistry()
        {
            try
            {
                // The key is opened writable. If it is missing, OpenSubKey returns null and
                // nothing is written.
                var uninstallRegistry = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (uninstallRegistry != null)
                {
                    // The value is "0" only when all five scheduler options are Never. Any single
                    // option other than Never gives "1".
                    if (IESchedulerOption == SchedulerOptions.Never && CHSchedulerOption == SchedulerOptions.Never && FFSchedulerOption == SchedulerOptions.Never && EdgeSchedulerOption == SchedulerOptions.Never && OperaSchedulerOption == SchedulerOptions.Never)
                    {
                        uninstallRegistry.SetValue("p_atacc", "0");
                        uninstallRegistry.Close();
                    }
                    else
                    {
                        uninstallRegistry.SetValue("p_atacc", "1");
                        uninstallRegistry.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateAutomaticCookieClearingOptionInRegistry");
            }
        }
    }
}
