/*
 * Extension helpers that turn loosely typed values into dates, epoch seconds, strings and
 * integers, and that read values out of comma-separated key:value text. Most methods wrap their
 * work in try/catch, log the exception through the logger reached via PrivacyCore.Instance, and
 * return a fallback (null, empty, zero or the current time) instead of throwing. Many of the
 * parsing methods first call the String helper, which turns null into an empty string. Every epoch
 * method counts seconds from the same UTC start, so LocalToEpoch and EpochToLocal convert in
 * opposite directions.
 */
using System;
using System.Globalization;
using System.Linq;

namespace PrivacyCore.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// Converts a value to a date, trying several cultures. Falls back to the current time
        /// </summary>
        /// <param name="date">The object to check</param> 
        /// <returns>Returned value</returns> 
        public static DateTime ToLocalDateTime(this object date)
        {
            // Parsing is tried with the UI culture, then the current culture, then the invariant
            // culture, and finally nl-NL. Each failure is logged as a warning before the next
            // attempt, so one bad value can produce up to three warnings and an error.
            var newData = DateTime.Now;
            try
            {
                try
                {
                    newData = Convert.ToDateTime(date, CultureInfo.CurrentUICulture);
                }
                catch (Exception ex1)
                {
                    PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex1);
                    try
                    {
                        newData = Convert.ToDateTime(date, CultureInfo.CurrentCulture);
                    }
                    catch (Exception ex2)
                    {
                        PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex2);
                        try
                        {
                            newData = Convert.ToDateTime(date, CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex3)
                        {
                            PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex3);
                            // This last attempt has no catch of its own. If it throws, the outer
                            // catch logs an error and returns the time captured at the start.
                            newData = Convert.ToDateTime(date, CultureInfo.CreateSpecificCulture("nl-NL"));
                        }
                    }
                }
                return newData;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return newData;
            }
        }

        public static DateTime? ToLocalDateTimeNull(this object date)
        {
            // Unlike ToLocalDateTime, the fallback here is null. A null input returns at once,
            // before any culture is tried.
            DateTime? newData = null;
            if (date == null)
                return newData;
            try
            {
                try
                {
                    newData = Convert.ToDateTime(date, CultureInfo.CurrentUICulture);
                }
                catch (Exception ex1)
                {
                    PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex1);
                    try
                    {
                        newData = Convert.ToDateTime(date, CultureInfo.CurrentCulture);
                    }
                    catch (Exception ex2)
                    {
                        PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex2);
                        try
                        {
                            newData = Convert.ToDateTime(date, CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex3)
                        {
                            PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex3);
                            // If this final culture also throws, newData is still null, so the
                            // outer catch returns null.
                            newData = Convert.ToDateTime(date, CultureInfo.CreateSpecificCulture("nl-NL"));
                        }
                    }
                }
                return newData;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return newData;
            }
        }

        /// <summary>
        /// Convert an object into a string. Empty when null
        /// </summary>
        /// <param name="data">The object to convert</param> 
        /// <returns>String no null</returns> 
        public static string String(this object data)
        {
            if (data != null)
                return data.ToString();
            return "";
        }
        /// <summary>
        /// Uses Convert.ToString and trims surrounding whitespace. Null still yields an empty
        /// string.
        /// </summary>
        public static string TString(this object data)
        {
            if (data != null)
                return Convert.ToString(data).Trim();
            return "";
        }
        /// <summary>
        /// Lowercases with the current culture before trimming. This gives a normalised form for
        /// comparisons that ignore case.
        /// </summary>
        public static string LTString(this object data)
        {
            if (data != null)
                return Convert.ToString(data).ToLower().Trim();
            return "";
        }        
        public static bool NullOrWhitespace(this object data)
        {
            try
            {
                string s = String(data);
                // Returns true for null, empty or whitespace-only text, or for the word null in
                // any letter case. The comparison uses the untrimmed string, so " null " with
                // spaces counts as a real value. Any exception from ToString also yields true.
                return !(!string.IsNullOrWhiteSpace(s) && !(s.ToLower() == "null"));
            }
            catch
            {
                return true;
            }
        }
        public static bool LTContains(this object data, object search)
        {
            try
            {
                // Both sides are lowercased and trimmed first. A null or blank search becomes an
                // empty string, which every string contains, so the result is true.
                string e = String(data).ToLower().Trim();
                string s = String(search).ToLower().Trim();
                return e.Contains(s);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Strip quotes around a string
        /// </summary>
        /// <param name="s">The string containing the quotes</param> 
        /// <returns>String without quotes</returns> 
        public static string StripQuotes(this string s)
        {
            try
            {
                // A lone quote character passes both tests and makes Substring receive a length of
                // -1. That exception, like the one from a null string, is caught and an empty
                // string is returned.
                if (s.EndsWith("\"") && s.StartsWith("\""))
                {
                    return s.Substring(1, s.Length - 2);
                }
                return s;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Convert a string to title case
        /// </summary>
        /// <param name="text">String to Title</param> 
        /// <returns>Title case string</returns> 
        public static string ToTitleCase(this string text)
        {
            try
            {
                // Uses the calling thread's culture, and TextInfo.ToTitleCase leaves words written
                // entirely in capitals unchanged. A null argument throws inside the call, and the
                // catch returns the input as given.
                return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo?.ToTitleCase(text);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return text;
            }
        }

        public static string ToUrlEncode(this string text)
        {
            try
            {
                // HttpUtility.UrlEncode encodes a space as '+', while ToEscapeDataString below
                // produces %20. Choose the one the receiving side expects. Exceptions return the
                // text unchanged.
                return System.Web.HttpUtility.UrlEncode(text);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return text;
            }
        }

        public static string ToEscapeDataString(this string g)
        {
            try
            {
                // Null, empty and whitespace-only input is returned as it came, because
                // Uri.EscapeDataString throws on null. Only a failure after this point returns an
                // empty string.
                if (string.IsNullOrWhiteSpace(g))
                    return g;
                return Uri.EscapeDataString(g);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return string.Empty;
            }
        }      
        /// <summary>
        /// Convert EPOCH to Utc date
        /// </summary>
        /// <param name="epochTime">The EPOCH value</param> 
        /// <returns>DateTime</returns> 
        public static DateTime? EpochToUtc(this object epochTime)
        {
            try
            {
                double EpochSecond;
                // The string form is parsed with the current culture, so fractional seconds such
                // as "90.5" are accepted. Text that is not a number returns null without logging.
                // A count too large for DateTime makes AddSeconds throw, and the catch returns
                // null.
                if (double.TryParse(String(epochTime), out EpochSecond))
                {
                    var startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    return startDate.AddSeconds(EpochSecond);
                }
                return null;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Convert EPOCH to Local date
        /// </summary>
        /// <param name="epochTime">The EPOCH value</param> 
        /// <returns>DateTime</returns> 
        public static DateTime? EpochToLocal(this object epochTime)
        {
            try
            {
                double EpochSecond;
                if (double.TryParse(String(epochTime), out EpochSecond))
                {
                    var startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var utcDate = startDate.AddSeconds(EpochSecond);
                    // ToLocalTime applies the machine's time zone to the UTC result.
                    return utcDate.ToLocalTime();
                }
                return null;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Convert EPOCH to Local date
        /// </summary>
        /// <param name="epochTime">The EPOCH value</param> 
        /// <returns>DateTime</returns> 
        public static DateTime EpochToLocalNoNull(this object epochTime)
        {
            try
            {
                double EpochSecond;
                if (double.TryParse(String(epochTime), out EpochSecond))
                {
                    var startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var utcDate = startDate.AddSeconds(EpochSecond);
                    return utcDate.ToLocalTime();
                }
                else
                {
                    // Non-numeric input yields the current local time, which matches the time-zone
                    // basis of the parsed branch.
                    return DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Convert local date to EPOCH
        /// </summary>
        /// <param name="localDate">The local date</param> 
        /// <returns>EPOCH</returns> 
        public static double? LocalToEpoch(this object localDate)
        {
            try
            {
                bool parsed = false;
                DateTime localeDt;
                // A DateTime argument is used directly and keeps its Kind. Anything else is parsed
                // from its string form with the current culture, which gives a Kind of Unspecified
                // unless the text carries zone information.
                if (localDate is DateTime)
                {
                    parsed = true;
                    localeDt = Convert.ToDateTime(localDate);
                }
                else
                {
                    DateTime reg;
                    parsed = DateTime.TryParse(String(localDate), out reg);
                    localeDt = reg;
                }

                if (parsed)
                {
                    var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // ToUniversalTime treats Unspecified values as local and leaves Utc values
                    // unchanged, so a UTC DateTime is not shifted twice. The result keeps
                    // fractional seconds.
                    var r = localeDt.ToUniversalTime() - epoch;
                    return r.TotalSeconds;
                }
                return null;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Convert local date to EPOCH. It returns 0 instead of null
        /// </summary>
        /// <param name="localDate">The local date</param> 
        /// <returns>EPOCH</returns> 
        public static double LocalToEpochNoNull(this object localDate)
        {
            try
            {
                bool parsed = false;
                DateTime localeDt;
                if (localDate is DateTime)
                {
                    parsed = true;
                    localeDt = Convert.ToDateTime(localDate);
                }
                else
                {
                    DateTime reg;
                    parsed = DateTime.TryParse(String(localDate), out reg);
                    localeDt = reg;
                }

                if (parsed)
                {
                    var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var r = localeDt.ToUniversalTime() - epoch;
                    return r.TotalSeconds;
                }
                // Unparseable input returns 0, which is the same value as the epoch start itself.
                return 0;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Convert generic datetime into UTC epoch
        /// </summary>
        /// <param name="utcDate">The date you want to convert into epoch</param> 
        /// <returns>Utc epoch</returns> 
        public static double? UtcTimeToUtcEpoch(this object utcDate)
        {
            try
            {
                DateTime dt;
                // A DateTime argument also goes through its string form here, so sub-second parts
                // are lost before parsing.
                if (DateTime.TryParse(String(utcDate), out dt))
                {
                    var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // There is no ToUniversalTime call. DateTime subtraction ignores Kind, so the
                    // parsed value is taken as UTC whatever its Kind.
                    var t = dt - epoch;
                    // Convert.ToInt64 rounds to the nearest whole second, with ties going to the
                    // even number: 10.5 becomes 10 and 11.5 becomes 12. The double returned
                    // therefore always holds an integer value.
                    return Convert.ToInt64(t.TotalSeconds);
                }
                return null;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Steps back one day at a time from midnight of the given date until it reaches the
        /// current culture's first weekday, taking at most six steps. For a Thursday, with Monday
        /// as the first day, that is three steps. The result goes to LocalToEpochNoNull, so the
        /// date's Kind decides whether a time-zone shift is applied.
        /// </summary>
        public static double FirstDayInWeekEpoch(this DateTime date)
        {
            DayOfWeek firstDay = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DateTime firstDayInWeek = date.Date;
            while (firstDayInWeek.DayOfWeek != firstDay)
                firstDayInWeek = firstDayInWeek.AddDays(-1);
            return LocalToEpochNoNull(firstDayInWeek);
        }

        /// <summary>
        /// Same backward walk as FirstDayInWeekEpoch, but returns the date itself, at midnight and
        /// with the input's Kind.
        /// </summary>
        public static DateTime FirstDayInWeekDate(this DateTime date)
        {
            DayOfWeek firstDay = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DateTime firstDayInWeek = date.Date;
            while (firstDayInWeek.DayOfWeek != firstDay)
                firstDayInWeek = firstDayInWeek.AddDays(-1);
            return firstDayInWeek;
        }

        /// <summary>
        /// Reads one value from text such as "a:1, b : 2". Entries are split on commas. The key is
        /// the trimmed text before the first colon, compared case-sensitively, and the value is the
        /// trimmed text after the last colon, so key "b" gives "2". The first matching entry wins,
        /// and an entry with no colon serves as both key and value. A missing key or blank input
        /// returns empty.
        /// </summary>
        public static string GetAlphaKeyDetails(this string license, string key)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(key))
                    return string.Empty;
                if (string.IsNullOrWhiteSpace(license))
                    return string.Empty;
                var allkeys = license.Trim().Split(',');
                var getKey = allkeys.FirstOrDefault(a => a?.Split(':').FirstOrDefault()?.Trim() == key);
                if (getKey == null)
                    return string.Empty;
                return getKey.Split(':').LastOrDefault()?.Trim();
            }
            catch(Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "AlphaGetByKey");
                return string.Empty;
            }
        }

        public static int ToInt(this object data)
        {
            try
            {
                // Null, blank or "null" input yields 0. Strings are parsed as a double first, so
                // "3.7" becomes 4; Convert.ToInt32 rounds half to even, so "2.5" becomes 2. Other
                // types go straight to Convert.ToInt32. Unparseable text or values outside the int
                // range throw, are logged, and return 0.
                return data != null && !data.NullOrWhitespace() ? (data.GetType().Name == "String" ? Convert.ToInt32(Convert.ToDouble(data)) : Convert.ToInt32(data)) : 0;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "AlphaGetByKey");
                return 0;
            }
        }
    }
}
