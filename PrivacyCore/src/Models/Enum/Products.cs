/*
 * Products numbered 0 to 5 by position; Constants compares against VelrarenAntiTrack to size
 * avatar ids.
 */
namespace PrivacyCore.Models.Enum
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum Products
    {
        EllaLio,
        talneniaPrivacyGuardian,
        VelrarenAntiTrack,
        MIDALINAntiTrack,
        EvviriaPrivacyProtector,
        PrivaVik
    }
}
