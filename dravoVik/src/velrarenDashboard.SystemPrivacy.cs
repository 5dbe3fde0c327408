/*
 * Runs the system privacy part of the dashboard window. It builds the privacy groups from the
 * privacy database and the live system state. It moves between the welcome, setup and dashboard
 * screens by setting SelectedScreenIndex, IsSysPrivacyFeature and SystemPrivacyStatus. It tracks
 * user edits by comparing each setting's IsChecked with IsCheckedOriginal, and it can revert or
 * reset changes before restarting the computer. PrivacyGroups and RecommendedSubGroups are filled
 * by InitializePrivacyGroups and then read by the other methods; if they are still null, those
 * methods throw and the exception is logged. Every method catches its own exceptions and passes
 * them to Helper.WriteLogEntries, and most of them do nothing unless IsWindowsTen is true.
 */
using dravoVik.ModelHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Priroto.TrackOFF.Model;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Updates the privacy dashboard.
        /// </summary>
        private void UpdatePrivacyDashboard()
        {
            // Flattens the settings of the recommended group's subgroups and sets
            // RecommendedStatus from them; a null PrivacyGroups makes Where throw, which is logged
            // and leaves RecommendedStatus unchanged.
            try
            {
                // Group Id 1 is the recommended group. The status is On if at least one of
                // its settings was checked in the system state, not only when all of them are.
                List<PrivacySetting> recommendedSettings = PrivacyGroups.Where(x => x.Id == (int)PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)?.SelectMany(g => g.Subgroups)?.Where(s => s.Settings != null)?.SelectMany(sub => sub.Settings)?.ToList();
                // Reads IsCheckedOriginal rather than IsChecked, so ticks that are not yet applied
                // do not move the status; for example, originals false, true, false give On, while
                // all false or no settings give Off.
                RecommendedStatus = recommendedSettings != null && recommendedSettings.Any(s => s.IsCheckedOriginal) ? RecommendedPrivacyStatus.On : RecommendedPrivacyStatus.Off;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdatePrivacyDashboard");
            }
        }

        /// <summary>
        /// Deletes the privacy database tables once application version changes.
        /// </summary>
        private void DeleteTablesOnVersionChange()
        {
            // Drops the stored privacy tables when VerifySystemPrivacyDataVersion reports a
            // mismatch, then records the current version so later runs skip the deletion.
            try
            {
                //Check the system privacy data version
                if (!VerifySystemPrivacyDataVersion())
                {
                    // If privacyDBHelper is null the deletion is skipped, but the version below is
                    // still written.
                    privacyDBHelper?.DeletePrivacyTables();
                    // Written only after the deletion, so a failed deletion throws past this line
                    // and the mismatch is seen again on the next run.
                    configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyDataVersion, Constants.SystemPrivacyDataVersion);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => DeleteTablesOnVersionChange");
            }
        }

        /// <summary>
        /// Initializes the privacy groups.
        /// </summary>
        private void InitializePrivacyGroups()
        {
            try
            {
                // Outside Windows 10 this returns at once and leaves PrivacyGroups and
                // RecommendedSubGroups at their previous values, which may be null.
                if (!this.IsWindowsTen) return;
                //Create the privacy database tables
                privacyDBHelper?.CreatePrivacyTables();

                //Insert the default entries in privacy database tables
                privacyDBHelper?.EnsurePrivacyDBEntries();

                //Initialize the privacy data from database
                PrivacyGroups = privacyDBHelper?.InitializePrivacyDataFromDb();

                //Update the setting active state from system
                privacyHelper?.GetSettingsActiveState(PrivacyGroups);

                //Initialize system privacy recommended settings
                if (PrivacyGroups != null) { RecommendedSubGroups = PrivacyGroups.FirstOrDefault(x => x.Id == (int)PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)?.Subgroups; }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => InitializePrivacyGroups");
            }
        }

        /// <summary>
        /// Screens navigation
        /// </summary>
        /// <param name="screenName">Screen name to navigate</param>
        public void NavigatePrivacyScreens(string screenName)
        {
            try
            {
                // screenName is matched case-sensitively, and an unknown name changes nothing;
                // SelectedScreenIndex 0, 1 and 2 are the welcome, setup and dashboard screens,
                // matching UpdateOnBoarding.
                switch (screenName)
                {
                    case "setup":
                        // The state advances only from Welcome to Setup; from Setup or Complete
                        // the stored state is kept and only the screen index changes.
                        if (SystemPrivacyStatus == SystemPrivacyState.Welcome)
                        {
                            if (IsSysPrivacyFeature) { IsSysPrivacyFeature = false; } //update screen to welcome screen, if status is not welcome.

                            SystemPrivacyStatus = SystemPrivacyState.Setup;
                            // Stores the state as its enum name under the SystemPrivacyState
                            // config key.
                            configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyState, SystemPrivacyState.Setup.ToString());
                        }
                        SelectedScreenIndex = 1;
                        break;
                    case "privacydashboard":
                        //Reset the privacy UI to initial values.
                        UpdatePrivacyToInitialValue();
                        // Worked out after the reset, so the Apply flag reflects the reset values;
                        // it is true only while some recommended setting differs from its
                        // original.
                        EnableApplyChanges = !IsInitialRecommendData();
                        SelectedScreenIndex = 2;
                        break;
                    case "welcome":
                        IsSysPrivacyFeature = false; //If value is false Welcome Screen will be displayed
                        break;
                    case "feature":
                        IsSysPrivacyFeature = true; //If value is true Privacy settings will be displayed
                        break;
                    case "changedsettings":
                        // Any other case leaves SelectedScreenIndex and the stored state
                        // untouched.
                        OpenSettingsChangedPopup();
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => NavigatePrivacyScreens");
            }
        }

        /// <summary>
        /// Update on boarding status
        /// </summary>
        /// <param name="privacyState">Check the privacy onboarding status</param>
        /// <param name="fromConstructor">check whether method is called from constructor or not</param>
        public void UpdateOnBoarding(SystemPrivacyState privacyState, bool fromConstructor = false)
        {
            try
            {
                // The screen is chosen from the SystemPrivacyStatus property, not from the
                // privacyState argument.
                if (!this.IsWindowsTen) return;

                // Set before the switch and cleared only in the Complete case, so Welcome, Setup
                // or any other state leaves onboarding on.
                this.IsOnboarding = true;
                switch (SystemPrivacyStatus)
                {
                    case SystemPrivacyState.Welcome:
                        SelectedScreenIndex = 0;
                        break;
                    case SystemPrivacyState.Setup:
                        SelectedScreenIndex = 1;
                        break;
                    case SystemPrivacyState.Complete:
                        SelectedScreenIndex = 2;
                        IsOnboarding = false;
                        // Completion refreshes RecommendedStatus and the per-group totals before
                        // starting the timer data.
                        UpdatePrivacyDashboard(); UpdateTotalSettingsCount(); InitializeTimerData();
                        break;
                }

                // Only a constructor call during onboarding pre-ticks every recommended setting.
                // IsCheckedOriginal is left alone, so the ticks count as pending changes, and
                // Apply is enabled. A null RecommendedSubGroups or subgroup Settings throws
                // partway through, which leaves earlier ticks set and Apply unchanged.
                if ((this.IsOnboarding) && (fromConstructor))
                {
                    foreach (PrivacySubgroup subgroup in RecommendedSubGroups)
                    {
                        foreach (PrivacySetting setting in subgroup.Settings)
                            setting.IsChecked = true;
                    }
                    EnableApplyChanges = true;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "velrarenDashboard => UpdateOnBoarding");
            }
        }

        /// <summary>
        /// Updates the privacy setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        public void UpdatePrivacySetting(PrivacySetting setting)
        {
            try
            {
                // The setting is only null-checked; the counts below are recomputed across all
                // groups, not just for this setting.
                if (this.IsWindowsTen && setting != null)
                {
                    // On the setup screen, outside onboarding, Apply follows whether any
                    // recommended setting differs from its original.
                    if (!IsOnboarding && SelectedScreenIndex == 1) { EnableApplyChanges = !IsInitialRecommendData(); }

                    // The checked counts are updated synchronously.
                    UpdateCheckedSettingsCount();
                    // Runs on a thread-pool task, so ApplyAdvancedSettings is set off the calling
                    // thread; that method logs its own exceptions, so the task does not fault from
                    // them.
                    Task.Factory.StartNew(UpdateApplyButtonState);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdatePrivacySetting");
            }
        }

        /// <summary>
        /// Check whether user updates the checked status of recommended settings.
        /// </summary>
        private bool IsInitialRecommendData()
        {
            // Starts as true, so non-Windows 10 runs and any logged exception, such as a null
            // RecommendedSubGroups, report the data as unchanged.
            var response = true;
            try
            {
                if (this.IsWindowsTen)
                {
                    foreach (PrivacySubgroup subgroup in RecommendedSubGroups)
                    {
                        foreach (PrivacySetting setting in subgroup.Settings)
                        {
                            // Returns at the first mismatch; for example, settings with
                            // IsChecked/IsCheckedOriginal of true/true and true/false give false
                            // at the second one.
                            if (setting.IsChecked != setting.IsCheckedOriginal) return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => IsInitialRecommendData");
            }
            return response;
        }

        /// <summary>
        /// Update the content panel
        /// </summary>
        public void UpdateContentPanel(int groupId)
        {
            try
            {
                if (this.IsWindowsTen)
                {
                    // An unknown groupId makes FirstOrDefault return null and throws here, so no
                    // group toggles and no analytics event is sent.
                    bool isSelected = PrivacyGroups.FirstOrDefault(x => x.Id == groupId).IsSelectedTab;
                    // Scrolling happens only when the group is about to expand.
                    if (!isSelected)
                    {
                        // Invoke runs synchronously on the dispatcher, so the scroll finishes
                        // before the flag below flips.
                        CustDispatcher.Invoke((Action)(() =>
                        {
                            var focussedElement = FocusManager.GetFocusedElement(this);
                            if (focussedElement != null)
                            {
                                var btn = focussedElement as Button;
                                if (btn != null)
                                {
                                    // Only a focused Button inside the ListBox named
                                    // AccordianPanel triggers a scroll; any other focus leaves the
                                    // panel where it is.
                                    var parent = FindParent<ListBox>(btn, nameof(AccordianPanel));
                                    if (parent != null)
                                    {
                                        var relativeLocation = btn.TranslatePoint(new Point(), parent);
                                        // The button's position relative to that ListBox becomes
                                        // the vertical offset of PrivacySettingPanel; for example,
                                        // a button 300 units down scrolls the panel to 300.
                                        this.PrivacySettingPanel.ScrollToVerticalOffset(relativeLocation.Y);
                                    }
                                }
                            }
                        }));
                    }

                    // Looks the group up a second time and stores the inverse of the earlier
                    // value, which toggles it.
                    PrivacyGroups.FirstOrDefault(x => x.Id == groupId).IsSelectedTab = !isSelected;
                    //GA Event for privacy preferences - start
                    string eventAction = string.Empty;

                    // isSelected is the value before the flip, so false here means the group is
                    // expanding and an Expand action is sent.
                    if (isSelected == false)
                    {
                        switch (groupId)
                        {
                            // Ids 1 to 6 map to fixed action names; any other id leaves
                            // eventAction empty, and the event is still sent with an empty action.
                            case 1:
                                eventAction = Constants.GAConfig.EventAction.Recommended_Expand;
                                break;
                            case 2:
                                eventAction = Constants.GAConfig.EventAction.OperatingSystem_Expand;
                                break;
                            case 3:
                                eventAction = Constants.GAConfig.EventAction.Network_Expand;
                                break;
                            case 4:
                                eventAction = Constants.GAConfig.EventAction.MyPrivacy_Expand;
                                break;
                            case 5:
                                eventAction = Constants.GAConfig.EventAction.InternetExplorer_Expand;
                                break;
                            case 6:
                                eventAction = Constants.GAConfig.EventAction.Apps_Expand;
                                break;

                        }
                    }
                    else
                    {
                        // A true isSelected means the group was open and is now collapsing.
                        switch (groupId)
                        {
                            case 1:
                                eventAction = Constants.GAConfig.EventAction.Recommended_Collapse;
                                break;
                            case 2:
                                eventAction = Constants.GAConfig.EventAction.OperatingSystem_Collapse;
                                break;
                            case 3:
                                eventAction = Constants.GAConfig.EventAction.Network_Collapse;
                                break;
                            case 4:
                                eventAction = Constants.GAConfig.EventAction.MyPrivacy_Collapse;
                                break;
                            case 5:
                                eventAction = Constants.GAConfig.EventAction.InternetExplorer_Collapse;
                                break;
                            case 6:
                                eventAction = Constants.GAConfig.EventAction.Apps_Collapse;
                                break;

                        }
                    }

                    // Sent for both expand and collapse, with the Click label and the shared
                    // custom-dimension parameters.
                    gaHelper.EventActionCallout(Constants.GAConfig.Screenview.SystemPrivacy_Preferences_Popup, Constants.GAConfig.EventCategory.Preferences, eventAction, Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());
                    //GA Event for privacy preferences - end
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateContentPanel");
            }
        }

        /// <summary>
        /// Closes the preferences window.
        /// </summary>
        /// <param name="action">Action name to perform</param>
        private void ClosePreferencesWindow(string action)
        {
            try
            {
                if (this.IsWindowsTen)
                {
                    // The action text is title-cased and trimmed to form the analytics event
                    // action, so a null action throws here and is logged.
                    gaHelper.EventActionCallout(Constants.GAConfig.Screenview.SystemPrivacy_Preferences_Popup, Constants.GAConfig.EventCategory.Preferences, action.ToTitleCase().Trim(), Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters());

                    // Shows the window for the tabItmOSPrivacy tab.
                    OpenPopUpWindow(tabItmOSPrivacy);
                    // Recomputed on close, so edits made in the preferences window decide whether
                    // Apply is enabled.
                    EnableApplyChanges = !IsInitialRecommendData();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ClosePreferencesWindow");
            }
        }

        /// <summary>
        /// Closes the setting changed popup.
        /// </summary>
        /// <param name="action">The action.</param>
        private void CloseSettingChangedPopup(string action)
        {
            try
            {
                if (!this.IsWindowsTen) return;

                // The popup is switched for every action; only "keepchanges", compared without
                // regard to case, does the work below.
                OpenPopUpWindow(tabItmOSPrivacy);

                if (string.Equals(action, "keepchanges", StringComparison.OrdinalIgnoreCase))
                {
                    // Refreshes RecommendedStatus from the current originals.
                    UpdatePrivacyDashboard();
                    if (DisplayChangedSettings != null)
                    {
                        // Kept settings leave ChangedSettings, so a later "changedsetting" revert
                        // in RevertChangedSetting no longer resets them.
                        foreach (PrivacySetting setting in DisplayChangedSettings) { ChangedSettings?.Remove(setting); }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => CloseSettingsChangedPopup");
            }
        }

        /// <summary>
        /// Reverts the changed setting.
        /// </summary>
        /// <param name="action">The action.</param>
        private void RevertChangedSetting(string action)
        {
            try
            {
                if (!this.IsWindowsTen) return;

                bool? response = true;
                // Only "changedsetting" and "advancesetting" get a message, each read from
                // languageDictionary; any other action leaves it empty.
                var message = (action == "changedsetting") ? Convert.ToString(languageDictionary["sysprivacy_alert_RestartComputerToApplyChanges"]) 
                    : (action == "advancesetting") ? Convert.ToString(languageDictionary["sysprivacy_alert_ResetToDefaultSettingsAndRestartPc"]) : "";
                
                // With an empty message no dialog is shown and response stays true, so the restart
                // steps below still run.
                if(!String.IsNullOrWhiteSpace(message))
                {
                    // ShowDialog gives a nullable bool; only true goes on, while false or null
                    // cancels everything below.
                    response = new SysPrivacyAlertPopup(this, message, string.Empty, true, (action == "advancesetting"))
                    {
                        Owner = this
                    }.ShowDialog();
                }
                
                // Nothing below runs unless the user confirmed or no dialog was needed.
                if (response.HasValue && response.Value)
                {
                    // The change-notification timer is stopped before any setting is touched.
                    if (dtPrivacyChangeNotification?.IsEnabled ?? false) { dtPrivacyChangeNotification.Stop(); }
                    if (action == "changedsetting")
                    {
                        foreach (PrivacySetting setting in ChangedSettings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            // Each changed setting's registry entries and scheduled tasks are set
                            // back to their original checked state.
                            privacyRegistryHelper?.UpdateRegistries(setting.Registries, setting.IsCheckedOriginal, false);
                            privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, setting.IsCheckedOriginal, false);
                        }
                    }
                    else if (action == "advancesetting") { RestoreDefaultSettings(); }
                    // Minimized before the restart is requested.
                    WindowState = WindowState.Minimized;
                    // Stores the command arguments that point the app at the systemprivacy
                    // destination.
                    configKeyHelper.Update(Constants.ConfigKey.CommandArgs, "-action=destination -destination=systemprivacy");
                    // Marks the privacy state as Complete before the restart.
                    configKeyHelper.Update(Constants.ConfigKey.SystemPrivacyState, SystemPrivacyState.Complete.ToString());
                    // Turns on start-at-boot only if it is currently off.
                    if (!this.IsStartAppAtSysteBoot) { ExecuteAppStartAtSystemBootSettingFunctionality(true); }
                    // Requested last, after every config value above has been written.
                    privacyHelper?.RestartComputer();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, $"velrarenDashboard => RevertChangedSetting->{action}");
            }
        }

        /// <summary>
        /// Updates the total settings count.
        /// </summary>
        private void UpdateTotalSettingsCount()
        {
            try
            {
                // Each group's total is reset to zero first, so repeated calls do not accumulate.
                // It counts settings held directly on the group plus those in its subgroups, with
                // null collections counting as zero; for example, 2 direct settings and subgroups
                // of 3 and 4 give 9.
                foreach (PrivacyGroup group in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    group.TotalSettingsCount = 0;
                    foreach (PrivacySetting setting in group.Settings ?? Enumerable.Empty<PrivacySetting>()) { group.TotalSettingsCount += 1; }
                    foreach (PrivacySubgroup subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                    {
                        foreach (PrivacySetting setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>()) { group.TotalSettingsCount += 1; }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateTotalSettingsCount");
            }
        }

        /// <summary>
        /// Updates the checked settings count.
        /// </summary>
        private void UpdateCheckedSettingsCount()
        {
            try
            {
                // Counts IsChecked settings the same way as the total; for example, 1 of 2 direct
                // settings and 2 of 3 in a subgroup give 3.
                foreach (PrivacyGroup group in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    // Each level has its own catch, so a failure in one group, subgroup or setting
                    // is logged and the walk goes on with the next one.
                    try
                    {
                        group.CheckedSettingsCount = 0;
                        foreach (PrivacySetting setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            if (setting.IsChecked) group.CheckedSettingsCount += 1;
                        }
                        foreach (PrivacySubgroup subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            try
                            {
                                foreach (PrivacySetting setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                {
                                    try
                                    {
                                        if (setting.IsChecked) group.CheckedSettingsCount += 1;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateCheckedSettingsCount - group in PrivacyGroups - subgroup in group.Subgroups - setting in subgroup.Settings loop");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateCheckedSettingsCount - group in PrivacyGroups - subgroup in group.Subgroups loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateCheckedSettingsCount - group in PrivacyGroups");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateCheckedSettingsCount");
            }
        }

        /// <summary>
        /// Updates the state of the apply button.
        /// </summary>
        private void UpdateApplyButtonState()
        {
            try
            {
                // Reset first and set true on any setting whose IsChecked differs from its
                // original, whether held on the group or in a subgroup. The loops do not stop
                // early, so every setting is visited.
                ApplyAdvancedSettings = false;
                foreach (PrivacyGroup group in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    // Nested catches let the walk continue past a failing group, subgroup or
                    // setting, so one bad entry does not hide differences found elsewhere.
                    try
                    {
                        foreach (PrivacySetting setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            if (setting.IsChecked != setting.IsCheckedOriginal) { ApplyAdvancedSettings = true; }
                        }
                        foreach (PrivacySubgroup subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            try
                            {
                                foreach (PrivacySetting setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                {
                                    try
                                    {
                                        if (setting.IsChecked != setting.IsCheckedOriginal) { ApplyAdvancedSettings = true; }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateApplyButtonState - group in PrivacyGroups - subgroup in group.Subgroups - setting in subgroup.Settings loop");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateApplyButtonState - group in PrivacyGroups - subgroup in group.Subgroups loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateApplyButtonState - group in PrivacyGroups");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateApplyButtonState");
            }
        }
    }
}
