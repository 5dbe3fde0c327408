using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using velraren.SDK.Model;
using Priroto.TrackOFF.Model;
using dravoVik.Models;
using static dravoVik.ModelHelper.Constants;
using dravoVik.ModelHelper;
using Microsoft.Win32;

namespace dravoVik
{
    /// <summary>
    /// It represents the Track off UI and also do operation performed from UI
    /// </summary>
    public partial class velrarenDashboard : INotifyPropertyChanged
    {
        #region Interface Properties
        /// <summary>
        /// This reports whether the chosen tracking-notification interval is counted in blocked
        /// attempts rather than in time. Never and the hour-based intervals return false, and any
        /// value not listed also falls back to false.
        /// </summary>
        private bool CheckIfFilterOnAttemptCount()
        {
            switch (TrackingAttemptInterval)
            {
                case TrackingAttemptFrequency.Never:
                case TrackingAttemptFrequency.EveryHour:
                case TrackingAttemptFrequency.EveryFourHours:
                case TrackingAttemptFrequency.EverySixHours:
                    return false;
                case TrackingAttemptFrequency.EveryOneAttempt:
                case TrackingAttemptFrequency.EveryTenAttempts:
                case TrackingAttemptFrequency.EveryTwentyAttempts:
                case TrackingAttemptFrequency.EveryThirtyAttempts:
                case TrackingAttemptFrequency.EveryFiftyAttempts:
                case TrackingAttemptFrequency.EveryHundredAttempts:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set
            {
                _applicationVersion = value;
                OnPropertyChanged("ApplicationVersion");

            }
        }

        /// <summary>
        /// Gets or sets the tracking attempts blocked year.
        /// </summary>
        /// <value>
        /// The tracking attempts blocked for the current year.
        /// </value>
        public string TrackingAttemptsBlockedYear
        {
            get { return _trackingAttemptsBlockedYear; }
            set
            {
                _trackingAttemptsBlockedYear = value;
                OnPropertyChanged("TrackingAttemptsBlockedYear");
            }
        }

        /// <summary>
        /// Gets or sets the tracking attempts blocked month.
        /// </summary>
        /// <value>
        /// The tracking attempts blocked for the current month.
        /// </value>
        public string TrackingAttemptsBlockedMonth
        {
            get { return _trackingAttemptsBlockedMonth; }
            set
            {
                _trackingAttemptsBlockedMonth = value;
                OnPropertyChanged("TrackingAttemptsBlockedMonth");
            }
        }

        /// <summary>
        /// Gets or sets the tracking attempts blocked week.
        /// </summary>
        /// <value>
        /// The tracking attempts blocked for the current week.
        /// </value>
        public string TrackingAttemptsBlockedWeek
        {
            get { return _trackingAttemptsBlockedWeek; }
            set
            {
                _trackingAttemptsBlockedWeek = value;
                OnPropertyChanged("TrackingAttemptsBlockedWeek");
            }
        }

        /// <summary>
        /// Gets or sets the tracking attempts blocked today.
        /// </summary>
        /// <value>
        /// The tracking attempts blocked today.
        /// </value>
        public string TrackingAttemptsBlockedToday
        {
            get { return _trackingAttemptsBlockedToday; }
            set
            {
                _trackingAttemptsBlockedToday = value;
                OnPropertyChanged("TrackingAttemptsBlockedToday");
            }
        }

        /// <summary>
        /// Gets or sets the cookies last cleared.
        /// </summary>
        /// <value>
        /// The cookies last cleared.
        /// </value>
        public string CookiesLastCleared
        {
            get { return _cookiesLastCleared; }
            set
            {
                _cookiesLastCleared = value;
                OnPropertyChanged("CookiesLastCleared");
            }
        }

        /// <summary>
        /// Gets or sets the total cookie cleared.
        /// </summary>
        /// <value>
        /// The total cookie cleared.
        /// </value>
        public int? TotalCookieCleared
        {
            get { return _totalCookieCleared; }
            set
            {
                _totalCookieCleared = value;
                OnPropertyChanged("TotalCookieCleared");
            }
        }

        /// <summary>
        /// Gets or sets the total cookies.
        /// </summary>
        /// <value>
        /// The total cookies.
        /// </value>
        public string TotalCookies
        {
            get { return _totalCookies; }
            set
            {
                _totalCookies = value;
                // The registry value is written only if the key already exists under the current
                // user. The setter never creates the key, and it opens the key writable and closes
                // it right after the write.
                var key = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (key != null)
                {
                    int result;
                    // A value that does not parse as an int leaves result at 0. In that case "0"
                    // is written to the registry while the field keeps the original text.
                    int.TryParse(value, out result);
                    key.SetValue("p_attcd", $"{result}");
                    key.Close();
                }
                OnPropertyChanged("TotalCookies");
            }
        }

        /// <summary>
        /// Gets or sets the velraren version.
        /// </summary>
        /// <value>
        /// The velraren version.
        /// </value>
        public ModelHelper.EnumHelper.velrarenVersion VelrarenVersion
        {
            get { return _velrarenVersion; }
            set
            {
                // Setting the same version again is ignored, so the free-limited adjustments run
                // only on an actual transition into FreeLimited.
                if (_velrarenVersion != value)
                {
                    _velrarenVersion = value;

                    OnPropertyChanged("VelrarenVersion");

                    if (value == ModelHelper.EnumHelper.velrarenVersion.FreeLimited)
                    {
                        // This runs after listeners have been notified of the new version.
                        UpdateSettingsForFreeLimited();
                        StartExpiredBalloon();
                    }
                    else
                    {
                        dTExpiredBalloonPop?.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the cookie cleared by week.
        /// </summary>
        /// <value>
        /// The cookie cleared by week.
        /// </value>
        public int CookieClearedByWeek
        {
            get { return _cookieClearedByWeek; }
            set
            {
                _cookieClearedByWeek = value;
                // Persisting happens on a background task while the UI is notified immediately.
                // Rapid successive sets can therefore reach configuration in any order.
                Task.Factory.StartNew(() =>
                {
                    configKeyHelper.Update(ConfigKey.CookieClearedByWeek, Convert.ToString(value));
                });
                OnPropertyChanged("CookieClearedByWeek");
            }
        }

        /// <summary>
        /// Gets or sets the track attempt activity report.
        /// </summary>
        /// <value>
        /// The track attempt activity report.
        /// </value>
        public ObservableCollection<TrackingDetails> TrackingActivityReport
        {
            get { return _trackingActivityReport; }
            set
            {
                _trackingActivityReport = value;
                OnPropertyChanged("TrackingActivityReport");
            }
        }

        /// <summary>
        /// Gets or sets the activity fingurer print changes report.
        /// </summary>
        /// <value>
        /// The fingurer print changes report.
        /// </value>
        public ObservableCollection<ObfuscationDetails> FingurePrintChangesReport
        {
            get { return _fingerprintChangesReport; }
            set
            {
                _fingerprintChangesReport = value;
                OnPropertyChanged("FingurePrintChangesReport");
            }
        }

        /// <summary>
        /// Gets or sets the cookie scheduler status.
        /// </summary>
        /// <value>
        /// The cookie scheduler status.
        /// </value>
        public SchedulerStatus CookieSchedulerStatus
        {
            get { return cookieSchedulerStatus; }
            set
            {
                cookieSchedulerStatus = value;
                OnPropertyChanged("CookieSchedulerStatus");
            }
        }

        /// <summary>
        /// Gets or sets the ie scheduler option.
        /// </summary>
        /// <value>
        /// The ie scheduler option.
        /// </value>
        public SchedulerOptions IESchedulerOption
        {
            get { return ieSchedulerOption; }
            set
            {
                var oldVal = ieSchedulerOption;
                ieSchedulerOption = value;
                OnPropertyChanged("IESchedulerOption");
                // While the application is launching, restoring the saved option must not re-arm
                // the browser's cookie-clearing timer (the constructor arms it). After launch, the
                // timer is re-armed only when the option actually changed.
                if (!IsApplicationLaunch)
                {
                    if (oldVal != value)
                        Task.Factory.StartNew(() => { ProcessExitForBrowser(Browsers.InternetExplorer); });
                }
                // The option is written to Config on every set, including at launch and for
                // unchanged values, as its number of hours (Never is 0).
                Task.Factory.StartNew(() =>
                {
                    UpdateBrowserCookieSchedulerOption(value, ConfigKey.CookieClearIntervalIE);
                });
            }
        }

        /// <summary>
        /// Gets or sets the edge scheduler option.
        /// </summary>
        /// <value>
        /// The edge scheduler option.
        /// </value>
        public SchedulerOptions EdgeSchedulerOption
        {
            get { return edgeSchedulerOption; }
            set
            {
                var oldVal = edgeSchedulerOption;
                edgeSchedulerOption = value;
                OnPropertyChanged("EdgeSchedulerOption");
                // This follows the same rule as the IE option: timer re-arming only after launch and
                // only on a real change.
                if (!IsApplicationLaunch)
                {
                    if (oldVal != value)
                        Task.Factory.StartNew(() => { ProcessExitForBrowser(Browsers.MicrosoftEdge); });
                }
                // The option is written to Config on a background task, as for IE.
                Task.Factory.StartNew(() =>
                {
                    UpdateBrowserCookieSchedulerOption(value, ConfigKey.CookieClearIntervalEdge);
                });
            }
        }

        /// <summary>
        /// Gets or sets the ch scheduler option.
        /// </summary>
        /// <value>
        /// The ch scheduler option.
        /// </value>
        public SchedulerOptions CHSchedulerOption
        {
            get { return chSchedulerOption; }
            set
            {
                var oldVal = chSchedulerOption;
                chSchedulerOption = value;
                OnPropertyChanged("CHSchedulerOption");
                // This follows the same rule as the IE option: timer re-arming only after launch and
                // only on a real change.
                if (!IsApplicationLaunch)
                {
                    if (oldVal != value)
                        Task.Factory.StartNew(() => { ProcessExitForBrowser(Browsers.GoogleChrome); });
                }
                // The option is written to Config on a background task, as for IE.
                Task.Factory.StartNew(() =>
                {
                    UpdateBrowserCookieSchedulerOption(value, ConfigKey.CookieClearIntervalCH);
                });
            }
        }

        /// <summary>
        /// Gets or sets the opera scheduler option.
        /// </summary>
        /// <value>
        /// The opera scheduler option.
        /// </value>
        public SchedulerOptions OperaSchedulerOption
        {
            get { return operaSchedulerOption; }
            set
            {
                var oldVal = operaSchedulerOption;
                operaSchedulerOption = value;
                OnPropertyChanged("OperaSchedulerOption");
                // This follows the same rule as the IE option: timer re-arming only after launch and
                // only on a real change.
                if (!IsApplicationLaunch)
                {
                    if (oldVal != value)
                        Task.Factory.StartNew(() => { ProcessExitForBrowser(Browsers.Opera); });
                }
                // The option is written to Config on a background task, as for IE.
                Task.Factory.StartNew(() =>
                {
                    UpdateBrowserCookieSchedulerOption(value, ConfigKey.CookieClearIntervalOpera);
                });

            }
        }

        /// <summary>
        /// Gets or sets the ff scheduler option.
        /// </summary>
        /// <value>
        /// The ff scheduler option.
        /// </value>
        public SchedulerOptions FFSchedulerOption
        {
            get { return ffSchedulerOption; }
            set
            {
                var oldVal = ffSchedulerOption;
                ffSchedulerOption = value;
                OnPropertyChanged("FFSchedulerOption");
                // This follows the same rule as the IE option: timer re-arming only after launch and
                // only on a real change.
                if (!IsApplicationLaunch)
                {
                    if (oldVal != value)
                        Task.Factory.StartNew(() => { ProcessExitForBrowser(Browsers.MozillaFirefox); });
                }
                // The option is written to Config on a background task, as for IE.
                Task.Factory.StartNew(() =>
                {
                    UpdateBrowserCookieSchedulerOption(value, ConfigKey.CookieClearIntervalFF);
                });
            }
        }

        public string TrialDaysLeft
        {
            get { return trialDaysLeft; }
            set
            {
                trialDaysLeft = value;
                OnPropertyChanged("TrialDaysLeft");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is tracking detection enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is tracking detection enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsTrackingDetectionEnabled
        {
            get
            {
                return _isTrackingDetectionEnabled;
            }
            set
            {
                _isTrackingDetectionEnabled = value;
                OnPropertyChanged("IsTrackingDetectionEnabled");
                // Changing detection also recomputes the privacy score and tracking detection
                // status with the new value.
                UpdatePrivacyScoreAndTrackingDetectionStatus(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is minimized at start.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is minimized at start; otherwise, <c>false</c>.
        /// </value>
        public bool IsMinimizedAtStart
        {
            get
            {
                return _isMinimizedAtStart;
            }
            set
            {
                _isMinimizedAtStart = value;
                OnPropertyChanged("IsMinimizedAtStart");
                configKeyHelper.Update(ConfigKey.MinimizedAtStart, Convert.ToString(value));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is start application at system boot.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is start application at system boot; otherwise, <c>false</c>.
        /// </value>
        public bool IsStartAppAtSysteBoot
        {
            get
            {
                return _isStartAppAtSystemBoot;
            }
            set
            {
                // The boot-start behaviour is applied and saved before the backing field changes,
                // so listeners see the new value only after both steps have run. An unchanged value
                // returns at once: the behaviour sets this property again when it is applied.
                if (_isStartAppAtSystemBoot == value)
                {
                    return;
                }
                ExecuteAppStartAtSystemBootSettingFunctionality(value);
                configKeyHelper.Update(ConfigKey.StartVelrarenAtBoot, Convert.ToString(value));
                _isStartAppAtSystemBoot = value;
                OnPropertyChanged("IsStartAppAtSysteBoot");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fingerprint notify.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is fingerprint notify; otherwise, <c>false</c>.
        /// </value>
        public bool IsFingerprintNotify
        {
            get
            {
                return _isFingerprintNotify;
            }
            set
            {
                _isFingerprintNotify = value;
                OnPropertyChanged("IsFingerprintNotify");
                configKeyHelper.Update(ConfigKey.IsFingerprintNotify, Convert.ToString(value));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is tracking notify.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is tracking notify; otherwise, <c>false</c>.
        /// </value>
        public bool IsTrackingNotify
        {
            get
            {
                return _isTrackingNotify;
            }
            set
            {

                _isTrackingNotify = value;
                OnPropertyChanged("IsTrackingNotify");
                configKeyHelper.Update(ConfigKey.IsTrackingNotify, Convert.ToString(value));
            }
        }

        public string ActivationCode
        {
            get { return _actvationCode; }
            set
            {
                _actvationCode = value;
                OnPropertyChanged("ActivationCode");
            }
        }
        public string LastUpdated
        {
            get { return _lastUpdated; }
            set
            {
                _lastUpdated = value;
                OnPropertyChanged("LastUpdated");
            }
        }
        public string CurrentVersion
        {
            get { return _currentVersion; }
            set
            {
                _currentVersion = value;
                OnPropertyChanged("CurrentVersion");
            }
        }
        public string LatestVersion
        {
            get { return _latestVersion; }
            set
            {
                _latestVersion = value;
                OnPropertyChanged("LatestVersion");
            }
        }
        public string LatestVersionReleaseOn
        {
            get { return _latestVersionReleaseOn; }
            set
            {
                _latestVersionReleaseOn = value;
                OnPropertyChanged("LatestVersionReleaseOn");
            }
        }
        public bool IsToShowLatestVersionSection
        {
            get { return isToShowLatestVersionSection; }
            set
            {
                isToShowLatestVersionSection = value;
                OnPropertyChanged("IsToShowLatestVersionSection");
            }
        }
        public bool IsCheckForUpdatesEnabled
        {
            get { return _IsCheckForUpdatesEnabled; }
            set
            {
                _IsCheckForUpdatesEnabled = value;
                OnPropertyChanged("IsCheckForUpdatesEnabled");
            }
        }

        public List<string> LanguageList
        {
            get { return languageList; }
            set
            {
                languageList = value;
                OnPropertyChanged("LanguageList");
            }
        }

        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        public List<string> TrackingAttemptFrequencyList
        {
            get { return trackingAttemptFrequencyList; }
            set
            {
                trackingAttemptFrequencyList = value;
                OnPropertyChanged("TrackingAttemptFrequencyList");
            }
        }

        public List<string> PrivacySettingsFrequencyList
        {
            get { return privacySettingsFrequencyList; }
            set
            {
                privacySettingsFrequencyList = value;
                OnPropertyChanged("PrivacySettingsFrequencyList");
            }
        }

        public PrivacySettingsFrequency PrivacySettingsInterval
        {
            get { return _privacySettingsInterval; }
            set
            {
                // Nothing here runs when the value is unchanged, so re-selecting the same interval
                // neither restarts the timer nor rewrites configuration.
                if (_privacySettingsInterval != value)
                {
                    _privacySettingsInterval = value;

                    configKeyHelper.Update(ConfigKey.PrivacySettingsInterval, Convert.ToString(value));
                    // Never stops the notification timer instead of starting it. Every other value
                    // restarts the timer with the new period.
                    if (value != PrivacySettingsFrequency.Never)
                    {
                        // The enum's numeric value is used directly as the timer period in
                        // seconds. For example, a member whose value is 3600 fires hourly. Any new
                        // PrivacySettingsFrequency member must therefore carry its interval in
                        // seconds as its value.
                        dtPrivacyChangeNotification.Interval = TimeSpan.FromSeconds(Convert.ToInt32(value));
                        dtPrivacyChangeNotification?.Start();
                    }
                    else
                    {
                        dtPrivacyChangeNotification?.Stop();
                    }

                    // The next notification time is recomputed after the interval changes and then
                    // persisted, so the stored time always matches the interval saved just above.
                    SetPrivacySettingsNotifyEpochdate();
                    configKeyHelper.Update(ConfigKey.NotifySystemPrivacySettingsOn, Convert.ToString(epochPrivacySettingsNotifyDt));
                    OnPropertyChanged("PrivacySettingsInterval");
                }
            }
        }

        public bool ShowPrivacySettings
        {
            get { return showPrivacySettings; }
            set
            {
                if (showPrivacySettings != value)
                {
                    showPrivacySettings = value;
                    OnPropertyChanged("ShowPrivacySettings");
                }
            }
        }

        public bool SettingChangedPopup
        {
            get { return settingChangedPopup; }
            set
            {
                if (settingChangedPopup != value)
                {
                    settingChangedPopup = value;
                    OnPropertyChanged("SettingChangedPopup");
                }
            }
        }

        public ObservableCollection<PrivacyGroup> PrivacyGroups
        {
            get { return privacyGroups; }
            set
            {
                privacyGroups = value;
                OnPropertyChanged("PrivacyGroups");
            }
        }

        public ObservableCollection<PrivacySubgroup> RecommendedSubGroups
        {
            get { return recommendedSubGroups; }
            set
            {
                recommendedSubGroups = value;
                OnPropertyChanged("RecommendedSubGroups");
            }
        }
        public bool IsOnboarding
        {
            get { return isOnboarding; }
            set
            {
                if (isOnboarding != value)
                {
                    isOnboarding = value;
                    OnPropertyChanged("IsOnboarding");
                }
            }
        }

        public SystemPrivacyState SystemPrivacyStatus
        {
            get { return systemPrivacyStatus; }
            set
            {
                if (systemPrivacyStatus != value)
                {
                    systemPrivacyStatus = value;
                    OnPropertyChanged("SystemPrivacyStatus");
                }
            }
        }

        public ModelHelper.EnumHelper.PrivacyScore PrivacyDashboardStatus
        {
            get { return privacyDashboardStatus; }
            set
            {
                privacyDashboardStatus = value;
                OnPropertyChanged("PrivacyDashboardStatus");
            }
        }

        public bool ShowAllPreferences
        {
            get { return showAllPreferences; }
            set
            {
                if (showAllPreferences != value)
                {
                    showAllPreferences = value;
                    OnPropertyChanged("ShowAllPreferences");
                }
            }
        }

        public bool EnableApplyChanges
        {
            get
            {
                return enableApplyChanges;
            }
            set
            {
                // The restart icon always mirrors whether Apply Changes is enabled.
                if (value == true)
                {
                    IsRestartIcon = true;
                }
                else
                {
                    IsRestartIcon = false;
                }
                enableApplyChanges = value;
                OnPropertyChanged("EnableApplyChanges");
            }

        }
        public bool PreferencesLoadingState
        {
            get { return preferencesLoadingState; }
            set
            {
                if (preferencesLoadingState != value)
                {
                    preferencesLoadingState = value;
                }
                // The notification is raised even when the value did not change, so bound views
                // refresh on every set.
                OnPropertyChanged("PreferencesLoadingState");
            }
        }

        /// <summary>
        /// This collection is static, so it is shared by every dashboard instance.
        /// </summary>
        public static ObservableCollection<PrivacyGroup> TimerGroups { get; set; }

        public List<PrivacySetting> ChangedSettings
        {
            get { return changedSettings; }
            set
            {
                changedSettings = value;
                OnPropertyChanged("ChangedSettings");
            }
        }

        public ObservableCollection<PrivacySetting> DisplayChangedSettings
        {
            get { return displayChangedSettings; }
            set
            {
                displayChangedSettings = value;
                OnPropertyChanged("DisplayChangedSettings");
            }
        }

        public bool ApplyAdvancedSettings
        {
            get
            {
                return applyAdvancedSettings;
            }
            set
            {
                if (applyAdvancedSettings != value)
                {
                    applyAdvancedSettings = value;
                    OnPropertyChanged("ApplyAdvancedSettings");
                }
            }
        }

        public RecommendedPrivacyStatus RecommendedStatus
        {
            get { return recommendedStatus; }
            set
            {
                recommendedStatus = value;
                OnPropertyChanged("RecommendedStatus");
            }
        }

        public string PrivacySettingsChangedText
        {
            get { return privacySettingsChangedText; }
            set
            {
                privacySettingsChangedText = value;
                OnPropertyChanged("PrivacySettingsChangedText");
            }
        }

        /// <summary>
        /// This snapshot holds the checkbox states from before a manage session, and closing
        /// without saving restores them.
        /// </summary>
        public List<SettingsChanged> OldRecommendSetting { get; set; }

        public bool IsManageRecScreen
        {
            get { return isManageRecScreen; }
            set
            {
                if (isManageRecScreen != value)
                {
                    isManageRecScreen = value;

                    try
                    {
                        // The checkbox states are rolled back only when the manage screen is being
                        // closed and the user did not save. A saved close skips the rollback and
                        // simply clears the working lists.
                        if ((value == false) && (IsManageSettingsSaved == false))
                        {
                            #region ResetOnClose
                            // The unsaved-close path reads the subgroup id of the first saved
                            // entry and then restores every recorded IsChecked value onto the
                            // matching item in RecommendedSettings, so the snapshot and the
                            // current list must describe the same settings by Id.
                            var dedicatedManage = OldRecommendSetting.FirstOrDefault().SubGroupId;
                            foreach (var item in OldRecommendSetting)
                            {
                                RecommendedSettings.FirstOrDefault(x => x.Id == item.Id).IsChecked = item.IsChecked;
                            }
                            #endregion

                            #region UpdateManageSaveButtonStatus
                            if (!IsOnboarding)
                            {
                                // Outside onboarding, Apply Changes is enabled only when the
                                // restored recommendations differ from the initial recommendation
                                // data. Setting it also drives IsRestartIcon through the
                                // EnableApplyChanges setter.
                                EnableApplyChanges = IsInitialRecommendData() ? false : true;
                            }
                            #endregion
                        }
                        // Both the snapshot and the working list are replaced with empty
                        // collections on every open/close toggle. The next manage session
                        // therefore has to capture a fresh snapshot before it edits anything.
                        this.OldRecommendSetting = new List<SettingsChanged>();
                        this.RecommendedSettings = new ObservableCollection<PrivacySetting>();
                    }
                    catch (Exception e)
                    {

                        // Any exception in the rollback is logged and swallowed, so the property
                        // change below is still raised and the screen can close.
                        Helper.WriteLogEntries(e, "velrarenDashboard => IsManageRecScreen");
                    }
                    OnPropertyChanged("IsManageRecScreen");
                }
            }
        }

        public ObservableCollection<PrivacySetting> RecommendedSettings
        {
            get { return recommendedSettings; }
            set
            {
                recommendedSettings = value;
                OnPropertyChanged("RecommendedSettings");
            }
        }

        public string ManageScreenTitle
        {
            get { return manageScreenTitle; }
            set
            {
                manageScreenTitle = value;
                OnPropertyChanged("ManageScreenTitle");
            }
        }

        public int SelectedScreenIndex
        {
            get { return selectedScreenIndex; }
            set
            {
                if (selectedScreenIndex != value)
                {
                    selectedScreenIndex = value;
                    OnPropertyChanged("SelectedScreenIndex");
                }

            }
        }
        /// <summary>
        /// The manage screen's close logic reads this flag to decide between keeping the edits and
        /// rolling them back.
        /// </summary>
        public bool IsManageSettingsSaved { get; set; }

        public bool ShowSysNewLabel
        {
            get { return showSysNewLabel; }
            set
            {
                showSysNewLabel = value;
                OnPropertyChanged("ShowSysNewLabel");
            }
        }

        public bool IsSysPrivacyFeature
        {
            get { return isSysPrivacyFeature; }
            set
            {
                isSysPrivacyFeature = value;
                OnPropertyChanged("IsSysPrivacyFeature");
            }
        }

        public RecommendedPrivacyStatus SystemPrivacyStatusOnReports
        {
            get { return systemPrivacyStatusOnReports; }
            set
            {
                systemPrivacyStatusOnReports = value;
                // Any status other than Off counts as system privacy being on.
                systemPrivacyOn = (value == RecommendedPrivacyStatus.Off) ? false : true;
                // The displayed score is refreshed from the helper whenever this status is set, so
                // the score reflects the new on/off state.
                PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                OnPropertyChanged("SystemPrivacyStatusOnReports");
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. Bindings therefore hold their
        /// own instance, but they all call the same handler.
        /// </summary>
        public RelayCommand<object> TooltipHoverCommand => new RelayCommand<object>(TooltipHoverFunction);

        public RelayCommand<PrivacySetting> UpdatePrivacySettingCommand => new RelayCommand<PrivacySetting>(UpdatePrivacySetting);

        public RelayCommand<int> HideShowContentCommand => new RelayCommand<int>(UpdateContentPanel);

        public RelayCommand<string> CancelPrefernces => new RelayCommand<string>(ClosePreferencesWindow);

        public RelayCommand<string> CloseSettingChangedPopupScreen => new RelayCommand<string>(CloseSettingChangedPopup);

        public RelayCommand<string> RevertChangedSettingCommand => new RelayCommand<string>(RevertChangedSetting);
       
        public RelayCommand<PrivacySubgroup> ManageRecommendSettingCommand => new RelayCommand<PrivacySubgroup>(ManageRecommendSetting);

        public RelayCommand<string> NavigatePrivacyScreensCommand => new RelayCommand<string>(NavigatePrivacyScreens);

        public RelayCommand<string> LanguageComboBoxCommand => new RelayCommand<string>(LanguageSelectionChanged);
       
        #endregion
    }
}
