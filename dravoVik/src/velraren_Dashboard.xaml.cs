/*
 * Drives the dashboard's privacy-settings workflow. It resets pending toggles, writes changed
 * recommended settings to registry entries and scheduled tasks before a restart, restores defaults
 * once when the license expires, and detects settings changed outside the app on a repeating
 * timer. It also schedules the in-app engagement prompt from a JSON config kept in the config-key
 * store, places rating tooltips by screen position, loads popup preference flags and confirms
 * language switches. Methods share window state such as PrivacyGroups, TimerGroups,
 * ChangedSettings and configKeyHelper. Most of them catch and log every exception instead of
 * passing it to the caller.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Priroto.TrackOFF.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using dravoVik.Models;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;


namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// This method update privacy to initial value
        /// </summary>

        private void UpdatePrivacyToInitialValue(bool onlyRecommended = false)
        {
            try
            {
                // The empty list is replaced by the query result. If PrivacyGroups is null, the ?.
                // chain yields null, and the loop below treats that as empty.
                List<PrivacySetting> privacySetting = new List<PrivacySetting>();
                // With onlyRecommended, only the group whose Id equals the RecommendationSettings
                // enum value is used. Otherwise every group with non-null Subgroups is used.
                // Either way only subgroup-level settings are reset, never a group's own Settings
                // list.
                if (onlyRecommended)
                    privacySetting = PrivacyGroups?.Where(x => x.Id == (int)PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)
                        .SelectMany(g => g.Subgroups)
                        .Where(s => s.Settings != null)
                        .SelectMany(sub => sub.Settings)
                        .ToList();
                else
                    privacySetting = PrivacyGroups?.Where(group => group.Subgroups != null)
                        .SelectMany(g => g.Subgroups)
                        .Where(s => s.Settings != null)
                        .SelectMany(sub => sub.Settings)
                        .ToList();
                foreach (var setting in privacySetting ?? Enumerable.Empty<PrivacySetting>())
                {
                    // Discards pending toggles by copying the stored original state back onto the
                    // visible checkbox value.
                    setting.IsChecked = setting.IsCheckedOriginal;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdatePrivacyToInitialValue");
            }
        }      
        
        /// <summary>
        /// Runs only on Windows 10. It asks for confirmation, then writes only the recommended
        /// settings whose check state differs from the original. It then marks system privacy as
        /// Complete, stores launch arguments, turns on start-at-boot and restarts the computer.
        /// </summary>
        private void ApplyChangesAndRestartPC()
        {
            try
            {
                if (IsWindowsTen)
                {
                    // Maps the dashboard score to an analytics label: Low gives 0, Medium gives 1,
                    // and any other score gives 2.
                    int gaLabelValue = PrivacyDashboardStatus == EnumHelper.PrivacyScore.Low ? 0 : PrivacyDashboardStatus == EnumHelper.PrivacyScore.Medium ? 1 : 2;
                    gaHelper.EventActionCallout(GAConfig.Screenview.SystemPrivacy_Dashboard, GAConfig.EventCategory.Dashboard,
                        GAConfig.EventAction.Apply_Changes_And_Restart_PC, GAConfig.EventLabel.Click, gaLabelValue.ToString(),
                        GetGACDParameters());
                    IsRestart = true;
                    IsRevert = false;
                    bool? restart = new SysPrivacyAlertPopup(this, Convert.ToString(languageDictionary["sysprivacy_alert_RestartComputerToApplyChanges"]),
                        string.Empty, true)
                    { Owner = this }.ShowDialog();
                    // ShowDialog returns a nullable bool, so a closed or cancelled dialog (null or
                    // false) skips every change below.
                    if (restart.HasValue && restart.Value)
                    {
                        // Default parameters for PrivacyGroups are saved before any registry or
                        // task write. This happens when setup is not Complete or
                        // BeforeAtpUpdated() is false, the same check that RestoreDefaultSettings
                        // requires to be true before it does anything.
                        if (SystemPrivacyStatus != SystemPrivacyState.Complete || !privacyDBHelper.BeforeAtpUpdated())
                        {
                            privacyDBHelper.InsertDefaultParameters(PrivacyGroups);
                        }
                        foreach (var subgroup in RecommendedSubGroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            foreach (var setting in subgroup?.Settings ?? Enumerable.Empty<PrivacySetting>())
                            {
                                // A per-setting try block, so one failing registry or task update
                                // is logged and the remaining settings are still applied.
                                try
                                {
                                    // Unchanged settings are skipped. The trailing false differs
                                    // from the true that RestoreDefaultSettings passes to the same
                                    // helpers.
                                    if (setting.IsChecked != setting.IsCheckedOriginal)
                                    {
                                        privacyRegistryHelper?.UpdateRegistries(setting.Registries, setting.IsChecked, false);
                                        privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, setting.IsChecked, false);
                                    }
                                }
                                catch (Exception exPrivacy)
                                {
                                    Helper.WriteLogEntries(exPrivacy, "velrarenDashboard => applyChangesAndRestartPC - setting in subgroup?.Settings loop");
                                }
                            }
                        }
                        WindowState = WindowState.Minimized;
                        // Stores the destination arguments under CommandArgs and records the
                        // Complete state before the restart is requested.
                        configKeyHelper.Update(ConfigKey.CommandArgs, "-action=destination -destination=systemprivacy");
                        configKeyHelper.Update(ConfigKey.SystemPrivacyState, SystemPrivacyState.Complete.ToString());
                        if (!IsStartAppAtSysteBoot)
                        {
                            // This call only queues the switch change through a task and the
                            // dispatcher, so it returns before StartupSwitch_Check runs.
                            ExecuteAppStartAtSystemBootSettingFunctionality(true);
                        }
                        if (IsOnboarding)
                        {
                            configKeyHelper.Update(ConfigKey.SystemPrivacyState, SystemPrivacyState.Complete.ToString());
                        }
                        // The restart is the last step, after all registry, task and config writes
                        // above.
                        privacyHelper?.RestartComputer();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ApplyChangesAndRestartPC");
            }
        }

        /// <summary>
        /// Checks whether the privacy data version in configKeys table same as that of onPage version variable or not.
        /// </summary>
        /// <returns></returns>
        private bool VerifySystemPrivacyDataVersion()
        {
            try
            {
                // Plain string comparison of the stored version with the constant. A null helper
                // yields null, and any exception yields false.
                return (configKeyHelper?.GetAppValue(ConfigKey.SystemPrivacyDataVersion) ==
                        Constants.SystemPrivacyDataVersion);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => VerifySystemPrivacyDataVersion");
                return false;
            }
        }

        /// <summary>
        /// Sync Timer for Privavy setting changed notification
        /// </summary>
        private void SyncSystemPrivacyTimer()
        {
            try
            {
                // Seconds since 1970-01-01 by network time, truncated to int, comparable with
                // epochPrivacySettingsNotifyDt.
                int epochTime = Convert.ToInt32((Helper.GetNetworkTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                // When the frequency is Never, or the OS is not Windows 10, the timer is left
                // exactly as it was, neither stopped nor rescheduled.
                if (IsWindowsTen && PrivacySettingsInterval != PrivacySettingsFrequency.Never)
                {
                    int interval = 0;
                    // Once the stored notify time is reached, it is pushed 30 seconds ahead. For
                    // example, now 1000 with stored 1010 gives an interval of 10, while stored 990
                    // becomes 1030 and gives an interval of 30.
                    if (epochTime >= epochPrivacySettingsNotifyDt)
                    {
                        epochPrivacySettingsNotifyDt = epochTime + 30;
                    }
                    interval = epochPrivacySettingsNotifyDt - epochTime;
                    // The timer is stopped before the interval changes so the new interval counts
                    // from now.
                    dtPrivacyChangeNotification.Stop();
                    dtPrivacyChangeNotification.Interval = new TimeSpan(0, 0, interval);
                    dtPrivacyChangeNotification.Start();

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SyncSystemPrivacyTimer");
            }
        }


        /// <summary>
        /// Decides the position of the Privacy Rating Label based on current mouse position.
        /// </summary>
        /// <param name="hoveredButton">Privacy rating button.</param>
        public void TooltipHoverFunction(object hoveredButton)
        {
            try
            {
                if (hoveredButton != null)
                {
                    Button btnPrivacyRating = hoveredButton as Button;
                    ToolTip ratingLabel = btnPrivacyRating?.ToolTip as ToolTip;
                    if (btnPrivacyRating == null) return;
                    // Offset of the button's top-left corner inside the main window, plus the
                    // window's Top and Left, gives an approximate screen position.
                    // TransformToAncestor throws if the button is not inside
                    // Application.Current.MainWindow, and that exception is logged.
                    double pos = btnPrivacyRating.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0)).Y + Top;
                    double posx = btnPrivacyRating.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0)).X + Left;

                    // A 200-pixel vertical split chooses the top or bottom style. Horizontal bands
                    // below 45, 45 to 520, 520 to 1280 and above 1280 choose the side and edge
                    // variants. For example, pos 150 and posx 600 select Tooltipbottomrightstyle.
                    if (pos > 200 && posx > 520 && posx <= 1280)
                    {
                        ratingLabel.Style = (Style)FindResource("Tooltiptopleftstyle");
                    }
                    else if (pos <= 200 && posx > 520 && posx <= 1280)
                    {
                        ratingLabel.Style = FindResource("Tooltipbottomrightstyle") as Style;
                    }
                    else if (pos > 200 && posx < 520 && posx >= 45)
                    {
                        ratingLabel.Style = FindResource("Tooltiptoprightstyle") as Style;
                    }
                    else if (pos <= 200 && posx < 520 && posx >= 45)
                    {
                        ratingLabel.Style = FindResource("Tooltipbottomleftstyle") as Style;
                    }
                    else if (pos > 200 && posx > 1280)
                    {
                        // Beyond 1280 horizontally, the Edge styles are used instead of the
                        // regular ones.
                        ratingLabel.Style = (Style)FindResource("TooltipEdgetopleftstyle");
                    }
                    else if (pos <= 200 && posx > 1280)
                    {
                        ratingLabel.Style = FindResource("TooltipEdgebottomrightstyle") as Style;
                    }
                    else if (pos > 200 && posx < 45)
                    {
                        ratingLabel.Style = FindResource("TooltipEdgetoprightstyle") as Style;
                    }
                    else if (pos <= 200 && posx < 45)
                    {
                        ratingLabel.Style = FindResource("TooltipEdgebottomleftstyle") as Style;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => TooltipHoverFunction");
            }
        }

        /// <summary>
        /// Opens the manage screen for one subgroup and snapshots each setting's Id, check state
        /// and subgroup Id into OldRecommendSetting before binding the settings.
        /// OldRecommendSetting is not cleared here, so snapshots from earlier calls stay in the
        /// list.
        /// </summary>
        public void ManageRecommendSetting(PrivacySubgroup privacySubgroup)
        {
            try
            {
                // Marks the manage screen as unsaved for this opening.
                IsManageSettingsSaved = false;
                OpenPopUpWindow(null, PopupWindows.ManageRecScreen);
                ManageScreenTitle = privacySubgroup.Title;

                foreach (var setting in privacySubgroup.Settings)
                {
                    OldRecommendSetting.Add(new SettingsChanged()
                    {
                        Id = setting.Id,
                        IsChecked = setting.IsChecked,
                        SubGroupId = privacySubgroup.Id
                    });
                }
                // Binds the subgroup's own Settings collection, so toggles on the manage screen
                // act on the same setting objects that were snapshotted.
                RecommendedSettings = privacySubgroup.Settings;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ManageRecommendSetting");
            }

        }
        /// <summary>
        /// Shows the "new" label for system privacy only on display version 1.6.x, for 30 days
        /// (2,592,000 seconds) from the first time it is seen. Nothing here sets the label back to
        /// false.
        /// </summary>
        public void SetSysPrivacyLabel()
        {
            try
            {
                double oldTimeEpoch = 0;
                double epochTime = velrarenHelper.GetCurrentEpochTime();
                // Version.Parse throws on a missing or malformed DisplayVersion, and that
                // exception is logged.
                Version version = Version.Parse(Helper.ReadRegistryKey("DisplayVersion"));
                if (version.Major == 1 && version.Minor == 6)
                {
                    double.TryParse(configKeyHelper.GetAppValue(ConfigKey.SysPrivacyLabelEpoch), out oldTimeEpoch);
                    // A stored epoch that is missing, unparsable (TryParse leaves 0) or later than
                    // now restarts the 30-day window at the current time.
                    if (oldTimeEpoch == 0 || epochTime - oldTimeEpoch < 0)
                    {
                        oldTimeEpoch = epochTime;
                        configKeyHelper.Update(ConfigKey.SysPrivacyLabelEpoch, oldTimeEpoch.ToString());
                        ShowSysNewLabel = true;
                    }
                    else if (epochTime - oldTimeEpoch <= 3600 * 24 * 30)
                    {
                        ShowSysNewLabel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SetSysPrivacyLabel");
            }

        }

        /// <summary>
        /// Returns true if any timer-tracked setting's live state (IsCheckedTimer) differs from
        /// IsChecked. Each such setting is added to ChangedSettings, then IsChecked is synced to
        /// the live value, so the next call reports only newer differences.
        /// </summary>
        private bool CheckSettingsChanged()
        {
            bool changed = false;
            try
            {
                // Refreshes the IsCheckedTimer values in TimerGroups before they are compared.
                privacyHelper?.GetTimerActiveStates(TimerGroups);
                foreach (var group in TimerGroups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    foreach (var subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                    {
                        foreach (var setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            try
                            {
                                if (setting.IsChecked != setting.IsCheckedTimer)
                                {
                                    changed = true;
                                    // A setting is added only when the list is empty or neither
                                    // its Id nor its Title is already present, which keeps
                                    // duplicates out across repeated ticks.
                                    if (ChangedSettings.Count == 0 || (ChangedSettings?.Any(x => x.Id == setting.Id) == false
                                     && ChangedSettings?.Any(x => x.Title == setting.Title) == false))
                                        ChangedSettings?.Add(setting);
                                }

                                // Runs whether or not the setting changed, so the baseline always
                                // follows the live state.
                                setting.IsChecked = setting.IsCheckedTimer;
                            }
                            catch (Exception ex2)
                            {
                                Helper.WriteLogEntries(ex2, "velrarenDashboard => dtPrivacyChangeNotification_Tick - settings loop");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "dtPrivacyChangeNotification_Tick");
            }
            return changed;
        }

        private void OpenSettingsChangedPopup()
        {
            try
            {
                // Shows the settings-changed popup with the OS privacy tab as its context.
                OpenPopUpWindow(tabItmOSPrivacy, PopupWindows.SettingChangedPopup);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenSettingsChangedPopup");
            }
        }

        /// <summary>
        /// This method will check and set system tracking license moved to expire state
        /// </summary>
        private void SetSysPrivacyToLicenseExpire()
        {
            try
            {
                // Switches to the screen at index 2 and turns recommended status off on every
                // call. The reset below happens only once.
                SelectedScreenIndex = 2;
                RecommendedStatus = RecommendedPrivacyStatus.Off;
                // A missing or unparsable flag parses as false, which leaves the reset eligible.
                Boolean.TryParse(configKeyHelper.GetAppValue(ConfigKey.ResetOnLicenseExpire), out bool resetLicenseExpireDone);
                if (SystemPrivacyStatus == SystemPrivacyState.Complete && !resetLicenseExpireDone)
                {
                    // The flag is written before RestoreDefaultSettings. Because that method logs
                    // its own exceptions, a failed restore is not retried on a later call.
                    configKeyHelper.Update(ConfigKey.ResetOnLicenseExpire, "true");
                    RestoreDefaultSettings();
                    // Re-reads the active state of every setting into PrivacyGroups after the
                    // defaults are written.
                    privacyHelper?.GetSettingsActiveState(PrivacyGroups, false, true, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SetSysPrivacyToLicenseExpire");
            }
        }

        /// <summary>
        /// This method restore default settings of trackoff
        /// </summary>
        private void RestoreDefaultSettings()
        {
            try
            {
                // Nothing is restored unless BeforeAtpUpdated() is true.
                if (!privacyDBHelper.BeforeAtpUpdated())
                {
                    return;
                }
                foreach (var group in PrivacyGroups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    // Both group-level and subgroup-level settings are reset with false and the
                    // trailing true. There is no per-setting try here, so an exception stops the
                    // remaining settings.
                    foreach (var setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                    {
                        privacyRegistryHelper?.UpdateRegistries(setting.Registries, false, true);
                        privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, false, true);
                    }

                    foreach (var subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                    {
                        foreach (var setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            privacyRegistryHelper?.UpdateRegistries(setting.Registries, false, true);
                            privacyTaskHelper?.UpdateTaskStatus(setting.Tasks, false, true);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => RestoreDefaultSettings");
            }
        }


        #region IPM methods
        /// <summary>
        /// Event to handle in app engagement ipm logic
        /// </summary>
        private void dtSpInAppEngagementIpmTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                var spEngagementIpmConfigString = configKeyHelper.GetAppValue(ConfigKey.SpEngagementIpmConfig);
                // A null or empty stored string deserializes to null, which skips the prompt
                // below.
                var spEngagementIpmConfig = JsonConvert.DeserializeObject<SpEngagementIpmConfig>(spEngagementIpmConfigString);
                var epochTime = velrarenHelper.GetCurrentEpochTime();
                // Shows a prompt only for versions other than FreeLimited and FreeUnlimited, while
                // system privacy is not Complete and the scheduled prompt time has passed.
                if (VelrarenVersion != EnumHelper.velrarenVersion.FreeLimited && VelrarenVersion != EnumHelper.velrarenVersion.FreeUnlimited
                    && SystemPrivacyStatus != SystemPrivacyState.Complete && spEngagementIpmConfig != null
                    && spEngagementIpmConfig.NextIpmEpoch <= epochTime)
                {
                    string title = "";
                    string subtitle = "";

                    // The message alternates by count: even counts (0, 2, …) use the tracking
                    // text, odd counts use the leaking text.
                    if ((spEngagementIpmConfig.TotalIpmShown % 2) == 0)
                    {
                        title = Convert.ToString(languageDictionary["sysprivacy_inappipm_YourComputerMayBeTracking"]);
                        subtitle = Convert.ToString(languageDictionary["sysprivacy_inappipm_FindOut"]);
                    }
                    else
                    {
                        title = Convert.ToString(languageDictionary["sysprivacy_inappipm_YourPcMayBeLeaking"]);
                        subtitle = Convert.ToString(languageDictionary["sysprivacy_inappipm_CheckForLeakes"]);
                    }

                    var ipmWindow = new SpInAppEngagementIpm(this, title, subtitle);
                    // The window is shown, and the schedule advanced, only when the new instance's
                    // _isAppEnagagementIpmOpen flag is false.
                    if (!ipmWindow._isAppEnagagementIpmOpen)
                    {
                        ipmWindow.Show();
                        spEngagementIpmConfig.TotalIpmShown += 1;
                        spEngagementIpmConfig.LastIpmShownEpoch = epochTime;

                        // The first showing waits 14 days (1,209,600 s) for the next one, and
                        // every later showing waits 60 days (5,184,000 s). For example,
                        // TotalIpmShown going from 0 to 1 gives 1 < 2, so 14 days.
                        var ipmShowDelayInDays = spEngagementIpmConfig.TotalIpmShown < 2 ? 14 : 60;
                        spEngagementIpmConfig.NextIpmEpoch = Convert.ToDouble(spEngagementIpmConfig.LastIpmShownEpoch + (ipmShowDelayInDays * 24 * 60 * 60));
                    }
                }

                // The config is written back even when nothing was shown. A null config serializes
                // as the string "null".
                spEngagementIpmConfigString = JsonConvert.SerializeObject(spEngagementIpmConfig);
                configKeyHelper.Update(ConfigKey.SpEngagementIpmConfig, spEngagementIpmConfigString);
                // Each tick reschedules the timer from the saved config.
                SyncSpInAppEngagementIpmTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => dtSpInAppEngagementIpmTimer_Tick");
            }
        }

        /// <summary>
        /// Sync sp in app engagement ipm timer object - to decide next interval against current datetime.
        /// THIS TIMER IS NOT INTENDED TO SHOW IPM AT ACCURATE TIME. THIS WILL BE CHECKED IN EVERY 5 MINUTES.
        /// </summary>
        private void SyncSpInAppEngagementIpmTimer()
        {
            try
            {
                // When system privacy is Complete, this method does nothing, including not
                // stopping a running timer.
                if (SystemPrivacyStatus != SystemPrivacyState.Complete)
                {
                    var currentEpochTime = velrarenHelper.GetCurrentEpochTime();
                    var spEngagementIpmConfigString = configKeyHelper.GetAppValue(ConfigKey.SpEngagementIpmConfig);
                    var spEngagementIpmConfig = JsonConvert.DeserializeObject<SpEngagementIpmConfig>(spEngagementIpmConfigString);

                    if (spEngagementIpmConfig != null)
                    {
                        // Once TotalIpmShown reaches MaxIpmAllowed, the timer is stopped and not
                        // restarted here.
                        if (spEngagementIpmConfig.TotalIpmShown < spEngagementIpmConfig.MaxIpmAllowed)
                        {
                            // 2,147,483 seconds is Int32.MaxValue milliseconds in whole seconds.
                            // Longer waits are split into capped intervals, and each early tick
                            // finds the prompt not yet due and reschedules.
                            int maxTimerInterval = 2147483;
                            int timeInterval = 0;
                            double intervalInSeconds = spEngagementIpmConfig.NextIpmEpoch - currentEpochTime;

                            // For example, 3,000,000 s remaining is capped to 2,147,483. The
                            // following tick then computes about 852,517 s.
                            if (intervalInSeconds >= maxTimerInterval)
                            {
                                if (dtSpInAppEngagementIpmTimer.IsEnabled) dtSpInAppEngagementIpmTimer.Stop();
                                timeInterval = maxTimerInterval;
                                dtSpInAppEngagementIpmTimer.Interval = new TimeSpan(0, 0, timeInterval);
                                dtSpInAppEngagementIpmTimer.Start();
                            }
                            else
                            {
                                if (spEngagementIpmConfig.NextIpmEpoch > currentEpochTime)
                                {
                                    if (dtSpInAppEngagementIpmTimer.IsEnabled) dtSpInAppEngagementIpmTimer.Stop();
                                    // Convert.ToInt32 rounds the remaining fractional seconds to
                                    // the nearest integer.
                                    timeInterval = Convert.ToInt32(intervalInSeconds);
                                    dtSpInAppEngagementIpmTimer.Interval = new TimeSpan(0, 0, timeInterval);
                                    dtSpInAppEngagementIpmTimer.Start();
                                }
                                else
                                {
                                    if (dtSpInAppEngagementIpmTimer.IsEnabled) dtSpInAppEngagementIpmTimer.Stop();
                                    // When the time is already due or past, the check repeats
                                    // every 5 minutes instead of firing at an exact moment.
                                    dtSpInAppEngagementIpmTimer.Interval = new TimeSpan(0, 5, 0);
                                    dtSpInAppEngagementIpmTimer.Start();
                                }
                            }
                        }
                        else
                        {
                            if (dtSpInAppEngagementIpmTimer.IsEnabled) dtSpInAppEngagementIpmTimer.Stop();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SyncSpInAppEngagementIpmTimer");
            }
        }

        #endregion

        /// <summary>
        /// Initialie Privacy Setting popup details
        /// </summary>
        private void InitializePrivacySettingPopupDetails()
        {
            try
            {
                // Empty placeholder values are filled in by GetAppConfingItemValues through the
                // ref parameter. GlobalFGChangesNetFilter is requested but not read below.
                Dictionary<string, string> configKeys = new Dictionary<string, string>();
                configKeys.Add(ConfigKey.GlobalFGChangesNetFilter, "");
                configKeys.Add(ConfigKey.MinimizedAtStart, "");
                configKeys.Add(ConfigKey.IsFingerprintNotify, "");
                configKeys.Add(ConfigKey.IsTrackingNotify, "");
                configKeys.Add(ConfigKey.StartVelrarenAtBoot, "");
                configKeyHelper.GetAppConfingItemValues(ref configKeys);

                // Convert.ToBoolean throws FormatException on a value that is neither "True" nor
                // "False", such as an unfilled empty string. The catch then leaves this flag and
                // the later ones unchanged.
                IsMinimizedAtStart = Convert.ToBoolean(configKeys[ConfigKey.MinimizedAtStart]);
                IsFingerprintNotify = Convert.ToBoolean(configKeys[ConfigKey.IsFingerprintNotify]);
                IsTrackingNotify = Convert.ToBoolean(configKeys[ConfigKey.IsTrackingNotify]);
                IsStartAppAtSysteBoot = Convert.ToBoolean(configKeys[ConfigKey.StartVelrarenAtBoot]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => InitializePrivacySettingPopupDetailsAndTotalEncryptedData");
            }
        }

        /// <summary>
        /// Function to solve blank loading while starting app with start app at system boot option checked.
        /// </summary>
        private void ExecuteAppStartAtSystemBootSettingFunctionality(bool enable)
        {
            try
            {
                // Queues work on a thread-pool task that immediately marshals back to the UI
                // thread, so the caller returns before the switch handlers run. An exception
                // inside the lambda ends up in the task, not in this catch.
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // Enabling sets the flag and calls StartupSwitch_Check. Disabling clears
                        // it and calls StartupSwitch_Change.
                        if (enable)
                        {
                            IsStartAppAtSysteBoot = true;
                            StartupSwitch_Check();
                        }
                        else
                        {
                            IsStartAppAtSysteBoot = false;
                            StartupSwitch_Change();
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ExecuteAppStartAtSystemBootSettingFunctionality");
            }
        }

        /// <summary>
        /// Function to Updates Privacy Score And Tracking Detection Status
        /// </summary>
        private void UpdatePrivacyScoreAndTrackingDetectionStatus(bool value)
        {
            try
            {
                // String.Format of a bool stores "True" or "False".
                configKeyHelper.Update("GlobalFGChangesNetFilter", String.Format("{0}", value));
                // The score is recalculated after the filter flag is saved.
                PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());

                // The filter is stopped only when disabling, and never during application launch.
                if (!IsApplicationLaunch && !value)
                {
                    bfp.StopVelrarenFilter();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdatePrivacyScoreAndTrackingDetectionStatus");
            }
        }

        /// <summary>
        /// This method is used to update windows showing progresses of the process.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="type"></param>
        private void ShowCheckForUpdateNotification(string title, string message, Models.NotificationsType type)
        {
            try
            {
                // Dispatcher.Invoke lets this be called from a background thread. It blocks that
                // thread until the modal notification is closed.
                this.Dispatcher.Invoke(() =>
                {

                    var ntfyWindow = new velraren_Notifications(this, title, message, type, false, this, "here")
                    {
                        Owner = this
                    };
                    ntfyWindow.ShowDialog();
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ShowCheckForUpdateNotification");
            }
        }


        /// <summary>
        /// This method will execute whenever language is changed
        /// </summary>
        /// <param name="language"></param>
        private void LanguageSelectionChanged(string language)
        {
            try
            {
                // Acts only when the language dictionary is loaded and the selection differs from
                // the current language. Reverting SelectedLanguage below makes the two equal, so a
                // second pass does nothing.
                if (ModelHelper.Constants.Dictionary.LanguageDictionary != null && currentLanguage != SelectedLanguage)
                {
                    bool? languageChange = true;
                    languageChange = new velraren_AlertPopup(this, Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["ChangeApplicationLanguage"]),
                        Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["AreSureToChangeApplicationLanguage"]), true, null, false)
                    { Owner = this }.ShowDialog();

                    if (languageChange.HasValue && languageChange.Value)
                    {
                        velrarenLanguages language1;
                        // Uses SelectedLanguage, not the language parameter. If parsing fails,
                        // language1 is left at the enum's default value.
                        Enum.TryParse<velrarenLanguages>(SelectedLanguage, out language1);
                        velraren.App.UpdateLanguageRegistryEntry(language1);
                        // The window is made invisible and hidden before CloseTrackOFF(true),
                        // after the new language is written to the registry.
                        this.Opacity = 0;
                        ShowInTaskbar = false;
                        WindowState = WindowState.Minimized;
                        Hide();
                        CloseTrackOFF(true);
                    }
                    else
                    {
                        // Cancelling restores the previous selection so the UI shows the language
                        // still in use.
                        SelectedLanguage = currentLanguage;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => LanguageSelectionChanged");
            }
        }
    }
}
