/*
 * Enumerations shared by the model and by converters such as SchedulerVisibility. They cover
 * interval choices for tracking, privacy-setting checks and scheduling, status and notification
 * kinds, UI languages, wizard steps and popup identities. Several enums hold values that encode a
 * quantity rather than a position, so editing a number changes the interval it stands for, not
 * just a label. Description attributes on the language and step enums hold text that can differ
 * from the member name.
 */
using System.ComponentModel;

namespace dravoVik.ModelHelper
{
    /// <summary>
    /// Attempt members store the attempt count times 1000 (EveryTenAttempts = 10,000), while hour
    /// members store plain hours (EverySixHours = 6). The smallest attempt value is 1000 and the
    /// largest hour value is 6, so the two kinds do not collide.
    /// </summary>
    public enum TrackingAttemptFrequency
    {
        EveryHundredAttempts = 100 * 1000,
        EveryFiftyAttempts = 50 * 1000,
        EveryThirtyAttempts = 30 * 1000,
        EveryTwentyAttempts = 20 * 1000,
        EveryTenAttempts = 10 * 1000,
        EveryOneAttempt = 1000,
        EverySixHours = 6,
        EveryFourHours = 4,
        EveryHour = 1,
        Never = 0
    }

    public enum PrivacySettingsFrequency
    {
        /// <summary>
        /// Each interval equals its span in seconds, e.g. EveryDay = 24*60*60 = 86,400; Instantly
        /// is 30 and Never is 0.
        /// </summary>
        EveryWeek = 7 * 24 * 60 * 60,
        EveryDay = 24 * 60 * 60,
        EveryTwelveHours = 12 * 60 * 60,
        EverySixHours = 6 * 60 * 60,
        Every3Hours = 3 * 60 * 60,
        EveryHour = 60 * 60,
        Instantly = 30,
        Never = 0
    }

    public enum SchedulerOptions
    {
        /// <summary>
        /// Values count hours, so EveryWeek is 7*24 = 168 and EveryDay is 24.
        /// </summary>
        EveryWeek = 7 * 24,
        EveryDay = 24,
        EveryTwelveHours = 12,
        EverySixHours = 6,
        Every3Hours = 3,
        EveryHour = 1,
        Never = 0
    }

    public enum SchedulerStatus
    {
        Off,
        Partial,
        Complete
    }

    public enum PrivacyNotify
    {
        ManagePermission,
        None,
        RestartSystem

    }

    /// <summary>
    /// Values are Windows locale identifiers, e.g. 1033 for English and 2052 for Chinese, and
    /// Description holds the display name; Portuguese is the Brazilian locale 1046.
    /// </summary>
    public enum velrarenLanguages
    {
        [Description("Chinese (Traditional)")]
        ChineseTraditional = 1028,
        [Description("Czech")]
        Czech = 1029,
        [Description("Danish")]
        Danish = 1030,
        [Description("German")]
        German = 1031,
        [Description("English")]
        English = 1033,
        [Description("Finnish")]
        Finnish = 1035,
        [Description("Spanish")]
        Spanish = 1034,
        [Description("French")]
        French = 1036,
        [Description("Hungarian")]
        Hungarian = 1038,
        [Description("Italian")]
        Italian = 1040,
        [Description("Japanese")]
        Japanese = 1041,
        [Description("Korean")]
        Korean = 1042,
        [Description("Dutch")]
        Dutch = 1043,
        [Description("Norwegian")]
        Norwegian = 1044,
        [Description("Polish")]
        Polish = 1045,
        [Description("Portuguese (Brazil)")]
        Portuguese = 1046,
        [Description("Russian")]
        Russian = 1049,
        [Description("Slovak")]
        Slovak = 1051,
        [Description("Swedish")]
        Swedish = 1053,
        [Description("Turkish")]
        Turkish = 1055,
        [Description("Chinese")]
        Chinese = 2052
    }

    public enum SystemPrivacyState
    {
        /// <summary>
        /// Members take ordinals 0 to 5 in declared order; Welcome and Setup carry descriptions
        /// ("WelcomeScreen", "Setup Screen") that differ from their names.
        /// </summary>
        [Description("WelcomeScreen")]
        Welcome,
        [Description("StepOne")]
        StepOne,
        [Description("StepTwo")]
        StepTwo,
        [Description("StepThree")]
        StepThree,
        [Description("Setup Screen")]
        Setup,
        [Description("Complete")]
        Complete
    }

    public enum RecommendedPrivacyStatus
    {
        On,
        Off,
        Changed
    }

    public enum PopupWindows
    {
        PrivacySettings,
        AllPreferences,
        ManageRecScreen,
        SysPrivacyFeature,
        SettingChangedPopup
    }

    /// <summary>
    /// SchedulerVisibility.ConvertBack picks these members by array position, not by their values,
    /// so reordering them here does not change its mapping.
    /// </summary>
    public enum SchedulerType
    {
        Scheduled,
        Manual
    }
}
