namespace velraren.SDK.Model
{
    /// <summary>
    /// Represents the type of the browser.
    /// </summary>
    public enum Browsers
    {
        //chrome
        GoogleChrome,
        //firefox
        MozillaFirefox,
        //opera
        Opera,
        //ie
        InternetExplorer,
        //edge
        MicrosoftEdge,
    }

    /// <summary>
    /// Represents the type of the registry key object.
    /// </summary>
    public enum KeyTypes
    {
        /// <summary>
        /// Names copy the native registry value type names; order sets the numeric values, so
        /// append new members rather than reordering.
        /// </summary>
        REG_SZ,
        REG_BINARY,
        REG_DWORD,
        REG_QWORD
    }

    /// <summary>
    /// Represents the type of the browser attribute object.
    /// </summary>
    public enum BrowserAttribute
    {
        /// <summary>
        /// Members have implicit numeric values in declaration order, so inserting or reordering
        /// changes any stored number.
        /// </summary>
        FlashCookies,
        HTTPCookies,
        AddressBarHistory,
        TemporaryInternetFiles,
        WebsiteHistory,
        Autocomplete,
        BrowserCache,
        MicrosoftSilverlight
    }
}
