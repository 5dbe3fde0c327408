/*
 * Collects string, object and date helper extensions alongside a helper that reports screen views
 * and events to the Google Analytics Measurement Protocol. ScreenviewCallout and
 * EventActionCallout each start a background task that builds a dictionary of protocol fields from
 * configuration constants, two registry locations and the caller's extra parameters. They then
 * URL-encode it into a form body, POST it to the configured endpoint's /collect path and log the
 * response when debug logging is on. The title-case extension shapes most outgoing values, and
 * GetLanguageCodeFromId maps the installer language stored in the registry to a language code. The
 * three response classes describe a hit-validation reply.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace dravoVik.ModelHelper
{
    /// <summary>
    /// Every extension here catches its own exceptions, logs them through Helper.WriteLogEntries
    /// and returns a fallback value instead of throwing.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Uses the current thread's culture rules, so "main screen" becomes "Main Screen", while a
        /// word that is already all upper case, such as "ABC", stays unchanged; a null input throws
        /// inside ToTitleCase and is handed back as null by the catch.
        /// </summary>
        public static string ToTitleCase(this string text)
        {
            try
            {
                return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(text);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToTitleCase");
                return text;
            }
        }

        /// <summary>
        /// On any exception the unencoded input is returned unchanged.
        /// </summary>
        public static string ToUrlEncode(this string text)
        {
            try
            {
                return HttpUtility.UrlEncode(text);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToUrlEncode");
                return text;
            }
        }

        /// <summary>
        /// Null or whitespace-only input yields an empty string, because Convert.ToString turns
        /// null into an empty string before the comparison and text.ToString() is never reached.
        /// </summary>
        public static string ToLTString(this object text)
        {
            try
            {
                // Example: "  Hello World " trims to non-empty, so the result is "hello world".
                return Convert.ToString(text).Trim() == string.Empty ? string.Empty : text.ToString().ToLower().Trim();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLTString");
                return string.Empty;
            }
        }

        /// <summary>
        /// A null, empty or whitespace string yields DateTime.Now rather than an error; other
        /// strings go through the culture fallback in ConvertToLocalDateTime, and no time-zone
        /// conversion is done at any point.
        /// </summary>
        public static DateTime ToLocalDateTime(this string date)
        {
            try
            {
                DateTime returnDateTIme = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(date))
                    returnDateTIme = ConvertToLocalDateTime(date);
                return returnDateTIme;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime(string)");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// A string argument binds to the string overload above, so this one serves other boxed
        /// values; a null object gives an empty string from Convert.ToString and therefore returns
        /// DateTime.Now.
        /// </summary>
        public static DateTime ToLocalDateTime(this object date)
        {
            try
            {
                DateTime returnDateTIme = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(Convert.ToString(date)))
                    returnDateTIme = ConvertToLocalDateTime(date);
                return returnDateTIme;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime(object)");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// The DateTime is boxed and passes through the same text checks; ToString and TryParse
        /// both use the current culture, so the value normally comes back as it went in.
        /// </summary>
        public static DateTime ToLocalDateTime(this DateTime date)
        {
            try
            {
                return ConvertToLocalDateTime(date);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Extensions => ToLocalDateTime(DateTime)");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Shared by all three overloads, this returns DateTime.Now whenever the input cannot be
        /// read as a date, so callers never see an exception.
        /// </summary>
        private static DateTime ConvertToLocalDateTime(object date)
        {
            DateTime convertedDateTime = DateTime.Now;
            try
            {
                // The comparison ignores case: "Never" is lowered to "never" and returns the
                // current time.
                if (Convert.ToString(date).ToLower() == "never")
                    return convertedDateTime;
                DateTime _DateTime;
                // Only values that parse under the current culture go further; anything else, such
                // as "abc", returns the current time without trying the other cultures.
                if (!DateTime.TryParse(date.ToString(), out _DateTime))
                    return convertedDateTime;
                try
                {
                    // Tries the current culture, then the UI culture, then the invariant culture
                    // and finally Dutch (nl-NL), each attempt running only if the one before it
                    // threw.
                    convertedDateTime = Convert.ToDateTime(date, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    try
                    {
                        convertedDateTime = Convert.ToDateTime(date, CultureInfo.CurrentUICulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            convertedDateTime = Convert.ToDateTime(date, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            convertedDateTime = Convert.ToDateTime(date, CultureInfo.CreateSpecificCulture("nl-NL"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when even the last culture fails, or when date is null and
                // date.ToString() throws; the current time set at the start is then returned.
                Helper.WriteLogEntries(ex, "Extensions => ConvertToLocalDateTime");
            }
            return convertedDateTime;
        }
    }

    /// <summary>
    /// The lower-case property names mirror the field names of a hit-validation reply, so a
    /// case-sensitive deserializer can bind them directly.
    /// </summary>
    public class ParserMessage
    {
        public string messageType { get; set; }

        public string description { get; set; }

        public string parameter { get; set; }
    }

    public class HitParsingResult
    {
        public bool valid { get; set; }

        public string hit { get; set; }

        public List<ParserMessage> parserMessage { get; set; }
    }

    /// <summary>
    /// The top-level reply holds one HitParsingResult per submitted hit.
    /// </summary>
    public class GAResponse
    {
        public List<HitParsingResult> hitParsingResult { get; set; }
    }

    /// <summary>
    /// Instances hold no per-call state except the registry helper below; each callout call starts
    /// its own independent task.
    /// </summary>
    public class GoogleAnalyticsHelper
    {
        #region Private members

        /// <summary>
        /// This single instance is used by every task the helper starts, to read the installer's
        /// registry values.
        /// </summary>
        private velraren.SDK.Helper.RegistryHelper velrarenRegistryHelper = new velraren.SDK.Helper.RegistryHelper();

        #endregion

        #region Private methods

        /// <summary>
        /// Method to Get Language code from ID of language.
        /// </summary>
        /// <param name="language">velraren language.</param>
        /// <returns>Language code.</returns>
        private string GetLanguageCodeFromId(velrarenLanguages language)
        {
            try
            {
                // Any enum value without its own case, including integers outside the enum read
                // from the registry, maps to "en-us", the same code English gets.
                switch (language)
                {
                    case velrarenLanguages.German:
                        return "de";
                    case velrarenLanguages.English:
                        return "en-us";
                    case velrarenLanguages.Spanish:
                        return "es";
                    case velrarenLanguages.French:
                        return "fr";
                    case velrarenLanguages.Italian:
                        return "it";
                    case velrarenLanguages.Japanese:
                        return "ja";
                    case velrarenLanguages.Dutch:
                        return "nl";
                    case velrarenLanguages.Russian:
                        return "ru";
                    case velrarenLanguages.Chinese:
                        return "zh";
                    default:
                        return "en-us";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => GetLanguageCodeFromId");
                return "en-us";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns as soon as the task is queued; the caller gets no result or completion signal,
        /// and all failures are only logged.
        /// </summary>
        public void ScreenviewCallout(string screenName, Dictionary<string, string> additionalParam)
        {
            try
            {
                // Everything from building the fields to reading the response runs on a
                // thread-pool task, so registry reads and the network call never block the caller.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var data = new Dictionary<string, string>();
                    data.Add("v", Constants.GAConfig.ProtocolVersion);
                    data.Add("t", Constants.GAConfig.Hittype_Screenview);
                    data.Add("tid", Constants.GAConfig.TrackingID);
                    data.Add("an", Constants.GAConfig.ApplicationName);
                    data.Add("cd1", Constants.GAConfig.IsProduction.ToTitleCase());
                    data.Add("cd", screenName.ToTitleCase());

                    //App version
                    RegistryKey registryKeySoftware = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                    // When the key under the current user is missing, the hit is sent without cid,
                    // cd2 or av.
                    if (registryKeySoftware != null)
                    {
                        //Get client id from registry
                        data.Add("cid", Convert.ToString(registryKeySoftware.GetValue("GUID")));
                        // The same stored GUID fills both the client id and custom dimension 2; av
                        // is added only when app_version is non-blank.
                        data.Add("cd2", Convert.ToString(registryKeySoftware.GetValue("GUID")));

                        //Get app version from registry
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(registryKeySoftware.GetValue("app_version"))))
                        {
                            data.Add("av", Convert.ToString(registryKeySoftware.GetValue("app_version")).ToTitleCase());
                        }
                    }

                    //AIID and UL
                    RegistryKey registryKeyVelraren = velraren.SDK.Helper.RegistryHelper.InitializeRegistry();
                    // aiid and ul come from a second key that the velraren helper opens; its two
                    // values are read into the prefilled dictionary through the ref parameter.
                    if (registryKeyVelraren != null)
                    {
                        Dictionary<string, string> keyValues = new Dictionary<string, string>() {
                            {"DisplayVersion",""},
                            {"InstallerLanguage",""}
                        };
                        velrarenRegistryHelper.ReadRegistryKey(ref keyValues, registryKeyVelraren);

                        data.Add("aiid", Convert.ToString(keyValues["DisplayVersion"]).ToTitleCase());
                        // The stored language number is cast to velrarenLanguages and mapped to a
                        // code, so for example German becomes "de".
                        data.Add("ul", GetLanguageCodeFromId((velrarenLanguages)Convert.ToInt32(keyValues["InstallerLanguage"])));
                    }

                    // Extra parameters are appended after the standard fields; Dictionary.Add
                    // throws on a key already present, such as "cd", and that exception is raised
                    // inside the task.
                    if (additionalParam != null && additionalParam.Count > 0)
                    {
                        foreach (var item in additionalParam)
                        {
                            data.Add(item.Key, item.Value);
                        }
                    }

                    //Build the URL-encoded content
                    string postBody = data.Aggregate("", (current, next)
                                   => string.Format("{0}&{1}={2}", current, next.Key, Uri.EscapeDataString(next.Value)))
                                        .TrimStart('&')
                                        .TrimEnd('&');

                    // The body above joins "key=value" pairs with '&' and escapes only values:
                    // {a:"b c", d:"e"} builds "&a=b%20c&d=e", and TrimStart drops the leading '&'.
                    // With debug logging on, any spaces left (only possible in keys) are replaced
                    // in the body that is actually sent, not just in the log line.
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        postBody = string.IsNullOrWhiteSpace(postBody) ? string.Empty : postBody.Replace(" ", "%20");
                        Helper.WriteLog("Viewmodel - " + postBody, "ScreenviewCallout");
                    }

                    //What API version & type to call
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");
                    // A form-encoded POST sends the fields in the body rather than in the query
                    // string.
                    request.Method = "POST";

                    request.ContentType = "application/x-www-form-urlencoded";
                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    // Each hit closes its connection. The ContentLength set next counts UTF-8
                    // bytes, which matches the StreamWriter's default UTF-8 encoding without a
                    // BOM, and it has to be set before GetRequestStream.
                    request.KeepAlive = false;
                    //Measure content length and apply
                    request.ContentLength = Encoding.UTF8.GetByteCount(postBody);

                    //Send the request and content and get response
                    using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
                    {
                        // Disposing the writer closes the request stream, which must happen before
                        // GetResponse; errors while opening or writing it are outside the inner
                        // try and end the task.
                        sw.Write(postBody);
                    }

                    try
                    {
                        // GetResponse throws WebException for error statuses, and the check below
                        // turns any other non-200 status into an HttpException, so both reach the
                        // same logging catch.
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        if (response.StatusCode != HttpStatusCode.OK)
                            throw new HttpException((int)response.StatusCode, "Google Analytics tracking did not return OK 200");

                        // The response text is read only so that it can be logged in debug mode.
                        StreamReader reader = new StreamReader(response.GetResponseStream());
                        string responseString = reader.ReadToEnd();

                        if (Constants.AppSettingsConfig.debugLogging)
                            Helper.WriteLog(responseString, "ScreenviewCallout");

                        // Closing the reader and response releases the connection; these calls are
                        // skipped when an exception is thrown earlier in the block.
                        reader.Close();
                        response.Close();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => ScreenviewCallout - WebResponse");
                    }
                });
            }
            catch (Exception ex)
            {
                // Only catches failures in starting the task, since the body runs later on another
                // thread.
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => ScreenviewCallout");
            }
        }

        /// <summary>
        /// Works like ScreenviewCallout with the event hit type, and adds up to four event fields
        /// taken from the arguments.
        /// </summary>
        public void EventActionCallout(string screenName, string eventCategory, string eventAction, string eventLabel, string eventValue, Dictionary<string, string> additionalParam)
        {
            try
            {

                System.Threading. Tasks.Task.Factory.StartNew(() =>
                {
                    var data = new Dictionary<string, string>();
                    data.Add("v", Constants.GAConfig.ProtocolVersion);
                    data.Add("t", Constants.GAConfig.Hittype_Event);
                    data.Add("tid", Constants.GAConfig.TrackingID);
                    data.Add("an", Constants.GAConfig.ApplicationName);
                    // Unlike the screen-view hit, this call sends IsProduction without
                    // title-casing it.
                    data.Add("cd1", Constants.GAConfig.IsProduction);
                    data.Add("cd", screenName.ToTitleCase());

                    //App version
                    RegistryKey registryKeySoftware = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                    if (registryKeySoftware != null)
                    {
                        //Get client id from registry
                        data.Add("cid", Convert.ToString(registryKeySoftware.GetValue("GUID")));
                        data.Add("cd2", Convert.ToString(registryKeySoftware.GetValue("GUID")));

                        //Get app version from registry
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(registryKeySoftware.GetValue("app_version"))))
                        {
                            data.Add("av", Convert.ToString(registryKeySoftware.GetValue("app_version")).ToTitleCase());
                        }
                    }

                    //AIID and UL
                    RegistryKey registryKeyVelraren = velraren.SDK.Helper.RegistryHelper.InitializeRegistry();
                    if (registryKeyVelraren != null)
                    {
                        Dictionary<string, string> keyValues = new Dictionary<string, string>() {
                            {"DisplayVersion",""},
                            {"InstallerLanguage",""}
                        };
                        velrarenRegistryHelper.ReadRegistryKey(ref keyValues, registryKeyVelraren);

                        data.Add("aiid", Convert.ToString(keyValues["DisplayVersion"]).ToTitleCase());
                        data.Add("ul", GetLanguageCodeFromId((velrarenLanguages)Convert.ToInt32(keyValues["InstallerLanguage"])));
                    }

                    // Each event field is sent only when its argument is non-blank, and is
                    // title-cased first, so an action "play video" is sent as "Play Video".
                    if (!string.IsNullOrWhiteSpace(eventAction))
                        data.Add("ea", eventAction.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventCategory))
                        data.Add("ec", eventCategory.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventLabel))
                        data.Add("el", eventLabel.ToTitleCase());
                    if (!string.IsNullOrWhiteSpace(eventValue))
                        data.Add("ev", eventValue.ToTitleCase());

                    //Additional values
                    if (additionalParam != null && additionalParam.Count > 0)
                    {
                        foreach (var item in additionalParam)
                        {
                            data.Add(item.Key, item.Value);
                        }
                    }

                    //Build the URL-encoded content
                    string postBody = data.Aggregate("", (current, next)
                                    => string.Format("{0}&{1}={2}", current, next.Key, Uri.EscapeDataString(next.Value)))
                                        .TrimStart('&')
                                        .TrimEnd('&');

                    // Here the body is logged as built, with no space replacement, so the sent
                    // body is the same whether or not debug logging is on.
                    if (Constants.AppSettingsConfig.debugLogging)
                        Helper.WriteLog("Viewmodel - " + postBody, "EventActionCallout");

                    //What API version & type to call
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");
                    request.Method = "POST";

                    request.ContentType = "application/x-www-form-urlencoded";
                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    request.KeepAlive = false;
                    //Measure content length and apply
                    request.ContentLength = Encoding.UTF8.GetByteCount(postBody);

                    //Send the request and content and get response
                    using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
                    {
                        sw.Write(postBody);
                    }

                    try
                    {
                        // Same status handling as in ScreenviewCallout: error statuses and any
                        // non-200 reply are logged, not rethrown.
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        if (response.StatusCode != HttpStatusCode.OK)
                            throw new HttpException((int)response.StatusCode, "Google Analytics tracking did not return OK 200");

                        StreamReader reader = new StreamReader(response.GetResponseStream());
                        string responseString = reader.ReadToEnd();

                        if (Constants.AppSettingsConfig.debugLogging)
                            Helper.WriteLog(responseString, "EventActionCallout");

                        reader.Close();
                        response.Close();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => EventActionCallout - WebResponse");
                    }
                });
            }
            catch (Exception ex)
            {
                // As in ScreenviewCallout, this sees only failures in queuing the task.
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => EventActionCallout");
            }
        }

        #endregion
    }
}
