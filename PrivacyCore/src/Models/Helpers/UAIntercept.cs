/*
 * Carries a user agent string and a plugins string as settable properties.
 */
namespace PrivacyCore.Models.Helpers
{
    public class UAIntercept
    {
        public string UserAgent { get; set; }
        public string Plugins { get; set; }
    }
}
