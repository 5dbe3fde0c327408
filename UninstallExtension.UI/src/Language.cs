/*
 * Maps each supported language to a fixed integer code and attaches a display name through
 * DescriptionAttribute, which must be read by reflection because ToString returns the member name.
 */
using System.ComponentModel;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Values are set explicitly, so they are not sequential and declaration order does not matter;
    /// casting an integer outside this set gives an unnamed value with no Description.
    /// </summary>
    public enum Language
    {
        [Description("Arabic")]
        Arabic = 1025,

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

        /// <summary>
        /// Declared after Finnish although its value, 1034, is lower than Finnish's 1035, so
        /// sorting by value puts it first.
        /// </summary>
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
        Chinese = 2052,
    }
}
