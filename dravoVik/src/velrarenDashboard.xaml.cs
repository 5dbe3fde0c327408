/*
 * Holds the bindable state of the main dashboard window: each public property stores a value in a
 * backing field and raises PropertyChanged, so the XAML bindings refresh. Several setters also
 * have side effects. Some write values under the HKCU uninstall key, one switches the language
 * dictionary and window size, one reconfigures the tracking-attempt timer and persists the choice,
 * and the per-browser flags recompute the aggregate IsBrowserEnabled. Some of these setters need
 * helpers to exist before they run: velrarenHelper before Options, configKeyHelper before
 * LastShownTrackingActivityID or TrackingAttemptInterval, and dTTrackingAttempt before an hourly
 * interval is chosen. Static fields are shared by every instance of the window.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using velraren.ModelHelper;
using System.Collections.ObjectModel;
using CefSharp.Wpf;

using System.Windows.Markup;

using Ekasrv;
using velraren.SDK.Helper;
using Priroto.TrackOFF.Model;
using dravoVik.Models;
using System.ComponentModel;
using dravoVik.ModelHelper;
using System.Runtime.CompilerServices;
using static dravoVik.ModelHelper.EnumHelper;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32.TaskScheduler;
using static Priroto.TrackOFF.Helper.TaskSchedulerHelper;
using System.Windows.Interop;
using CefSharp;
using System.Management;
using Microsoft.Win32;
using Ekc;
using Upd;

using Newtonsoft.Json;
using System.Security.Cryptography;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : System.Windows.Window, INotifyPropertyChanged
    {
        #region Public Members
        /// <summary>
        /// Static, so one value is shared by all instances of the window rather than kept per
        /// window.
        /// </summary>
        public static bool alphaFolderShifted = false;
        public static bool alphaRegistryShifted = false;


        /// <summary>
        /// These three helpers are created by field initializers, so they exist before the
        /// constructor body runs.
        /// </summary>
        public KeyCheck Kc = new Ekc.KeyCheck();
        public AutoActivation Aa = new Ekc.AutoActivation();
        public UpdateCheck Uc = new Upd.UpdateCheck();

        /// <summary>
        /// Static field initializer: the tray icon is created once, when the class is first used,
        /// and the same icon is shared by every window instance.
        /// </summary>
        public static TaskbarIcon notifyIcon = new TaskbarIcon();

        private bool isTempTrackOFFPathGet = false;


        public bool trialExpiredInitiated = false;
        /// <summary>
        /// Version of application
        /// </summary>
        public string thisVersion;
        /// <summary>
        /// Public and separate from the private _lastUpdated in the Update region; the names differ
        /// only by the underscore, so writing one never changes the other.
        /// </summary>
        public string nextVersion;
        public string lastUpdated;
        /// <summary>
        /// Machine Config
        /// </summary>
        public string machineConfig;

        /// <summary>
        /// Installed Date must be captured
        /// </summary>
        public DateTime AppInstalledOn;


        /// <summary>
        /// Reset while Open application from system tray
        /// </summary>
        public bool IsOpenApplicationSysTrayEventOccurs = false;


        /// <summary>
        /// For HandleProductActivationChecks method to avoid repetitive hits for product activation
        /// </summary>
        private bool IsLicInitSuccess = false;

        /// <summary>
        /// For HandleProductActivationChecks method to show respective strings as per the status of the informations loaded
        /// </summary>
        private bool IsOpenKeySrvSuccess = false;


        #endregion
        #region Private Members



        /// <summary>
        /// Static counter starting at zero; every window instance reads and writes the same value.
        /// </summary>
        private static int dTSettingsNFTick = 0;
        //PrivacySettingUpdate

        //External setting changed event






        /// <summary>
        /// The HKLM Config key of the install; the constructor opens it (read-only).
        /// </summary>
        public static RegistryKey hklmConfig = null;

        /// <summary>
        /// Static and not initialized here, so it stays null until something assigns it.
        /// </summary>
        public static IPMHelper ipmHelper;

        /// <summary>
        /// Starts null and is static, so a single dispatcher reference is shared by all instances;
        /// read it only after it has been assigned.
        /// </summary>
        public static System.Windows.Threading.Dispatcher CustDispatcher = null;

        /// <summary>
        /// Browser controls held as public fields; each is null until assigned.
        /// </summary>
        public ChromiumWebBrowser cefBrowserHeader;
        public ChromiumWebBrowser cefBrowserPrivacyScore;
        public ChromiumWebBrowser cefBrowserSystempPrivacy;


        /// <summary>
        /// Static flag kept separately from the instance property IsWindowsTen; setting one does
        /// not update the other.
        /// </summary>
        public static bool isWin10;
        public string currentLanguage;
        public int epochPrivacySettingsNotifyDt = 0;

        public bool IsRestart = false;
        public bool IsRevert = false;
        public bool IsBackClicked = false;

        /// <summary>
        /// No initializer, so it starts false like the other flags here.
        /// </summary>
        public bool IsApplicationParamToMinimizeAtBoot;
        private bool showChangeNotification = false;
        #endregion Private Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property setter below calls this with a literal name, so renaming a property also
        /// means changing its string, or bindings stop refreshing. The null-conditional call makes
        /// raising the event with no subscribers a no-op.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Public Properties

        private bool _isRestartIcon = false;
        public bool IsRestartIcon
        {
            get { return _isRestartIcon; }
            // Raises PropertyChanged on every set, even when the value does not change.
            set
            {
                _isRestartIcon = value;
                OnPropertyChanged("IsRestartIcon");
            }
        }


        /// <summary>
        /// Integer form of the selected language; the Options setter keeps it in step by converting
        /// the new value with Convert.ToInt32.
        /// </summary>
        public int AvLanguage
        {
            get
            {
                return _avLanguage;
            }
            set
            {
                _avLanguage = value;
                OnPropertyChanged("AvLanguage");
            }
        }

        private velrarenLanguages _options;
        public velrarenLanguages Options
        {
            get { return _options; }
            // Does nothing when the same value is assigned again, so repeated sets cause no
            // registry write and no dictionary reload. On a change it runs this order: store the
            // value, sync AvLanguage, persist the language, resize the window for that language,
            // load the App dictionary, and copy it to the shared constant. Options is announced
            // last, so listeners reacting to it already see the new size and dictionary.
            set
            {
                if (_options != value)
                {
                    _options = value;

                    AvLanguage = Convert.ToInt32(_options);
                    
                    velraren.App.UpdateLanguageRegistryEntry(value);

                    // velrarenHelper must be assigned before Options is set, otherwise this line
                    // throws.
                    var appDimension = velrarenHelper.GetApplicationDimensionByLanguage(value);

                    AppWindowWidth = appDimension.Width;
                    AppWindowHeight = appDimension.Height;

                    velraren.App _app = ((velraren.App)System.Windows.Application.Current);

                    // The App loads the dictionary first; only then is its languageDictionary read
                    // back, so the copy below gets the new language rather than the previous one.
                    _app.SetLanguageDictionary(value);

                    languageDictionary = _app.languageDictionary;
                    // Publishes the same dictionary through a static holder, so code that does not
                    // bind to this window also sees the current language.
                    ModelHelper.Constants.Dictionary.LanguageDictionary = languageDictionary;

                    OnPropertyChanged("Options");
                }
            }
        }

        private string _productTitle;
        public string ProductTitle
        {
            get
            {
                return _productTitle;
            }
            // Compares against the old value before storing it; the registry is touched only when
            // the title really changes and the new value is not null, empty or whitespace. For
            // example, setting "A" twice writes "p_acp" once, and setting "" writes nothing.
            // PropertyChanged is still raised on every set.
            set
            {
                bool isTitleChanged = _productTitle != value;
                _productTitle = value;

                if (isTitleChanged && !String.IsNullOrWhiteSpace(value))
                {

                    // The second argument opens the key writable; OpenSubKey returns null when the
                    // key is absent, so the ?. calls below skip both the write and the Close.
                    RegistryKey registryKeyTimeStamp = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                    registryKeyTimeStamp?.SetValue("p_acp", value);

                    registryKeyTimeStamp?.Close();
                }

                OnPropertyChanged("ProductTitle");
            }
        }

        private string onboardingOutOfStep;
        public string OnboardingOutOfStep
        {
            get
            {
                return onboardingOutOfStep;
            }
            set
            {
                onboardingOutOfStep = value;
                OnPropertyChanged("OnboardingOutOfStep");
            }
        }

        private double _appWindowHeight;
        public double AppWindowHeight
        {
            get
            {
                return _appWindowHeight;
            }
            set
            {
                _appWindowHeight = value;
                OnPropertyChanged("AppWindowHeight");
            }
        }

        private double _appWindowWidth;
        public double AppWindowWidth
        {
            get
            {
                return _appWindowWidth;
            }
            set
            {
                _appWindowWidth = value;
                OnPropertyChanged("AppWindowWidth");
            }
        }

        private double appMinWindowHeight;
        public double AppMinWindowHeight
        {
            get
            {
                return appMinWindowHeight;
            }
            set
            {
                appMinWindowHeight = value;
                OnPropertyChanged("AppMinWindowHeight");
            }
        }

        private double appMinWindowWidth;
        public double AppMinWindowWidth
        {
            get
            {
                return appMinWindowWidth;
            }
            set
            {
                appMinWindowWidth = value;
                OnPropertyChanged("AppMinWindowWidth");
            }
        }

        private double _appWindowTop;
        public double AppWindowTop
        {
            get
            {
                return _appWindowTop;
            }
            // ResetDimensionInMaximizedState runs before the new value is stored, so it still sees
            // the previous position; AppWindowLeft does the same.
            set
            {
                ResetDimensionInMaximizedState();
                _appWindowTop = value;
                OnPropertyChanged("AppWindowTop");
            }
        }

        private double _appWindowLeft;
        public double AppWindowLeft
        {
            get
            {
                return _appWindowLeft;
            }
            set
            {
                ResetDimensionInMaximizedState();
                _appWindowLeft = value;
                OnPropertyChanged("AppWindowLeft");
            }
        }

        private string _privacyScoreStartValue;
        public string PrivacyScoreStartValue
        {
            get
            {
                return _privacyScoreStartValue;
            }
            set
            {
                _privacyScoreStartValue = value;
                OnPropertyChanged("PrivacyScoreStartValue");
            }
        }

        private string _privacyScoreValue;
        public string PrivacyScoreValue
        {
            get
            {
                return _privacyScoreValue;
            }
            // Returns early on an unchanged value, so there is no registry write, no delay and no
            // animation in that case.
            set
            {
                if (value == _privacyScoreValue)
                {
                    return;
                }

                // The previous score becomes the animation start value; on the first assignment
                // there is no previous score, so "0" is used. For example, null to "40" gives a
                // start of "0", then "40" to "55" gives a start of "40".
                PrivacyScoreStartValue = _privacyScoreValue ?? "0";
                _privacyScoreValue = value;

                RegistryKey registryKeyUninst = Registry.CurrentUser.OpenSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                if (registryKeyUninst != null)
                {
                    // TryParse leaves score at 0 on failure, so a non-numeric value such as "abc"
                    // is stored as "0". The value is written as a string, not as a number.
                    int score;
                    int.TryParse(value, out score);
                    registryKeyUninst.SetValue("p_atps", string.Format("{0}", score));

                    registryKeyUninst.Close();
                }

                OnPropertyChanged("PrivacyScoreValue");

                // The label setter wraps the value, so "55" is shown as "(55)".
                PrivacyScoreLabel = value;

                // Blocks the calling thread for half a second before the animation starts; if the
                // setter runs on the UI thread, the window does not respond during that time.
                System.Threading.Thread.Sleep(500);

                // Invoke runs the animation synchronously on the UI thread. The ?. calls skip it
                // when the indicator is null or the resource is not a Storyboard, but a missing
                // resource key makes FindResource throw. Passing true makes the storyboard
                // controllable after it begins.
                this.Dispatcher.Invoke(() =>
                {
                    (privacyActivationIndicator?.FindResource("privacy_score_increase") as System.Windows.Media.Animation.Storyboard)?.Begin(privacyActivationIndicator, true);

                });
            }
        }

        private string _privacyScoreLabel;
        public string PrivacyScoreLabel
        {
            get
            {
                return _privacyScoreLabel;
            }
            // Always adds the parentheses, so callers must pass the bare score: "(55)" would
            // become "((55))", and null becomes "()" because string.Format treats null as empty.
            set
            {
                _privacyScoreLabel = string.Format("({0})", value);
                OnPropertyChanged("PrivacyScoreLabel");
            }
        }

        private string _currentScreenName;
        public string CurrentScreenName
        {
            get
            {
                return _currentScreenName;
            }
            set
            {
                _currentScreenName = value;
                OnPropertyChanged("CurrentScreenName");
            }
        }

        private int _edgeCookieCount;
        public int EdgeCookieCount
        {
            get
            {
                return _edgeCookieCount;
            }
            set
            {
                _edgeCookieCount = value;
                OnPropertyChanged("EdgeCookieCount");
            }
        }

        private int _chromeCookieCount;
        public int ChromeCookieCount
        {
            get
            {
                return _chromeCookieCount;
            }
            set
            {
                _chromeCookieCount = value;
                OnPropertyChanged("ChromeCookieCount");
            }
        }

        private int _firefoxCookieCount;
        public int FirefoxCookieCount
        {
            get
            {
                return _firefoxCookieCount;
            }
            set
            {
                _firefoxCookieCount = value;
                OnPropertyChanged("FirefoxCookieCount");
            }
        }

        private int _operaCookieCount;
        public int OperaCookieCount
        {
            get
            {
                return _operaCookieCount;
            }
            set
            {
                _operaCookieCount = value;
                OnPropertyChanged("OperaCookieCount");
            }
        }
        private int _iECookieCount;
        public int IECookieCount
        {
            get
            {
                return _iECookieCount;
            }
            set
            {
                _iECookieCount = value;
                OnPropertyChanged("IECookieCount");
            }
        }

        private long _cookieWhiteListCount;
        public long CookieWhiteListCount
        {
            get { return _cookieWhiteListCount; }
            set
            {
                _cookieWhiteListCount = value;
                OnPropertyChanged("CookieWhiteListCount");
            }
        }

        /// <summary>
        /// Normally derived by the five per-browser enabled setters from the count helper they
        /// call. A direct assignment here is overwritten the next time any of those five flags is
        /// set.
        /// </summary>
        public bool IsBrowserEnabled
        {
            get { return _isBrowserEnabled; }
            set
            {
                _isBrowserEnabled = value;
                OnPropertyChanged("IsBrowserEnabled");
            }
        }

        public bool IsUnProtectedBrowserAvailable
        {
            get { return _isUnProtectedBrowserAvailable; }
            set
            {
                _isUnProtectedBrowserAvailable = value;
                OnPropertyChanged("IsUnProtectedBrowserAvailable");
            }
        }

        private bool _isIEBrowserEnabled;
        public bool IsIEBrowserEnabled
        {
            // The field is assigned before the aggregate is recomputed, so the count already
            // includes the new value. The Chrome, Firefox, Edge and Opera setters follow the same
            // order.
            get { return _isIEBrowserEnabled; }
            set
            {
                _isIEBrowserEnabled = value;
                OnPropertyChanged("IsIEBrowserEnabled");
                IsBrowserEnabled = BrowserObfuscationOnCount() > 0;
            }
        }

        private bool _isIEBrowserSectionEnabled;
        /// <summary>
        /// The section flags only raise PropertyChanged; unlike the enabled flags, they do not feed
        /// IsBrowserEnabled.
        /// </summary>
        public bool IsIEBrowserSectionEnabled
        {
            get { return _isIEBrowserSectionEnabled; }
            set
            {
                _isIEBrowserSectionEnabled = value;
                OnPropertyChanged("IsIEBrowserSectionEnabled");
            }
        }

        private bool _isChromeBrowserEnabled;
        public bool IsChromeBrowserEnabled
        {
            get { return _isChromeBrowserEnabled; }
            set
            {
                _isChromeBrowserEnabled = value;
                OnPropertyChanged("IsChromeBrowserEnabled");
                IsBrowserEnabled = BrowserObfuscationOnCount() > 0;
            }
        }

        private bool _isChromeBrowserSectionEnabled;
        public bool IsChromeBrowserSectionEnabled
        {
            get { return _isChromeBrowserSectionEnabled; }
            set
            {
                _isChromeBrowserSectionEnabled = value;
                OnPropertyChanged("IsChromeBrowserSectionEnabled");
            }
        }

        private bool _isFireFoxBrowserEnabled;
        public bool IsFireFoxBrowserEnabled
        {
            get { return _isFireFoxBrowserEnabled; }
            set
            {
                _isFireFoxBrowserEnabled = value;
                OnPropertyChanged("IsFireFoxBrowserEnabled");
                IsBrowserEnabled = BrowserObfuscationOnCount() > 0;
            }
        }


        private bool _isFireFoxBrowserSectionEnabled;
        public bool IsFireFoxBrowserSectionEnabled
        {
            get { return _isFireFoxBrowserSectionEnabled; }
            set
            {
                _isFireFoxBrowserSectionEnabled = value;
                OnPropertyChanged("IsFireFoxBrowserSectionEnabled");
            }
        }

        private bool _isEdgeBrowserEnabled;
        public bool IsEdgeBrowserEnabled
        {
            get { return _isEdgeBrowserEnabled; }
            set
            {
                _isEdgeBrowserEnabled = value;
                OnPropertyChanged("IsEdgeBrowserEnabled");
                IsBrowserEnabled = BrowserObfuscationOnCount() > 0;
            }
        }

        private bool _isEdgeBrowserSectionEnabled;
        public bool IsEdgeBrowserSectionEnabled
        {
            get { return _isEdgeBrowserSectionEnabled; }
            set
            {
                _isEdgeBrowserSectionEnabled = value;
                OnPropertyChanged("IsEdgeBrowserSectionEnabled");
            }
        }

        private bool _isOperaBrowserEnabled;
        public bool IsOperaBrowserEnabled
        {
            get { return _isOperaBrowserEnabled; }
            set
            {
                _isOperaBrowserEnabled = value;
                OnPropertyChanged("IsOperaBrowserEnabled");
                IsBrowserEnabled = BrowserObfuscationOnCount() > 0;
            }
        }

        private bool _isOperaBrowserSectionEnabled;
        public bool IsOperaBrowserSectionEnabled
        {
            get { return _isOperaBrowserSectionEnabled; }
            set
            {
                _isOperaBrowserSectionEnabled = value;
                OnPropertyChanged("IsOperaBrowserSectionEnabled");
            }
        }

        private bool _isWindowsTen;
        /// <summary>
        /// Bindable and separate from the static isWin10 field.
        /// </summary>
        public bool IsWindowsTen
        {
            get { return _isWindowsTen; }
            set
            {
                _isWindowsTen = value;
                OnPropertyChanged("IsWindowsTen");
            }
        }

        private bool _isFreemiumAvailable;
        public bool IsFreemiumAvailable
        {
            get { return _isFreemiumAvailable; }
            set
            {
                _isFreemiumAvailable = value;
                OnPropertyChanged("IsFreemiumAvailable");
            }
        }

        private bool _hasSeenHowTo;
        public bool HasSeenHowTo
        {
            get { return _hasSeenHowTo; }
            set
            {
                _hasSeenHowTo = value;
                OnPropertyChanged("HasSeenHowTo");

            }
        }

        private string _unProtectedBrowserList;
        public string UnProtectedBrowserList
        {
            get
            {
                return _unProtectedBrowserList;
            }
            set
            {
                _unProtectedBrowserList = value;
                OnPropertyChanged("UnProtectedBrowserList");
            }
        }

        private string _totalTrackingAttempt;
        public string TotalTrackingAttempt
        {
            get
            {
                return _totalTrackingAttempt;
            }
            // Both values go through Convert.ToInt32, where null counts as 0 and a non-numeric
            // string throws. The refresh runs only when the total rises and the application is not
            // launching, so an equal or lower total just stores the value. The field is assigned
            // after the check, so the comparison uses the old total.
            set
            {
                if (Convert.ToInt32(_totalTrackingAttempt) < Convert.ToInt32(value) && !IsApplicationLaunch)
                {
                    // BeginInvoke queues the refresh instead of running it, so it runs after this
                    // setter returns, by which time the new total is stored.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                  {
                      ReadTrackingEntries();
                      GetReportTrackingActivityDetails();
                  }));

                    // Counts the entries newer than the last one already shown; unlike the queued
                    // refresh, this runs synchronously.
                    int newCount = velrarenEntriesHelper.GetLatestTrackingActivityCount(LastShownTrackingActivityID);

                    // The threshold is the integer value of the selected interval divided by 1000,
                    // truncated. For example, an enum value of 5000 needs at least 5 new entries,
                    // while any value below 1000 gives a threshold of 0, so any count passes once
                    // notifications are on.
                    if (IsToShowNotificationOnAttempt && newCount >= Convert.ToInt32(TrackingAttemptInterval) / 1000)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowCustomTrackingAttemptNotification(newCount);
                        }));
                    }
                }
                _totalTrackingAttempt = value;
                OnPropertyChanged("TotalTrackingAttempt");
            }
        }

        private bool _isToShowNotificationOnAttempt;
        public bool IsToShowNotificationOnAttempt
        {
            get
            {
                return _isToShowNotificationOnAttempt;
            }
            set
            {
                _isToShowNotificationOnAttempt = value;
                OnPropertyChanged("IsToShowNotificationOnAttempt");

            }
        }

        private bool _isToBlockApplication;
        public bool IsToBlockApplication
        {
            get
            {
                return _isToBlockApplication;
            }
            set
            {
                _isToBlockApplication = value;
                OnPropertyChanged("IsToBlockApplication");

            }
        }

        private int _lastShownTrackingActivityID;
        public int LastShownTrackingActivityID
        {
            get
            {
                return _lastShownTrackingActivityID;
            }
            // Every set is persisted through configKeyHelper as a string, even when unchanged, so
            // configKeyHelper must exist before the first assignment.
            set
            {
                _lastShownTrackingActivityID = value;
                OnPropertyChanged("LastShownTrackingActivityID");

                configKeyHelper.Update(Constants.ConfigKey.LastShownTrackingActivityID, Convert.ToString(_lastShownTrackingActivityID));

            }
        }

        private TrackingAttemptFrequency _trackingAttemptInterval;
        public TrackingAttemptFrequency TrackingAttemptInterval
        {
            get
            {
                return _trackingAttemptInterval;
            }
            set
            {
                // Acts only on a change; assigning the enum's current value, including its default
                // zero member at first, does nothing at all.
                if (_trackingAttemptInterval != value)
                {
                    _trackingAttemptInterval = value;
                    OnPropertyChanged("TrackingAttemptInterval");
                    switch (value)
                    {
                        // The three hourly choices set the interval and start the timer. Interval
                        // is assigned without ?., so dTTrackingAttempt must exist before any of
                        // these is chosen. Any other value only stops the timer, and that branch
                        // tolerates a null timer.
                        case TrackingAttemptFrequency.EveryHour:
                            dTTrackingAttempt.Interval = new TimeSpan(1, 0, 0);
                            dTTrackingAttempt?.Start();
                            break;
                        case TrackingAttemptFrequency.EveryFourHours:
                            dTTrackingAttempt.Interval = new TimeSpan(4, 0, 0);
                            dTTrackingAttempt?.Start();
                            break;
                        case TrackingAttemptFrequency.EverySixHours:
                            dTTrackingAttempt.Interval = new TimeSpan(6, 0, 0);

                            dTTrackingAttempt?.Start();
                            break;
                        default:
                            dTTrackingAttempt?.Stop();
                            break;
                    }
                    // Convert.ToString stores the enum member's name. The notification flag is
                    // then recomputed from the new interval, so it always matches the interval
                    // just saved.
                    configKeyHelper.Update(Constants.ConfigKey.TrackingAttemptInterval, Convert.ToString(value));
                    IsToShowNotificationOnAttempt = CheckIfFilterOnAttemptCount();
                }
            }
        }

        private string _applicationVersion;

        private string _trackingAttemptsBlockedYear;

        private string _trackingAttemptsBlockedMonth;

        private string _trackingAttemptsBlockedWeek;

        private string _trackingAttemptsBlockedToday;

        private string _cookiesLastCleared;

        /// <summary>
        /// Nullable, so "not yet known" (null) stays distinct from a count of zero.
        /// </summary>
        private int? _totalCookieCleared;

        private string _totalCookies;

        private EnumHelper.velrarenVersion _velrarenVersion;

        private int _cookieClearedByWeek;

        private ObservableCollection<velraren.SDK.Model.TrackingDetails> _trackingActivityReport;

        private ObservableCollection<velraren.SDK.Model.ObfuscationDetails> _fingerprintChangesReport;

        private SchedulerStatus cookieSchedulerStatus;

        /// <summary>
        /// One scheduler option per browser, five in all, matching the five per-browser enabled
        /// flags above.
        /// </summary>
        private SchedulerOptions ieSchedulerOption;
        private SchedulerOptions edgeSchedulerOption;
        private SchedulerOptions chSchedulerOption;
        private SchedulerOptions operaSchedulerOption;
        private SchedulerOptions ffSchedulerOption;



        private string trialDaysLeft;
        #endregion

        #region General Settings
        //General settings
        private bool _isTrackingDetectionEnabled;

        private bool _isMinimizedAtStart;

        private bool _isStartAppAtSystemBoot;

        private bool _isFingerprintNotify;

        private bool _isTrackingNotify;

        private string _actvationCode;

        #endregion

        #region Update
        private string _lastUpdated;

        private string _currentVersion;

        private string _latestVersion;

        private string _latestVersionReleaseOn;

        /// <summary>
        /// No access modifier, so it is private like its neighbours.
        /// </summary>
        bool isToShowLatestVersionSection;

        private bool _IsCheckForUpdatesEnabled;

        #endregion Update

        #region Member Login
        private List<string> languageList;
        private string selectedLanguage;
        #endregion Member Login

        #region Privacy
        private List<String> trackingAttemptFrequencyList;

        private List<String> privacySettingsFrequencyList;

        private PrivacySettingsFrequency _privacySettingsInterval;


        private bool showPrivacySettings = false;

        private bool settingChangedPopup = false;

        private ObservableCollection<PrivacyGroup> privacyGroups;

        private ObservableCollection<PrivacySubgroup> recommendedSubGroups;

        private bool isOnboarding = false;

        private SystemPrivacyState systemPrivacyStatus;

        //for register user-action
        private PrivacyScore privacyDashboardStatus;

        #region privacy-settings-update
        private bool showAllPreferences;
        private bool enableApplyChanges;
        private bool preferencesLoadingState;
        private bool applyAdvancedSettings;
        private RecommendedPrivacyStatus recommendedStatus;
        private string privacySettingsChangedText;
        #endregion privacy-settings-update

        #region Manage Screen
        //Manage Recommendation Screen
        private bool isManageRecScreen;

        private ObservableCollection<PrivacySetting> recommendedSettings;

        private string manageScreenTitle;

        private int selectedScreenIndex;


        /// <summary>
        /// The only flag in this region that starts true; the others default to false.
        /// </summary>
        private bool showSysNewLabel = true;
        private bool isSysPrivacyFeature = false;

        /// <summary>
        /// Static, so every instance of the window reads and writes the same value.
        /// </summary>
        public static bool systemPrivacyOn = false;
        #endregion

        #region Privacy - Report
        private RecommendedPrivacyStatus systemPrivacyStatusOnReports;
        #endregion

        #endregion
    }
}
