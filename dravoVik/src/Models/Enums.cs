/*
 * Declares notification severities and the allowed browsers, which are numbered from 1 so 0
 * matches none.
 */
namespace dravoVik.Models
{
    public enum NotificationsType
    {
        Info,
        Warning,
        Error,
    }
    public enum AllowedBrowsers
    {
        GoogleChrome = 1,
        MozillaFirefox = 2,
        Opera = 3,
        InternetExplorer = 4,
        MicrosoftEdge = 5
    }
}
