/*
 * Languages with fixed numeric values and display text in Description attributes; ToString returns
 * the member name, so that text has to be read through reflection.
 */
using System.ComponentModel;

namespace PrivacyCore.Models.Enum
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum Language
    {
        [Description("Arabic")]
        Arabic = 1025, // Arabic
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
        /// Declared after Finnish but valued 1034, below Finnish's 1035; Enum.GetValues sorts by
        /// value, so it yields Spanish before Finnish.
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
        /// <summary>
        /// The member name omits the region shown in the description, so ToString gives Portuguese
        /// while the description reads Portuguese (Brazil).
        /// </summary>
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
}
