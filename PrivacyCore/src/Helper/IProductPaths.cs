namespace PrivacyCore.Helper
{
    /// <summary>
    /// The per-product registry and file locations that RegistryHelper and WhitelistHelper read.
    /// Generic supplies them here; another program can pass its own product helper.
    /// </summary>
    public interface IProductPaths
    {
        string GetHKCUPath();
        string GetHKLMWow64Path();
        string GetHKLMPath();
        string GetApplicationFolder();
        string GetCookieWhitelistPath();
        string GetDefaultCookieWhitelistPath();
    }
}
