/*
 * Extension methods that turn loosely typed values into strings, dates and Unix epoch seconds, and
 * that encode or trim strings. Each method catches exceptions and returns a fallback instead of
 * throwing: the current time, null, zero, an empty string or the input. The epoch methods read
 * their input through String, so a null value becomes an empty string that fails parsing instead
 * of causing a null reference. Epoch values count seconds from midnight 1 January 1970 UTC.
 */
using System;
using System.Globalization;
using System.Web;

namespace AntiTrackNativeHelper.Model
{
    public static class Extensions
    {
        /// <summary>
        /// Tries the UI culture, then the current culture, then the invariant culture, then nl-NL,
        /// and stops at the first that converts. If all four fail, the outer catch returns dtOut,
        /// which still holds the current local time. A null date converts to DateTime.MinValue
        /// instead of falling back.
        /// </summary>
        public static DateTime ToLocalDateTime(this object date)
        {
            DateTime dtOut = DateTime.Now;

            try
            {
                try
                {
                    dtOut = Convert.ToDateTime(date, CultureInfo.CurrentUICulture);
                }
                catch (Exception)
                {
                    try
                    {
                        dtOut = Convert.ToDateTime(date, CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            dtOut = Convert.ToDateTime(date, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            dtOut = Convert.ToDateTime(date, CultureInfo.CreateSpecificCulture("nl-NL"));
                        }
                    }
                }
                return dtOut;
            }
            catch (Exception)
            {
                return dtOut;
            }
        }

        public static string String(this object data)
        {
            return data != null ? data.ToString() : "";
        }

        /// <summary>
        /// The literal text "null" in any letter case also counts as empty, so "NULL" returns true.
        /// </summary>
        public static bool NullOrWhitespace(this object data)
        {
            try
            {
                var val = data.String();
                return string.IsNullOrWhiteSpace(val) || val.ToLower() == "null";
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Removes one pair of surrounding double quotes, so "\"abc\"" becomes abc. A lone quote
        /// character passes both checks, and Substring(1, -1) then throws, so the method returns an
        /// empty string. A null input also ends in the catch and returns an empty string.
        /// </summary>
        public static string StripQuotes(this string s)
        {
            try
            {
                if (s.EndsWith("\"") && s.StartsWith("\""))
                    return s.Substring(1, s.Length - 2);
                else
                    return s;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the current thread's culture rules. If that throws, for example on null text, the
        /// input is returned unchanged.
        /// </summary>
        public static string ToTitleCase(this string text)
        {
            try
            {
                return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo?.ToTitleCase(text);
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>
        /// Uses form-style encoding, where spaces become +. ToEscapeDataString gives %20 for spaces
        /// instead.
        /// </summary>
        public static string ToUrlEncode(this string text)
        {
            try
            {
                return HttpUtility.UrlEncode(text);
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input is returned as it is. Other input is
        /// percent-encoded, and an empty string is returned if encoding throws.
        /// </summary>
        public static string ToEscapeDataString(this string g)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(g))
                    return g;
                else
                    return Uri.EscapeDataString(g);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses the value's text as double seconds, so fractions are kept. For example, 86400
        /// gives 2 January 1970 00:00 UTC. Values outside the DateTime range make AddSeconds throw,
        /// and the method returns null.
        /// </summary>
        public static DateTime? EpochToUtc(this object epochTime)
        {
            try
            {
                if (double.TryParse(epochTime.String(), out var ep))
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    return dt1970.AddSeconds(ep);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Does the same conversion as EpochToUtc, then shifts the result into the machine's local
        /// time zone.
        /// </summary>
        public static DateTime? EpochToLocal(this object epochTime)
        {
            try
            {
                if (double.TryParse(epochTime.String(), out var ep))
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    return dt1970.AddSeconds(ep).ToLocalTime();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the current local time wherever EpochToLocal would return null.
        /// </summary>
        public static DateTime EpochToLocalNoNull(this object epochTime)
        {
            try
            {
                if (double.TryParse(epochTime.String(), out var ep))
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    return dt1970.AddSeconds(ep).ToLocalTime();
                }
                return DateTime.Now;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// A DateTime is used directly, and anything else is parsed from its text. ToUniversalTime
        /// treats an Unspecified kind as local time. So a parsed "1970-01-01 00:00" on a UTC+1
        /// machine becomes 23:00 UTC the day before, and the method returns -3600.
        /// </summary>
        public static double? LocalToEpoch(this object localDate)
        {
            try
            {
                bool parse;
                DateTime dtl;

                if (localDate is DateTime)
                {
                    parse = true;
                    dtl = Convert.ToDateTime(localDate);
                }
                else
                {
                    parse = DateTime.TryParse(localDate.String(), out var tdt);
                    dtl = tdt;
                }

                if (parse)
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var diff = dtl.ToUniversalTime() - dt1970;
                    return diff.TotalSeconds;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same conversion as LocalToEpoch but returns 0.0 when parsing or conversion
        /// fails. A result of 0 can therefore mean either the epoch itself or a failure.
        /// </summary>
        public static double LocalToEpochNoNull(this object localDate)
        {
            try
            {
                bool parse = false;
                DateTime dtl;

                if (localDate is DateTime)
                {
                    parse = true;
                    dtl = Convert.ToDateTime(localDate);
                }
                else
                    parse = DateTime.TryParse(localDate.String(), out dtl);

                if (parse)
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var diff = dtl.ToUniversalTime() - dt1970;
                    return diff.TotalSeconds;
                }
                return 0.0;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// The subtraction ignores DateTime.Kind, so text without an offset is taken as UTC.
        /// Convert.ToInt64 rounds to the nearest whole second, with halves going to even, before
        /// the value is returned as a double. For example, 10.5 seconds gives 10 and 11.5 gives 12.
        /// </summary>
        public static double? UtcTimeToUtcEpoch(this object utcDate)
        {
            try
            {
                if (DateTime.TryParse(utcDate.String(), out var dtu))
                {
                    var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var diff = dtu - dt1970;
                    return Convert.ToInt64(diff.TotalSeconds);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
