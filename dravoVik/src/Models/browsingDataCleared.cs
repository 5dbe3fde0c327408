/*
 * Pairs a last-cleared time, held as a string, with a total of cleared cookies.
 */
namespace dravoVik.Models
{
    public class BrowsingDataCleared
    {
        public string CookiesLastCleared { get; set; }
        public int TotalCookieCleared { get; set; }
    }
}
