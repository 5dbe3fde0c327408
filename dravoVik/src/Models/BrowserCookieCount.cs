/*
 * Carries cookie counts per browser plus a total; nothing here computes TotalCookies from the
 * other fields.
 */
namespace dravoVik.Models
{
    public class BrowserCookieCount
    {
        public int GoogleChrome { get; set; }
        public int Opera { get; set; }
        public int MozillaFirefox { get; set; }
        public int InternetExplorer { get; set; }
        public int MicrosoftEdge { get; set; }
        public int TotalCookies { get; set; }
    }
}
