using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Oldest browser automation interface, the base of IWebBrowserApp.
    /// </summary>
    [TypeIdentifier]
    [Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B")]
    [ComImport]
    public interface IWebBrowser
    {
    }

    /// <summary>
    /// The Internet Explorer application object (CLSID 0002DF01-0000-0000-C000-000000000046),
    /// used through IWebBrowser2.
    /// </summary>
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [ComImport]
    public interface InternetExplorer : IWebBrowser2
    {
    }

    /// <summary>
    /// Navigate2 flags.
    /// </summary>
    public enum BrowserNavConstants
    {
        navOpenInNewWindow = 0x1,
        navNoHistory = 0x2,
        navOpenInNewTab = 0x800,
        navOpenInBackgroundTab = 0x1000
    }
}
