
/*
 * Holds the application's shared constants as nested static classes under one static class: IPM
 * timing and codes, analytics screen and event strings, registry paths, browser identifiers,
 * notification names and the names of stored configuration keys, plus two enums. There is no logic
 * here. A few values are built from others when their class is first used, such as the launch URLs
 * in ApplicationConst, which join IPMConfig.IPMUrl and IPMConfig.p_pro into a query string. Fields
 * marked readonly or const are fixed, but the plain static fields can be reassigned by any code at
 * runtime, and every reader then sees the new value.
 */
namespace dravoVik.ModelHelper
{
    public static class Constants
    {
        /// <summary>
        /// This holds a value, while ConfigKey.SystemPrivacyDataVersion below is only the name of a
        /// stored setting. The field is not readonly, so code can overwrite it at runtime.
        /// </summary>
        public static string SystemPrivacyDataVersion = "1.0.0.3";

        #region IPM Config

        /// <summary>
        /// Groups the IPM base address, waits, retry limits, stored-key names and numeric codes.
        /// Other classes read these fields: p_pro feeds the ApplicationConst URLs and elmWindow
        /// feeds IPMCustomElement, so editing them changes those values as well.
        /// </summary>
        public static class IPMConfig
        {
            public static readonly string IPMUrl = "https://ipm-provider.example/";
            /// <summary>
            /// Only IterationIPMWait states its unit. Its 86400 equals 1440 minutes × 60, so it is
            /// counted in seconds. The other waits are bare integers with no unit given here.
            /// </summary>
            public static readonly int LaunchWait = 300;
            public static readonly int SleepWait = 300;
            public static readonly int ExceptionWait = 300;
            public static readonly int NoInternetWait = 600;
            /// <summary>
            /// The two retry limits are separate fields that happen to share the value 5, so
            /// changing one does not change the other.
            /// </summary>
            public static readonly int MaxTryOnException = 5;
            public static readonly int MaxTryOnNoInternet = 5;
            public static readonly int IterationIPMWait = 86400; //1440 mins (24 hrs)
            /// <summary>
            /// These five strings are names of stored settings, not times. Code that reads or
            /// writes an epoch must use exactly these texts, or it will find nothing under the key.
            /// </summary>
            public static readonly string epochAtInstall = "epochAtInstall";
            public static readonly string epochForNextIPM = "epochForNextIPM";
            public static readonly string epochAtLastIPM = "epochAtLastIPM";
            public static readonly string epochAtLicenseActivate = "epochAtLicenseActivate";
            public static readonly string epochAtLicenseDisabled = "epochAtLicenseDisabled";
            public static readonly int p_atlt = 0; //pod = 0 for Antitrack
            /// <summary>
            /// actionRedirectWebsite has the same value as the action=2 written literally in the
            /// ApplicationConst URLs. Those URLs do not reference this field, so changing it leaves
            /// them as they are.
            /// </summary>
            public static readonly int actionOnlineContent = 1;
            public static readonly int actionRedirectWebsite = 2;
            public static readonly int p_pro = 91;
            /// <summary>
            /// These element codes are plain integers. elmWindow (234) is also the value of
            /// IPMCustomElement.Browsers_enable_fingerprint_change.
            /// </summary>
            public static readonly int elmNag = 2;
            public static readonly int elmToaster = 85;
            public static readonly int elmWindow = 234;
        }

        #endregion

        #region GA Config

        /// <summary>The IPM elements that the dashboard opens by name.</summary>
        public static class IPMCustomElement
        {
            /// <summary>
            /// Copied from IPMConfig.elmWindow when this class is first initialized, so it is 234
            /// and follows any edit to elmWindow.
            /// </summary>
            public static readonly int Browsers_enable_fingerprint_change = IPMConfig.elmWindow;
        }

        /// <summary>The -destination= values of a command, as ViewMore dispatches them.</summary>
        public static class ViewMoreDestination
        {
            /// <summary>
            /// These are const and not static readonly, so they can serve as case labels in a
            /// switch. They are also copied into any code that references them when that code is
            /// compiled, so a changed value needs that code to be rebuilt.
            /// </summary>
            public const string settings = "settings";
            public const string dashboard = "dashboard";
            public const string mytracks = "mytracks";
            public const string cookiewhitelist = "cookiewhitelist";
            public const string browsers = "browsers";
            public const string systemprivacy = "systemprivacy";
            /// <summary>
            /// The member names mix cases, but every value is lowercase, so matching works on the
            /// value text. For example, TrackingID is the string "trackingid".
            /// </summary>
            public const string TrackingActivity = "trackingactivity";
            public const string reportstrackingactivity = "reportstrackingactivity";
            public const string reportsfingerprintchanges = "reportsfingerprintchanges";
            public const string TrackingID = "trackingid";
            public const string reportsprivacyscore = "reportsprivacyscore";
        }

        /// <summary>
        /// Collects the analytics endpoint, the tracking ID, the protocol version and the
        /// application name, and nests the string sets used for screen views and events. Although
        /// the region is named GA Config, the two classes above it also sit in that region.
        /// </summary>
        public static class GAConfig
        {
            public static readonly string EndUri = "https://www.google-analytics.com";
            public static readonly string TrackingID = "UA-XXXXXXXX-X";
            public static readonly string ProtocolVersion = "1";
            public static readonly string ApplicationName = "Velraren AntiTrack Premium";

            /// <summary>
            /// The hit types are plain strings chosen by the caller, one for screen views and one
            /// for events.
            /// </summary>
            public static readonly string Hittype_Screenview = "screenview";
            public static readonly string Hittype_Event = "event";
            /// <summary>
            /// IsProduction is the string "1" and not a bool, so it can go straight into text
            /// without conversion.
            /// </summary>
            public static readonly string IsProduction = "1";

            /// <summary>
            /// The screen names are lowercase and some contain spaces. Several popups end in
            /// "popup", and the system privacy screens share the "system privacy" prefix.
            /// </summary>
            public static class Screenview
            {
                public static readonly string WelcomeScreen = "welcome";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Browsers = "browsers";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Reports_TrackingActivity = "reports tracking activity";
                public static readonly string Reports_FingerprintChanges = "reports fingerprint changes";
                public static readonly string Reports_PrivacyScore = "reports privacy score";
                public static readonly string MyTracks_ClearData = "clear data popup";
                public static readonly string Settings = "settings popup";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist popup";
                public static readonly string Browsers_ExtensionInstruction = "extension instruction popup";
                public static readonly string ReActivatePopup = "re-activate popup";
                public static readonly string SystemPrivacy = "system privacy";
                public static readonly string SystemPrivacy_Welcome = "system privacy welcome";
                public static readonly string SystemPrivacy_Step1 = "system privacy step1";
                public static readonly string SystemPrivacy_Step2 = "system privacy step2";
                public static readonly string SystemPrivacy_Step3 = "system privacy step3";
                public static readonly string System_Restart_Popup = "system restart popup";
                public static readonly string SystemPrivacy_Dashboard = "system privacy dashboard";
                public static readonly string SystemPrivacy_Preferences_Popup = "system privacy preferences popup";
                public static readonly string System_Revert_Popup = "system revert popup";
            }

            /// <summary>
            /// The category texts are lowercase words. Some reuse the same text as a Screenview
            /// entry; for example, Dashboard is "dashboard" in both.
            /// </summary>
            public static class EventCategory
            {
                public static readonly string Installation = "installation";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Licensing = "licensing";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Browsers = "browsers";
                public static readonly string Uninstall = "uninstall";
                public static readonly string Reports = "reports";
                public static readonly string System = "system";
                public static readonly string Setup = "setup";
                public static readonly string Restart = "restart";
                public static readonly string Preferences = "preferences";
                public static readonly string Revert = "revert";
            }

            /// <summary>
            /// Three fixed label texts. Click and Timer are separate values, so an event can say
            /// whether it came from a click or a timer.
            /// </summary>
            public static class EventLabel
            {
                public static readonly string Click = "click";
                public static readonly string Timer = "timer";
                public static readonly string Done = "done";
            }

            /// <summary>
            /// Most action texts are lowercase, but the three activation results and Cancel begin
            /// with capital letters. The text is used as written, so a case change produces a
            /// different string.
            /// </summary>
            public static class EventAction
            {
                public static readonly string Updates = "updates";
                public static readonly string ActivationSuccess = "Activation Success";
                public static readonly string ReActivationSuccess = "ReActivation Success";
                public static readonly string ActivationFailure = "Activation Failure";
                public static readonly string ImproveMyPrivacyScore = "improve my privacy score";
                public static readonly string ClearTrackingActivity = "clear tracking activity";
                public static readonly string ClearFPChangeHistoryActivity = "clear fingerprint change history";
                public static readonly string License_BuyNow = "buy now";
                public static readonly string License_ActivateNow = "activate now";
                public static readonly string License_Confirmed = "confirmed";
                public static readonly string MyTracks_ClearData = "clear data";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist";
                public static readonly string Browsers_Enable = "enable";
                public static readonly string Browsers_Disable = "disable";
                public static readonly string Start_Improving_Now = "start improving now";
                public static readonly string Next_Step = "next step";
                public static readonly string Apply_Settings_And_Restart_PC = "apply settings and restart pc";
                public static readonly string Back = "back";
                public static readonly string Yes = "yes";
                public static readonly string No = "no";
                public static readonly string Need_Help = "need help";
                public static readonly string Manage_All_Preferences = "manage all preferences";
                public static readonly string Apply_Changes_And_Restart_PC = "apply changes and restart pc";
                public static readonly string Revert_All_Changes = "revert all changes";
                public static readonly string Cancel = "Cancel";
                public static readonly string Save_And_Apply = "save and apply";
                public static readonly string Recommended_Expand = "recommended expand";
                public static readonly string Recommended_Collapse = "recommended collapse";
                public static readonly string OperatingSystem_Expand = "operating system expand";
                public static readonly string OperatingSystem_Collapse = "operating system collapse";
                public static readonly string Network_Expand = "network expand";
                public static readonly string Network_Collapse = "network collapse";
                public static readonly string MyPrivacy_Expand = "my privacy expand";
                public static readonly string MyPrivacy_Collapse = "my privacy collapse";
                public static readonly string InternetExplorer_Expand = "internet explorer expand";
                public static readonly string InternetExplorer_Collapse = "internet explorer collapse";
                public static readonly string Apps_Expand = "apps expand";
                public static readonly string Apps_Collapse = "apps collapse";
                public static readonly string Minimize = "minimize";
                public static readonly string Hide = "hide";
                public static readonly string Close = "close";
            }

            /// <summary>
            /// Each failure reason comes as a pair: a text and a numeric code held as a string,
            /// numbered "0" to "6" in declaration order. For example, ActivationKeyNotFound goes
            /// with ActivationKeyNotFoundInt, "3", and AccountDisabled goes with "5".
            /// </summary>
            public static class EventValue
            {
                public static readonly string BadFormatting = "bad formatting";
                public static readonly string BadFormattingInt = "0";

                public static readonly string ActivationKeySpace = "activation key contains space";
                public static readonly string ActivationKeySpaceInt = "1";

                public static readonly string O_InsteadOf_0 = "O instead of 0";
                public static readonly string O_InsteadOf_0Int = "2";

                public static readonly string ActivationKeyNotFound = "activation key cannot be found";
                public static readonly string ActivationKeyNotFoundInt = "3";

                public static readonly string ActivationKeyMaxActivation = "activation key already used max activations";
                public static readonly string ActivationKeyMaxActivationInt = "4";

                public static readonly string AccountDisabled = "account disabled";
                public static readonly string AccountDisabledInt = "5";

                public static readonly string ActivationFailureUnknown = "unknown";
                /// <summary>
                /// "6" is the highest code of the pairs. Adding a reason would mean choosing the
                /// next string, "7".
                /// </summary>
                public static readonly string ActivationFailureUnknownInt = "6";
            }
        }

        #endregion

        #region AppSetting Config

        /// <summary>
        /// Every field here is plain static and not readonly, so startup code can overwrite these
        /// defaults and all readers then see the new values.
        /// </summary>
        public static class AppSettingsConfig
        {
            /// <summary>
            /// Defaults to false. ConfigKey.debugLogging holds the same text, "debugLogging", as
            /// the name of the stored setting.
            /// </summary>
            public static bool debugLogging = false;
            /// <summary>
            /// 10000 milliseconds is 10 seconds.
            /// </summary>
            public static int ObfuscationDelayInMilliseconds = 10000;
            public static string MagicWord = "MAGIC_WORD_PLACEHOLDER";
        }

        #endregion

        #region LocalAppDataFolder

        /// <summary>
        /// Both paths start as empty strings. Any reader sees an empty path until something assigns
        /// them, so combining them with a file name before that yields a relative path.
        /// </summary>
        public static class LocalAppDataFolder
        {
            public static string LocalAppDataVelrarenPath = "";
            public static string LocalAppDataPath = "";
        }

        #endregion

        #region Browsers

        /// <summary>
        /// These are display names. The TrackignDetails keys in ConfigKey use the same names with
        /// the space removed; for example, "Google Chrome" becomes "TrackignDetailsGoogleChrome".
        /// </summary>
        public static class BrowsersStatic
        {
            public static readonly string Chrome = "Google Chrome";
            public static readonly string Firefox = "Mozilla Firefox";
            public static readonly string Opera = "Opera";
            public static readonly string IE = "Internet Explorer";
            public static readonly string Edge = "Microsoft Edge";
        }

        #endregion

        #region RegistryPath

        /// <summary>
        /// The paths name no registry hive, so the code that opens them picks the root key.
        /// DefaultBrowserPath and DefaultSoundNotificationPath are per-user paths under
        /// HKEY_CURRENT_USER.
        /// </summary>
        public static class RegistryPath
        {
            /// <summary>
            /// UninstallPath ends with a backslash and UninstallPathWow64 does not, so joining a
            /// subkey name onto each one needs different handling.
            /// </summary>
            public static readonly string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            /// <summary>
            /// The Wow6432Node variants address the 32-bit view of SOFTWARE on 64-bit Windows. A
            /// caller that runs there may check both forms.
            /// </summary>
            public static readonly string UninstallPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            public static readonly string UninstallVelrarenPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalteNex";
            public static readonly string UninstallVelrarenPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\CalteNex";
            public static readonly string UninstallVelrarenConfigPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalteNex\Config";
            public static readonly string UninstallVelrarenConfigPathWow64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\CalteNex\Config";
            public static readonly string VelrarenPath = @"SOFTWARE\VELRAREN Software\Velraren";
            /// <summary>
            /// Registry key names are case-insensitive, so "WOW6432Node" and "Software" find the
            /// same keys as "Wow6432Node" and "SOFTWARE".
            /// </summary>
            public static readonly string VelrarenPathWow64 = @"SOFTWARE\WOW6432Node\VELRAREN Software\Velraren";
            public static readonly string UninstallVelrarenTimeVersionPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";
            /// <summary>
            /// This is a value name to read inside a key, not a key path.
            /// </summary>
            public static readonly string InstallerLanguage = "InstallerLanguage";
            /// <summary>
            /// The UserChoice key under this path holds the ProgId of the default http handler.
            /// That ProgId is what the BrowserKeys values are compared with.
            /// </summary>
            public static readonly string DefaultBrowserPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            public static readonly string DefaultSoundNotificationPath = @"AppEvents\Schemes\Apps\.Default\Notification.Default";
        }

        #endregion

        #region Browser Keys

        /// <summary>
        /// These values are ProgId strings and not display names. Each browser here has a matching
        /// entry in BrowsersStatic.
        /// </summary>
        public static class BrowserKeys
        {
            public static readonly string Google = "ChromeHTML";
            public static readonly string Firefox = "FirefoxURL";
            public static readonly string Edge = "AppXq0fevzme2pys62n3e0fbqa7peapykr8v";
            public static readonly string IE = "IE.HTTP";
            public static readonly string Opera = "OperaStable";
        }

        #endregion

        #region Notification Names
        /// <summary>
        /// Holds notification names, a command-line flag and addresses. None of the fields is
        /// readonly, so any code can replace them at runtime.
        /// </summary>
        public static class ApplicationConst
        {
            public static string FingerprintChanged = "FingerprintChanged";
            /// <summary>
            /// Unlike the names around it, this is a command-line flag with a leading dash.
            /// </summary>
            public static string IsToRestart = "-restart";
            public static string FingerprintRestored = "FingerprintRestored";
            public static string TrackingActivity = "TrackingActivity";
            public static string BrowserAlreadyOpen = "BrowserAlreadyOpen";
            public static string PrivacyAtRisk = "PrivacyAtRisk";
            /// <summary>
            /// Built when the class is first used: with p_pro = 91, it is IPMUrl followed by
            /// "?action=2&amp;p_elm=202&amp;p_lng=en&amp;p_pro=91&amp;p_vep=1&amp;p_scr=279". Only
            /// p_pro comes from a field; the other parameters are literal text.
            /// </summary>
            public static string VelrarenLaunchUrl1 = Constants.IPMConfig.IPMUrl + "?action=2&p_elm=202&p_lng=en&p_pro=" + Constants.IPMConfig.p_pro + "&p_vep=1&p_scr=279";
            /// <summary>
            /// Same base query as VelrarenLaunchUrl1 with a different p_scr and a "#fingerprint"
            /// fragment; the fragment stays on the client and is never sent to the server.
            /// </summary>
            public static string VelrarenLaunchUrl2 = Constants.IPMConfig.IPMUrl + "?action=2&p_elm=202&p_lng=en&p_pro=" + Constants.IPMConfig.p_pro + "&p_vep=1&p_scr=276#fingerprint";
            /// <summary>
            /// Shares the p_scr of VelrarenLaunchUrl2 and differs from it only by the
            /// "#disabled_account" fragment.
            /// </summary>
            public static string VelrarenRenewSubscription = Constants.IPMConfig.IPMUrl + "?action=2&p_elm=202&p_lng=en&p_pro=" + Constants.IPMConfig.p_pro + "&p_vep=1&p_scr=276#disabled_account";
            /// <summary>
            /// A fixed help address, but not readonly like the rest of this class.
            /// </summary>
            public static string PrivacyDashboardHelpLink = "https://support.example/en-us/article/278/";
        }
        #endregion

        #region ConfigKeys

        /// <summary>
        /// Mostly names under which settings are stored, but some members hold literal data
        /// instead: the extension IDs, the two extension store addresses and the Opera extension
        /// file name.
        /// </summary>
        public static class ConfigKey
        {
            public static readonly string debugLogging = "debugLogging";
            public static readonly string FreeCalloutSuccess = "FreeCalloutSuccess";
            public static readonly string BasicCalloutSuccess = "BasicCalloutSuccess";
            public static readonly string EliteCalloutSuccess = "EliteCalloutSuccess";
            public static readonly string InstallDate = "InstallDate";
            public static readonly string GlobalFGChangesNetFilter = "GlobalFGChangesNetFilter";
            public static readonly string EnabledSchedCookieClearing = "EnabledSchedCookieClearing";
            /// <summary>
            /// An extension identifier used as a value. Its text also appears inside
            /// ChromeExtensionPath.
            /// </summary>
            public static readonly string ChromeExtensionID = "ppdidpcihajhihmghhhkfnpklgdehold";
            public static readonly string OperaExtensionID = "hobcllbcilkbkljbglenajdgjcbogccc";
            public static readonly string OperaExtensionPath = "https://addons.opera.com/en/extensions/details/1a57624b000161f74983dd933061688e4e43b44d/";
            public static readonly string OperaExtensionName = "CalteNex_Opera.nex";
            public static readonly string FirefoxExtensionID = "antitrack@velraren.com.xpi";
            public static readonly string IsFingerprintNotify = "IsFingerprintNotify";
            public static readonly string IsTrackingNotify = "IsTrackingNotify";
            /// <summary>
            /// The stored text begins with a lowercase letter while the member name does not.
            /// Lookups use the text, so the member name does not decide the key.
            /// </summary>
            public static readonly string StartVelrarenAtBoot = "startVelrarenAtBoot";
            public static readonly string ActivationKey = "ActivationKey";
            /// <summary>
            /// The member name and the stored key differ: the key is "at_corrId".
            /// </summary>
            public static readonly string At_CorrelationID = "at_corrId";
            public static readonly string MinimizedAtStart = "MinimizedAtStart";
            /// <summary>
            /// Like StartVelrarenAtBoot, the key text here is lowercase at the start.
            /// </summary>
            public static readonly string HasSuccessfulExit = "hasSuccessfulExit";
            public static readonly string ChromeExtensionPath = "https://chrome.google.com/webstore/detail/velraren-antitrack-premium/ppdidpcihajhihmghhhkfnpklgdehold?authuser=0";
            public static readonly string HasSeenHowTo = "HasSeenHowTo";
            public static readonly string FontPath = "Fonts_Path";
            public static readonly string FFPluginPath = "FF_PluginPath";
            public static readonly string IsSaveMySetting = "IsSaveMySetting";
            public static readonly string ClearDataSelectionSetting = "ClearDataSelectionSetting";            
            public static readonly string LastShownTrackingActivityID = "LastShownTrackingActivityID";
            public static readonly string PrivacySettingsInterval = "PrivacySettingsInterval";
            public static readonly string TrackingAttemptInterval = "TrackingAttemptInterval";
            public static readonly string NotifySystemPrivacySettingsOn = "NotifySystemPrivacySettingsOn";
            /// <summary>
            /// The key text has no "_Total" suffix, so the running total is stored as
            /// "TrackingAttemptsBlocked".
            /// </summary>
            public static readonly string TrackingAttemptsBlocked_Total = "TrackingAttemptsBlocked";
            public static readonly string TrackingAttemptsBlocked_Year = "TrackingAttemptsBlocked_Year";
            public static readonly string TrackingAttemptsBlocked_Month = "TrackingAttemptsBlocked_Month";
            public static readonly string TrackingAttemptsBlocked_Week = "TrackingAttemptsBlocked_Week";
            public static readonly string TrackingAttemptsBlocked_Today = "TrackingAttemptsBlocked_Today";
            public static readonly string TrackingAttemptsBlocked_CurrentID = "TrackingAttemptsBlocked_CurrentID";
            /// <summary>
            /// Each key joins the prefix "TrackignDetails" with a BrowsersStatic name minus its
            /// space. The stored texts carry the same spelling as the member names, so a key with a
            /// different spelling would not match.
            /// </summary>
            public static readonly string TrackignDetailsChrome = "TrackignDetailsGoogleChrome";
            public static readonly string TrackignDetailsFirefox = "TrackignDetailsMozillaFirefox";
            public static readonly string TrackignDetailsOpera = "TrackignDetailsOpera";
            public static readonly string TrackignDetailsAutomatic = "TrackignDetailsAutomatic";
            /// <summary>
            /// The cleared counters have Year, Month, Week and Today keys. Unlike the blocked
            /// counters above, they have no total or CurrentID key.
            /// </summary>
            public static readonly string TrackingAttemptsCleared_Year = "TrackingAttemptsCleared_Year";
            public static readonly string TrackingAttemptsCleared_Month = "TrackingAttemptsCleared_Month";
            public static readonly string TrackingAttemptsCleared_Week = "TrackingAttemptsCleared_Week";
            public static readonly string TrackingAttemptsCleared_Today = "TrackingAttemptsCleared_Today";
            public static readonly string CookiesLastCleared = "CookiesLastCleared";
            public static readonly string TotalCookiesCleared = "TotalCookiesCleared";
            /// <summary>
            /// There is one cookie-clearing interval key per browser, five in all. These match the
            /// five GlobalFGChanges keys below, which have an extra network-filter key above.
            /// </summary>
            public static readonly string CookieClearIntervalIE = "CookieClearIntervalIE";
            public static readonly string CookieClearIntervalEdge = "CookieClearIntervalEdge";
            public static readonly string CookieClearIntervalCH = "CookieClearIntervalCH";
            public static readonly string CookieClearIntervalFF = "CookieClearIntervalFF";
            public static readonly string CookieClearIntervalOpera = "CookieClearIntervalOpera";
            public static readonly string GlobalFGChangesCH = "GlobalFGChangesCH";
            public static readonly string GlobalFGChangesFF = "GlobalFGChangesFF";
            public static readonly string GlobalFGChangesOPERA = "GlobalFGChangesOPERA";
            public static readonly string GlobalFGChangesEDGE = "GlobalFGChangesEDGE";
            public static readonly string GlobalFGChangesIE = "GlobalFGChangesIE";
            public static readonly string CookieClearedByWeek = "CookieClearedByWeek";
            /// <summary>
            /// Names for stored intermediate results, one per figure shown in reports.
            /// </summary>
            public static readonly string TempResultTopFiveTrackingWebSites = "TempResultTopFiveTrackingWebSites";
            public static readonly string TempResultTrackingAttempt = "TempResultTrackingAttempt";
            public static readonly string TempResultBrowsingDataCleared = "TempResultBrowsingDataCleared";
            public static readonly string TempResultPrivacyScore = "TempResultPrivacyScore";
            public static readonly string TempResultBrowserCookieCount = "TempResultBrowserCookieCount";
            public static readonly string TempResultWeeklyCookiesCleared = "TempResultWeeklyCookiesCleared";
            public static readonly string AllowHttpsTracking = "AllowHttpsTracking";
            public static readonly string CommandArgs = "CommandArgs";

            //System Privacy
            public static readonly string SystemPrivacyState = "SystemPrivacyState";
            /// <summary>
            /// Names the stored setting. The version value itself is
            /// Constants.SystemPrivacyDataVersion.
            /// </summary>
            public static readonly string SystemPrivacyDataVersion = "SystemPrivacyDataVersion";
            public static readonly string SysPrivacyLabelEpoch = "SysPrivacyLabelEpoch";

            public static readonly string ResetOnLicenseExpire = "ResetOnLicenseExpire";

            //sp_engagement
            public static readonly string SpEngagementIpmConfig = "SpEngagementIpmConfig";
        }
        #endregion

        #region Dictionary
        /// <summary>
        /// Holds one application-wide language resource dictionary.
        /// </summary>
        public static class Dictionary
        {
            /// <summary>
            /// A static field with no initializer, so it is null until assigned. Code that reads it
            /// earlier must handle null.
            /// </summary>
            public static System.Windows.ResourceDictionary LanguageDictionary;
        }
        #endregion
    }

    /// <summary>
    /// Holds two enums whose members carry Description attributes. Code can read these through
    /// reflection to get a display text for a value.
    /// </summary>
    public class EnumHelper
    {
        public enum PrivacyScore
        {
            /// <summary>
            /// Each Description repeats the member name. The explicit values 0 to 2 fix the order
            /// Low &lt; Medium &lt; High, so a stored number keeps its meaning only if the members
            /// are not renumbered.
            /// </summary>
            [System.ComponentModel.Description("Low")]
            Low = 0,
            [System.ComponentModel.Description("Medium")]
            Medium = 1,
            [System.ComponentModel.Description("High")]
            High = 2
        }

        public enum velrarenVersion
        {
            /// <summary>
            /// The values run from 0 to 3 and increase from unlicensed to Basic. Each has an
            /// explicit number, so inserting a member cannot shift the existing ones, and stored
            /// integers still map back to the same level.
            /// </summary>
            [System.ComponentModel.Description("Unlicensed")]
            Unlicensed = 0,
            [System.ComponentModel.Description("FreeLimited")]
            FreeLimited = 1,
            [System.ComponentModel.Description("FreeUnlimited")]
            FreeUnlimited = 2,
            [System.ComponentModel.Description("Basic")]
            Basic = 3,
        }
    }
}
