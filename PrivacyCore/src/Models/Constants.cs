/*
 * Holds fixed names and values shared across the program: config key strings, registry names and
 * paths, table names, browser cookie paths, analytics screen and event strings, and avatar id
 * bounds and name parts. Each group is a nested static class whose field initializers run on that
 * class's own first use, not when Constants itself is touched. Almost every field is static
 * readonly, so it is set once; UpgradeURL alone is a plain static field. Several field names
 * differ from the strings they hold, so code has to go through the field rather than retype the
 * name.
 */
namespace PrivacyCore.Models
{
    public static class Constants
    {
        /// <summary>
        /// Touching any member here, MaxRetry included, runs all of this class's static
        /// initializers, so even a read of MaxRetry also reads PrivacyCore.Instance.Product to set
        /// MaxAvatarId.
        /// </summary>
        public static class AvatarConst
        {
            public static readonly int MaxRetry = 5;
            public static readonly int LastNCheck = 5;
            /// <summary>
            /// The lower id bound is 1, so an id of 0 lies outside the range from MinAvatarId to
            /// MaxAvatarId.
            /// </summary>
            public static readonly int MinAvatarId = 1;
            /// <summary>
            /// Static readonly, so this is evaluated once, when AvatarConst is first touched. A
            /// later change of product does not change it. Enum here resolves to the
            /// PrivacyCore.Models.Enum namespace, not System.Enum. For VelrarenAntiTrack the bound
            /// is 30; for every other product it is 110.
            /// </summary>
            public static readonly int MaxAvatarId = PrivacyCore.Instance.Product == Enum.Products.VelrarenAntiTrack ? 30 : 110;
            /// <summary>
            /// Holds 56 entries, indexes 0 to 55. Readonly fixes only the array reference, not its
            /// elements, so a write to an element anywhere changes that word for every later
            /// reader.
            /// </summary>
            public static readonly string[] AvatarAdjective = new string[] { "Agreeable", "Ambitious", "Brave", "Calm", "Delightful", "Eager", "Hopeful", "Faithful", "Gentle", "Happy", "Jolly", "Fierce", "Grumpy", "Mysterious", "Dazzling", "Elegant", "Beautiful", "Lit", "Better", "Careful", "Clever", "Famous", "Gifted", "Helpful", "Odd", "Powerful", "Shy", "Vast", "Echoing", "Faint", "Howling", "Melodic", "Quiet", "Rhythmic", "Screeching", "Squeaking", "Thundering", "Whispering", "Cool", "Fresh", "Sweet", "Breezy", "Cold", "Cool", "Dry", "Fluffy", "Freezing", "Sharp", "Strong", "Wooden", "Substantial", "Brazen", "Silly", "Whacky", "Whimsical", "Quick" };
            /// <summary>
            /// Holds 77 entries, indexes 0 to 76. One adjective index and one noun index give 56 ×
            /// 77 = 4,312 pairs; adding or removing a word in either array changes that count.
            /// </summary>
            public static readonly string[] AvatarNoun = new string[] { "Mountain", "Estate", "Ocean", "Building", "Companion", "Moon", "Communicator", "Photo", "Eyes", "Light", "Sun", "Suitcase", "Flower", "Movie", "Train", "Book", "Phone", "Match", "Speaker", "Clock", "Pen", "Violin", "Raft", "Snow", "Rain", "Music", "Tablecloth", "Tail", "Ship", "Hero", "Word", "Business", "Magazine", "Side", "Lid", "Power", "Hour", "Game", "Line", "Law", "Car", "Leader", "Minute", "Idea", "Identity", "Back", "Other", "Level", "Office", "Door", "Art", "Battle", "Party", "Result", "Change", "Morning", "Reason", "Research", "Moment", "Air", "Boat", "Motorcycle", "Skate", "Rink", "Map", "Cereal", "Ghost", "Cornmeal", "Anchor", "Forest", "Glacier", "Jungle", "Cliff", "Cloud", "Unity", "Drone", "Card" };
        }

        /// <summary>
        /// Most values match their field names letter for letter, but not all: AppVersion holds
        /// 'app_version', FontPath 'Fonts_Path', FFPluginPath 'FF_PluginPath', HasSuccessfulExit
        /// and the three StartAtBoot keys begin in lower case, and TrackingAttemptsBlocked_Total
        /// drops its suffix. Renaming a field leaves the string alone, but changing a string means
        /// a lookup with the new one no longer matches anything written under the old one.
        /// </summary>
        public static class ConfigKey
        {
            public static readonly string ActivationKey = "ActivationKey";
            public static readonly string ActivatedLastUpdatedOn = "ActivatedLastUpdatedOn";
            public static readonly string AllowHttpsTracking = "AllowHttpsTracking";
            /// <summary>
            /// Lower case with an underscore, unlike the field name and most other keys here.
            /// </summary>
            public static readonly string AppVersion = "app_version";
            public static readonly string BasicActivationKey = "BasicActivationKey";
            public static readonly string BasicCallout = "BasicCallout";
            public static readonly string BasicCalloutSuccess = "BasicCalloutSuccess";
            public static readonly string ClearCookiesInterval = "ClearCookiesInterval";
            /// <summary>
            /// A base key plus one key per browser with the suffixes All, CH, Edge, FF, IE and
            /// Opera; the cookie interval and schedule keys below use the same suffixes minus All.
            /// </summary>
            public static readonly string ClearDataSelectionSetting = "ClearDataSelectionSetting";
            public static readonly string ClearDataSelectionSettingAll = "ClearDataSelectionSettingAll";
            public static readonly string ClearDataSelectionSettingCH = "ClearDataSelectionSettingCH";
            public static readonly string ClearDataSelectionSettingEdge = "ClearDataSelectionSettingEdge";
            public static readonly string ClearDataSelectionSettingFF = "ClearDataSelectionSettingFF";
            public static readonly string ClearDataSelectionSettingIE = "ClearDataSelectionSettingIE";
            public static readonly string ClearDataSelectionSettingOpera = "ClearDataSelectionSettingOpera";
            public static readonly string CommandArgs = "CommandArgs";
            public static readonly string CookieClearedByWeek = "CookieClearedByWeek";
            public static readonly string CookieClearedToday = "CookieClearedToday";
            /// <summary>
            /// ClearCookiesInterval above is the one interval key with no browser suffix; these
            /// five carry CH, Edge, FF, IE and Opera, matching the ScheduleClearCookies keys.
            /// </summary>
            public static readonly string CookieClearIntervalCH = "CookieClearIntervalCH";
            public static readonly string CookieClearIntervalEdge = "CookieClearIntervalEdge";
            public static readonly string CookieClearIntervalFF = "CookieClearIntervalFF";
            public static readonly string CookieClearIntervalIE = "CookieClearIntervalIE";
            public static readonly string CookieClearIntervalOpera = "CookieClearIntervalOpera";
            public static readonly string CookiesLastCleared = "CookiesLastCleared";
            public static readonly string DWSEmailMonitor = "DWSEmailMonitor";
            public static readonly string DWSEmailMonitoringEnabled = "DWSEmailMonitoringEnabled";
            public static readonly string DWSEmailVerificationStatus = "DWSEmailVerificationStatus";
            public static readonly string DWSEpochAtVerificationEmailSent = "DWSEpochAtVerificationEmailSent";
            public static readonly string DWSFirstLoad = "DWSFirstLoad";
            public static readonly string DWSLastEmailVerified = "DWSLastEmailVerified";
            public static readonly string DWSNewIntalled = "DWSNewIntalled";
            public static readonly string EliteCallout = "EliteCallout";
            public static readonly string EliteCalloutSuccess = "EliteCalloutSuccess";
            public static readonly string EliteNagSeen = "EliteNagSeen";
            public static readonly string EnableDigitalFingerprintObfuscation = "EnableDigitalFingerprintObfuscation";
            public static readonly string EnabledSchedCookieClearing = "EnabledSchedCookieClearing";
            public static readonly string EpochAtActivation = "EpochAtActivation";
            public static readonly string EpochAtEliteActivation = "EpochAtEliteActivation";
            /// <summary>
            /// These two field names and their values begin in lower case, unlike the Epoch keys
            /// around them, so a search in capitalized form misses them.
            /// </summary>
            public static readonly string epochAtLicenseActivate = "epochAtLicenseActivate";
            public static readonly string epochAtLicenseDisabled = "epochAtLicenseDisabled";
            public static readonly string EpochAtPlusActivation = "EpochAtPlusActivation";
            public static readonly string EpochAtTrialActivate = "EpochAtTrialActivate";
            public static readonly string EpochAtTimerTrackingIDChangedAt = "EpochAtTimerTrackingIDChangedAt";
            public static readonly string EpochInstalledDate = "EpochInstalledDate";
            /// <summary>
            /// The values here contain underscores that the field names lack.
            /// </summary>
            public static readonly string FontPath = "Fonts_Path";
            public static readonly string FFPluginPath = "FF_PluginPath";
            public static readonly string FreemiumCallout = "FreemiumCallout";
            public static readonly string FreeCalloutSuccess = "FreeCalloutSuccess";
            public static readonly string FreemiumCookieClearCount = "FreemiumCookieClearCount";
            public static readonly string FreemiumNagSeen = "FreemiumNagSeen";
            public static readonly string FreemiumObfuscationCount = "FreemiumObfuscationCount";
            /// <summary>
            /// These suffixes spell EDGE and OPERA in capitals, unlike the Edge and Opera of the
            /// cookie keys, and add NetFilter, so one suffix list cannot build both key groups.
            /// </summary>
            public static readonly string GlobalFGChangesCH = "GlobalFGChangesCH";
            public static readonly string GlobalFGChangesEDGE = "GlobalFGChangesEDGE";
            public static readonly string GlobalFGChangesFF = "GlobalFGChangesFF";
            public static readonly string GlobalFGChangesIE = "GlobalFGChangesIE";
            public static readonly string GlobalFGChangesNetFilter = "GlobalFGChangesNetFilter";
            public static readonly string GlobalFGChangesOPERA = "GlobalFGChangesOPERA";
            public static readonly string GUID = "GUID";
            public static readonly string HasSeenHowTo = "HasSeenHowTo";
            /// <summary>
            /// The value begins in lower case although the field name does not.
            /// </summary>
            public static readonly string HasSuccessfulExit = "hasSuccessfulExit";
            public static readonly string InstallDate = "InstallDate";
            public static readonly string IsEliteAvailable = "IsEliteAvailable";
            public static readonly string IsFingerprintNotify = "IsFingerprintNotify";
            public static readonly string IsFreemiumAvailable = "IsFreemiumAvailable";
            public static readonly string IsSaveMySetting = "IsSaveMySetting";
            public static readonly string isEllaLioElite = "isEllaLioElite";
            public static readonly string IsTrackingNotify = "IsTrackingNotify";
            public static readonly string IsVPNToConnectAtStart = "IsVPNToConnectAtStart";
            public static readonly string IsVPNToConsider = "IsVPNToConsider";
            public static readonly string LastShownTrackingActivityID = "LastShownTrackingActivityID";
            public static readonly string LastTrackingCheck = "LastTrackingCheck";
            public static readonly string LastProtectionTime = "LastProtectionTime";
            public static readonly string LastSixDaysData = "LastSixDaysData";
            public static readonly string LastSixMonthsData = "LastSixMonthsData";
            public static readonly string LicenseType = "LicenseType";
            public static readonly string MinimizedAtStart = "MinimizedAtStart";
            public static readonly string NextTrackingIDChangeIn = "NextTrackingIDChangeIn";
            public static readonly string NotifyAboutSoftwareUpdates = "NotifyAboutSoftwareUpdates";
            public static readonly string OnBoardingSteps = "OnBoardingSteps";
            public static readonly string ResellerCalloutSuccess = "ResellerCalloutSuccess";
            public static readonly string RestoreBackupData = "RestoreBackupData";
            public static readonly string ScheduleClearCookiesCH = "ScheduleClearCookiesCH";
            public static readonly string ScheduleClearCookiesEdge = "ScheduleClearCookiesEdge";
            public static readonly string ScheduleClearCookiesFF = "ScheduleClearCookiesFF";
            public static readonly string ScheduleClearCookiesIE = "ScheduleClearCookiesIE";
            public static readonly string ScheduleClearCookiesOpera = "ScheduleClearCookiesOpera";
            public static readonly string SeeTrackingAttempts = "SeeTrackingAttempts";
            public static readonly string sent30DayEmail = "sent30DayEmail";
            public static readonly string SessionDataEncrypted = "SessionDataEncrypted";
            /// <summary>
            /// All three values begin in lower case while their field names begin in capitals.
            /// </summary>
            public static readonly string StartEllaLioAtBoot = "startEllaLioAtBoot";
            public static readonly string StartVelrarenAtBoot = "startVelrarenAtBoot";
            public static readonly string StartMIDALINAtBoot = "startMIDALINAtBoot";
            public static readonly string TempResultBrowserCookieCount = "TempResultBrowserCookieCount";
            public static readonly string TempResultBrowsingDataCleared = "TempResultBrowsingDataCleared";
            public static readonly string TempResultPrivacyScore = "TempResultPrivacyScore";
            public static readonly string TempResultTopFiveTrackingWebSites = "TempResultTopFiveTrackingWebSites";
            public static readonly string TempResultTrackingAttempt = "TempResultTrackingAttempt";
            public static readonly string TempResultWeeklyCookiesCleared = "TempResultWeeklyCookiesCleared";
            public static readonly string TotalCookiesCleared = "TotalCookiesCleared";
            public static readonly string TotalDataEncrypted = "TotalDataEncrypted";
            public static readonly string TrackignDetailsAutomatic = "TrackignDetailsAutomatic";
            /// <summary>
            /// The Chrome and Firefox values end in GoogleChrome and MozillaFirefox, the Browsers
            /// enum member names, not the short field names; so 'TrackignDetails' plus the member
            /// name GoogleChrome, MozillaFirefox or Opera equals one of these strings, while
            /// Automatic matches no member.
            /// </summary>
            public static readonly string TrackignDetailsChrome = "TrackignDetailsGoogleChrome";
            public static readonly string TrackignDetailsFirefox = "TrackignDetailsMozillaFirefox";
            public static readonly string TrackignDetailsOpera = "TrackignDetailsOpera";
            public static readonly string TrackingAttemptInterval = "TrackingAttemptInterval";
            /// <summary>
            /// The Blocked group has CurrentID, Today, Yesterday, Week, Month and Year counters
            /// plus a total; the Cleared group below has only Today, Week, Month and Year.
            /// </summary>
            public static readonly string TrackingAttemptsBlocked_CurrentID = "TrackingAttemptsBlocked_CurrentID";
            public static readonly string TrackingAttemptsBlocked_Month = "TrackingAttemptsBlocked_Month";
            public static readonly string TrackingAttemptsBlocked_Today = "TrackingAttemptsBlocked_Today";
            /// <summary>
            /// Drops the _Total suffix of its field name, so the string is the bare prefix of the
            /// six other Blocked keys and any match by prefix on it also matches them.
            /// </summary>
            public static readonly string TrackingAttemptsBlocked_Total = "TrackingAttemptsBlocked";
            public static readonly string TrackingAttemptsBlocked_Week = "TrackingAttemptsBlocked_Week";
            public static readonly string TrackingAttemptsBlocked_Year = "TrackingAttemptsBlocked_Year";
            public static readonly string TrackingAttemptsBlocked_Yesterday = "TrackingAttemptsBlocked_Yesterday";
            public static readonly string TrackingAttemptsCleared_Month = "TrackingAttemptsCleared_Month";
            public static readonly string TrackingAttemptsCleared_Today = "TrackingAttemptsCleared_Today";
            public static readonly string TrackingAttemptsCleared_Week = "TrackingAttemptsCleared_Week";
            public static readonly string TrackingAttemptsCleared_Year = "TrackingAttemptsCleared_Year";
            public static readonly string UpgradeDate = "UpgradeDate";
            public static readonly string UserEmail = "UserEmail";
            public static readonly string VPNEndpointSelected = "VPNEndpointSelected";
            public static readonly string VpnNetworkState = "VpnNetworkState";
        }

        public static class EllaLioEntryKey
        {
            public static readonly string EllaLioEntryDate = "EllaLioEntryDate";
        }

        /// <summary>
        /// Names used under HKEY_CURRENT_USER. Several products have a plain or date name plus an
        /// Epoch counterpart, such as EllaLioInstalledDate and EllaLioInstalledDateEpoch, but
        /// midalinInstalledDate has no Epoch partner here.
        /// </summary>
        public static class HKCURegistryKey
        {
            public static readonly string EllaLio = "EllaLio";
            public static readonly string EllaLioEpoch = "EllaLioEpoch";
            public static readonly string EllaLioInstalledDate = "EllaLioInstalledDate";
            public static readonly string EllaLioInstalledDateEpoch = "EllaLioInstalledDateEpoch";
            public static readonly string PrivacyGuardian = "PrivacyGuardian";
            public static readonly string PrivacyGuardianEpoch = "PrivacyGuardianEpoch";
            public static readonly string talneniaInstalledDate = "talneniaInstalledDate";
            public static readonly string talneniaInstalledDateEpoch = "talneniaInstalledDateEpoch";
            public static readonly string VelrarenIDProtection = "VelrarenIDProtection";
            public static readonly string velrarenInstalledDate = "velrarenInstalledDate";
            public static readonly string velrarenInstalledDateEpoch = "velrarenInstalledDateEpoch";
            public static readonly string AVGIDProtection = "AVGIDProtection";
            public static readonly string midalinInstalledDate = "midalinInstalledDate";

            public static readonly string MIDALINAntiTrack = "MIDALINAntiTrack";
        }

        /// <summary>
        /// Names used under HKEY_LOCAL_MACHINE. InstallDate holds the same string as
        /// ConfigKey.InstallDate, yet the two are separate fields, so changing one leaves the other
        /// as it is.
        /// </summary>
        public static class HKLMRegistryKey
        {
            public static readonly string InstallDate = "InstallDate";
            public static readonly string EllaLioInstalledDate = "EllaLioInstalledDate";
            public static readonly string PrivacyGuardianInstalledDate = "PrivacyGuardianInstalledDate";
            public static readonly string VelrarenAntiTrackPremiumInstalledDate = "VelrarenAntiTrackPremiumInstalledDate";
            public static readonly string MIDALINAntiTrackInstalledDate = "MIDALINAntiTrackInstalledDate";
        }

        public static class DBTables
        {
            public static readonly string Config = "Config";
            public static readonly string EllaLioEntries = "EllaLioEntries";
        }

        /// <summary>
        /// These paths are relative, with no drive or user folder, so each has to be joined to a
        /// base folder before it points at a file.
        /// </summary>
        public static class CookieLocations
        {
            public static readonly string ChromeGlobalCookiePath = @"Google\Chrome\User Data\Default\Cookies";
            /// <summary>
            /// Same tail as ChromeGlobalCookiePath with an Application Data folder in front, so
            /// joining both to one base folder gives two different locations.
            /// </summary>
            public static readonly string ChromeUserCookiePath = @"Application Data\Google\Chrome\User Data\Default\Cookies";

            public static readonly string OperaCookiePath = @"Opera Software\Opera Stable\Cookies";

            /// <summary>
            /// The IE and Flash entries start without a separator, unlike the Edge entries below.
            /// </summary>
            public static readonly string IECookiePath = @"Microsoft\Windows\Cookies";
            public static readonly string IEFlashSharedPath = @"Macromedia\Flash Player\#SharedObjects";
            public static readonly string IEMacromediaFlashPath = @"Macromedia\Flash Player\macromedia.com";

            /// <summary>
            /// Every Edge entry starts with a backslash, and Path.Combine treats such a string as
            /// rooted and returns it alone, dropping the earlier arguments; these values keep their
            /// base folder only when joined by plain concatenation.
            /// </summary>
            public static readonly string EdgeCookiePath = @"\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
            /// <summary>
            /// The three cookie subpaths differ only in the #!001, #!002 or absent marker between
            /// \AC and \MicrosoftEdge.
            /// </summary>
            public static readonly string EdgeOneCookiePath = @"\AC\#!001\MicrosoftEdge\Cookies";
            public static readonly string EdgeTwoCookiePath = @"\AC\#!002\MicrosoftEdge\Cookies";
            public static readonly string EdgeBaseCookiePath = @"\AC\MicrosoftEdge\Cookies";
            /// <summary>
            /// The DOMStore paths reuse the #!001 and #!002 markers of the cookie subpaths but end
            /// in User\Default\DOMStore.
            /// </summary>
            public static readonly string EdgeOneUserStore = @"\AC\#!001\MicrosoftEdge\User\Default\DOMStore";
            public static readonly string EdgeTwoUserStore = @"\AC\#!002\MicrosoftEdge\User\Default\DOMStore";
        }

        public static class ApplicationConst
        {
            /// <summary>
            /// Not readonly, unlike the other fields in this class, so any code can reassign it and
            /// every later reader sees the new value.
            /// </summary>
            public static string UpgradeURL = "https://upgrade.example";
        }

        public static class GAConfig
        {
            /// <summary>
            /// Interpolated with no placeholders, so the result equals a plain literal; it has no
            /// trailing slash, so anything appended needs its own leading slash.
            /// </summary>
            public static readonly string EndUri = $"https://www.google-analytics.com";
            /// <summary>
            /// Screen names are lower case with spaces; some equal EventCategory strings, such as
            /// 'dashboard' and 'my tracks', but they are separate fields and can drift apart.
            /// </summary>
            public static class Screenview
            {
                public static readonly string WelcomeScreen = "welcome";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Browsers = "browsers";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Reports = "reports";
                public static readonly string Reports_TrackingActivity = "reports tracking activity";
                public static readonly string Reports_FingerprintChanges = "reports fingerprint changes";
                public static readonly string Reports_PrivacyScore = "reports privacy score";
                public static readonly string MyTracks_ClearData = "clear data popup";
                public static readonly string Settings = "settings popup";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist popup";
                public static readonly string Browsers_ExtensionInstruction = "extension instruction popup";
                public static readonly string ReActivatePopup = "re-activate popup";
            }

            public static class EventCategory
            {
                public static readonly string Installation = "installation";
                public static readonly string Dashboard = "dashboard";
                public static readonly string Licensing = "licensing";
                public static readonly string MyTracks = "my tracks";
                public static readonly string Browsers = "browsers";
                public static readonly string System = "system";
            }

            public static class EventLabel
            {
                public static readonly string Click = "click";
                public static readonly string Timer = "timer";
                public static readonly string Done = "done";
            }

            public static class EventAction
            {
                public static readonly string Updates = "updates";
                /// <summary>
                /// The three activation actions are capitalized and hold spaces, unlike the
                /// lower-case actions around them, so an ordinal comparison with a lower-case form
                /// does not match.
                /// </summary>
                public static readonly string ActivationSuccess = "Activation Success";
                public static readonly string ReActivationSuccess = "ReActivation Success";
                public static readonly string ActivationFailure = "Activation Failure";
                public static readonly string ImproveMyPrivacyScore = "improve my privacy score";
                public static readonly string ClearTrackingActivity = "clear tracking activity";
                public static readonly string ClearFPChangeHistoryActivity = "clear fingerprint change history";
                public static readonly string MyTracks_ClearData = "clear data";
                public static readonly string MyTracks_OpenWhitelist = "open whitelist";
                public static readonly string Browsers_Enable = "enable";
                public static readonly string Minimize = "minimize";
                public static readonly string Hide = "hide";
                public static readonly string Close = "close";
            }
            
            /// <summary>
            /// Each failure reason has a text value and an Int partner holding a digit as a string,
            /// 3 through 6; the digits are strings, so they need parsing before any numeric use.
            /// </summary>
            public static class EventValue
            {
                public static readonly string ActivationKeyNotFound = "activation key cannot be found";
                public static readonly string ActivationKeyNotFoundInt = "3";
                public static readonly string ActivationKeyMaxActivation = "activation key already used max activations";
                public static readonly string ActivationKeyMaxActivationInt = "4";
                public static readonly string AccountDisabled = "account disabled";
                public static readonly string AccountDisabledInt = "5";
                public static readonly string ActivationFailureUnknown = "unknown";
                public static readonly string ActivationFailureUnknownInt = "6";
            }
        }

        /// <summary>
        /// Subkey paths with no hive prefix, so the hive is picked by whatever code opens them.
        /// </summary>
        public static class RegistryPath
        {
            public static readonly string VelrarenPath = @"SOFTWARE\VELRAREN Software\Velraren";
            /// <summary>
            /// WOW6432Node is the 32-bit registry view on 64-bit Windows, so each product path
            /// comes in a native and a 32-bit form.
            /// </summary>
            public static readonly string VelrarenPathWow64 = @"SOFTWARE\WOW6432Node\VELRAREN Software\Velraren";
            public static readonly string MIDALINPath = @"SOFTWARE\MIDALIN\Antivirus";
            public static readonly string MIDALINPathWow64 = @"SOFTWARE\WOW6432Node\MIDALIN\Antivirus";
            public static readonly string UninstallVelrarenTimeVersionPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";
            /// <summary>
            /// Holds a single name with no backslash, unlike the paths around it.
            /// </summary>
            public static readonly string InstallerLanguage = "InstallerLanguage";

            /// <summary>
            /// Under this path Windows keeps the user's chosen handler for http links.
            /// </summary>
            public static readonly string DefaultBrowserPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            public static readonly string DefaultSoundNotificationPath = @"AppEvents\Schemes\Apps\.Default\Notification.Default";
            public static readonly string SecureProtocolsPath = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        }

        /// <summary>
        /// Display names with spaces; apart from Opera they do not equal the Browsers enum member
        /// names, for example Google Chrome versus GoogleChrome, so that enum's ToString cannot
        /// match them directly.
        /// </summary>
        public static class BrowsersStatic
        {
            public static readonly string Chrome = "Google Chrome";
            public static readonly string Firefox = "Mozilla Firefox";
            public static readonly string Opera = "Opera";
            public static readonly string IE = "Internet Explorer";
            public static readonly string Edge = "Microsoft Edge";
        }
    }
}
