/*
 * Describes one allowed site, with a numeric order and a separate display-order string.
 */
namespace dravoVik.Models
{
    public class CookieWhitelist
    {
        public int Order { get; set; }
        public string DisplayOrder { get; set; }
        public string SiteName { get; set; }
    }
}
