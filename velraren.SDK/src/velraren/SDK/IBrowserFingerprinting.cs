using System;
using System.Runtime.InteropServices;

namespace velraren.SDK
{
    /// <summary>
    /// Browser Fingerprint interface interface implementation
    /// </summary>
    [ComVisible(true)]
    public interface IBrowserFingerprinting
    {
        /// <summary>
        /// Represents the error getter or setter for the BrowserFingerprint interface.
        /// </summary>
        int ErrorCode { get; set; }
        /// <summary>
        /// Represents the error getter or setter for the BrowserFingerprint interface explaining what went wrong.
        /// </summary>
        String ErrorDescription { get; set; }

        //Browser information
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is chrome or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsChromeBrowserInstalled();
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is firefox or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsFirefoxBrowserInstalled();
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is opera or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsOperaBrowserInstalled();
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is Internet Explorer or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsIEBrowserInstalled();
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is Microsoft Edge or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsMicrosoftEdgeBrowserInstalled();

        // extensions
        /// <summary>
        /// Represents the boolean value indicating if the user's browser has a chrome extension or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsChromeExtensionInstalled(string ExtensionID);
        /// <summary>
        /// Represents the boolean value indicating if the user's browser has a firefox extension or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsFirefoxExtensionInstalled(string ExtensionID);
        /// <summary>
        /// Represents the boolean value indicating if the user's browser has an opera extension or not.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsOperaExtensionInstalled(string ExtensionID);
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is a chrome extension is enabled.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsChromeExtensionEnabled(string ExtensionID);
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is a opera extension is enabled.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsOperaExtensionEnabled(string ExtensionID);
        /// <summary>
        /// Represents the boolean value indicating if the user's browser is a firefox extension is enabled.
        /// </summary>
        /// <returns>A boolean</returns>
        bool IsFirefoxExtensionEnabled(string ExtensionID);
    }
}
