/*
 * License tiers numbered 0 to 5 in declaration order, with Unlicensed last.
 */
namespace PrivacyCore.Models.Enum
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum License
    {
        FreeLimited,
        FreeUnlimited,
        Basic,
        Plus,
        Elite,
        Unlicensed
    }
}
