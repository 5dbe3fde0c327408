namespace PrivacyAppHelper
{
    /// <summary>
    /// The UA_Intercept rows this program seeds, by short name, and the browser names they are
    /// stored under: the names InterceptHelper.GetUAIntercept and the network filter look up.
    /// </summary>
    public static class Browsers
    {
        public static readonly PrivacyCore.Models.Enum.Browsers ALL = PrivacyCore.Models.Enum.Browsers.ALL;
        public static readonly PrivacyCore.Models.Enum.Browsers CH = PrivacyCore.Models.Enum.Browsers.GoogleChrome;
        public static readonly PrivacyCore.Models.Enum.Browsers FF = PrivacyCore.Models.Enum.Browsers.MozillaFirefox;
        public static readonly PrivacyCore.Models.Enum.Browsers IE = PrivacyCore.Models.Enum.Browsers.InternetExplorer;
        public static readonly PrivacyCore.Models.Enum.Browsers OH = PrivacyCore.Models.Enum.Browsers.Opera;
    }
}
