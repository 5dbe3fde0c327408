/*
 * Formats bound dates as display text. DateTimeConverter takes a date and a language name and
 * picks a fixed day, month and year order for each language, adding the time unless the parameter
 * asks for the date only. DateTimeStatusConverter shows a relative phrase, a count of days, hours
 * or minutes ago built from language-dictionary templates, when the app language is English and
 * the date is at most seven whole days back. Otherwise it defers to Helper.GetLocalizedDate. Both
 * log failures and return a fallback value instead of throwing, and neither supports ConvertBack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using dravoVik.ModelHelper;

namespace dravoVik.Converter
{
    public class DateTimeConverter: IMultiValueConverter
    {
        /// <summary>
        /// Expects at least two values: values[0] is the date and values[1] the language name.
        /// Fewer than two throws on the index, and the catch then handles the result.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool dateOnly = false;
                string dateValue = values[0] == null
                    ? string.Empty
                    : System.Convert.ToString(values[0]);
                string languageValue = values[1] == null
                    ? string.Empty
                    : System.Convert.ToString(values[1]);
                // The parameter requests date-only output. Anything Convert.ToBoolean rejects,
                // such as the text "yes", counts as false instead of failing the whole conversion.
                try
                {
                    dateOnly = parameter != null && System.Convert.ToBoolean(parameter);
                }
                catch (Exception)
                {
                    dateOnly = false;
                }
                
                string retVal = string.Empty;

                // An empty or whitespace date yields an empty string, not a formatted default
                // date.
                if (values.Any() && !string.IsNullOrWhiteSpace(dateValue))
                {
                    // The language name is mapped to velrarenLanguages by the helper. German,
                    // Russian, Finnish and Danish share the dotted day-first pattern, and French
                    // through Turkish share the slashed one.
                    var language = dravoVik.ModelHelper.Helper.GetEnumValueFromString<velrarenLanguages>(languageValue);
                    var inputDate = dateValue.ToLocalDateTime();
                    switch (language)
                    {
                        case velrarenLanguages.German:
                            retVal = dateOnly ? inputDate.ToString("dd.MM.yyyy")
                                : inputDate.ToString("dd.MM.yyyy HH:mm:ss");
                            break;
                        case velrarenLanguages.English:
                            retVal = dateOnly ? inputDate.ToString("MM-dd-yyyy")
                                : inputDate.ToString("MM-dd-yyyy HH:mm:ss");
                            break;
                        case velrarenLanguages.French:
                        case velrarenLanguages.Spanish:
                        case velrarenLanguages.Italian:
                        case velrarenLanguages.Czech:
                        case velrarenLanguages.Norwegian:
                        case velrarenLanguages.Turkish:
                            retVal = dateOnly ? inputDate.ToString("dd/MM/yyyy")
                                : inputDate.ToString("dd/MM/yyyy HH:mm:ss");
                            break;
                        case velrarenLanguages.Chinese:
                        case velrarenLanguages.Japanese:
                            retVal = dateOnly ? inputDate.ToString("yyyy-MM-dd")
                                : inputDate.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case velrarenLanguages.Russian:
                        case velrarenLanguages.Finnish:
                        case velrarenLanguages.Danish:
                            retVal = dateOnly ? inputDate.ToString("dd.MM.yyyy")
                                : inputDate.ToString("dd.MM.yyyy HH:mm:ss");
                            break;
                        case velrarenLanguages.Dutch:
                            retVal = dateOnly ? inputDate.ToString("dd-MM-yyyy")
                                : inputDate.ToString("dd-MM-yyyy HH:mm:ss");
                            break;
                        // Languages with no case of their own use the same month-first pattern as
                        // English.
                        default:
                            retVal = dateOnly ? inputDate.ToString("MM-dd-yyyy")
                                : inputDate.ToString("MM-dd-yyyy HH:mm:ss");
                            break;
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("DateTimeConvert - Convert");
                // On failure the raw first value is returned unformatted, or an empty string when
                // it is null, so the bound text still shows something.
                return values[0] ?? string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "DateTimeConvert - ConvertBack");
            throw new NotImplementedException(); 
        }
    }

    /// <summary>
    /// Unlike DateTimeConverter, this converter treats a null date as the current time, which under
    /// English yields the JustNow text.
    /// </summary>
    public class DateTimeStatusConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retVal = string.Empty;
            try
            {
                // An unset first binding value gives an empty string before any date conversion is
                // attempted.
                if (values != null && values.Length != 0 && values[0] == DependencyProperty.UnsetValue)
                {
                    return string.Empty;
                }

                var dateValue = values[0] != null ? values[0].ToLocalDateTime() : System.DateTime.Now;
                var language = Helper.GetEnumValueFromString<velrarenLanguages>(values[1] == null
                    ? string.Empty
                    : System.Convert.ToString(values[1]));

                //calculate time between saved date and now
                TimeSpan span = DateTime.Now - dateValue;
                // The check uses the app-wide language integer, not the language passed in
                // values[1]; that value only feeds the absolute format. span.Days counts whole
                // days, so 7 days 23 hours still gets a relative phrase while 8 days does not.
                if(velraren.App.languageInteger != (int)velrarenLanguages.English || span.Days > 7)
                {
                    retVal = Helper.GetLocalizedDate(false, dateValue, language);
                    return retVal;
                }

                //if date isn't above 7 days, show customized date status, base on time elapsed

                //if more than 1 day
                if (span.Days >= 1)
                {
                    // Each unit picks a singular or plural template and replaces #original_value
                    // with the count. For a span of 2 days 5 hours only this branch runs, giving
                    // XDaysAgo with 2. A future date gives a negative span that fails all three
                    // checks and ends at JustNow.
                    retVal = span.Days == 1 
                                    ? ModelHelper.Constants
                                        .Dictionary.LanguageDictionary["XDayAgo"].ToString()
                                    : ModelHelper.Constants
                                        .Dictionary.LanguageDictionary["XDaysAgo"].ToString();
                    retVal = retVal.Replace("#original_value", span.Days.ToString());
                    return retVal;
                }

                //if more than 1 hour
                if (span.Hours >= 1)
                {
                    retVal = span.Hours == 1
                        ? ModelHelper.Constants
                            .Dictionary.LanguageDictionary["XHourAgo"].ToString()
                        : ModelHelper.Constants
                            .Dictionary.LanguageDictionary["XHoursAgo"].ToString();
                    retVal = retVal.Replace("#original_value", span.Hours.ToString()); 
                    return retVal;
                }

                //if more than 1 minute
                if (span.Minutes >= 1)
                {
                    retVal = span.Minutes == 1
                                    ? ModelHelper.Constants
                                        .Dictionary.LanguageDictionary["XMinuteAgo"].ToString()
                                    : ModelHelper.Constants
                                        .Dictionary.LanguageDictionary["XMinutesAgo"].ToString();
                    retVal = retVal.Replace("#original_value", span.Minutes.ToString());
                    return retVal;
                }

                retVal = ModelHelper.Constants.Dictionary.LanguageDictionary["JustNow"].ToString();
                return retVal;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("DateTimeStatusConverter - Convert");
                // The fallback repeats the date conversion and formats it through GetLocalizedDate
                // with English and true as the first argument. A null date gives an empty string.
                retVal = values[0] == null
                    ? string.Empty
                    : Helper.GetLocalizedDate(true, values[0].ToLocalDateTime(), velrarenLanguages.English);
                return retVal;
            }           
        }

        /// <summary>
        /// Unlike the other converters here, this ConvertBack throws without logging first.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
