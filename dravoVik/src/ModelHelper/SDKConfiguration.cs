using Microsoft.Win32;

namespace velraren_sdk.sdk
{
    /// <summary>
    /// Where the licence state values (p_atlst, p_tos, p_atlex, ...) live: the per-user
    /// APTimenVersion key, the same key velrarenHelper.GetLicenseVersion reads them from.
    /// </summary>
    public static class SDKConfiguration
    {
        public static RegistryKey HklmConfig => Registry.CurrentUser.CreateSubKey(dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
    }
}
