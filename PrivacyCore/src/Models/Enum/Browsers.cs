namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// No explicit values, so members number 0 to 5 in order. Inserting a member shifts the values
    /// of later members.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum Browsers
    {
        GoogleChrome,
        MozillaFirefox,
        MicrosoftEdge,
        InternetExplorer,
        Opera,
        ALL
    }
}
