/*
 * Named constants for user actions, supported browsers and product variants, each using default
 * zero-based values except one alias.
 */
namespace AntiTrackNativeHelper.Model
{
    public enum ActionEnum
    {
        IconClicked,
        OpenTrackOFF, 
        OpenAntiTrack,
        OpenTrackOFFSettings,
        TurnOnProtection,
        ChangeFingerprint,
        ViewAllTrackers,
        ViewAllFingerprintChanges,
        AddCookieWhitelist,
        RemoveCookieWhitelist,
        ClearSelectedData
    }

    public enum Browser
    {
        GoogleChrome,
        MozillaFirefox,
        Opera,
        Edge,
        IE
    }
    /// <summary>
    /// EllaLio takes an earlier member's value, so both names compare equal.
    /// </summary>
    public enum Product { VelrarenAntiTrack, MIDALINAntiTrack,TrackOFF, VelrarenOnlineSecurity, EllaLio = TrackOFF }
}
