/*
 * Manages a line-based cookie whitelist file whose paths all come from the IProductPaths given to
 * the constructor. The add methods reduce a raw URL to a bare lower-case host and reject blanks,
 * overlong input, duplicates and hosts failing a domain pattern. An accepted host is appended as
 * one 'host|value' line. Deletion drops one matching line and rewrites the whole file. Reads
 * swallow exceptions and yield an empty array, and the add and delete methods report only through
 * their out flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace PrivacyCore.Helper
{
    public class WhitelistHelper
    {
        IProductPaths Generic;

        public WhitelistHelper(IProductPaths generic)
        {
            Generic = generic;
        }
        /// <summary>
        /// Returns the default list line by line; a missing file or any read error gives an empty
        /// array.
        /// </summary>
        public string[] GetDefaultCookieWhitelist()
        {
            try
            {
                var whitelistFileName = Generic.GetDefaultCookieWhitelistPath();
                if (File.Exists(whitelistFileName))
                {
                    return File.ReadAllLines(whitelistFileName);
                }
            }
            catch (Exception ignore) { }
            return new string[] { };
        }

        /// <summary>
        /// A missing whitelist file makes ReadAllLines throw, which is caught, so callers see an
        /// empty array rather than an error.
        /// </summary>
        public string[] GetCookieWhitelistFromFile()
        {
            string[] retValue = new string[] { };
            try
            {
                retValue = File.ReadAllLines(Generic.GetCookieWhitelistPath());
            }
            catch (Exception ignore) { }
            return retValue;
        }

        public void AddCookieWhitelistEntry(string rawUrl, out bool status)
        {
            // Status starts false and becomes true only once every check has passed, just before
            // the append.
            status = false;
            var formatted = string.Empty;

            try
            {
                if (string.IsNullOrWhiteSpace(rawUrl))
                {
                    status = false;
                }
                else if (rawUrl.Trim().Length > 128)
                {
                    status = false;
                }
                else
                {
                    rawUrl = string.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                    rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    rawUrl = rawUrl.IndexOf("/") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                    // Covers a query with no path, such as 'example.com?x=1'; the '> 0' tests
                    // leave a string starting with '/' or '?' uncut.
                    rawUrl = rawUrl.IndexOf("?") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;

                    //If invalid domain supplied
                    var domainregex = new System.Text.RegularExpressions.Regex(@"^((?!-))(xn--)?[a-z0-9][a-z0-9-_]{0,128}[a-z0-9]{0,1}\.(xn--)?([a-z0-9\-]{1,61}|[a-z0-9-]{1,30}\.[a-z]{2,})$");

                    // The file is re-read here; a line matches if its text before '|' or the whole
                    // line equals the host, so both stamped and bare entries count as duplicates.
                    if (GetCookieWhitelistFromFile().Any(x => ((x.Split('|')[0].Trim().ToLower()) == rawUrl?.Trim().ToLower()) || (x.Trim().ToLower() == rawUrl.Trim().ToLower())))
                    {
                        status = false;
                    }
                    else if (!domainregex.IsMatch(rawUrl))
                    {
                        status = false;
                    }
                    else
                    {
                        status = true;
                        // Stored as the host, a '|', then LocalToEpoch of the current local time
                        // converted to Int32.
                        formatted = rawUrl + "|" + Convert.ToInt32(DateTime.Now.LocalToEpoch()).String();
                        File.AppendAllLines(Generic.GetCookieWhitelistPath(), new[] { formatted });
                    }
                }


            }
            catch (Exception ignore) { }
        }

        /// <summary>
        /// Same checks and normalisation as AddCookieWhitelistEntry; the appended line still
        /// carries a '|' suffix, built by string.Format from LocalToEpochNoNull without the Int32
        /// conversion.
        /// </summary>
        public void AddCookieWhitelistEntryWithoutTimestamp(string rawUrl, out bool status)
        {
            status = false;
            var formatted = string.Empty;

            try
            {
                if (string.IsNullOrWhiteSpace(rawUrl))
                {
                    status = false;
                }
                else if (rawUrl.Trim().Length > 128)
                {
                    status = false;
                }
                else
                {
                    rawUrl = string.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                    rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    rawUrl = rawUrl.IndexOf("/") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                    rawUrl = rawUrl.IndexOf("?") > 0 ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;

                    //If invalid domain supplied
                    var domainregex = new System.Text.RegularExpressions.Regex(@"^((?!-))(xn--)?[a-z0-9][a-z0-9-_]{0,128}[a-z0-9]{0,1}\.(xn--)?([a-z0-9\-]{1,61}|[a-z0-9-]{1,30}\.[a-z]{2,})$");

                    if (GetCookieWhitelistFromFile().Any(x => ((x.Split('|')[0].Trim().ToLower()) == rawUrl?.Trim().ToLower()) || (x.Trim().ToLower() == rawUrl.Trim().ToLower())))
                    {
                        status = false;
                    }
                    else if (!domainregex.IsMatch(rawUrl))
                    {
                        status = false;
                    }
                    else
                    {
                        status = true;
                        formatted = rawUrl;
                        File.AppendAllLines(Generic.GetCookieWhitelistPath(), new[] { string.Format("{0}|{1}", formatted, DateTime.Now.LocalToEpochNoNull()) });
                    }
                }


            }
            catch (Exception ignore) { }
        }

        /// <summary>
        /// Status is true only when a matching line was found and the file rewritten; a null domain
        /// throws inside the try and yields false.
        /// </summary>
        public void DeleteCookieWhitelistEntry(string domain, out bool status)
        {
            status = false;
            try
            {
                // Entries written by the add methods are already lower case, so only the argument
                // is lowered.
                var whitelistedDomain = GetCookieWhitelistFromFile()?.FirstOrDefault(s => s.Split('|')[0].Trim() == domain.Trim().ToLower());
                if (string.IsNullOrEmpty(whitelistedDomain))
                {
                    // Second lookup catches lines stored as a bare host with no '|' part.
                    whitelistedDomain = GetCookieWhitelistFromFile()?.FirstOrDefault(s => s.Trim() == domain.Trim().ToLower());
                }
                var cookieWhitelistCollection = GetCookieWhitelistFromFile()?.ToList();
                if (!string.IsNullOrEmpty(whitelistedDomain) && whitelistedDomain.Length > 0)
                {
                    // List.Remove drops only the first line equal to the match, so duplicate lines
                    // stay in the rewritten file.
                    cookieWhitelistCollection?.Remove(whitelistedDomain);                   
                    System.IO.File.WriteAllLines(Generic.GetCookieWhitelistPath(), cookieWhitelistCollection);
                    status = true;
                }
            }
            catch (Exception)
            {
                status = false;
            }
        }

        public string GetCookieWhitelistPath()
        {
           return Generic.GetCookieWhitelistPath();
        }

        public void CreateNewWhitelistFile()
        {
            try
            {
                string defaultWhitelistPath = this.Generic.GetApplicationFolder() + "\\CookieWhitelist.txt";
                string cookieWhitelistPath = Generic.GetCookieWhitelistPath();
                string applicationFolder = this.Generic.GetApplicationFolder();
                // An existing whitelist is left untouched, keeping entries already added.
                if (System.IO.File.Exists(cookieWhitelistPath))
                {
                    return;
                }
                // Without the application folder nothing is created and the method returns
                // silently.
                if (System.IO.Directory.Exists(applicationFolder))
                {
                    if (System.IO.File.Exists(defaultWhitelistPath))
                    {
                        System.IO.File.Copy(defaultWhitelistPath, cookieWhitelistPath, true);
                    }
                    else
                    {
                        // Dispose closes the handle returned by Create so later reads and appends
                        // can open the file.
                        System.IO.File.Create(cookieWhitelistPath).Dispose();
                    }
                }
            }
            catch (Exception ignore) { }
        }
    }
}
