/*
 * Classifies tracker domains into a small set of categories, scores script text by the browser
 * properties it mentions, and names the browser family from a user-agent string. GetCategory
 * normalises its input and reduces it to a host with the private GetDomainName. It then looks the
 * host up in the category list from PrivacyCore.Instance.DomainCategory and maps the result
 * through the two category arrays. The public methods catch their own exceptions and return a
 * default rather than throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Exposed to COM with an automatically generated dual interface. The fixed GUID is the class
    /// identity that COM clients register against, so changing it invalidates existing
    /// registrations.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0B084E55-C799-4394-BE21-2DA82ADDB286")]
    public class FilterHelper
    {
        #region constants

        /// <summary>
        /// Categories returned unchanged when the lookup yields them. Any other looked-up category
        /// outside the finance group ends at the gov-suffix check in GetCategory.
        /// </summary>
        private string[] AllowedCategories = new string[]
        {
            "news",
            "finance",
            "government",
            "socialMedia",
            "EllaLioTestTracker"
        };

        /// <summary>
        /// Lookup categories that are all reported as "finance". This array is checked before
        /// AllowedCategories.
        /// </summary>
        private string[] FinanceGroup = new string[]
        {
            "banking",
            "paymentProccesors",
            "creditLoansMortgages",
            "finance"
        };
        #endregion constants

        #region methods

        /// <summary>
        /// Get category for tracker
        /// </summary>
        /// <param name="trackingDomain">Domain or url of the tracker</param> 
        /// <returns>String</returns> 
        public string GetCategory(string trackingDomain)
        {
            try
            {
                trackingDomain = string.IsNullOrWhiteSpace(trackingDomain) ? string.Empty : trackingDomain.ToLower().Trim();
                trackingDomain = trackingDomain.Replace("cdn.", "").Replace("static.", "");
                var returnCategory = "generic";
                trackingDomain = GetDomainName(trackingDomain);

                // Takes the first category entry whose domains contain the cleaned domain. If
                // DomainCategory or its list is null, the lookup is null and the result is
                // "generic".
                var getCategory = PrivacyCore.Instance.DomainCategory?.GetDomainWithCategory()?.FirstOrDefault(f => f.domains.Contains(trackingDomain));
                if (getCategory == null || string.IsNullOrWhiteSpace(getCategory.category))
                {
                    return returnCategory;
                }
                else if (FinanceGroup.Contains(getCategory.category))
                {
                    return "finance";
                }
                else if (AllowedCategories.Contains(getCategory.category))
                {
                    return getCategory.category;
                }
                // Reached only when a category was found but is in neither array. The domain then
                // becomes "government" when its last label is gov, as in x.gov, or its
                // second-to-last label is, as in x.gov.y; otherwise it stays "generic".
                var splitTrackingDomain = trackingDomain.Split('.');
                if(splitTrackingDomain != null && splitTrackingDomain.Length != 0)
                {
                    returnCategory = splitTrackingDomain.LastOrDefault() == "gov" ? "government" : splitTrackingDomain.Length > 1 && splitTrackingDomain[splitTrackingDomain.Length - 2] == "gov" ? "government" : returnCategory;
                }                
                return returnCategory;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "GetCategory");
                return "generic";
            }
        }

        /// <summary>
        /// Adds a fixed weight for each browser property name found in the lowercased text, counted
        /// once however often it occurs. User agent and plugins add 20 each, geolocation adds 10,
        /// and each of the other seven adds 5, so the maximum is 85. Matching is by substring, so
        /// ".languages" also earns the ".language" weight.
        /// </summary>
        public int GetScore(string content)
        {
            int score = 0;
            try
            {
                if (string.IsNullOrWhiteSpace(content))
                {
                    return score;
                }
                content = content.ToLower();

                if (content.Contains(".useragent"))
                {
                    score = score + 20;
                }
                if (content.Contains(".plugins"))
                {
                    score = score + 20;
                }
                if (content.Contains(".width"))
                {
                    score = score + 5;
                }
                if (content.Contains(".height"))
                {
                    score = score + 5;
                }
                if (content.Contains(".depth"))
                {
                    score = score + 5;
                }
                if (content.Contains(".gettimezoneoffset"))
                {
                    score = score + 5;
                }
                if (content.Contains(".language"))
                {
                    score = score + 5;
                }
                if (content.Contains(".appversion"))
                {
                    score = score + 5;
                }
                if (content.Contains(".platform"))
                {
                    score = score + 5;
                }
                if (content.Contains(".geolocation"))
                {
                    score = score + 10;
                }
                return score;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "GetScore");
                return score;
            }
        }

        public string GetBrowserFromUserAgent(string userAgent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userAgent))
                {
                    return "Automatic";
                }
                userAgent = userAgent.ToLower();
                var browser = string.Empty;

                // The checks run in sequence, and a later match overwrites an earlier one. So a
                // string with both chrome/ and edge/ yields "MicrosoftEdge", and one with chrome/
                // and opr/ yields "Opera". An unrecognised agent returns an empty string rather
                // than "Automatic".
                if (userAgent.Contains("msie/") || userAgent.Contains("trident/"))
                {
                    browser = "InternetExplorer";
                }
                if (userAgent.Contains("chrome/") || userAgent.Contains("chromium/"))
                {
                    browser = "GoogleChrome";
                }
                if (userAgent.Contains("firefox/"))
                {
                    browser = "MozillaFirefox";
                }
                if (userAgent.Contains("opera/") || userAgent.Contains("opr/"))
                {
                    browser = "Opera";
                }
                if (userAgent.Contains("edge/"))
                {
                    browser = "MicrosoftEdge";
                }
                return browser;
            }
            catch
            {
                return "Automatic";
            }
        }

        /// <summary>
        /// Returns only the domain name from an URL. so it removes www. and https://
        /// </summary>
        /// <param name="parentUrl">The Url to check</param> 
        /// <returns>Domain name</returns> 
        private string GetDomainName(string parentUrl)
        {
            string domain = string.Empty;
            try
            {
                if (parentUrl.Contains("http://") || parentUrl.Contains("https://"))
                {
                    Uri myUri = new Uri(parentUrl);
                    domain = myUri.Host.ToLower();
                }
                else
                {
                    parentUrl = "http://" + parentUrl;
                    Uri myUri = new Uri(parentUrl);
                    domain = myUri.Host.ToLower();
                }
                if (domain.Contains("www."))
                    return domain.Replace("www.", "").Trim();
                return domain;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return parentUrl;
            }
        }
        #endregion
    }
}
