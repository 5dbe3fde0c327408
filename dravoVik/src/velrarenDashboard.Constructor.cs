/*
 * Builds the main dashboard window. The constructor prepares licensing and local paths, checks the
 * registry and the local database and adds missing columns, reads saved settings, works out the
 * license version, wires timers, and then loads the XAML and sizes the window. If the registry
 * setup or the local database file is missing, everything but the window setup is skipped. If
 * IsProhibitedCountry reports true, the app gets a reduced FreeLimited state and Restore is called
 * instead. Background tasks block on named auto-reset events that other processes can set, and
 * they run their work on the dispatcher. VelrarenVersion is the state that most of these paths
 * read and write.
 */
using velraren.ModelHelper;
using velraren.SDK;
using velraren.SDK.Helper;
using velraren.SDK.Model;
using dravoVik.ModelHelper;
using dravoVik.Models;
using Ekc;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Priroto.TrackOFF.Helper;
using Priroto.TrackOFF.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Constants = dravoVik.ModelHelper.Constants;
using Helper = dravoVik.ModelHelper.Helper;
namespace dravoVik
{
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        #region Variable Initialization
        /// <summary>
        /// Used only by EventListnerForVelrarenActivation, which runs the IE and Edge fingerprint
        /// routines on their own tasks when a license turns Basic.
        /// </summary>
        private BrowserFingerprinting bfp = new BrowserFingerprinting();
        /// <summary>
        /// One cookie-clear timer per browser; the constructor attaches the ClearCookies* handlers.
        /// DispatcherTimer ticks are queued on the dispatcher of the thread that created them, so
        /// the handlers run on the UI thread and cannot fire until the constructor has returned.
        /// </summary>
        private DispatcherTimer dtClearCookieSchedulerIE = new DispatcherTimer();
        private DispatcherTimer dtClearCookieSchedulerEdge = new DispatcherTimer();
        private DispatcherTimer dtClearCookieSchedulerCH = new DispatcherTimer();
        private DispatcherTimer dtClearCookieSchedulerFF = new DispatcherTimer();
        private DispatcherTimer dtClearCookieSchedulerOpera = new DispatcherTimer();
        /// <summary>
        /// The only timer that the constructor both gives an interval and starts.
        /// </summary>
        private DispatcherTimer dtNFCheckTimer = new DispatcherTimer();
        /// <summary>
        /// The constructor gives dTSettings through dtSpInAppEngagementIpmTimer no handler or
        /// interval.
        /// </summary>
        private DispatcherTimer dTSettings = new DispatcherTimer();
        private DispatcherTimer dTSettingsNF = new DispatcherTimer();
        private DispatcherTimer dtLicenseTimer = new DispatcherTimer();
        private DispatcherTimer dTExpiredBalloonPop = new DispatcherTimer();
        private DispatcherTimer dTTrackingAttempt = new DispatcherTimer();
        private DispatcherTimer dtPrivacyChangeNotification = new DispatcherTimer();
        private DispatcherTimer dtCheckSettingsChanged = new DispatcherTimer();
        private DispatcherTimer dtSpInAppEngagementIpmTimer = new DispatcherTimer();
        /// <summary>
        /// Shared helper. Both the constructor's startup task and the activation listener call
        /// ProcessActivationKeyFromRegistry through it, possibly at the same time on different
        /// threads.
        /// </summary>
        public velrarenHelper velrarenHelper = new ModelHelper.velrarenHelper();
        /// <summary>
        /// Reads and writes named config values in the local database. The constructor also uses it
        /// to add missing columns before any data is loaded.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// Sends analytics events. The tray listeners call it inside Dispatcher.BeginInvoke so that
        /// it runs on the UI thread.
        /// </summary>
        GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        public velrarenEntriesHelper velrarenEntriesHelper = new velrarenEntriesHelper();
        public RegistryHelper velrarenRegistryHelper = new RegistryHelper();
        public PrivacyDBHelper privacyDBHelper = new PrivacyDBHelper();
        public PrivacyHelper privacyHelper = new PrivacyHelper();
        public PrivacyRegistryHelper privacyRegistryHelper = new PrivacyRegistryHelper();
        public TaskSchedulerHelper privacyTaskHelper = new TaskSchedulerHelper();
        private int _avLanguage = (int)velrarenLanguages.English;
        private bool _isBrowserEnabled = true;
        private bool _isUnProtectedBrowserAvailable = true;
        private bool IsHOSTSchanged = false;
        public bool IsUptoDate = true;
        private bool IsApplicationLaunch = true;
        private bool IsRegistryKeyExists = true;
        private Collection<ResourceDictionary> styleResources = new Collection<ResourceDictionary>();
        private ResourceDictionary languageDictionary = new ResourceDictionary();
        private List<PrivacySetting> changedSettings = new List<PrivacySetting>();
        private ObservableCollection<PrivacySetting> displayChangedSettings = new ObservableCollection<PrivacySetting>();


        #endregion

        #region Constructor
        /// <summary>
        /// The whole body sits in one try. An exception at any step is logged under
        /// "velrarenDashboard" and skips every later step. If it is thrown before
        /// InitializeComponent, the XAML is never loaded.
        /// </summary>
        public velrarenDashboard()
        {
            try
            {
                // These license setup calls run before any AlphaHelper query further down, so
                // those queries see the state these calls leave behind.
                MoveAlphaLicenseFromTest();
                velraren.App.CreateAlphaLicensing();
                SetATPFirstTimeStamp();
                velrarenHelper.UpdateShieldUrlCheck();
                // Captures the UI dispatcher while still on the constructing thread.
                CustDispatcher = Dispatcher;
                languageDictionary = (Application.Current as velraren.App).languageDictionary;
                // The target is the static velraren.App.styleResources, not this class's
                // styleResources field. The ?. chain stops early, and nothing is copied, when
                // there is no application or it has no merged dictionaries.
                Application.Current?.Resources?.MergedDictionaries?.ToList()
                    .ForEach(x => velraren.App.styleResources?.Add(x));
                Options = (Application.Current as velraren.App).Options;
                // Computed before any other setup reads it. It later chooses between full startup
                // and the reduced FreeLimited state.
                IsToBlockApplication = IsProhibitedCountry();
                GetSystemConfiguration();
                // The out value from GetLocalAppDataTrackOFFPath is replaced on the next line by a
                // direct check. The check is true only when the folder and
                // Data\MyTestSQLCompactDB.sdf both exist.
                Constants.LocalAppDataFolder.LocalAppDataVelrarenPath = velrarenHelper.GetLocalAppDataTrackOFFPath(out isTempTrackOFFPathGet);
                isTempTrackOFFPathGet = Directory.Exists(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath)
                    && File.Exists($@"{Constants.LocalAppDataFolder.LocalAppDataVelrarenPath}\Data\MyTestSQLCompactDB.sdf");
                // Opened read-only here. OpenSubKey returns null when the key is absent, which is
                // why later reads of keyInstaller use ?. .
                var keyInstaller = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                // Both conditions must hold: registry init returns non-null and the local database
                // file exists. If either fails, notifyIcon, ipmHelper, AppInstalledOn and the
                // license objects stay unset, and only the window setup below runs.
                if (RegistryHelper.InitializeRegistry() != null && isTempTrackOFFPathGet)
                {
                    // The key is seeded with an empty value so that the indexer read a few lines
                    // down has an entry even when ReadRegistryKey does not replace it.
                    Dictionary<string, string> registryDict = new Dictionary<string, string>
                    {
                        { "velrarenInstalledDate", "" }
                    };
                    velrarenRegistryHelper.ReadRegistryKey(ref registryDict, keyInstaller);
                    // Tries the Wow64 config path first and then the plain path, both read-only.
                    // hklmConfig is still null when neither key exists.
                    hklmConfig = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenConfigPathWow64, false);
                    if (hklmConfig == null)
                    {
                        hklmConfig = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallVelrarenConfigPath, false);
                    }
                    ipmHelper = new IPMHelper(this);
                    string registryValue = registryDict["velrarenInstalledDate"];
                    AppInstalledOn = registryValue.ToLocalDateTime();
                    // This runs before InitializeComponent, so the lookup can only find
                    // "NotifyIcon" in resources that are already reachable, such as
                    // application-level dictionaries. A missing key throws, and the outer catch
                    // ends the constructor's work.
                    notifyIcon = (TaskbarIcon)this.FindResource("NotifyIcon");
                    TrackingActivityReport = new ObservableCollection<TrackingDetails>();
                    FingurePrintChangesReport = new ObservableCollection<ObfuscationDetails>();
                    // Each call adds the column only when it is absent, so running this on every
                    // start is fine. Defaults are passed as SQL text, which is why Category's
                    // default carries its own quotes ('generic') while numeric defaults such as -1
                    // do not. These must run before EnsureDBEntries and the dashboard loads below.
                    configKeyHelper.CreateFieldIfNotExists("UA_Intercept", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "IsBlocked", "BIT", false, "1");
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "TrackingScore", "NVARCHAR(32)", true, string.Empty);
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "Category", "NVARCHAR(64)", false, "'generic'");
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "AvatarId", "INT", false, "-1");
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "AvatarName", "nvarchar(256)", false, "-999");
                    configKeyHelper.CreateFieldIfNotExists("EllaLioEntries", "TrackersLost", "INT", false, "-1");
                    velrarenHelper.EnsureDBEntries();
                    velrarenHelper.EnsureRegEntries();
                    if (!IsToBlockApplication)
                    {
                        // Full startup path. SystemEvents is a static event, so from here on it
                        // holds a reference to this window.
                        Microsoft.Win32.SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemModeChanged);
                        // Five listeners start before the license is known. Each one blocks a
                        // thread-pool thread on its named event until another process sets it.
                        Task.Factory.StartNew(() => CloseEventWait());
                        Task.Factory.StartNew(() => ShowWindowToForegroundEventWait());
                        Task.Factory.StartNew(() => HideApplicationSysTray());
                        Task.Factory.StartNew(() => OpenApplicationSysTray());
                        Task.Factory.StartNew(() => AlphaLicenseChange());
                        CheckActivationKeyInRegistry();
                        // Reopened writable. If the key is missing, keyInstaller is null: p_atlt
                        // is not written, and the ActivationKey read below becomes an empty
                        // string, because Convert.ToString(null) returns string.Empty.
                        keyInstaller = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        keyInstaller?.SetValue("p_atlt", "0");
                        // Every key is seeded with an empty value so that the indexer reads below
                        // find an entry. GetAppConfingItemValues fills the values in through ref.
                        Dictionary<string, string> masterKeyList = new Dictionary<string, string>
                        {
                            { Constants.ConfigKey.ActivationKey, "" },
                            { Constants.ConfigKey.HasSeenHowTo, "" },
                            { Constants.ConfigKey.LastShownTrackingActivityID, "" },
                            { Constants.ConfigKey.TrackingAttemptInterval, "" },
                             { Constants.ConfigKey.PrivacySettingsInterval, "" }
                        };
                        configKeyHelper.GetAppConfingItemValues(ref masterKeyList);
                        // Convert.ToBoolean only accepts "True" or "False" (any case) here. Other
                        // text throws, and the outer catch takes over.
                        HasSeenHowTo = Convert.ToBoolean(masterKeyList[Constants.ConfigKey.HasSeenHowTo]);
                        string regActivationKey = Convert.ToString(keyInstaller?.GetValue("ActivationKey"));
                        ActivationCode = regActivationKey;
                        // Both empty text and the literal text "null" are skipped. For example,
                        // "57" sets LastShownTrackingActivityID to 57, while "null" leaves it as
                        // it was.
                        if (!string.IsNullOrWhiteSpace(masterKeyList[Constants.ConfigKey.LastShownTrackingActivityID]) && masterKeyList[Constants.ConfigKey.LastShownTrackingActivityID] != "null")
                        {
                            LastShownTrackingActivityID = Convert.ToInt32(masterKeyList[Constants.ConfigKey.LastShownTrackingActivityID]);
                        }
                        if (!string.IsNullOrWhiteSpace(masterKeyList[Constants.ConfigKey.TrackingAttemptInterval]) && masterKeyList[Constants.ConfigKey.TrackingAttemptInterval] != "null")
                        {
                            TrackingAttemptInterval = Helper.GetEnumValueFromString<TrackingAttemptFrequency>(masterKeyList[Constants.ConfigKey.TrackingAttemptInterval]);
                        }
                        // Kc and Uc are built with the same first argument, and Kc also gets this
                        // assembly's file path.
                        Kc = new Ekc.KeyCheck(1308174433u, 0, 0, 0, "YOUR_APP_SECRET", Assembly.GetExecutingAssembly().Location);
                        Aa = new Ekc.AutoActivation();
                        Uc = new Upd.UpdateCheck(1308174433u, 0, 290419062u);
                        // The outcomes are kept in IsOpenKeySrvSuccess and IsLicInitSuccess. If
                        // init fails, the non-migrated branch retries both calls once.
                        IsOpenKeySrvSuccess = Kc.OpenKeySrv(0);
                        IsLicInitSuccess = Kc.InitLicKey();
                        // RefreshIfActivatedBefore receives the result of
                        // CheckElecLicenseForBasic. After that, AlphaMigrated decides whether
                        // AlphaHelper or GetLicenseVersion supplies VelrarenVersion.
                        ModelHelper.AlphaHelper.RefreshIfActivatedBefore(velrarenHelper.CheckElecLicenseForBasic(Kc, Aa, regActivationKey));
                        if (ModelHelper.AlphaHelper.AlphaMigrated)
                        {
                            VelrarenVersion = ModelHelper.AlphaHelper.GetCurrentLicense();
                            // Must run after VelrarenVersion is set, because it picks its text
                            // from that value.
                            UpdateDaysLeftFromAlpha();
                            ActivationCode = ModelHelper.AlphaHelper.GetActivationCode();
                        }
                        else
                        {
                            if (!IsLicInitSuccess)
                            {
                                Helper.WriteLogEntries(new Exception("License not initialized"), "IsLicInitSuccess");
                                // Blocks the constructing thread for two seconds before the single
                                // retry. A second failure is not logged here.
                                Thread.Sleep(2000);
                                IsOpenKeySrvSuccess = Kc.OpenKeySrv(0);
                                IsLicInitSuccess = Kc.InitLicKey();
                            }
                            VelrarenVersion = velrarenHelper.GetLicenseVersion(this, Kc, Aa, regActivationKey, HasSeenHowTo);
                            // Wallet activation is tried only for a Basic or FreeLimited version
                            // whose registry key matches ElecKeyPatternMatch. Every other version
                            // keeps what GetLicenseVersion returned.
                            if (VelrarenVersion == EnumHelper.velrarenVersion.Basic || VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                            {
                                if (velrarenHelper.ElecKeyPatternMatch(regActivationKey))
                                {
                                    string CorrelationId = Convert.ToString(keyInstaller?.GetValue(Constants.ConfigKey.At_CorrelationID));
                                    // Convert.ToString already turns null into an empty string, so
                                    // this mainly turns whitespace-only IDs into empty.
                                    CorrelationId = string.IsNullOrWhiteSpace(CorrelationId) ? string.Empty : CorrelationId;
                                    uint activationResult;
                                    // On success the key is copied to LegacyActivationKey in both
                                    // the registry and the config store. Insert or Update is
                                    // chosen by whether the stored value is empty or "null". Then
                                    // the migrated flag is set and the version and code are read
                                    // back from AlphaHelper.
                                    if (ModelHelper.AlphaHelper.ActivateWalletKey(regActivationKey, string.Empty, CorrelationId, out activationResult))
                                    {
                                        keyInstaller?.SetValue("LegacyActivationKey", regActivationKey);
                                        if (string.IsNullOrWhiteSpace(configKeyHelper.GetAppValue("LegacyActivationKey"))
                                            || configKeyHelper.GetAppValue("LegacyActivationKey") == "null")
                                        {
                                            configKeyHelper.Insert("LegacyActivationKey", regActivationKey);
                                        }
                                        else
                                        {
                                            configKeyHelper.Update("LegacyActivationKey", regActivationKey);
                                        }
                                        ModelHelper.AlphaHelper.UpdateAlphaMigratedFlag();
                                        VelrarenVersion = ModelHelper.AlphaHelper.GetCurrentLicense();
                                        ActivationCode = ModelHelper.AlphaHelper.GetActivationCode();
                                    }
                                }
                            }
                        }
                        // Any version other than Basic re-processes the registry key on a pool
                        // task. The continuation has no scheduler, so it also runs on the pool,
                        // and it runs even if the first task faults. It starts the activation
                        // listener only if the version is still not Basic. Example: FreeUnlimited
                        // that stays FreeUnlimited starts the listener; one that turns Basic does
                        // not.
                        if (VelrarenVersion != EnumHelper.velrarenVersion.Basic)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                VelrarenVersion = velrarenHelper.ProcessActivationKeyFromRegistry(this, Kc, Aa, VelrarenVersion, GetGACDParameters());
                            }).ContinueWith((prev) =>
                            {
                                if (VelrarenVersion != EnumHelper.velrarenVersion.Basic)
                                {
                                    Task.Factory.StartNew(() => EventListnerForVelrarenActivation());
                                }
                            });
                        }
                        UpdateLicenseCheckTimer();
                        Constants.LocalAppDataFolder.LocalAppDataPath = velrarenHelper.GetLocalAppDataPath();
                        // Writes straight into the static debugLogging field. If the value is
                        // missing or cannot be parsed, TryParse leaves it false.
                        bool.TryParse(Convert.ToString(keyInstaller?.GetValue(Constants.ConfigKey.debugLogging)), out Constants.AppSettingsConfig.debugLogging);
                        try
                        {
                            // For migrated, 0 or FreeLimited versions, freemium status comes from
                            // the attended-trial list. Otherwise it comes from the registry value
                            // IsFreemiumAvailable.
                            if (ModelHelper.AlphaHelper.AlphaMigrated || VelrarenVersion == 0 || VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                            {
                                List<string> attendedTrialAvailable = ModelHelper.AlphaHelper.GetAttendedTrialAvailable();
                                // `== true` makes a null list count as false. Any entry that
                                // contains one of the three process names is enough, and
                                // FreeLimited makes the result true regardless.
                                IsFreemiumAvailable = attendedTrialAvailable?.Any(x => x.Contains(FreemiumZenleRen_ProcessName_EN)
                                || x.Contains(FreemiumZenleRen_ProcessName_DE)
                                || x.Contains(FreemiumZenleRen_ProcessName_ES)) == true ||
                                    VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited;
                            }
                            else
                            {
                                // A missing key or an empty value gives false. A value
                                // Convert.ToBoolean cannot convert throws, and the catch below
                                // also gives false.
                                IsFreemiumAvailable = keyInstaller != null && !String.IsNullOrEmpty(Convert.ToString(keyInstaller?.GetValue("IsFreemiumAvailable")))
                                ? Convert.ToBoolean(keyInstaller?.GetValue("IsFreemiumAvailable")) : false;
                            }
                        }
                        catch (Exception ex)
                        {
                            IsFreemiumAvailable = false;
                        }
                        // The version goes to text and back to the same enum member before
                        // CheckCalloutSuccess receives it.
                        CheckCalloutSuccess(Helper.GetEnumValueFromString<EnumHelper.velrarenVersion>(Convert.ToString(VelrarenVersion)));
                        // Each extension file is written on its own task, using the path resolved
                        // near the start of the constructor.
                        Task.Factory.StartNew(() => SetChromeExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath));
                        Task.Factory.StartNew(() => SetMozillaExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath));
                        Task.Factory.StartNew(() => SetOperaExtensionJsonFile(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath));
                        configKeyHelper.Update(Constants.ConfigKey.HasSuccessfulExit, "false");
                        // The version lookup runs on the pool. FromCurrentSynchronizationContext
                        // makes the continuation set ApplicationVersion back on the UI thread. It
                        // throws if the constructor runs on a thread with no synchronization
                        // context.
                        Task.Factory.StartNew<string>(() => velrarenHelper.GetCurrentVersion("CalteNex"))
                            .ContinueWith<string>((Task<string> prev) =>
                            {
                                ApplicationVersion = prev.Result;
                                return prev.Result;
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                        // These loads run on the constructing thread before DataContext and
                        // InitializeComponent. The bound properties are therefore filled before
                        // the XAML binds to them.
                        LoadDashboardDetails(true);
                        LoadBrowsersTabDetails(true);
                        LoadCookieRemovalDetails();
                        UpdateAndResetTrackingCount();
                        InitializePrivacySettingPopupDetails();
                        InitializeSystemPrivacyDetails();
                        // The handlers are attached after LoadCookieRemovalDetails has set and
                        // started the timers. This is fine because no tick can be handled until
                        // the constructor gives the dispatcher back.
                        dtClearCookieSchedulerIE.Tick += new EventHandler(ClearCookiesIE);
                        dtClearCookieSchedulerEdge.Tick += new EventHandler(ClearCookiesEdge);
                        dtClearCookieSchedulerCH.Tick += new EventHandler(ClearCookiesCH);
                        dtClearCookieSchedulerOpera.Tick += new EventHandler(ClearCookiesOpera);
                        dtClearCookieSchedulerFF.Tick += new EventHandler(ClearCookiesFF);
                        dTTrackingAttempt.Tick += new EventHandler(dTTrackingAttempt_Tick);
                        dtNFCheckTimer.Tick += new EventHandler(dtNFCheckTimer_Tick);
                        // The NF check runs every 30 seconds. Each cookie-clear timer gets the
                        // interval of its browser's scheduler option (read by
                        // LoadCookieRemovalDetails) and is started unless the option is Never.
                        dtNFCheckTimer.Interval = new TimeSpan(0, 0, 30);
                        dtNFCheckTimer.Start();
                        // Called once for each of the five browsers.
                        ProcessExitForBrowser(velraren.SDK.Model.Browsers.InternetExplorer);
                        ProcessExitForBrowser(velraren.SDK.Model.Browsers.MicrosoftEdge);
                        ProcessExitForBrowser(velraren.SDK.Model.Browsers.GoogleChrome);
                        ProcessExitForBrowser(velraren.SDK.Model.Browsers.MozillaFirefox);
                        ProcessExitForBrowser(velraren.SDK.Model.Browsers.Opera);
                    }
                    else
                    {
                        // Reduced state: no listeners, timers, license objects or data loads are
                        // set up. Kc, Aa and Uc therefore stay null on this path.
                        VelrarenVersion = EnumHelper.velrarenVersion.FreeLimited;
                        PrivacyScoreStartValue = "0";
                        PrivacyScoreValue = "0";
                        IsBrowserEnabled = false;
                        IsFingerprintNotify = false;
                        TrackingAttemptInterval = TrackingAttemptFrequency.Never;
                        Restore();
                    }
                }
                // Set before InitializeComponent so that bindings resolve against this window as
                // the XAML loads.
                DataContext = this;
                InitializeComponent();
                // Starts on every path, including the blocked one and the one where the gate
                // failed.
                Task.Factory.StartNew(() => VelrarenDataListener());
                // Minimum size equals the starting size, so the window cannot be made smaller than
                // its language-specific layout.
                AppDimension opt = velrarenHelper.GetApplicationDimensionByLanguage(Options);
                AppMinWindowWidth = AppWindowWidth = opt.Width;
                AppMinWindowHeight = AppWindowHeight = opt.Height;
                // True only when the App exists, has Args, and Args contains "-minimizedBoot".
                IsApplicationParamToMinimizeAtBoot = (Application.Current as velraren.App) != null &&
                (Application.Current as velraren.App).Args != null && (Application.Current as velraren.App).Args.Contains("-minimizedBoot");
                // Either the saved minimize setting or the boot argument hides the taskbar button.
                if (IsMinimizedAtStart || IsApplicationParamToMinimizeAtBoot)
                {
                    ShowInTaskbar = false;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard");
            }
        }

        /// <summary>
        /// Fills the XTrialDaysLeft template by replacing "#original_value". Versions other than
        /// FreeUnlimited and FreeLimited leave TrialDaysLeft unchanged, and an empty template gives
        /// "".
        /// </summary>
        public void UpdateDaysLeftFromAlpha()
        {
            try
            {
                if (VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited)
                {
                    string trialDaysLeft = Convert.ToString(Constants.Dictionary.LanguageDictionary["XTrialDaysLeft"]);
                    int daysLeft = ModelHelper.AlphaHelper.GetTrialDaysLeft();
                    // With an int this matches only 1, which shows the ExpiresTodayLower text. For
                    // example, 5 gives "5" and 0 gives "0", because zero and negative values fall
                    // through to the number branch.
                    if (daysLeft <= 1 && daysLeft > 0)
                    {
                        TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary["ExpiresTodayLower"]));
                    }
                    else
                    {
                        TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", daysLeft.ToString());
                    }
                }
                else if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                {
                    string trialDaysLeft = Convert.ToString(Constants.Dictionary.LanguageDictionary["XTrialDaysLeft"]);
                    TrialDaysLeft = string.IsNullOrWhiteSpace(trialDaysLeft) ? "" : trialDaysLeft.Replace("#original_value", Convert.ToString(Constants.Dictionary.LanguageDictionary["ExpiredLower"]));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => UpdateDaysLeftFromAlpha");
            }
        }
        private void CloseEventWait()
        {
            try
            {
                // Auto-reset named event shared across processes: another process sets
                // "AV-GLOBAL_CloseApplication" and this thread wakes once. Unlike the other
                // listeners it does not re-arm itself, because the signal ends with
                // CloseTrackOFF(false). The wait has no timeout, so this task holds a thread-pool
                // thread for the life of the process.
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"AV-GLOBAL_CloseApplication");
                // With a one-element array, WaitAny returns 0 only when this event is set.
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    // CloseTrackOFF touches the window, which belongs to the dispatcher thread, so
                    // it is queued there instead of run on this pool thread.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        CloseTrackOFF(false);
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => CloseEventWait");
            }
        }
        private void ShowWindowToForegroundEventWait()
        {
            try
            {
                // Each listener waits on its own exact event name, and the prefixes differ (AV-,
                // ATP-, AVATP-). The process that sets the event must use the same name.
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"ATP-GLOBAL_SetForeground");
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    GetAppInFront();
                    // Re-arms by starting a new task with a fresh handle to the same named event.
                    // A Set that arrives in between is not lost, because an auto-reset event stays
                    // set until a waiter takes it.
                    Task.Factory.StartNew(() => ShowWindowToForegroundEventWait());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ShowWindowToForegroundEventWait");
            }
        }
        /// <summary>
        /// Acts on Application.Current.MainWindow, not on this instance directly. The steps are
        /// minimize, then show, then restore to Normal. Topmost is turned on and then off again,
        /// which raises the window above the others without keeping it on top. Activate and Focus
        /// are called after each Topmost change.
        /// </summary>
        private void GetAppInFront()
        {
            try
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Focus();
                    Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    Application.Current.MainWindow.Topmost = false;
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Focus();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => GetAppInFront");
            }
        }
        /// <summary>
        /// Only records a Hide analytics event for CurrentScreenName. This method does not hide the
        /// window itself.
        /// </summary>
        private void HideApplicationSysTray()
        {
            try
            {
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"AV-GLOBAL_HideAppSystemTray");
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        gaHelper.EventActionCallout(CurrentScreenName, Constants.GAConfig.EventCategory.System, Constants.GAConfig.EventAction.Hide, string.Empty, string.Empty, GetGACDParameters());
                    }));
                    Task.Factory.StartNew(() => HideApplicationSysTray());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => HideApplicationSysTray");
            }
        }
        private void AlphaLicenseChange()
        {
            try
            {
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"AVATP-GLOBAL_AlphaLicenseChange");
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Runs on the dispatcher because the license check updates window state.
                        CheckForLicenseUpdates(true);
                    }));
                    Task.Factory.StartNew(() => AlphaLicenseChange());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => AlphaLicenseChange");
            }
        }
        private void OpenApplicationSysTray()
        {
            try
            {
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"AV-GLOBAL_OpenAppSystemTray");
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    // When the app started minimized, the first signal sends no screen view; the
                    // flag set below lets every later signal report. For example:
                    // IsMinimizedAtStart is true, so the first open is skipped and the second
                    // sends a callout.
                    if (!IsMinimizedAtStart || IsOpenApplicationSysTrayEventOccurs)
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            string currentActiveScreen = string.Empty; //GA
                            // The tab controls are read inside BeginInvoke because they belong to
                            // the UI thread. The first selected tab in this order wins, and if
                            // none is selected no callout is sent.
                            if (tabItmDashboard.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.Dashboard;
                            }
                            else if (tabItmBrowsers.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.Browsers;
                            }
                            else if (tabItmCookieRemoval.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.MyTracks;
                            }
                            else if (tabReportsTrackingActivity.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.Reports_TrackingActivity;
                            }
                            else if (tabReportsFingerprintChanges.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.Reports_FingerprintChanges;
                            }
                            else if (tabReportPrivacyScore.IsSelected)
                            {
                                currentActiveScreen = Constants.GAConfig.Screenview.Reports_PrivacyScore;
                            }
                            if (!string.IsNullOrWhiteSpace(currentActiveScreen))
                            {
                                gaHelper.ScreenviewCallout(currentActiveScreen, GetGACDParameters());
                            }
                        }));
                    }
                    // Written on the pool thread, and read by the next listener run.
                    IsOpenApplicationSysTrayEventOccurs = true;
                    Task.Factory.StartNew(() => OpenApplicationSysTray());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => OpenApplicationSysTray");
            }
        }

        /// <summary>
        /// Each signal re-processes the registry key. When the previous version was FreeUnlimited,
        /// or the new value is 0, and the result is Basic, fingerprint changes are turned on for
        /// all five browsers.
        /// </summary>
        private void EventListnerForVelrarenActivation()
        {
            try
            {
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"AV-GLOBAL_ActivationKeyUpdated");
                if (WaitHandle.WaitAny(new WaitHandle[] { waitHandle }) == 0)
                {
                    EnumHelper.velrarenVersion prevVelrarenVersion = VelrarenVersion;
                    // This runs on the pool thread, not the dispatcher. VelrarenVersion is written
                    // from here, from the startup continuation and from the constructor, with no
                    // lock between them.
                    VelrarenVersion = velrarenHelper.ProcessActivationKeyFromRegistry(this, Kc, Aa, VelrarenVersion, GetGACDParameters());
                    if (prevVelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited || VelrarenVersion == 0)
                    {
                        if (VelrarenVersion == EnumHelper.velrarenVersion.Basic)
                        {
                            // IE and Edge run their fingerprint routines on separate tasks.
                            // Chrome, Firefox and Opera are only flagged here, and they are passed
                            // together to BrowserExtensionEnableFunctionality.
                            Task.Factory.StartNew(() =>
                            {
                                bfp.ObfuscateEdgeFingerprint();
                                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesEDGE, "true");
                                IsEdgeBrowserEnabled = true;
                            });

                            Task.Factory.StartNew(() =>
                            {
                                bfp.ObfuscateIEFingerprint();
                                configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesIE, "true");
                                IsIEBrowserEnabled = true;
                            });
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesCH, "true");
                            IsChromeBrowserEnabled = true;
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesFF, "true");
                            IsFireFoxBrowserEnabled = true;
                            configKeyHelper.Update(Constants.ConfigKey.GlobalFGChangesOPERA, "true");
                            IsOperaBrowserEnabled = true;
                            Dictionary<string, string> masterKeyList = new Dictionary<string, string>();
                            masterKeyList.Add(Constants.ConfigKey.GlobalFGChangesCH, "true");
                            masterKeyList.Add(Constants.ConfigKey.GlobalFGChangesFF, "true");
                            masterKeyList.Add(Constants.ConfigKey.GlobalFGChangesOPERA, "true");
                            BrowserExtensionEnableFunctionality(masterKeyList);
                        }
                    }
                    // Waits again only while the version is FreeUnlimited or 0. For example, a
                    // change to Basic ends listening, while FreeUnlimited staying FreeUnlimited
                    // re-arms.
                    if (VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited || VelrarenVersion == 0)
                    {
                        Task.Factory.StartNew(() => EventListnerForVelrarenActivation());
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => EventListnerForVelrarenActivation");
            }
        }

        #endregion








    }
}
