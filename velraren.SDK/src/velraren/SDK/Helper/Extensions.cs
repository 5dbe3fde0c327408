using System;

namespace velraren.SDK.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// Extension method to remove quotes.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StripQuotes(this string s)
        {
            try
            {
                // Only a pair of outer quotes is removed, so "\"abc\"" gives abc. A lone quote
                // makes Substring(1, -1) throw, and null input also throws; both return empty.
                return !s.EndsWith("\"") || !s.StartsWith("\"") ? s : s.Substring(1, s.Length - 2);
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "Extensions => StripQuotes");
                return string.Empty;
            }
        }

        /// <summary>
        /// Extension method to trim and convert content to lower.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ToLTString(this object text)
        {
            try
            {
                // Null or whitespace-only input gives empty. Other input is lower-cased with the
                // current culture and then trimmed.
                return string.IsNullOrWhiteSpace(Convert.ToString(text)) ? string.Empty : text.ToString().ToLower().Trim();
            }
            catch (Exception exception)
            {
                Helper.WriteLogEntries(exception, "Extensions => ToLTString");
                return string.Empty;
            }
        }
    }
}
