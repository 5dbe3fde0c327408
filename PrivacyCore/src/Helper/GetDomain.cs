using System;
using System.Linq;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The site a URL belongs to: its host without "www.", cut to the last two labels (three under
    /// a country code with a generic second level, as in example.co.uk).
    /// </summary>
    public static class GetDomain
    {
        private static readonly string[] SecondLevels = { "co", "com", "net", "org", "gov", "ac", "edu" };

        public static string GetDomainFromUrl(string url)
        {
            url = url?.Trim() ?? string.Empty;
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            // A URL without a host, such as about:blank, belongs to no site.
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? GetDomainFromUrl(uri) : string.Empty;
        }

        public static string GetDomainFromUrl(Uri uri)
        {
            string host = uri.Host.ToLower();
            if (uri.HostNameType != UriHostNameType.Dns)
            {
                return host;
            }
            string[] labels = host.Split('.');
            int count = labels.Length >= 3 && labels[labels.Length - 1].Length == 2 && SecondLevels.Contains(labels[labels.Length - 2]) ? 3 : 2;
            return string.Join(".", labels.Skip(Math.Max(0, labels.Length - count)));
        }
    }
}
